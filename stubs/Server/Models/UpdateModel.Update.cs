// Stand-in for the service's server: UpdateModel calls (the client's version check) and the releases it answers from.
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace TorreLor.Server
{
    public partial class State
    {
        // Published client versions, oldest first: {sys_version, must_update "0" tip / "1" must / "2" silent must, downurl}.
        public List<JObject> Releases = new List<JObject>();
    }
}

namespace TorreLor.Server.Models
{
    public static partial class UpdateModel
    {
        /// <summary>
        /// datas {sys_version (the newest), must_update, downurl} for a client of sys_version. A must-update of any
        /// release newer than the client's stays in force when a later one is only a tip.
        /// </summary>
        public static JObject getUpdateInfoByVersion(Call c)
        {
            string mine = c["sys_version"];
            if (mine == "") return Reply.Fail("201", "版本号为空");
            var newer = c.State.Releases.Where(r => Newer((string)r["sys_version"], mine)).ToList();
            if (newer.Count == 0) return Reply.Ok(new JObject { ["sys_version"] = mine, ["must_update"] = "0", ["downurl"] = "" });
            var last = newer.Last();
            string must = newer.Any(r => (string)r["must_update"] == "1") ? "1" : newer.Any(r => (string)r["must_update"] == "2") ? "2" : "0";
            return Reply.Ok(new JObject { ["sys_version"] = last["sys_version"], ["must_update"] = must, ["downurl"] = last["downurl"] });
        }

        /// <summary>Publishes a version (the service's release desk): sys_version, must_update, downurl.</summary>
        public static JObject publishVersion(Call c)
        {
            if (c["sys_version"] == "") return Reply.Fail("201", "版本号为空");
            c.State.Releases.Add(new JObject { ["sys_version"] = c["sys_version"], ["must_update"] = c["must_update"] == "" ? "0" : c["must_update"], ["downurl"] = c["downurl"] });
            return Reply.Ok("");
        }

        static bool Newer(string v, string than)
        {
            Version a, b;
            return Version.TryParse(v, out a) && Version.TryParse(than, out b) ? a > b : string.CompareOrdinal(v, than) > 0;
        }
    }
}
