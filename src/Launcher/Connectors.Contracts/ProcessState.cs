namespace Connectors.Contracts
{
    public enum ProcessStates : byte
    {
        Unknown = 1,

        Ready,

        Failed,

        Running = Ready,
        Success = Ready,
        NotStarted = Unknown,
        Starting = Unknown,
        Wait = Unknown,
        NotRunning = Unknown,
        Error = Failed,
        Fail = Failed,
        EndedUnexpected = Failed
    }

    public class ProcessState
    {
        public ProcessStates State { get; }

        public string ErrorMessage { get; }

        public ProcessState(ProcessStates state, string errorMessage = null)
        {
            State = state;

            ErrorMessage = errorMessage;
        }
    }
}
