/*
 * Event data for ModuleStateReceiver.ProgressChanged, holding the download percentage copied from
 * the WebClient progress report, from 0 to 100.
 */
using System;

namespace ValdeDor
{
    internal class ModuleStateReceiverProgress : EventArgs
    {
        #region Constructors

        public ModuleStateReceiverProgress(int percentage)
        {
            m_percentage = percentage;
        }

        #endregion

        #region Properties

        public int Percentage
        {
            get
            {
                return m_percentage;
            }
        }

        #endregion

        #region Fields

        private int m_percentage;

        #endregion
    }
}
