namespace CIGEnums
{
    /// <summary>
    /// How an animated sprite plays its frames.
    /// </summary>
    public enum AnimationMode
    {
        Loop,
        Once,
        PingPong
    }
}
