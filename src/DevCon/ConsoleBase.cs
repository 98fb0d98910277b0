using UnityEngine;


namespace DevCon
{
    /// <summary>
    /// It is abstract, so Unity can only attach a concrete subclass such as QUAMEZAConsole.
    /// </summary>
    public abstract class ConsoleBase : MonoBehaviour
    {
    }
}
