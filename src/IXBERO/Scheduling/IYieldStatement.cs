using UnityEngine;

namespace IXBERO.Scheduling
{
    /// <summary>
    /// Something a coroutine yields, converted to what the scheduler running it waits on.
    /// </summary>
    public interface IYieldStatement
    {
        /// <summary>
        /// The object Unity's coroutine runner waits on.
        /// </summary>
        object UnityYieldable();

        /// <summary>
        /// As UnityYieldable(), with the MonoBehaviour that runs the coroutine, on which a nested
        /// routine can be started.
        /// </summary>
        object UnityYieldable(MonoBehaviour runner);

        /// <summary>
        /// The object the IXBERO Scheduler waits on: null, a double, an IEnumerator or a
        /// Func&lt;bool&gt;.
        /// </summary>
        object IXBEROYieldable();
    }
}
