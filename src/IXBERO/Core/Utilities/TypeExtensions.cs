using System;
using System.Reflection;

namespace IXBERO.Core.Utilities
{
    public static class TypeExtensions
    {
        /// <summary>
        /// The TypeInfo used for compatibility checks such as IsAssignableFrom.
        /// </summary>
        public static TypeInfo GetCompatibleTypeInfo(this Type type)
        {
            return type.GetTypeInfo();
        }
    }
}
