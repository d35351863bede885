/*
 * Result of polling a launched process, consumed by ConnectorBase.WaitForProcessStart.
 */
namespace Connectors.Contracts
{
    public enum ProcessStates : byte
    {
        /// <summary>
        /// Starts at 1, so default(ProcessStates), 0, is not a named state and WaitForProcessStart
        /// throws on it.
        /// </summary>
        Unknown = 1,

        Ready,

        Failed
    }

    public class ProcessState
    {
        public ProcessStates State { get; }

        public string ErrorMessage { get; }

        /// <summary>
        /// The error message is optional; a non-blank one replaces the generic failure text.
        /// </summary>
        public ProcessState(ProcessStates state, string errorMessage = null)
        {
            State = state;

            ErrorMessage = errorMessage;
        }
    }
}
