/*
 * Lazily creates one shared instance of T on first access to Instance and lets callers check
 * whether it exists yet without creating it.
 */
using System;
using IXBERO.Core.Utilities;
namespace LanvoRix
{
    public abstract class Singleton<T> where T : Singleton<T>, new()
    {
        private static T _instance;
        public static T Instance
        {
            get
            {
                if (_instance == null)
                {
                    try
                    {
                        _instance = new T();
                    }
                    catch (global::System.Reflection.TargetInvocationException ex)
                    {
                        // new T() goes through reflection, so a throwing constructor surfaces as
                        // TargetInvocationException; it is rethrown with the type name and the
                        // inner exception's text.
                        throw new Exception("Exception in initializer: " + typeof(T).GetCompatibleTypeInfo().FullName + "\n" + ex.InnerException.ToString());
                    }
                }
                return _instance;
            }
        }

        public static bool IsAvailable
        {
            get
            {
                return _instance != null;
            }
        }
    }
}
