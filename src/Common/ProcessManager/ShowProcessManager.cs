/*
 * Keeps the single process-wide list of running transfers: ShowProcess adds itself and removes
 * itself, and other code finds or removes transfers by key or checks the cap before starting
 * another. Every access locks the list, so it can be used from several threads.
 */
using System.Collections.Generic;
using System.Linq;
using TorreLor.Client.UC;

namespace TorreLor.Client.Common.ProcessManager
{
    /// <summary>The running ShowProcesses, keyed "pi_id-proj_id-file_id", and the cap on how many run at once.</summary>
    public class ShowProcessManager
    {
        /// <summary>
        /// Public and writable; IsFull compares against its current value, e.g. with 5 it is true
        /// once five transfers are registered.
        /// </summary>
        public static int MaxCount = 5;
        private static readonly ShowProcessManager instance = new ShowProcessManager();
        private readonly List<ShowProcess> list = new List<ShowProcess>();

        public static ShowProcessManager GetInstance()
        {
            return instance;
        }

        internal void Add(ShowProcess sp)
        {
            lock (list) list.Add(sp);
        }

        internal void Remove(ShowProcess sp)
        {
            lock (list) list.Remove(sp);
        }

        public void Remove(string key)
        {
            // Removes every entry with the key, not only the first.
            lock (list) list.RemoveAll(p => p.Key == key);
        }

        public ShowProcess Find(string key)
        {
            lock (list) return list.FirstOrDefault(p => p.Key == key);
        }

        public bool IsExists(string process_id)
        {
            return Find(process_id) != null;
        }

        public bool IsFull()
        {
            lock (list) return list.Count >= MaxCount;
        }

        public bool IsFullAlert()
        {
            // When full, the alert is shown over the main window and true tells the caller not to
            // start.
            if (!IsFull()) return false;
            ExAlert.GetInstance().ShowAlert("同时传输的文件过多，请稍后再试", FrmMain.GetInstance());
            return true;
        }
    }
}
