namespace IXBERO.Scheduling
{
    /// <summary>
    /// A coroutine run as a task that ends with a result or an error value.
    /// </summary>
    public interface ICoroutineTask<TResult, TError> : ICoroutineTask<TError>
    {
        TResult Result { get; }
    }
}
