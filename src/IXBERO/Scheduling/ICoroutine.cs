namespace IXBERO.Scheduling
{
    /// <summary>
    /// A routine started on an IScheduler. Yielding it waits until it has finished.
    /// </summary>
    public interface ICoroutine : IYieldStatement
    {
        bool IsRunning { get; }

        void Stop();
    }
}
