// Stand-in for the Unity engine: facts about the device, a phone whose OS version is this machine's.
using System;

namespace UnityEngine
{
    public static class SystemInfo
    {
        public static string deviceModel
        {
            get { return "Generic Android Phone"; }
        }

        public static string operatingSystem
        {
            get { return "Android OS " + Environment.OSVersion.Version; }
        }

        public static DeviceType deviceType
        {
            get { return DeviceType.Handheld; }
        }
    }

    public enum DeviceType
    {
        Unknown = 0,
        Handheld = 1,
        Console = 2,
        Desktop = 3
    }
}
