using System;
using System.Collections.Generic;

namespace IXBERO.Core
{
    /// <summary>
    /// Holds one service object per registered type. Registering a type again replaces the
    /// earlier object, because the Loading scene registers its services anew on every start.
    /// </summary>
    public static class ServiceLocator
    {
        private static readonly Dictionary<Type, object> _services = new Dictionary<Type, object>();

        public static bool WasRegistered<T>()
        {
            return _services.ContainsKey(typeof(T));
        }

        public static void RegistorServiceObject<T>(T serviceObject)
        {
            _services[typeof(T)] = serviceObject;
        }

        /// <summary>
        /// Returns the object registered under exactly T, or null when there is none.
        /// </summary>
        public static T Find<T>()
        {
            object serviceObject;
            if (_services.TryGetValue(typeof(T), out serviceObject))
            {
                return (T)serviceObject;
            }
            return default(T);
        }
    }
}
