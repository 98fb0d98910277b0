using System;

namespace IXBERO.Core
{
    /// <summary>
    /// Marks a SingletonMonobehaviour that lives across scene loads: when its Instance has to be
    /// created on demand, the new object is kept with DontDestroyOnLoad.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, Inherited = false)]
    public sealed class PersistentManagerAttribute : Attribute
    {
    }
}
