using System;


namespace IXBERO.Storage
{
	/// <summary>
	/// An attribute to store alias name of the object in the persistent dictionary object. 
	/// </summary>
	[AttributeUsage(AttributeTargets.Class, Inherited = false, AllowMultiple = true)]
	public class StorableAlias : Attribute
	{
		/// <summary>
		/// It is used to access the full name of the stored class
		/// </summary>
		private string _fullName;

		/// <summary>
		/// Several aliases may be placed on one class. They are not inherited by subclasses.
		/// </summary>
		public StorableAlias(string fullName)
		{
			_fullName = fullName;
		}

		public string FullName
		{
			get
			{
				return _fullName;
			}
			set
			{
				_fullName = value;
			}
		}
	}
}
