namespace LanvoRix
{
    /// <summary>
    /// Gives the native bindings of the platform the game was built for.
    /// </summary>
    public sealed class MultiplatformManager : Singleton<MultiplatformManager>
    {
        public MultiplatformManager()
        {
#if UNITY_ANDROID
            NativeBindings = new NativeAndroidBindings();
#endif
        }

        /// <summary>
        /// Null on a platform without bindings.
        /// </summary>
        public INativeBindings NativeBindings { get; private set; }
    }
}
