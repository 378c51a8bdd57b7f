// Stand-in for the service's server: LogModel calls and the operation log (State.Logs), written by Record after each call.
using System.Linq;
using Newtonsoft.Json.Linq;

namespace TorreLor.Server.Models
{
    public static partial class LogModel
    {
        /// <summary>Logs content for operaobj_id by user_id.</summary>
        public static JObject addDownFileLog(Call c)
        {
            Add(c.State, c["pi_id"], c["proj_id"], c["operaobj_id"], c["user_id"], c["content"]);
            return Reply.Ok("");
        }

        /// <summary>datas = the log of operaobj_id in pi_id, newest first: [{opera_time (ms), user_id, content}].</summary>
        public static JObject getOperationLog(Call c)
        {
            return Reply.Ok(new JArray(c.State.Logs.Where(l => (string)l["pi_id"] == c["pi_id"] && (string)l["operaobj_id"] == c["operaobj_id"]).Reverse()));
        }

        /// <summary>Logs a successful file operation ("Module.method") for each file it touched that still exists, by the user it names.</summary>
        public static void Record(Call c, string key, JObject reply)
        {
            string ids = c["file_id"], what;
            switch (key)
            {
                case "FileInfoModel.createFile": case "FileInfoModel.createOfficeFile": ids = (string)reply.SelectToken("datas.file_id"); what = "上传了文件"; break;
                case "FileInfoModel.createDir": ids = (string)reply.SelectToken("datas.file_id"); what = "新建了文件夹"; break;
                case "FileInfoModel.reName": what = "重命名为“" + c["name"] + "”"; break;
                case "FileInfoModel.moveFile": what = "移动了文件"; break;
                case "FileInfoModel.deleteFile": ids = c["file_ids"]; what = "删除了文件"; break;
                case "FileRecycledModel.rebackRecord": ids = c["file_ids"]; what = "还原了文件"; break;
                case "FileVersionModel.addFileVersion": what = "上传了新版本"; break;
                case "FileLockModel.addFileLock": what = "锁定了文件"; break;
                case "FileLockModel.removeFileLock": what = "解锁了文件"; break;
                case "FileConnModel.addFileConn": what = "添加了关联文件“" + c["name"] + "”"; break;
                case "FileConnModel.delFileConn": what = "删除了关联文件"; break;
                case "FilePermsModel.updatePermission": what = "修改了文件权限"; break;
                case "FileAuditModel.addFileAudit": ids = c["file_ids"]; what = "提交了审核"; break;
                default: return;
            }
            string user = new[] { c["user_id"], c["create_user"], c["modify_user"], c["operate_userid"], c["apper"] }.FirstOrDefault(u => u != "");
            if ((string)reply["status"] != "200" || ids == null || user == null) return;
            foreach (var f in c.State.Files.Where(f => ids.Split(',').Contains((string)f["file_id"])).ToList())
                Add(c.State, (string)f["pi_id"], (string)f["proj_id"], (string)f["file_id"], user, what);
        }

        static void Add(State s, string pi, string proj, string id, string user, string content)
        {
            s.Logs.Add(new JObject { ["pi_id"] = pi, ["proj_id"] = proj, ["operaobj_id"] = id, ["user_id"] = user, ["content"] = content, ["opera_time"] = s.Millis() });
        }
    }
}
