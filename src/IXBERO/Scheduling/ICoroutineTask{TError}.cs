namespace IXBERO.Scheduling
{
    /// <summary>
    /// A coroutine run as a task that ends with an error value or without one.
    /// </summary>
    public interface ICoroutineTask<TError> : IYieldStatement
    {
        TError Error { get; }

        bool Running { get; }

        bool IsDone { get; }

        void Start(IScheduler scheduler);

        void Stop();

        void Pause();

        void Unpause();
    }
}
