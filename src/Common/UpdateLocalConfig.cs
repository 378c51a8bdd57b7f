/*
 * Moves settings from an older local layout into a per-user folder and two databases, and is meant
 * to run once per upgrade. uplocalConfig first handles the user config file. If it holds no login
 * name, the file is deleted. Otherwise it is moved into a folder named after the decrypted login
 * name, and a new login config records that name. It then reads the sync XML, and for each syn
 * entry synxmlTransfer puts a row in CommonDb and projxmlTransfer copies that entry's file list
 * into PersonalDB. Each of the two stages catches and logs its own exceptions, so a failure in the
 * first stage does not stop the second.
 */
using TorreLor.Client.Util;
using TorreLor.Dapper;
using TorreLor.Model;
using TorreLor.Utils;
using System;
using System.Reflection;
using System.Text;
using System.Xml;

namespace TorreLor.Client.Common
{
    class UpdateLocalConfig
    {
        private static readonly ILogger logger = LoggerFactory.GetLogger(MethodBase.GetCurrentMethod().DeclaringType.ToString());

        /// <summary>
        /// 升级本地配置文件 2017年3月30日15:06:12 
        /// V1.5.X升级到V1.6.0 
        /// </summary>
        public static void uplocalConfig(DbBase CommonDb, DbBase PersonalDB)
        {
            //升级登录配置
            try
            {
                string configPath = Global.getPath(ConstOperation.config) + "\\" + ConstOperation.userconfig;//本地所有配置文件地址
                if (Doc.existPath(configPath))
                {
                    // The System/Config value is a JSON string, and the login name inside it is
                    // stored DES-encrypted.
                    string user_config = SysConfig.ReadValue(configPath, "System", "Config");
                    Newtonsoft.Json.Linq.JObject config_obj = ToolUtils.getJsonObj(user_config);
                    // A missing s_LoginName key becomes an empty string, so an old config with no
                    // login is simply deleted below.
                    string userName = config_obj["s_LoginName"] == null ? "" : config_obj["s_LoginName"].ToString();
                    if (userName == null || userName == "")
                    {
                        Alphaleonis.Win32.Filesystem.File.Delete(configPath);
                    }
                    else
                    {
                        string currUserName = JiaMi.DecryptDES(userName, JiaMi.KeyWin);
                        string userinfos_pasth = Global.getPath(ConstOperation.config) + "\\userInfos\\" + currUserName + "\\" + ConstOperation.userconfig;
                        // The per-user folder is created before the move so that File.Move has a
                        // target directory to move into.
                        Doc.createDir(Global.getPath(ConstOperation.config) + "\\userInfos\\" + currUserName);
                        Alphaleonis.Win32.Filesystem.File.Move(configPath, userinfos_pasth);
                        string login_config_path = Global.getPath(ConstOperation.config) + "\\" + ConstOperation.loginConfig;
                        // Create makes an empty login config file, or empties an existing one, and
                        // the using block releases the handle straight away so WriteValue can open
                        // the file.
                        using (Alphaleonis.Win32.Filesystem.File.Create(login_config_path))
                        {
                        }
                        // The new login list maps the key "0" to the decrypted user name, the same
                        // name used for the folder above.
                        Newtonsoft.Json.Linq.JObject loginInfo = new Newtonsoft.Json.Linq.JObject();
                        loginInfo.Add("0", JiaMi.DecryptDES(userName, JiaMi.KeyWin));
                        SysConfig.WriteValue(login_config_path, loginInfo.ToString(), "System", "Config");
                    }

                }

            }
            catch (Exception ex)
            {
                // This is logged and then ignored, so the sync migration below still runs even if
                // the login migration failed.
                logger.Error("[upLoginConfig]升级用户配置异常:" + ex);
            }

            //筛选同步项目升级

            try
            {
                string synConfigPath = Global.getPath(ConstOperation.config) + "\\" + ConstOperation.synconfig;
                bool sflag = Doc.existPath(synConfigPath);
                if (sflag)
                {
                    string contents = Alphaleonis.Win32.Filesystem.File.ReadAllText(synConfigPath, System.Text.Encoding.UTF8);
                    XmlDocument doc = new XmlDocument();
                    // With no resolver, external DTDs and entities named in the file are not
                    // fetched while loading.
                    doc.XmlResolver = null;
                    doc.LoadXml(contents);
                    //获取根节点
                    XmlNode nodes = doc.SelectSingleNode("syns");

                    //获取指定节点下的所有子节点    
                    XmlNodeList allNode = doc.SelectNodes("/syns/syn");
                    // If there are no syn nodes the loop is skipped, but the sync file is still
                    // deleted below.
                    if (allNode.Count > 0)
                    {
                        for (int i = 0; i < allNode.Count; i++)
                        {
                            XmlNode synConfigProj = allNode[i];
                            // A syn entry without an id or syn_path child makes SelectSingleNode
                            // return null and throws here. The outer catch then skips the
                            // remaining entries and leaves the sync file in place.
                            string key = synConfigProj.SelectSingleNode("id").InnerText;//文件标识 
                            string syn_path = synConfigProj.SelectSingleNode("syn_path").InnerText;
                            // The config row is written before the file list, and each helper
                            // catches its own errors, so one bad entry does not stop the others.
                            synxmlTransfer(synConfigProj, CommonDb);//升级筛选配置	
                            projxmlTransfer(key, syn_path, PersonalDB);//升级项目文件信息	
                        }
                    }
                    Alphaleonis.Win32.Filesystem.FileInfo fi = new Alphaleonis.Win32.Filesystem.FileInfo(synConfigPath);
                    fi.Attributes = System.IO.FileAttributes.Normal;//文件属性很重要，很多删除方法，之所以失败都是因为文件属性造成的，修改一下文件的property，删除方法修改如下，添加一行，记得加载 using System.IO; 
                    // The sync file is deleted only after every entry has been handled. If the
                    // loop throws, the file stays and a later run processes every entry again.
                    Alphaleonis.Win32.Filesystem.File.Delete(synConfigPath);

                }


            }
            catch (Exception ex)
            {
                logger.Error("[upLoginConfig]升级同步配置异常:" + ex);
            }
        }

        /// <summary>
        /// Copies the eight child texts of one syn node into a Sync_config_proj and inserts it into
        /// CommonDb. If any child is missing, the exception is logged and no row is inserted.
        /// </summary>
        public static void synxmlTransfer(XmlNode synConfigProj, DbBase CommonDb)
        {
            try
            {
                Sync_config_proj sync_config_proj_m = new Sync_config_proj();
                sync_config_proj_m.id = synConfigProj.SelectSingleNode("id").InnerText;
                sync_config_proj_m.is_syn = synConfigProj.SelectSingleNode("is_syn").InnerText;
                sync_config_proj_m.proj_name = synConfigProj.SelectSingleNode("proj_name").InnerText;
                sync_config_proj_m.user_id = synConfigProj.SelectSingleNode("user_id").InnerText;
                sync_config_proj_m.pi_id = synConfigProj.SelectSingleNode("pi_id").InnerText;
                sync_config_proj_m.proj_id = synConfigProj.SelectSingleNode("proj_id").InnerText;
                sync_config_proj_m.device_id = synConfigProj.SelectSingleNode("device_id").InnerText;
                sync_config_proj_m.syn_path = synConfigProj.SelectSingleNode("syn_path").InnerText;
                CommonDb.Insert(sync_config_proj_m);
            }
            catch (Exception ex)
            {
                logger.Error("[synxmlTransfer]升级配置异常:" + ex);
            }
        }

        /// <summary>
        /// Loads config\&lt;key&gt;.xml and inserts one Sync_file_project per fileInfo node into
        /// PersonalDB, with filePath made relative to syn_path. A missing file is skipped without
        /// error.
        /// </summary>
        public static void projxmlTransfer(string key, string syn_path, DbBase PersonalDB)
        {
            try
            {
                string fileName = key + ".xml";
                string contents = "";
                // Unlike the paths in uplocalConfig, the folder and file name are passed to
                // getPath together.
                string path = Global.getPath(ConstOperation.config + "\\" + fileName);
                if (Alphaleonis.Win32.Filesystem.File.Exists(path))
                {
                    XmlDocument doc = new XmlDocument();
                    doc.XmlResolver = null;
                    contents = Alphaleonis.Win32.Filesystem.File.ReadAllText(path, System.Text.Encoding.UTF8);
                    doc.LoadXml(contents);

                    //获取指定节点下的所有子节点  
                    XmlNodeList allNode = doc.SelectNodes("/fileInfos/fileInfo");
                    if (allNode.Count > 0)
                    {
                        for (int i = 0; i < allNode.Count; i++)
                        {
                            XmlNode alist = allNode[i];
                            Sync_file_project sync_file_project_m = new Sync_file_project();
                            sync_file_project_m.key = key;
                            sync_file_project_m.pi_id = alist.SelectSingleNode("pi_id").InnerText;
                            sync_file_project_m.proj_id = alist.SelectSingleNode("proj_id").InnerText;
                            sync_file_project_m.file_id = alist.SelectSingleNode("file_id").InnerText;
                            sync_file_project_m.parent_id = alist.SelectSingleNode("parent_id").InnerText;
                            sync_file_project_m.type = alist.SelectSingleNode("type").InnerText;
                            sync_file_project_m.name = alist.SelectSingleNode("name").InnerText;
                            // The XML path and rev values are stored in the len_path and len_rev
                            // fields.
                            sync_file_project_m.len_path = alist.SelectSingleNode("path").InnerText;
                            sync_file_project_m.len_rev = alist.SelectSingleNode("rev").InnerText;
                            sync_file_project_m.size = alist.SelectSingleNode("size").InnerText;
                            sync_file_project_m.version = alist.SelectSingleNode("version").InnerText;
                            sync_file_project_m.modify_time = alist.SelectSingleNode("modify_time").InnerText;
                            sync_file_project_m.hashcode = alist.SelectSingleNode("hashcode").InnerText;
                            string oldfilePath = alist.SelectSingleNode("filePath").InnerText;
                            // The sync root gets forward slashes to match the stored file paths.
                            // For example, syn_path "D:\Sync\P" and filePath "D:/Sync/P/doc/a.txt"
                            // give "doc/a.txt". A path that does not contain the root stays
                            // unchanged.
                            syn_path = syn_path.Replace("\\", "/");
                            string filePath = oldfilePath.Replace(syn_path + "/", "");
                            sync_file_project_m.filePath = filePath;
                            sync_file_project_m.parent_Ids = alist.SelectSingleNode("parent_Ids").InnerText;
                            PersonalDB.Insert(sync_file_project_m);
                        }
                        // Deletion happens only inside the Count > 0 branch, so a file list with
                        // no fileInfo nodes is kept.
                        Alphaleonis.Win32.Filesystem.FileInfo fi = new Alphaleonis.Win32.Filesystem.FileInfo(path);
                        fi.Attributes = System.IO.FileAttributes.Normal;//文件属性很重要，很多删除方法，之所以失败都是因为文件属性造成的，修改一下文件的property，删除方法修改如下，添加一行，记得加载 using System.IO; 
                        Alphaleonis.Win32.Filesystem.File.Delete(path);
                    }
                }


            }
            catch (Exception ex)
            {
                // On failure the XML file is not deleted, and rows already inserted for earlier
                // nodes stay in PersonalDB.
                logger.Error("[synxmlTransfer]升级配置异常:" + ex);
            }
        }



    }
}
