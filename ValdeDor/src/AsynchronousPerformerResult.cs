/*
 * Base event data for completion events. It carries only whether the operation succeeded;
 * subclasses add their own payload and pass the flag to this constructor.
 */
using System;

namespace ValdeDor
{
    internal abstract class AsynchronousPerformerResult : EventArgs
    {
        #region Constructors

        public AsynchronousPerformerResult(bool isSuccessful)
        {
            m_isSuccessful = isSuccessful;
        }

        #endregion

        #region Properties

        public bool IsSuccessful
        {
            get
            {
                return m_isSuccessful;
            }
        }

        #endregion

        #region Fields

        private bool m_isSuccessful;

        #endregion
    }
}
