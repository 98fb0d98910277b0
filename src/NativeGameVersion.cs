using UnityEngine;

/// <summary>
/// The version of the installed application, as the platform reports it.
/// </summary>
public static class NativeGameVersion
{
    public static string Version
    {
        get { return Application.version; }
    }
}
