/*
 * Mutable summary of a silent update. It records whether the update succeeded, how many files and
 * bytes were found outdated and handed to the updater, and how many files the updater reported as
 * scheduled.
 */
using System;

namespace ValdeDor
{
    internal class SilentUpdaterResult : EventArgs
    {
        #region Constructors

        /// <summary>
        /// ModuleStateSilentUpdater passes zero for every count when a stage fails or nothing is
        /// outdated.
        /// </summary>
        public SilentUpdaterResult(bool isSuccessful, int updatedFilesNumber, long updatedFilesSize, int scheduledFilesNumber)
        {
            m_isSuccessful = isSuccessful;
            m_updatedFilesNumber = updatedFilesNumber;
            m_updatedFilesSize = updatedFilesSize;
            m_scheduledFilesNumber = scheduledFilesNumber;
        }

        #endregion

        #region Properties

        public bool IsSuccessful
        {
            get
            {
                return m_isSuccessful;
            }
            set
            {
                m_isSuccessful = value;
            }
        }

        public int ScheduledFilesNumber
        {
            get
            {
                return m_scheduledFilesNumber;
            }
            set
            {
                m_scheduledFilesNumber = value;
            }
        }

        public int UpdatedFilesNumber
        {
            get
            {
                return m_updatedFilesNumber;
            }
            set
            {
                m_updatedFilesNumber = value;
            }
        }

        /// <summary>
        /// Total in bytes, summed from long file sizes, so it can exceed the int range.
        /// </summary>
        public long UpdatedFilesSize
        {
            get
            {
                return m_updatedFilesSize;
            }
            set
            {
                m_updatedFilesSize = value;
            }
        }

        #endregion

        #region Fields

        private bool m_isSuccessful;
        private int m_scheduledFilesNumber;
        private int m_updatedFilesNumber;
        private long m_updatedFilesSize;

        #endregion
    }
}
