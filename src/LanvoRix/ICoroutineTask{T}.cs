namespace LanvoRix
{
    /// <summary>
    /// A coroutine task that ends with a value of type T.
    /// </summary>
    public interface ICoroutineTask<T> : ICoroutineTask
    {
        T Value { get; }
    }
}
