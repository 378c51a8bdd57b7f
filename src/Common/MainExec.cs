using System.ComponentModel;

namespace TorreLor.Client.Common
{
    /// <summary>
    /// Runs work off the calling thread, then the callback back on the calling (UI) thread.
    /// </summary>
    public class MainExec
    {
        public delegate void DoWorkMethod();
        public delegate void CallBackMethod();

        public void Process(DoWorkMethod doWork, CallBackMethod callBack)
        {
            BackgroundWorker worker = new BackgroundWorker();
            worker.DoWork += (s, e) => doWork();
            worker.RunWorkerCompleted += (s, e) =>
            {
                worker.Dispose();
                if (callBack != null) callBack();
            };
            worker.RunWorkerAsync();
        }
    }
}
