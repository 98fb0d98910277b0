// Stand-in for the YCoolSDK channel SDK: its log helper, printed to the console.
using System;

namespace YCoolSDK.Channel
{
    public static class Utils
    {
        public static void Log(string message)
        {
            Console.WriteLine("[YCoolSDK] " + message);
        }
    }
}
