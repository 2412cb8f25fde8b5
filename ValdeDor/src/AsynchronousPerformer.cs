/*
 * Runs a subclass's DoWork either on a new thread (Start) or on the caller's thread
 * (StartSynchronously), keeping two flags guarded by a lock on the instance. Both start paths set
 * the started flag and clear the stop flag before the work runs, and the started flag is cleared
 * once DoWork returns. Stop never interrupts the work; it only raises a flag that DoWork can poll
 * through StopIsInitiated.
 */
using System.Threading;

namespace ValdeDor
{
    internal abstract class AsynchronousPerformer : IAsynchronousPerformer
    {
        #region Methods

        #region Acting

        /// <summary>
        /// Implemented by subclasses. It runs with IsStarted true and must check StopIsInitiated
        /// itself to end early, because nothing else stops it.
        /// </summary>
        protected abstract void DoWork();
        private void InitiateWork()
        {
            DoWork();

            lock (this)
                m_isStarted = false;
        }

        public void Start()
        {
            lock (this)
            {
                m_isStarted = true;
                m_stopIsInitiated = false;

                // The flags are set before the thread starts, so IsStarted already reads true when
                // Start returns.
                Thread worker = new Thread(InitiateWork);
                worker.Start();
            }
        }

        public void StartSynchronously()
        {
            lock (this)
            {
                m_isStarted = true;
                m_stopIsInitiated = false;
            }

            DoWork();

            lock (this)
                m_isStarted = false;
        }

        public void Stop()
        {
            lock (this)
            {
                // A stop request is recorded only while work is running, so calling Stop when idle
                // leaves nothing pending, and the next Start clears it anyway.
                if (IsStarted)
                    m_stopIsInitiated = true;
            }
        }

        #endregion

        #endregion

        #region Properties

        /// <summary>
        /// Indicates whether the operation is still running.
        /// </summary>
        public bool IsStarted
        {
            get
            {
                lock (this)
                {
                    return m_isStarted;
                }
            }
        }

        /// <summary>
        /// Indicates whether abortion of the current operation has been initiated
        /// </summary>
        public bool StopIsInitiated
        {
            get
            {
                lock (this)
                {
                    return m_stopIsInitiated;
                }
            }
        }

        #endregion

        #region Fields

        private bool m_isStarted;
        private bool m_stopIsInitiated = false;

        #endregion
    }
}
