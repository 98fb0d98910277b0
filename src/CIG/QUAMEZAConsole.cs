/*
 * An empty, concrete subclass of the abstract console base, so that it can be attached as a
 * component.
 */
using UnityEngine;


namespace CIG
{
    public class QUAMEZAConsole : DevCon.ConsoleBase
    {
    }
}
