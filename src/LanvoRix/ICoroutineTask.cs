namespace LanvoRix
{
    /// <summary>
    /// A coroutine wrapped as a task that can be queried and yielded until done.
    /// </summary>
    public interface ICoroutineTask
    {
        bool Running { get; }

        bool IsDone { get; }

        void Stop();

        void CheckForException();

        object YieldUntilDone();
    }
}
