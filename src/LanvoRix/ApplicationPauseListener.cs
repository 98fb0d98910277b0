using System;
using UnityEngine;

namespace LanvoRix
{
    /// <summary>
    /// Passes the engine's OnApplicationPause message on to plain C# handlers.
    /// </summary>
    public class ApplicationPauseListener : MonoBehaviour
    {
        public event Action<bool> applicationPauseEvent;

        private void OnApplicationPause(bool paused)
        {
            if (applicationPauseEvent != null)
            {
                applicationPauseEvent(paused);
            }
        }
    }
}
