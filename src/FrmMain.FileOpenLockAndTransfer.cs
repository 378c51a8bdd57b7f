/*
 * Connects the browser-hosted main window to the client's document operations: downloading,
 * opening and editing, locking and unlocking, project info, uploads, versions and document links.
 * Most methods build a model object from the ids they are given and call it. They either return
 * the raw JSON string or push the result to the page through cw.addCSharpToJsEventHandler under a
 * named event. Opening a file shares the static FilePreview.ModifyFileLifeDic, keyed by file_id:
 * openFile adds the entry, and it is removed when preview is cancelled or the background worker
 * completes. getDocListByIds2 collects document details and hands them to downloadFiles, which
 * asks for a target folder and queues them in the transfer form.
 */
using AlphaFS = Alphaleonis.Win32.Filesystem ;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Text;
using System.Windows.Forms;
using TorreLor.Client.Common;
using Chromium.WebBrowser;
using Alphaleonis.Win32.Filesystem;
using TorreLor.Client.UC;
using TorreLor.Message;
using TorreLor.Client.Util;
using Newtonsoft.Json.Linq;
using TorreLor.Dapper;
using TorreLor.Utils;
using TorreLor.Client.model.fileperms;
using Newtonsoft.Json;
using Chromium.Remote;
using System.Threading.Tasks;
using TorreLor.Client.Forms;
using TorreLor.Client.Common.ProcessManager;
using Newtonsoft.Json.Linq;
using TorreLor.Utils;
using TorreLor.Client.Forms;
using System.IO;
using Chromium.Event;
using TorreLor.Dapper;
using TorreLor.Client.model.project;
using TorreLor.Client.model.fileinfo;
using TorreLor.Client.model.custemplate;
using System.Diagnostics;
using TorreLor.Client.model.filetrans;

namespace TorreLor.Client
{
    public partial class FrmMain : Form
    {
        #region 文件下载
        /// <summary>
        /// 通过文件id列表获取文档详细信息
        /// </summary>
        ///[{"pi_id": "dae4bd871060454191c7063b9bed93d0", "proj_id": "6bb5f724a87a47f48eda81a0a250d2cb", "file_id": "af4107353def4bf586a605c4eb8080f9,63faf8dfdd894b8daf8a3030cda821f6,be5e8a1db3134e5fa202d1d9d1ae77e1"}]
        public void getDocListByIds2(List<Model.File_info> list)
        {
            // Any failure in grouping, fetching or parsing ends the whole batch: it is logged and
            // nothing is downloaded.
            try
            {
                //分组,pi_id+proj_id为key,分类后进行拼接.
                Dictionary<String, Model.File_info>  distDic = new Dictionary<string, Model.File_info>();

                // Groups files by pi_id and proj_id so that each pair needs only one server call.
                // For example, ids 1 and 2 under A/B and id 3 under A/C give the key "A_B" with
                // file_id "1,2" and the key "A_C" with "3".
                foreach (Model.File_info file in list)
                {
                    // The key is pi_id, an underscore, then proj_id. The entry for each key is the
                    // first File_info seen with that key.
                    String key = file.pi_id+"_"+file.proj_id;

                    if (!distDic.ContainsKey(key))
                    {
                        distDic.Add(key,file);
                    }
                    else
                    {
                        Model.File_info file_info = distDic[key];
                        // Later files with the same key append their file_id after a comma, which
                        // builds the comma-separated list that getDocListByIds expects.
                        string f_id = file_info.file_id + "," + file.file_id;
                        file_info.file_id = f_id;
                        distDic[key]=file_info;
                    }
                }

                // 1.通过多个fileID得到一组文档的详细信息
                List<String> documentList = new List<String>();
                foreach (KeyValuePair<String, Model.File_info> pair in distDic)
                {
                    Model.File_info f = pair.Value;
                    model.fileinfo.FileInfo fileInfo = new model.fileinfo.FileInfo();
                    fileInfo.pi_id = f.pi_id;
                    fileInfo.proj_id = f.proj_id;
                    // One request per group returns a JSON array. Each element is kept as its JSON
                    // text, so documentList holds one string per document across all groups.
                    String result = fileInfo.getDocListByIds(f.file_id);
                    JArray Array = ToolUtils.getJsonArrayObj(result);
                    for (int i = 0; i < Array.Count; i++) {
                        documentList.Add(Array[i].ToString());
                    }
                }

                // 2.递归获得这些文档的FTP路径信息,并进行"文件下载"操作;
                downloadFiles(documentList.ToArray());
            }
            catch (Exception e) {
                // Only the exception is logged. The caller gets no result and the page gets no
                // event.
                logger.Error("[FileInfo]_getDocListByIds2-个人中心多文件下载:"+ e);
            }
        }
        #endregion

        #region 文件预览
        /// <summary>
        /// 文件预览
        /// </summary>
        /// <param name="modifyArgs">文件信息</param>
        public void openFile(String modifyArgs)
        {
            //Json格式转换
            JObject joFileInfo = ToolUtils.getJsonObj(modifyArgs);
            // file_id is read before any other check. Later it keys the open-in-progress marker
            // and the worker's completion cleanup.
            String file_id = joFileInfo["file_id"].ToString();

            // Stops when ShowProcessManager reports it is at its concurrency limit. No marker has
            // been added yet, so the file can be retried later.
            if (ShowProcessManager.GetInstance().IsFullAlert()) return;//系统进程最大并发提示

            model.fileinfo.FilePreview preview = new model.fileinfo.FilePreview();

            //2016.9.21补充文件重命名长度提示
            if (joFileInfo["filename"] != null)
            {
                // Filename checks run only when the JSON has a "filename" key. A name with special
                // characters is refused before anything is recorded.
                if (Doc.hasSpecialStr(joFileInfo["filename"].ToString()))
                {
                    ExAlert.GetInstance().ShowAlert(StaticOperation.GetShortFileName(joFileInfo["filename"].ToString()) + "文件名不支持特殊字符，请重命名后再操作！", this);
                    return;
                }
                else
                {
                    String file_name = joFileInfo["filename"].ToString();

                    String pi_id = joFileInfo["pi_id"].ToString();
                    String proj_id = joFileInfo["proj_id"].ToString();
                    String fileId = joFileInfo["file_id"].ToString();
                    StringBuilder sb = new StringBuilder("");
                    // host_id joins the current user id, pi_id, proj_id and file_id with
                    // FilePreview.OnlyKeyFlag. parseEditFileName uses it to derive the local path,
                    // and that path is length-checked here before the open goes on.
                    sb.Append(ConstOperation.User_Id).Append(model.fileinfo.FilePreview.OnlyKeyFlag).Append(pi_id).Append(model.fileinfo.FilePreview.OnlyKeyFlag).Append(proj_id).Append(model.fileinfo.FilePreview.OnlyKeyFlag).Append(fileId);
                    string host_id = sb.ToString();
                    string remotePath = preview.parseEditFileName(host_id, file_name);   //截取文件路径以写入SqLite

                    if (ToolUtils.IsPathTooLong(remotePath))
                    {
                        ExAlert.GetInstance().ShowAlert("路径名或文件名长度大于系统限制,请选择其它路径", GetInstance());
                        return;
                    }
                }
            }

            // A first open stores an empty string as the marker. A repeat request for the same
            // file_id goes to the else branch and never reaches YourChoise.
            if (!model.fileinfo.FilePreview.ModifyFileLifeDic.ContainsKey(file_id))
            {
                model.fileinfo.FilePreview.ModifyFileLifeDic.Add(file_id, "");  // 添加到字典中，标识该附件正在 打开...
            }
            else
            {   // 大文件另存为后打开文件显示的逻辑bug
                // 如果此文档被打开过，还未保存除本地关闭，再次打开
                string localPath = model.fileinfo.FilePreview.ModifyFileLifeDic[file_id].ToString();
                // An empty marker means the first open of this file has not finished yet, so the
                // repeat request is dropped without any message.
                if (localPath == null || localPath.Length == 0)
                {
                    return;
                }
                else
                {

                    try
                    {
                        // A non-empty marker is read as a string array whose element 5 is the
                        // local path of the copy already on disk.
                        String[] temp = (String[])model.fileinfo.FilePreview.ModifyFileLifeDic[file_id];
                        String path = temp[5];    //localPath
                        #region 修改问题：工单20170216163040664, 问题：批注文件解锁之后，重新打开，显示为未锁定状态
                        System.IO.FileInfo file = new System.IO.FileInfo(path);
                        // The two lists decide how the local copy is reopened. Only ".txt" goes to
                        // the internal editor, and the office and markup-like extensions go to the
                        // external program.
                        String[] offices = new string[] { ".docm", ".docx", ".doc", ".html", ".mht", ".rtf", ".wps", ".xml", ".pdf", ".xps" ,".wtf"};
                        String[] txts = new string[] { ".txt" };

                        // Extensions are compared in lower case, so ".DOCX" matches ".docx".
                        String extLower = file.Extension.ToLower();
                        int offices_index = Array.IndexOf(offices, extLower);
                        int txt_index = Array.IndexOf(txts,extLower);
                        // 2016.9.10 txt可编辑打开问题 （防止加多个判断条件，只做都不等-1的判断）
                        if (txt_index != -1 && offices_index == -1)
                        {
                            // A text file reopens in an FrmTxtModify window, which is still
                            // subject to that method's window limit.
                            openTxtFile(file.ToString(), joFileInfo);
                        }
                        else if (offices_index != -1 && txt_index == -1)
                        {
                            Boolean isOffice = ToolUtils.isOfficeFile(extLower);
                            // When Doc.canLockLocalFile returns false, the local copy is started
                            // with its associated program. When it returns true, the user is
                            // warned that the file is being edited and nothing opens.
                            Boolean isLock = Doc.canLockLocalFile(path);
                            if (!isLock)
                            {
                                try
                                {
                                    // Errors from Process.Start, such as a missing file
                                    // association, are ignored.
                                    System.Diagnostics.Process.Start(file.FullName);
                                }
                                catch { }
                            }
                            else
                            {
                                FrmAlert.ShowWarning("您正在编辑此文件！");
                                return;
                            }
                        }
                        else
                        {
                            // Any extension outside both lists gets the same "being edited"
                            // warning.
                            FrmAlert.ShowWarning("您正在编辑此文件！");
                        }

                        #endregion
                    }
                    catch (Exception e)
                    {
                    }
                    // The repeat-open branch always returns here, so it never starts another
                    // background worker.
                    return;
                }
            }

            //权限文件id/此文档所属id/当前登录用户权限
            joFileInfo.Add("userId", main_userId);
            // userId is added to the JSON before it is re-serialized, so YourChoise and the
            // background worker both see it.
            modifyArgs = joFileInfo.ToString();//long

            #region 修改代码 20140927
            preview.PersonalDB = PersonalDB;
            // YourChoise decides how to continue. Abort does nothing more, Cancel removes the
            // marker so the file can be opened again, and any other result goes to the background
            // worker.
            DialogResult result = preview.YourChoise(modifyArgs);
            if (result == DialogResult.Abort)
            {
                // 乱码了不做任何处理
            }
            else if (result == DialogResult.Cancel)  //永远不会关闭的操作
            {
                // 取消文件加密预览，还原变量
                if (model.fileinfo.FilePreview.ModifyFileLifeDic.ContainsKey(file_id))
                {
                    // Removing the entry undoes the marker added above, so a later openFile is
                    // treated as a first open.
                    model.fileinfo.FilePreview.ModifyFileLifeDic.Remove(file_id);
                }
            }
            else
            {
                // The worker receives the dialog result and the augmented JSON as a two-element
                // array, which modifybw_DoWork unpacks by index.
                object[] para = new object[] { result, modifyArgs };
                // The worker runs preview.openFile off the UI thread. When it is created on the UI
                // thread, BackgroundWorker raises ProgressChanged and RunWorkerCompleted back on
                // that thread, where cw can be called.
                BackgroundWorker modifybw = new BackgroundWorker()
                {
                    WorkerReportsProgress = true,
                    WorkerSupportsCancellation = true
                };
                modifybw.DoWork += new DoWorkEventHandler(modifybw_DoWork);
                modifybw.ProgressChanged += new ProgressChangedEventHandler(modifybw_ProgressChanged);
                modifybw.RunWorkerCompleted += new RunWorkerCompletedEventHandler(modifybw_RunWorkerCompleted);
                modifybw.RunWorkerAsync(para);
            }
            #endregion
        }

        /// <summary>
        /// 打开可编辑的txt文件
        /// </summary>
        /// <param name="joFileInfo"></param>
        public void openTxtFile(String localPath,JObject joFileInfo)
        {
            #region  内存限制在10个文件有效
            // Below openFrmTxtModifyMaxSize a window may open. At or above it the request is
            // ignored without a message.
            if (ConstOperation.openFrmTxtModifyNowSize < ConstOperation.openFrmTxtModifyMaxSize)
            {
                // openFrmTxtModify maps local paths to an "is open" flag, and a path not in the
                // map counts as not open.
                bool isOpened = ConstOperation.openFrmTxtModify.ContainsKey(localPath) ? ConstOperation.openFrmTxtModify[localPath] : false;
                if (isOpened)
                {
                    ExAlert.GetInstance().ShowAlert("该文件已被打开!", GetInstance());
                }
                else
                {
                    FrmTxtModify frmTxt = new FrmTxtModify();
                    frmTxt.fileName = localPath;
                    frmTxt.joFileInfo = joFileInfo;
                    frmTxt.transmitFileOpen();
                    frmTxt.Show();
                    // The shared counter goes up once for each editor window shown here, and it is
                    // what the limit check above compares.
                    ConstOperation.openFrmTxtModifyNowSize++;
                }
            }
            #endregion
        }
        

        #endregion

        #region 加密文件后台操作相关方法
        /// <summary>
        /// Runs on the worker thread. It receives the array built in openFile: element 0 is the
        /// DialogResult and element 1 is the JSON arguments.
        /// </summary>
        private void modifybw_DoWork(object sender, DoWorkEventArgs e)
        {
            BackgroundWorker worker = (BackgroundWorker)sender;
            object[] para = (object[])e.Argument;
            DialogResult result = (DialogResult)para[0];
            string modifyArgs = para[1].ToString();

            // With no arguments it only reports an empty state at 100 percent, and e.Result is
            // left unset.
            if (modifyArgs == null || modifyArgs.Length == 0)
            {
                worker.ReportProgress(100, "");
            }
            else
            {
                #region 修改代码 20140927
                model.fileinfo.FilePreview preview = new model.fileinfo.FilePreview();
                // A fresh FilePreview gets both databases, because this runs apart from the
                // instance used by openFile.
                preview.CommonDB = CommonDB;
                preview.PersonalDB = PersonalDB;
                string remotePath = Tools.getJson(modifyArgs, "file_id");//remoteFile
                // e.Result holds the file_id (read from "file_id", not a path) and is set before
                // openFile is attempted. RunWorkerCompleted can then remove that id's marker even
                // when opening fails.
                e.Result = remotePath; //

                string localPath;
                try
                {
                    // The actual download, decryption or open happens here and returns the local
                    // path.
                    localPath = preview.openFile(modifyArgs, result);
                }
                catch (Exception ex)
                {
                    logger.Error("[FilePreview]_modifybw_DoWork:" + ex);
                    // On failure the error is logged and no progress is reported, so the page gets
                    // no cstojs_Updatefile for this attempt.
                    return;
                }
                // The local path goes out as progress 10, which modifybw_ProgressChanged forwards
                // to the page.
                worker.ReportProgress(10, localPath); //显示修改中状态
                #endregion
            }
        }

        private void modifybw_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            // UserState is either the local path or the empty string from the no-arguments branch.
            string modifyArgs = e.UserState.ToString();
            cw.addCSharpToJsEventHandler("cstojs_Updatefile", new object[] { modifyArgs });
        }

        /// <summary>
        /// Removes the file_id marker once the worker ends, so the same file can be opened again.
        /// Any exception raised here is swallowed.
        /// </summary>
        private void modifybw_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            try
            {
                BackgroundWorker modifybw = (BackgroundWorker)sender;

                string file_id = e.Result.ToString();

                if (model.fileinfo.FilePreview.ModifyFileLifeDic.ContainsKey(file_id))
                {
                    model.fileinfo.FilePreview.ModifyFileLifeDic.Remove(file_id);
                }
            }
            catch (Exception)
            {
            }
        }
        #endregion

        #region 判断文件是否锁定
        /// <summary>
        /// 判断文件是否锁定
        /// </summary>
        /// <param name="pi_id"></param>
        /// <param name="file_ids"></param>
        /// <returns></returns>
        public string getFileIsLock(string pi_id, string file_ids)
        {
            model.fileinfo.FileLock filelock = new model.fileinfo.FileLock();
            string isLockMsg = "";
            string serverCode = "";
            // An empty string skips all queries and returns "".
            if (file_ids != "" && file_ids.Length > 0)
            {
                // Ids are queried one by one in list order. The first raw response with status 200
                // is returned and the rest are not queried. For example, with "a,b,c" where b
                // answers 200, b's message is returned and c is never asked.
                string[] fileId = file_ids.Split(',');
                for (int i = 0; i < fileId.Length; i++)
                {
                    string msg = filelock.isFileLock(pi_id, fileId[i]);
                    serverCode = ToolUtils.getJson(msg, ConstOperation.KeyOfStatus);
                    //code有4种状态,201,202,500,200
                    //用户1锁定的,用户2什么时候解锁了 ,用户1再打开,显示:当前文件未锁定(用户1没锁定)
                    if (ServerResultStatus.S200.Equals(serverCode))
                    {
                        isLockMsg = msg;
                        break;
                    }
                }
            }
            // Returns "" when no id answered 200, so callers cannot tell "not locked" from a
            // failed request.
            return isLockMsg;
           
        }
        #endregion

        #region 项目,文件夹和文件属性
        public void GetProjInfoWithPerm(String pi_id, String proj_id, String user_id)
        {
            // The static PersonalDB is set right before the static query that uses it.
            model.project.ProjectParameter.PersonalDB = PersonalDB;
            string result = model.project.ProjectParameter.GetProjectInfoWithPerm(pi_id, proj_id, user_id);

            string pi_name = "";
            string proj_user = "";//项目创建人
            string proj_name ="";
            string logo = "";
            string proj_temp_name = "";

            // If the project item or project is missing from Common.Cache, the method returns
            // without sending any event to the page.
            Model.ExProjItemInfo pi = Common.Cache.getProjItem(pi_id);
            if (pi != null)
            {
                pi_name = pi.pi_name;
            }
            else
            {
                return;
            }

            Model.Project_info project = Common.Cache.getProject(pi_id,proj_id);
            if (project != null)
            {
                proj_name = project.proj_name;
            }
            else
            {
                return;
            }

            // An empty server result skips logo, creator and template lookup. The event is still
            // sent, with those values left empty.
            if (!result.Equals(""))
            {
                string datas = ToolUtils.getJson(result, ConstOperation.KeyOfDatas);
                logo = ToolUtils.getJson(datas, "logo");
                // The raw logo value from the server goes through Global.initUserProjItemImage
                // before it is sent to the page.
                logo = Global.initUserProjItemImage(logo);
                string creator_id = ToolUtils.getJson(datas, "user_id");
                // A creator id that is not in the user cache ends the method with no event, even
                // though the project data was found.
                Model.User_info user = Common.Cache.getUser(creator_id);
                if (user != null)
                {
                    proj_user = user.Name;
                }
                else
                {
                    return;
                }
                // The template name is filled in only when proj_temp_type is non-empty and
                // Common.Cache knows it. Otherwise it stays "".
                string tempKey = ToolUtils.getJson(datas, "proj_temp_type");
                if (!"".Equals(tempKey))
                {
                    Model.Sys_template st = Common.Cache.getSysTemplate(tempKey);
                    if (st != null)
                    {
                        proj_temp_name = st.name;
                    }
                }
            }
            // The page gets the raw server JSON along with the resolved names. The last argument
            // comes from SysTemplatePara.checkSysTemplateHasUpdate for this project.
            this.cw.addCSharpToJsEventHandler("cstojs_SetProjToFileTab", new object[] { proj_id, result, 
                pi_name, proj_name, proj_user, logo, proj_temp_name, SysTemplatePara.checkSysTemplateHasUpdate(pi_id,proj_id,PersonalDB)});
        }
      

        /// <summary>
        /// 预览文件
        /// </summary>
        /// <param name="pi_id"></param>
        /// <param name="proj_id"></param>
        /// <param name="file_id"></param>
        /// <param name="version"></param>
        /// <param name="parent_id"></param>
        public void previewFiles(string pi_id, string proj_id, string file_id, string version, string rev, string parent_id, bool isLockOpen = false)
        {
            // Stops when ShowProcessManager reports it is at its concurrency limit.
            if (ShowProcessManager.GetInstance().IsFullAlert()) return;//系统进程最大并发提示

            model.fileinfo.FilePreview p = new model.fileinfo.FilePreview();
            // FilePreview.previewFiles is called with two empty strings and a final false after
            // isLockOpen. Its string result is forwarded unchanged as cstojs_Updatefile.
            string result = p.previewFiles(pi_id, proj_id, file_id, version, rev, parent_id,"","", isLockOpen, false);
            this.cw.addCSharpToJsEventHandler("cstojs_Updatefile", new object[] { result });
        }


        /// <summary>
        /// 上传新版本
        /// </summary>
        /// <param name="pi_id"></param>
        /// <param name="proj_id"></param>
        /// <param name="file_id"></param>
        /// <param name="parent_id"></param>
        public void uploadVersion(string pi_id, string proj_id, string file_id, string parent_id)
        {
            // The check uses the current ConstOperation.User_Id, not a caller-supplied user.
            string perms = getFilePerms(pi_id, proj_id, file_id, ConstOperation.User_Id, parent_id);//文件树上存着组织其它人的操作权限
            string modify = Tools.getJson(perms, "modify");
            // Only the exact string "true" in the "modify" field allows the upload.
            if (modify == "true")
            {
                FrmFileversionForm form = new FrmFileversionForm();
                form.uploadNewVersion(pi_id, proj_id, file_id, false);
            }
            else
            {
                // The alert is queued with BeginInvoke, so it is shown on the UI thread and this
                // method does not wait for it.
                this.BeginInvoke((MethodInvoker)delegate()
                {
                    ExAlert.GetInstance().ShowAlert("您没有权限!", this);
                });
            }
        }
        /// <summary>
        /// 删除临时文件时，通知前台，将打开文件夹按钮置灰
        /// </summary>
        /// <param name="result"></param>
        public void toUpLockingFile(string result)
        {
            // Forwards result unchanged as the cstojs_ToUpLockingFile page event.
            this.cw.addCSharpToJsEventHandler("cstojs_ToUpLockingFile", new object[] { result });
        }

        /// <summary>
        /// 文件是否重名
        /// </summary>
        /// <param name="pi_id"></param>
        /// <param name="proj_id"></param>
        /// <param name="parent_id"></param>
        /// <param name="name"></param>
        /// <param name="type"></param>
        /// <returns></returns>
        public string existPath(string pi_id, string proj_id, string parent_id,string name,string type)
        {
            // The check is scoped by pi_id, proj_id and parent_id, and the server's JSON string is
            // returned unchanged.
            model.fileinfo.FileFuncInfo p = new model.fileinfo.FileFuncInfo();
            p.pi_id = pi_id;
            p.proj_id = proj_id;
            p.parent_id = parent_id;
            string result = p.existPath(name,type);
            return result;
        }
        /// <summary>
        /// 文件是否重名(重命名用)
        /// </summary>
        /// <param name="pi_id"></param>
        /// <param name="proj_id"></param>
        /// <param name="parent_id"></param>
        /// <param name="name"></param>
        /// <param name="type"></param>
        /// <returns></returns>
        public string reName_existPath(string pi_id, string proj_id, string parent_id, string name, string type)
        {
            // Same scoping as existPath, but it calls the rename variant of the check.
            model.fileinfo.FileFuncInfo p = new model.fileinfo.FileFuncInfo();
            p.pi_id = pi_id;
            p.proj_id = proj_id;
            p.parent_id = parent_id;
            string result = p.reName_existPath(name, type);
            return result;
        }
        /// <summary>
        /// 新建文件夹
        /// </summary>
        /// <param name="pi_id"></param>
        /// <param name="proj_id"></param>
        /// <param name="parent_id"></param>
        /// <param name="name"></param>
        /// <param name="user_id"></param>
        /// <param name="create_time"></param>
        /// <returns></returns>
        public string createDir(string pi_id, string proj_id, string parent_id, string name, string user_id, string create_time)
        {
            // Creates the folder under parent_id and returns FileFuncInfo's string result
            // unchanged.
            model.fileinfo.FileFuncInfo f = new model.fileinfo.FileFuncInfo();
            f.pi_id = pi_id;
            f.proj_id = proj_id;
            f.parent_id = parent_id;
            return f.createDir( name, user_id, create_time);
        }
        /// <summary>
        /// 新建office文件
        /// </summary>
        /// <param name="pi_id"></param>
        /// <param name="proj_id"></param>
        /// <param name="parent_id"></param>
        /// <param name="name"></param>
        /// <param name="user_id"></param>
        /// <param name="create_time"></param>
        /// <param name="doc_type"></param>
        /// <returns></returns>
        public string createOfficeFile(string pi_id, string proj_id, string parent_id, string name, string user_id, string create_time,string doc_type)
        {
            // Like createDir, but with doc_type passed on to createOfficeFile.
            model.fileinfo.FileFuncInfo f = new model.fileinfo.FileFuncInfo();
            f.pi_id = pi_id;
            f.proj_id = proj_id;
            f.parent_id = parent_id;
            return f.createOfficeFile(name, user_id, create_time,doc_type);
        }
        /// <summary>
        /// 文件属性
        /// </summary>
        /// <param name="file_id"></param>
        /// <param name="pi_id"></param>
        /// <param name="filePath"></param>
        /// <param name="proj_id"></param>
        [Obsolete]
        public void docProperties(string file_id, string pi_id, string filePath,string proj_id)
        {
            // Passes the arguments straight to the static FileProperties.DocProperties.
            model.fileinfo.FileProperties.DocProperties(file_id, pi_id, filePath, proj_id);
        }
        /// <summary>
        /// 文件夹属性
        /// </summary>
        /// <param name="file_id"></param>
        /// <param name="pi_id"></param>
        [Obsolete]
        public void dirProperties(string file_id, string pi_id)
        {
            // Passes the arguments straight to the static FileProperties.DirProperties.
            model.fileinfo.FileProperties.DirProperties(file_id, pi_id);
        }
        /// <summary>
        /// 文件是否被锁定
        /// </summary>
        /// <param name="pi_id"></param>
        /// <param name="file_id"></param>
        /// <returns></returns>
        public string isFileLock(string pi_id, string file_id)
        {
            // Returns the raw lock-status JSON for a single file. getFileIsLock calls the same
            // FileLock method once for each id in a list.
            model.fileinfo.FileLock f = new model.fileinfo.FileLock();
            return f.isFileLock(pi_id, file_id);
        }

        /// <summary>
        /// 锁定文档
        /// </summary>
        /// <param name="pi_id"></param>
        /// <param name="proj_id"></param>
        /// <param name="file_id"></param>
        /// <param name="user_id"></param>
        /// <returns></returns>
        public string lockDoc(string pi_id,string proj_id,string file_id, string user_id)
        {
            model.fileinfo.FileLock f = new model.fileinfo.FileLock();
            // The lock is requested with FileInfoPara.HANDLELOCK as its type.
            string result = f.lockDoc(pi_id, proj_id, file_id, user_id, model.fileinfo.FileInfoPara.HANDLELOCK);
            return result;
        }

        /// <summary>
        /// 解文档锁
        /// </summary>
        /// <param name="pi_id"></param>
        /// <param name="proj_id"></param>
        /// <param name="file_id"></param>
        /// <param name="user_id"></param>
        /// <returns></returns>
        public string unLockDoc(string pi_id, string proj_id, string file_id, string user_id)
        {
            try
            {
                model.fileinfo.FileLock filelock = new model.fileinfo.FileLock();
                model.fileperms.FilePermsManage fp = new model.fileperms.FilePermsManage();
                string unlcokRet = "";

                // The current lock owner is read first, so only the locking user can release the
                // lock.
                string isLockMsg = filelock.getFileLockInfo(pi_id, proj_id, file_id, user_id);
                string isSuccess = ToolUtils.getJson(isLockMsg, ConstOperation.KeyOfCode);
                string serverCode = ToolUtils.getJson(isLockMsg, ConstOperation.KeyOfStatus);
                // A "false" code or status 201 means there is nothing to unlock. The user is told
                // it is already unlocked and "true" is returned.
                if (isSuccess == "false" || serverCode == ServerResultStatus.S201)
                {
                    ExAlert.GetInstance().ShowAlert("该文件已经解锁!", this);
                    return "true";
                }
                // Only status 200 leads to an unlock attempt. Any other status falls through to
                // the final "false" without an alert.
                if (serverCode == ServerResultStatus.S200)
                {
                    string datas = ToolUtils.getJson(isLockMsg, ConstOperation.KeyOfDatas);
                    string account = ToolUtils.getJson(datas, "user_id");
                    // The lock owner's user_id must exactly equal the caller's user_id.
                    if (account == user_id)
                    {
                        unlcokRet = filelock.unLockDoc(pi_id, proj_id, file_id, user_id);
                        // Success is judged only by the code field of the unlock response being
                        // "true".
                        if ("true".Equals(ToolUtils.getJson(unlcokRet, ConstOperation.KeyOfCode)))
                        {
                            return "true";
                        }
                        else
                        {
                            ExAlert.GetInstance().ShowAlert("解锁失败!", this);
                            return "false";
                        }
                    }
                    else
                    {
                        ExAlert.GetInstance().ShowAlert("您不是锁定者，不能解锁!", this);
                        return "false";
                    }
                }
            }
            catch (Exception e)
            {
                // Exceptions are logged and the method returns "false" below.
                logger.Error(e);
            }
            return "false";
        }

        /// <summary>
        /// 解文档锁（个人中心）
        /// </summary>
        /// <param name="pi_id"></param>
        /// <param name="proj_id"></param>
        /// <param name="file_id"></param>
        /// <param name="user_id"></param>
        /// <returns></returns>
        public string unLockDocs(string pi_id, string proj_id, string file_id, string user_id)
        {
            try
            {
                model.fileinfo.FileLock filelock = new model.fileinfo.FileLock();
                // getFileLockInfos returns an array of lock entries, one or more, instead of the
                // single owner read in unLockDoc.
                string isLockMsg = filelock.getFileLockInfos(pi_id, proj_id, file_id, user_id);
                string isSuccess = ToolUtils.getJson(isLockMsg, ConstOperation.KeyOfCode);
                string serverCode = ToolUtils.getJson(isLockMsg, ConstOperation.KeyOfStatus);

                string unlcokRet = "";

                if (isSuccess == "false" || serverCode == ServerResultStatus.S201)
                {
                    ExAlert.GetInstance().ShowAlert("该文件已经解锁！", this);
                    return "true";
                }
                if (serverCode == ServerResultStatus.S200)
                {
                    string datas = ToolUtils.getJson(isLockMsg, ConstOperation.KeyOfDatas);
                    JArray jarr = ToolUtils.getJsonArrayObj(datas);
                    bool isSuperAdmin = true;
                    // Every entry must belong to user_id. One entry from another user is enough to
                    // refuse. For example, owners [u1, u1] with caller u1 unlock, while [u1, u2]
                    // are refused. An empty array leaves the flag true.
                    for (int i = 0; i < jarr.Count; i++)
                    {
                        string account = ToolUtils.getJson(jarr[i].ToString(), "user_id");
                        if (!user_id.Equals(account))
                        {
                            isSuperAdmin = false; break;
                        }
                    }
                    if (isSuperAdmin)
                    {
                        // A single unLockDoc call with the given file_id releases the lock once
                        // the ownership check passes.
                        unlcokRet = filelock.unLockDoc(pi_id, proj_id, file_id, user_id);
                        if ("true".Equals(ToolUtils.getJson(unlcokRet, ConstOperation.KeyOfCode)))
                            return "true";
                        else
                        {
                            ExAlert.GetInstance().ShowAlert("解锁失败！", this);
                            return "false";
                        }
                    }
                    else
                    {
                        ExAlert.GetInstance().ShowAlert("您不是锁定者，不能解锁！", this);
                        return "false";
                    }
                }
            }
            catch (Exception e)
            {
                logger.Error(e);
            }
            return "false";
        }

        /// <summary>
        /// One row of the operation log. It is serialized with camel-case names, so the page
        /// receives date, time, name and content.
        /// </summary>
        private class OperateLogContext 
        {
            public string Date { set; get; }
            public string Time { set; get; }
            public string Name { set; get; }
            public string Content { set; get; }
        }

        /// <summary>
        /// 文档关联操作
        /// </summary>
        /// <param name="pi_id"></param>
        /// <param name="proj_id"></param>
        /// <param name="file_id"></param>
        /// <returns></returns>
        [Obsolete]
        public string docOperationLog(string pi_id, string proj_id, string file_id)
        {
            // Starts the asynchronous lookup and returns "" at once. The log itself arrives later
            // as the cstojs_operateLog event.
            OperationLogShow(pi_id, proj_id, file_id);
            return "";
        }

        [Obsolete]
        public void OperationLogShow(string pi_id, string proj_id, string file_id)
        {
            // Runs on the thread pool, so the server call does not block the caller.
            Task.Factory.StartNew(() =>
            {
               string result = string.Empty;

               List<OperateLogContext> result0 = new List<OperateLogContext>();

               try
               {
                   // Request parameters are name/value pairs in a two-dimensional array. The file
                   // id is sent as operaobj_id.
                   string[,] para = new string[,] { { "pi_id", pi_id }, { "proj_id", proj_id }, { "operaobj_id", file_id } };
                   string res = ServerOperation.doingMethod(FileInfoPara.LogModel, FileInfoPara.getOperationLog, para);
                   string datas = ToolUtils.getJson(res, ConstOperation.KeyOfDatas);
                   if (!string.IsNullOrEmpty(datas))
                   {
                       var jarr = JArray.Parse(datas);
                       for (var i = 0; i < jarr.Count; i++)
                       {
                           // opera_time is a long that Tools.ConvertLongToDateTime converts. It is
                           // then split into a "yyyy/MM/dd" date and an "HH:mm:ss" time.
                           var dt = Tools.ConvertLongToDateTime(long.Parse(jarr[i]["opera_time"].ToString()));
                           var date = dt.Date.ToString("yyyy/MM/dd");
                           var time = dt.ToString("HH:mm:ss");

                           var user_id = jarr[i]["user_id"].ToString();
                           // Each entry's user_id is resolved to a display name through
                           // Common.Cache.
                           Model.User_info user = Common.Cache.getUser(user_id);
                           string userName = user.Name;
                           var content = jarr[i]["content"].ToString();

                           var rr = new OperateLogContext { Date = date, Time = time, Name = userName, Content = content };
                           result0.Add(rr);
                       }

                       // result stays "" when datas is empty or any entry fails, because one
                       // exception abandons the whole list.
                       result = JsonConvert.SerializeObject(result0, Newtonsoft.Json.Formatting.Indented, new JsonSerializerSettings() { ContractResolver = new Newtonsoft.Json.Serialization.CamelCasePropertyNamesContractResolver() });
                   }
               }
               catch (Exception ex)
               {
                   logger.Error("OperationLogShow:"+ex.Message);
               }

               // The event is always sent, with "" on failure. It is sent from the pool thread
               // through the FrmMain singleton.
               FrmMain.GetInstance().cw.addCSharpToJsEventHandler("cstojs_operateLog", new object[] { result });
            });
        }

        #endregion


        #region 文档上传
        /// <summary>
        /// 文件上传上传
        /// </summary>
        public void uploadDoc(string fileId, string type, string pi_id, string proj_id)
        {
            // TransmissionService is a shared singleton. These fields have to be set before
            // uploadDoc reads them, and they stay set for later calls.
            model.filetrans.TransmissionService trans = model.filetrans.TransmissionService.GetInstance();
            trans.upload_parent_id = fileId;//上传的父节点id  
            trans.upload_type = type;//上传类型folder/file
            trans.upload_pi_id = pi_id;
            trans.upload_proj_id = proj_id;

            //rd服务器支持批量
            trans.uploadDoc();
            return;
        }
        #endregion

        #region 文件夹上传
        /// <summary>
        /// Same setup as uploadDoc on the shared singleton, but it ends with uploadDir.
        /// </summary>
        public void uploadDir(string fileId,string type,string pi_id,string proj_id)
        {
            model.filetrans.TransmissionService trans = model.filetrans.TransmissionService.GetInstance();
            trans.upload_parent_id = fileId;//上传的父节点id  
            trans.upload_type = type;//上传类型folder/file
            trans.upload_pi_id = pi_id;
            trans.upload_proj_id = proj_id;

            trans.uploadDir();
            return;
        }
        #endregion
        #region 文件下载
        /// <summary>
        /// 批量下载
        /// </summary>
        public void downloadFiles(string[] downFiles)
        {
            try
            {
                // An empty array shows a prompt and stops. Other failures are caught and logged
                // below.
                if (downFiles.Length == 0)
                {
                    ExAlert.GetInstance().ShowAlert("请选择文件 !", this);
                    return;
                }
                // The folder dialog runs inside ActionDialog. Cancelling it or choosing no path
                // queues nothing.
                this.ActionDialog(() =>
                {
                    DialogResult result = folder_downfile.ShowDialog();
                    if (result == DialogResult.Cancel)
                    {        
                        return;
                    }

                    string s_FoldPath = folder_downfile.SelectedPath.ToString();
                    if (s_FoldPath == null || s_FoldPath.Length == 0)
                    {
                        return;//2016.9.18修复文件夹下载没有保存路径仍可下载问题
                    }
                    // The transfer window is a single shared instance. It gets the current user,
                    // is brought to the front, and then receives the documents and the chosen
                    // folder.
                    FrmNewTransForm ftf = FrmNewTransForm.GetInstance_Trans();
                    ftf.glo_user_id = main_userId;     //保存当前使用用户
                    ftf.Show();
                    ftf.BringToFront();
                    ftf.appendDownFiles(downFiles, s_FoldPath);

                }, "浏览文件夹", true);
            }
            catch (Exception e)
            {
                logger.Error(e);
            }
        }

        /// <summary>
        /// Downloads document-link files one by one to a chosen folder, reporting progress to the
        /// page for each conn_id.
        /// </summary>
        public void downloadFile(object[] downFiles)
        {
            #region 代码回退
            try
            {
                string filePath = "";
                // The dialog's result is not checked. Only an empty SelectedPath stops the method.
                folder_downfile.ShowDialog();
                string s_FoldPath = folder_downfile.SelectedPath.ToString();

                if (s_FoldPath == null || s_FoldPath.Length == 0)
                {
                    return;//2016.9.18修复文件夹下载没有保存路径仍可下载问题
                }
                // The per-file loop runs on the thread pool, so the dialog call returns at once.
                Task.Factory.StartNew(() =>
                {
                    for (int i = 0; i < downFiles.Length; i++)
                    {
                        // Each element is serialized, then single quotes become double quotes and
                        // the outer quotes are trimmed. For example, the string {'name':'a.txt'}
                        // serializes as "{'name':'a.txt'}" and ends up as {"name":"a.txt"}.
                        string jsonFile = JsonConvert.SerializeObject(downFiles[i]);
                        jsonFile = jsonFile.Replace("'", "\"");
                        jsonFile=jsonFile.TrimStart('"').TrimEnd('"');
                        //取文件名称
                        String fileName = GetLeafFileName(ToolUtils.getJson(jsonFile, "name"));
                        String pi_id = ToolUtils.getJson(jsonFile, "pi_id");
                        //rd服务器人后台没有返回path
                        //alphaftp服务器返回cnas_id
                        String FTPPath = ToolUtils.getJson(jsonFile, "path");
                        String version = ToolUtils.getJson(jsonFile, "version");
                        String size = ToolUtils.getJson(jsonFile, "size");

                        // On a name clash, every existing full path in the folder is joined into
                        // one string, and candidates name(1).ext, name(2).ext and so on are tried.
                        // For example, with a.txt and a(1).txt present, a(1).txt is found and
                        // a(2).txt is chosen.
                        if (Doc.existPath(s_FoldPath + "\\" + fileName))
                        {
                            String[] existsArr = AlphaFS.Directory.GetFiles(s_FoldPath);
                            String concatFileName = "";
                            for (int j = 0; j < existsArr.Length; j++)
                            {
                                concatFileName += existsArr[j];
                            }
                            // A name without a dot gets no extension, so "readme" becomes
                            // "readme(1)".
                            int dotIndex = fileName.LastIndexOf(".");
                            String name = dotIndex < 0 ? fileName : fileName.Substring(0, dotIndex);
                            String exentsion = dotIndex < 0 ? "" : "." + fileName.Substring(dotIndex + 1);
                            for (int j = 0; j < existsArr.Length; j++)
                            {
                                fileName = name + "(" + (j + 1) + ")" + exentsion;
                                if (concatFileName.IndexOf(fileName) < 0)
                                {
                                    break;
                                }
                            }
                        }
                        filePath = s_FoldPath + "\\" + fileName;

                        // conn_id identifies the file in both progress events.
                        String file_id = ToolUtils.getJson(jsonFile, "conn_id");


                        // Each file gets its own ShowProcess. The model carries the server path,
                        // the version as rev, the local target path and the size.
                        ShowProcessModel processModel = new ShowProcessModel()
                        {
                            pi_id = pi_id,
                            path = FTPPath,
                            rev = version,
                            filePath = filePath,
                            size = size,
                            OperateType = OperateType.DownLoadConnFile
                        };

                        //指定新线程进行修改文件
                        ShowProcess process = new ShowProcess(processModel);
                        try
                        {
                            //注册回调方法(从后台线程报告进度到前台线程)
                            //-------------------------------------------------
                            // 进度条回调函数
                            process.onReportInfo += (ShowProcessResult res) => {
                                 GetInstance().cw.addCSharpToJsEventHandler("cstojs_showprocess",
                                    new object[] { file_id, "downloadConnFile", res.Message, res.Progress.ToString() });

                                if (res.IsCompleted)
                                {   //完成后回调
                                    GetInstance().cw.addCSharpToJsEventHandler("cstojs_processcomplete", new object[] { file_id });
                                }
                            };

                            //启动线程
                            if (ShowProcessManager.GetInstance().IsFullAlert()) return;//系统进程最大并发提示
                            
                            // The process starts only after the callback is registered, so no
                            // early progress report is missed.
                            process.Start();
                        }
                        catch(Exception e)
                        {
                            logger.Error("[previewFiles]_downloadFile ：" + e);
                        }
                    }
                });
            }
            catch (Exception e)
            {
                logger.Error(e);
            }
            #endregion
        }

        /// <summary>
        /// Keeps only the last path segment of a name taken from server JSON. For example,
        /// "a/b\\c.doc" gives "c.doc", and "C:.." gives "" because a leaf of only dots or spaces is
        /// rejected. A null or empty name is returned unchanged.
        /// </summary>
        private static string GetLeafFileName(string name)
        {
            if (string.IsNullOrEmpty(name)) return name;
            int sepIndex = name.LastIndexOfAny(new char[] { '\\', '/', ':' });
            string leaf = sepIndex < 0 ? name : name.Substring(sepIndex + 1);
            if (leaf.Trim().Trim('.').Length == 0) return "";
            return leaf;
        }
        #endregion

        #region 文档版本更新
        /// <summary>
        /// 版本更新
        /// </summary>
        public void doVersion(String pi_id, String file_id, String proj_id, String permsstr, String allUserInfoObj,String doc_type)
        {
            // FrmFileversionForm.user_id, pi_id, file_id, proj_id and verdoc_type are static, so
            // they are shared by every instance. permsstr and allUserInfoObj are per instance.
            // ShowDialog keeps the form modal.
            this.ActionForm(() =>
            {
                FrmFileversionForm frmFileVersion = new FrmFileversionForm();
 
                FrmFileversionForm.user_id = main_userId;
                FrmFileversionForm.pi_id = pi_id;
                FrmFileversionForm.file_id = file_id;
                FrmFileversionForm.proj_id = proj_id;
                FrmFileversionForm.verdoc_type = doc_type;
                frmFileVersion.permsstr = permsstr;
                frmFileVersion.allUserInfoObj = allUserInfoObj;
                frmFileVersion.ShowDialog();     
            }, "FrmFileversionForm", true);
        }


        #endregion

        #region 文件已打开情况检查
        /// <summary>
        /// 判断文件是否已经被打开
        /// </summary>
        /// <returns></returns>
        public bool canOpen(String filename, String pi_id, String file_id, String user_id, String proj_id,String version,String rev, String parent_id)
        {
            // fileStatus returns an int, and any non-zero value is reported as "can open", so only
            // 0 gives false.
            model.fileinfo.FilePreview p = new model.fileinfo.FilePreview();
            int result = p.fileStatus(filename, pi_id, file_id, user_id, proj_id, version, rev, parent_id);
            if (result != 0)
            {
                return true;//打开
            }
            else
            {
                return false;
            }
            
        }
        #endregion

        #region 文档关联
        //获取当前文档下的关联信息列表
        public string getFileConnList(String pi_id,String proj_id,String file_id)
        {
            // Returns the link list JSON from FileConn unchanged.
            model.fileconn.FileConn fc = new model.fileconn.FileConn();
            fc.pi_id = pi_id;
            fc.proj_id = proj_id;
            fc.file_id = file_id;
            return fc.getFileConnList();
        }

        //删除关联
        public string delteleConn(String pi_id,String proj_id,String conn_id,String file_id)
        {
            // The deleting user is always the logged-in main_userId, not a parameter.
            model.fileconn.FileConn fc = new model.fileconn.FileConn();
            fc.pi_id = pi_id;
            fc.proj_id = proj_id;
            fc.conn_id = conn_id;
            
            fc.user_id = main_userId;
            fc.file_id = file_id;
            fc.user_id = main_userId;
            return fc.delFileConn();
        }
        #endregion

    }
}
