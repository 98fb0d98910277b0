// Stand-in for the Unity engine: assertions that log a failure as an error, as Unity does by default.
namespace UnityEngine.Assertions
{
    public static class Assert
    {
        public static void IsTrue(bool condition)
        {
            IsTrue(condition, null);
        }

        public static void IsTrue(bool condition, string message)
        {
            if (!condition) Fail("Value was False", message);
        }

        public static void IsNotNull(object value)
        {
            IsNotNull(value, null);
        }

        public static void IsNotNull(object value, string message)
        {
            bool isNull = value is Object ? (Object)value == null : value == null;
            if (isNull) Fail("Value was Null", message);
        }

        private static void Fail(string what, string message)
        {
            Debug.LogError("Assertion failed. " + what + (string.IsNullOrEmpty(message) ? "" : "\n" + message));
        }
    }
}
