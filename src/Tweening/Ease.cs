namespace Tweening
{
    /// <summary>
    /// How a Tweener's value follows its time: evenly, starting slow, ending slow, or both.
    /// </summary>
    public enum Ease
    {
        Linear,
        EaseIn,
        EaseOut,
        EaseInOut
    }
}
