/*
 * Loads and saves the permission settings of one project file through server calls, and passes the
 * results to the embedded JS page through FrmMain's cw handler. The shared FilePerms instance
 * holds pi_id, proj_id, file_id, file_name and type, and callers set these before calling
 * LoadMember or Save. LoadFilePerms fetches the permission list and turns each entry's nested
 * Perms_type JSON string into a perms_type object. It then serializes the list again as indented
 * camel-case JSON. LoadMember runs on a background task and also fetches the project members. Save
 * posts an update and reloads the permissions only when the server returns the success status.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using TorreLor.Client.Common;
using TorreLor.Client.model.fileperms;
using TorreLor.Client.model.project;
using TorreLor.Client.Util;
using TorreLor.Model;
using TorreLor.Utils;
using System.Collections.Generic;
using System.Reflection;
using System.Threading.Tasks;

namespace TorreLor.Client.model.fileinfo
{
    public class FilePerms
    {
        private static readonly ILogger logger = LoggerFactory.GetLogger(MethodBase.GetCurrentMethod().DeclaringType.ToString());
        public static FilePerms _instance;
        /// <summary>
        /// Creates the shared instance on the first call and returns the same one after that;
        /// _instance is public, so callers can also replace it directly.
        /// </summary>
        public static FilePerms GetInstance()
        {
            if (_instance == null) { _instance = new FilePerms(); }
            return _instance;
        }
        public string pi_id { get; set; }
        public string proj_id { get; set; }
        public string file_id { get; set; }
        public string file_name { get; set; }
        public string type { get; set; }

        /// <summary>
        /// Returns an empty string when the server reply is empty or "datas" is empty. If an
        /// exception is thrown after "datas" has been read, the error is logged and the raw "datas"
        /// text is returned instead of the reshaped list.
        /// </summary>
        private string LoadFilePerms(string useType = "monitor")
        {
            string perms = string.Empty;
            try
            {
                string[,] paramArray = new string[,]{
                        { "pi_id", pi_id },
                        { "proj_id", proj_id },
                        { "file_id", file_id },
                        { "use_type",useType }
                    };
                var result = ServerOperation.doingMethod(FilePermsPara.FilePermsModel, FilePermsPara.getPermissionList, paramArray);
                if (!string.IsNullOrEmpty(result))
                {
                    perms = ToolUtils.getJson(result, "datas");
                    if (!string.IsNullOrEmpty(perms))
                    {
                        List<File_perms> listdynamic = JsonConvert.DeserializeObject<List<File_perms>>(perms);
                        List<File_permsEx> listSt = new List<File_permsEx>();
                        foreach (var item in listdynamic)
                        {
                            File_permsEx st = new File_permsEx();
                            st.Pi_id = item.Pi_id; st.Proj_id = item.Proj_id; st.Perms_id = item.Perms_id; st.User_id = item.User_id;
                            // The server sends Perms_type as a JSON string inside each entry, so
                            // it is parsed again here and nests in the output as an object rather
                            // than as quoted text.
                            st.perms_type = JsonConvert.DeserializeObject<perms_type>(item.Perms_type);
                            listSt.Add(st);
                        }
                        // The camel-case resolver lowers only the first letter of each property
                        // name: Pi_id becomes pi_id and Perms_id becomes perms_id, while
                        // perms_type stays unchanged.
                        perms = JsonConvert.SerializeObject(listSt, Formatting.Indented, new JsonSerializerSettings { ContractResolver = new CamelCasePropertyNamesContractResolver() });
                    }


                }
            }
            catch (System.Exception ex)
            {
                logger.Error(ex);
            }
            return perms;
        }
        public void LoadMember()
        {
            // Runs on a thread-pool task. The JS event is still raised after a failure and carries
            // whatever strings were gathered, which may be empty.
            Task.Factory.StartNew(() =>
            {
                string perms = string.Empty;
                string members = string.Empty;
                try
                {
                    perms = LoadFilePerms();
                    string[,] paramArray2 = new string[,]{
                        { "pi_id", pi_id },
                        { "proj_id", proj_id }
                    };
                    var result2 = ServerOperation.doingMethod(ProjectParameter.ProjectModel, ProjectParameter.getAllProjMemberList, paramArray2);
                    if (!string.IsNullOrEmpty(result2))
                    {
                        members = ToolUtils.getJson(result2, "datas");
                    }
                }
                catch (System.Exception ex)
                {
                    logger.Error(ex);
                }
                var main = FrmMain.GetInstance();
                main.cw.addCSharpToJsEventHandler("cstojs_fileLimit", perms, members, this.file_name, this.type);
            });
        }
        /// <summary>
        /// MainExec.Process receives two callbacks. The second one reads code, which only the first
        /// one sets, so it depends on the first having finished.
        /// </summary>
        public void Save(string user_id, string perms_id, string perms_type)
        {
            Common.MainExec exec = new Common.MainExec();
            string code = "";
            exec.Process(
                () =>
                {
                    string[,] paramArray = new string[,]{
                        { "user_id", user_id },
                        { "perms_id", perms_id },
                        { "pi_id", pi_id },
                        { "proj_id", proj_id },
                        { "file_id", file_id },
                        { "perms_type", perms_type }
                        ,{"operate_userid",FrmMain.GetInstance().main_userId}
                    };
                    var result = ServerOperation.doingMethod(FilePermsPara.FilePermsModel, FilePermsPara.updatePermission, paramArray);
                    code = ToolUtils.getJson(result, ConstOperation.KeyOfStatus);
                }, () =>
                {

                    string perms = "";
                    // A successful save reloads the permissions with an empty use_type instead of
                    // the default "monitor", and that list goes back with the status code. On
                    // failure an empty perms string is sent.
                    if (code.Equals(ServerResultStatus.S200))
                    {
                        perms = LoadFilePerms("");
                    }
                    var main = FrmMain.GetInstance();
                    main.cw.addCSharpToJsEventHandler("cstojs_fileLimitSaveCallBack", code, perms);
                }
                );
        }
    }
    /// <summary>
    /// Only Pi_id, Proj_id, Perms_id and User_id are copied from the base entry in LoadFilePerms.
    /// Any other inherited fields keep their defaults.
    /// </summary>
    public class File_permsEx : File_perms
    {
        public  perms_type perms_type { get; set; }
        
    }
    /// <summary>
    /// Holds one string flag per file action. The flags are filled by name from the server's
    /// Perms_type JSON and passed to the page unchanged.
    /// </summary>
    public class perms_type
    {
        public string createdoc { get; set; }
        public string uploaddoc { get; set; }
        public string download { get; set; }
        public string copy { get; set; }
        public string remove { get; set; }
        public string delete { get; set; }
        public string furl { get; set; }
        public string rollback { get; set; }
        public string modify { get; set; }
        public string preview { get; set; }
        public string novisible { get; set; }
    }
}
