using UnityEngine;

namespace CIG
{
    /// <summary>
    /// Runs the Loader's coroutine on an object that survives the scene switch.
    /// </summary>
    public class LoaderRunner : MonoBehaviour
    {
    }
}
