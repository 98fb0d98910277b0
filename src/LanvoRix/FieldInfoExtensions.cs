using System;
using System.Reflection;


namespace LanvoRix
{
	public static class FieldInfoExtensions
	{
#if !UNITY_EDITOR
		public static RuntimeFieldHandle GetFieldHandle(this FieldInfo field)
		{
			return field.FieldHandle;
		}
#endif
	}
}
