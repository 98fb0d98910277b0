/*
 * Marks fields. It carries no data and takes no arguments.
 */
using System;


namespace LanvoRix
{
	[AttributeUsage(AttributeTargets.Field)]
	internal class PersistentAttribute : Attribute
	{
		public PersistentAttribute ()
		{
		}
	}
}
