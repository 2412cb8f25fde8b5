/*
 * Completion event data from ModuleStateReceiver: the success flag plus the parsed
 * ModuleStateDescription. The receiver always passes null for the description when IsSuccessful is
 * false.
 */
namespace ValdeDor
{
    internal class ModuleStateReceiverResult : AsynchronousPerformerResult
    {
        #region Constructors

        public ModuleStateReceiverResult(bool isSuccessful, ModuleStateDescription stateDescription)
            : base(isSuccessful)
        {
            m_stateDescription = stateDescription;
        }

        #endregion

        #region Properties

        public ModuleStateDescription StateDescription
        {
            get
            {
                return m_stateDescription;
            }
        }

        #endregion

        #region Fields

        private ModuleStateDescription m_stateDescription;

        #endregion
    }
}
