using System.Collections;
using UnityEngine;

namespace IXBERO.Cloud
{
    /// <summary>
    /// Runs cloud coroutines on a hidden object that lives across scene loads, so a request keeps
    /// running whoever started it.
    /// </summary>
    public static class CloudRequestRunner
    {
        private static Host _host;
        private static int _running;

        /// <summary>
        /// Whether a cloud routine is still running (or has ended only this frame, so that what
        /// waits on it has not resumed yet). The Player waits for this before it shows the screen.
        /// </summary>
        public static bool IsBusy
        {
            get { return _running > 0; }
        }

        /// <summary>
        /// Starts the routine at once; the returned instruction keeps waiting until it has ended.
        /// </summary>
        public static CustomYieldInstruction StartCoroutine(IEnumerator routine)
        {
            var done = new RoutineEnd();
            Run(RunToEnd(routine, done));
            return done;
        }

        internal static void Run(IEnumerator routine)
        {
            if (_host == null)
            {
                var hostObject = new GameObject("CloudRequestRunner");
                Object.DontDestroyOnLoad(hostObject);
                _host = hostObject.AddComponent<Host>();
            }
            _host.StartCoroutine(Counted(routine));
        }

        private static IEnumerator Counted(IEnumerator routine)
        {
            _running++;
            yield return routine;
            yield return null;
            _running--;
        }

        private static IEnumerator RunToEnd(IEnumerator routine, RoutineEnd done)
        {
            yield return routine;
            done.Ended = true;
        }

        private class Host : MonoBehaviour
        {
        }

        private class RoutineEnd : CustomYieldInstruction
        {
            public bool Ended;

            public override bool keepWaiting
            {
                get { return !Ended; }
            }
        }
    }
}
