/*
 * Contract for work that can run in the background or inline, and be stopped.
 */
namespace ValdeDor
{
    internal interface IAsynchronousPerformer
    {
        void Start();
        void StartSynchronously();
        void Stop();
        bool IsStarted { get; }
    }
}
