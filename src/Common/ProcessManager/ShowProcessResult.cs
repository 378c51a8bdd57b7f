namespace TorreLor.Client.Common.ProcessManager
{
    /// <summary>One progress report of a ShowProcess.</summary>
    public class ShowProcessResult
    {
        public ShowProcessResult(bool isCompleted, object message, string progress)
        {
            IsCompleted = isCompleted;
            Message = message;
            Progress = progress;
        }

        public bool IsCompleted { get; private set; }
        public object Message { get; private set; }
        public string Progress { get; private set; }
    }

    /// <summary>The outcome of a finished ShowProcess: the store's reply (Return), the version record reply (UpdateResult), the failure text.</summary>
    public class ProcessResult
    {
        public string Return { get; set; } = "";
        public string UpdateResult { get; set; } = "";
        public string ErrorMessage { get; set; } = "";
    }
}
