// Stand-in for the service's server: the versions of each file.
using System.Collections.Generic;
using Newtonsoft.Json.Linq;

namespace TorreLor.Server
{
    public partial class State
    {
        /// <summary>Every version a file has had: {file_id, pi_id, version, rev, path, size, hashcode, modify_user, modify_time, descript}.</summary>
        public List<JObject> Versions = new List<JObject>();
    }
}
