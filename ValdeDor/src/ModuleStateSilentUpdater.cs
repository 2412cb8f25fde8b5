/*
 * Runs a full update with no UI by chaining three synchronous stages. ModuleStateReceiver fetches
 * the remote state, ModuleStateComparator finds outdated files, and ModuleStateUpdater replaces
 * them. Each stage's Completed handler starts the next, so everything happens on the caller's
 * thread inside Start. The outcome lands in m_result, and any failing stage fills it with zero
 * counts.
 */
using System;

namespace ValdeDor
{
    internal class ModuleStateSilentUpdater
    {
        #region Methods

        private void HandleStateComparisonResult(object sender, ModuleStateComparatorResult result)
        {
            if (result.IsSuccessful)
            {
                if (result.OutdatedFiles.Count > 0)
                {
                    // Count and total size are stored so HandleStateUpdatingResult can report them
                    // with the updater's own result. For example, files of 100 and 250 bytes give
                    // 2 and 350.
                    m_outdatedFilesNumber = result.OutdatedFiles.Count;
                    m_outdatedFilesSize = 0;
                    foreach (FileStateDescription file in result.OutdatedFiles)
                        m_outdatedFilesSize += file.Size;
                    UpdaterApplication.Instance.Log.AddMessage(String.Format("{0} files in total size of {1} are to be updated.", result.OutdatedFiles.Count, ModuleIO.ReadableFileSize(m_outdatedFilesSize)));
                    ModuleStateUpdater updater = new ModuleStateUpdater(result.OutdatedFiles);
                    updater.Completed += new EventHandler<ModuleStateUpdaterResult>(HandleStateUpdatingResult);
                    updater.StartSynchronously();
                }
                else
                    m_result = new SilentUpdaterResult(true, 0, 0, 0);
            }
            else
                m_result = new SilentUpdaterResult(false, 0, 0, 0);
        }

        private void HandleStateReceivingResult(object sender, ModuleStateReceiverResult result)
        {
            if (result.IsSuccessful)
            {
                ModuleStateComparator comparator = new ModuleStateComparator(result.StateDescription);
                comparator.Completed += new EventHandler<ModuleStateComparatorResult>(HandleStateComparisonResult);
                comparator.StartSynchronously();
            }
            else
                m_result = new SilentUpdaterResult(false, 0, 0, 0);
        }

        private void HandleStateUpdatingResult(object sender, ModuleStateUpdaterResult result)
        {
            // Combines the updater's success flag and scheduled-file count with the figures
            // recorded before the updater ran.
            m_result = new SilentUpdaterResult(result.IsSuccessful, m_outdatedFilesNumber, m_outdatedFilesSize, result.ScheduledFilesNumber);
        }

        public void Start()
        {
            ModuleStateReceiver receiver = new ModuleStateReceiver();
            receiver.Completed += new EventHandler<ModuleStateReceiverResult>(HandleStateReceivingResult);
            receiver.StartSynchronously();
        }

        #endregion

        #region Properties

        /// <summary>
        /// Stays false, with Result null, if a stage returns without raising Completed.
        /// </summary>
        public bool HasCompleted
        {
            get
            {
                return m_result != null;
            }
        }

        public SilentUpdaterResult Result
        {
            get
            {
                return m_result;
            }
        }

        #endregion

        #region Fields

        private int m_outdatedFilesNumber;
        private long m_outdatedFilesSize;
        private SilentUpdaterResult m_result = null;

        #endregion
    }
}
