/*
 * Builds property summaries for a file or a folder on a background task. Each summary starts from
 * FileFuncInfo.getProperties and resolves user ids to names through Cache. It formats sizes and
 * times, serializes the fields as indented camelCase JSON, and passes them to the main form's cw
 * through the "cstojs_fileProperties" event. The second event argument is "1" for a file and "0"
 * for a folder. If anything fails, data stays empty and the event is still sent.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using TorreLor.Client.Common;
using TorreLor.Client.Util;
using TorreLor.Model;
using TorreLor.Utils;
using System;
using System.Threading.Tasks;

namespace TorreLor.Client.model.fileinfo
{
    /// <summary>
    /// 获取文件和文件夹的属性信息
    /// </summary>
    public class FileProperties
    {
        /// <summary>
        /// The logger is named after the declaring type, found by reflection.
        /// </summary>
        private static readonly ILogger logger = LoggerFactory.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType.ToString());

        /// <summary>
        /// 获取文件属性信息
        /// </summary>
        /// <param name="file_id">文件id</param>
        /// <param name="pi_id">团队id</param>
        /// <param name="filePath">文件物理路径</param>
        /// <param name="proj_id">项目id</param>
        [Obsolete]
        public static void DocProperties(String file_id, String pi_id, String filePath,string proj_id)
        {
            // The work runs as a Task, so the method returns at once and the result reaches the
            // page only through the JavaScript event.
            Task.Factory.StartNew(() =>
            {
                // data stays empty unless the server reply is "true" and every field below parses.
                String data = String.Empty;
                try
                {
                    FileFuncInfo fileFuncInfo = new FileFuncInfo();
                    String result = fileFuncInfo.getProperties(file_id, pi_id,proj_id);
                    String code = ToolUtils.getJson(result, ConstOperation.KeyOfCode);
                    if (code == "true")
                    {
                        String row = ToolUtils.getJson(result, "datas");
                        String name = ToolUtils.getJson(row, "name");
                        // The size is parsed as a long and formatted by ToolUtils.formatSize. A
                        // missing or non-numeric value throws, which leaves data empty.
                        String size = ToolUtils.formatSize(long.Parse(ToolUtils.getJson(row, "size")));
                        User_info create_user = Cache.getUser(ToolUtils.getJson(row, "modify_user"));

                        // For example, a version of 3 gives "V3 " followed by the modifier's name,
                        // "修改于 " and the converted modify_time.
                        String version = "V"+ToolUtils.getJson(row, "version") + " " + create_user.Name + "修改于 " + Tools.convertLongTime(long.Parse(ToolUtils.getJson(row, "modify_time")));

                        // The create_user variable is reused here for the creator, after the
                        // modifier's name has already been used.
                        create_user = Cache.getUser(ToolUtils.getJson(row, "create_user"));
                        String createHistory = create_user.Name + "创建于 " + Tools.convertLongTime(long.Parse(ToolUtils.getJson(row, "create_time")));
                        // A missing link_user or lock_user key counts as an empty string, which
                        // selects the "none" text below.
                        String linkUser = ToolUtils.getJson(row, "link_user") == null ? "" : ToolUtils.getJson(row, "link_user");
                        String lockUser = ToolUtils.getJson(row, "lock_user") == null ? "" : ToolUtils.getJson(row, "lock_user");

                        String lockHistory = "";
                        if (lockUser == "")
                        {
                            lockHistory = "未锁定";
                        }
                        else
                        {
                            User_info lock_user = Cache.getUser(lockUser);
                            // lock_time goes through Tools.formatTime, while create_time and
                            // modify_time go through Tools.convertLongTime after being parsed as
                            // longs.
                            lockHistory = lock_user.Name + "锁定于 " + Tools.formatTime(ToolUtils.getJson(row, "lock_time"));
                        }
                        String linkHistory = "";

                        if (linkUser == "")
                        {
                            linkHistory = "无外链";
                        }
                        else
                        {
                            User_info link_user = Cache.getUser(linkUser);
                            linkHistory = link_user.Name + "生成外链于 " + Tools.formatTime(ToolUtils.getJson(row, "link_time"));
                        }

                        var filePro = new
                        {
                            name = name,
                            size = size,
                            filePath = filePath,
                            version = version,
                            createHistory = createHistory,
                            linkHistory = linkHistory,
                            lockHistory = lockHistory
                        };
                        // With the camelCase resolver, names that already begin in lower case,
                        // such as filePath and createHistory, keep their spelling in the JSON.
                        data = JsonConvert.SerializeObject(filePro, Newtonsoft.Json.Formatting.Indented, new JsonSerializerSettings { ContractResolver = new CamelCasePropertyNamesContractResolver() });
                    }
                    
                }
                catch (Exception ex)
                {

                    // Only the exception message is logged, and the event below is still raised
                    // with an empty data string.
                    logger.Error(ex.Message);
                   
                }
                // The "1" argument marks the payload as file properties.
                FrmMain.GetInstance().cw.addCSharpToJsEventHandler("cstojs_fileProperties", new Object[] { data, "1" });
            });
            
        }

        /// <summary>
        /// 获取文件夹属性信息
        /// </summary>
        /// <param name="file_id">文件id</param>
        /// <param name="pi_id">团队id</param>
        [Obsolete]
        public static void DirProperties(String file_id, String pi_id)
        {
            Task.Factory.StartNew(() =>
            {
                String data = "";
                try
                {
                    FileFuncInfo fileFuncInfo = new FileFuncInfo();
                    // An empty proj_id is sent because the folder query passes no project.
                    String result = fileFuncInfo.getProperties(file_id, pi_id,"");
                    String code = ToolUtils.getJson(result, ConstOperation.KeyOfCode);
                    if (code == "true")
                    {
                        String row = ToolUtils.getJson(result, "datas");
                        String name = ToolUtils.getJson(row, "name");
                        // The child count gets the counter 个 appended, so for example "5" becomes
                        // "5个".
                        String count = ToolUtils.getJson(row, "count") + "个";
                        String size = ToolUtils.formatSize(long.Parse(ToolUtils.getJson(row, "size")));
                        User_info create_user = Cache.getUser(ToolUtils.getJson(row, "create_user"));
                        String create_name = create_user.Name;
                        String create_time = Tools.convertLongTime(long.Parse(ToolUtils.getJson(row, "create_time")));
                        var filePro = new
                        {
                            name = name,
                            count = count,
                            size = size,
                            create_name = create_name,
                            create_time = create_time
                        };
                        // This uses the same indented camelCase settings as the file branch, so
                        // underscored names such as create_name are written as they are.
                        data = JsonConvert.SerializeObject(filePro, Newtonsoft.Json.Formatting.Indented, new JsonSerializerSettings { ContractResolver = new CamelCasePropertyNamesContractResolver() });
                    }
                }
                catch (Exception)
                {

                }
                // This event is raised whatever the outcome, with "0" marking a folder. On any
                // failure data is an empty string.
                FrmMain.GetInstance().cw.addCSharpToJsEventHandler("cstojs_fileProperties", new Object[] { data, "0" });
            });
            
        }
    }
}
