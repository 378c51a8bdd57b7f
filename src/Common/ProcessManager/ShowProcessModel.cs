using System.Collections.Generic;

namespace TorreLor.Client.Common.ProcessManager
{
    /// <summary>What one ShowProcess moves: the cloud file (path, rev, hashcode, size), the local filePath and, for updates, the version record.</summary>
    public class ShowProcessModel
    {
        public string pi_id { get; set; } = "";
        public string proj_id { get; set; } = "";
        public string file_id { get; set; } = "";
        public string path { get; set; } = "";
        public string rev { get; set; } = "";
        public string size { get; set; } = "";
        public string hashcode { get; set; } = "";
        public string filePath { get; set; } = "";
        public bool IsLockOpen { get; set; }
        public OperateType OperateType { get; set; }
        public Dictionary<string, string> UpdateInfo { get; set; }
    }
}
