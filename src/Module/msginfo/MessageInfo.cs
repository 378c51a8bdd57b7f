/*
 * Sends project chat messages and handles the related project-join, read-status, screenshot and
 * paging requests for the embedded page. Run starts a BackgroundWorker: bwSend_DoWork builds a
 * JSON snapshot and calls BackUploadImage for each image, whose progress reaches
 * bwSend_ProgressChanged through ReportProgress. bwSend_RunWorkerCompleted then posts the message
 * to the server through MainExec.Process and either pushes the stored message to the page or saves
 * it locally as failed. Every outcome reaches the page through FrmMain's cw, and CommonDB and
 * PersonalDB are copied from the FrmMain singleton in the constructor, so that singleton must
 * exist before an instance is built. The list-parameter methods read and reset paging values held
 * in the shared MsgInfoEx.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using TorreLor.Client.Common;
using TorreLor.Client.Common.store;
using TorreLor.Client.Forms;
using TorreLor.Client.model.msginfo;
using TorreLor.Client.model.project;
using TorreLor.Client.Module.project;
using TorreLor.Client.UC;
using TorreLor.Client.Util;
using TorreLor.Dapper;
using TorreLor.Model;
using TorreLor.Utils;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Diagnostics;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace TorreLor.Client.Module.msginfo
{
    /// <summary>
    /// Instance state is only the two databases and MsgInfoEx; the send pipeline carries everything
    /// else through the worker's argument and result, so one instance can run several sends at
    /// once.
    /// </summary>
    public class MessageInfo
    {

        /// <summary>
        /// The logger is named after the declaring type, found by reflection.
        /// </summary>
        readonly ILogger logger = LoggerFactory.GetLogger(MethodBase.GetCurrentMethod().DeclaringType.ToString());



        #region 属性

        /// <summary>
        /// In this class CommonDB is only handed on to FrmProjectMember when a join is refused.
        /// </summary>
        public DbBase CommonDB { get; set; }

        /// <summary>
        /// PersonalDB holds the local Msg_info and project_member rows that the queries, inserts
        /// and deletes below use.
        /// </summary>
        public DbBase PersonalDB { get; set; }



        public Msg_InfoEx MsgInfoEx { get; set; }

        #endregion


        public MessageInfo()
        {
            // FrmMain.GetInstance() is called here, so creating this object needs the main form.
            this.CommonDB = FrmMain.GetInstance().CommonDB;
            this.PersonalDB = FrmMain.GetInstance().PersonalDB;
        
            this.MsgInfoEx = new Msg_InfoEx();
           
        }


        private void Init()
        {
          
        
        }




        /// <summary>
        /// 发送消息
        /// </summary>
        /// <param name="messageInfo"></param>
        public  void Run(Msg_info messageInfo)
        {

            // A new worker is made for each call, so concurrent sends never share a worker or its
            // cancellation flag.
            BackgroundWorker bwSend = new BackgroundWorker();


            ///设置可以进行报告进度
            bwSend.WorkerReportsProgress = true;

            ///支持随时进行消息发送工作
            bwSend.WorkerSupportsCancellation = true;


            // DoWork runs on a pool thread, while ProgressChanged and RunWorkerCompleted are
            // raised through the synchronization context captured at RunWorkerAsync, which is the
            // UI thread when Run is called from it.
            bwSend.DoWork += new DoWorkEventHandler(bwSend_DoWork);

            bwSend.ProgressChanged += new ProgressChangedEventHandler(bwSend_ProgressChanged);

            bwSend.RunWorkerCompleted += new RunWorkerCompletedEventHandler(bwSend_RunWorkerCompleted);

            ///启动工作
            bwSend.RunWorkerAsync(messageInfo);


        }


        /// <summary>
        /// 发送消息工作方法
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void bwSend_DoWork(object sender, DoWorkEventArgs e)
        {
          
            // The worker is handed on to BackUploadImage so uploads can report progress and
            // request cancellation.
            BackgroundWorker Worke = sender as BackgroundWorker;
            // Leaving e.Result unset makes bwSend_RunWorkerCompleted return at its first check.
            if (e.Argument == null) return;
            Msg_info info = e.Argument as Msg_info;
            JObject jo = new JObject();
            // Starting at true lets a plain text message, which uploads nothing, pass the upload
            // check in bwSend_RunWorkerCompleted.
            bool upImgIsOk = true;//接收参数调用函数传递值

            jo["pi_id"] = info.Pi_id;
            jo["proj_id"] = info.Proj_id;
            jo["type"] = info.Type;
            jo["send_id"] = info.Send_id;
           
            // Content is itself a JSON string, read by key; for example a Content holding type
            // "image", a content text and an images array takes the image branch below.
            string type = ToolUtils.getJson(info.Content, "type");
            string text_temp =ToolUtils.getJson(info.Content, "content");
            jo["content_temp"] = text_temp;
            

            if (type.ToLower().Equals("image"))
            {
                // The images value is a JSON array whose entries map to MessageContent, giving
                // each image's Name and base64 Src.
                string images = ToolUtils.getJson(info.Content, "images");
                List<MessageContent> items = JsonConvert.DeserializeObject<List<MessageContent>>(images);
                // Each image overwrites src_base64 and imagename on the shared jo. After the loop
                // only the last image's values remain, and upImgIsOk is true only if every upload
                // attempted succeeded.
                items.ForEach(item =>
                    {
                        string image_name = item.Name;
                        
                        bool isImageSend = true;
                    

                        jo["src_base64"] = item.Src;
                        jo["imagename"] = image_name;
                        
                        // The page is told a send is starting once per image, before that image
                        // uploads, with jo carrying that image's base64 and name.
                        FrmMain.GetInstance().cw.addCSharpToJsEventHandler("cstojs_StartSendingMsg",new String[] { jo.ToString()});
                        // Only images with a non-empty name are uploaded; a nameless image still
                        // raises the start event but leaves upImgIsOk unchanged.
                        if (isImageSend && image_name != null && image_name.Length > 0)
                        {
                            // BackUploadImage blocks this worker thread for up to about 91 seconds
                            // per image, so images upload one after another.
                            upImgIsOk &= BackUploadImage(image_name, info.Pi_id, info.Proj_id, Worke);

                        }
                    });

            }

            // content keeps the full original JSON, while content_temp holds only the inner text
            // that is later sent to the server.
            jo["content"] = info.Content;
            jo["upImgIsOk"] = upImgIsOk;
      
            // The result carries both the snapshot string and the original Msg_info, because the
            // completion handler needs both to send or store the message.
            e.Result = new MessageResult() 
            {
                Result1 = jo.ToString(),
                Body = info
            };
          
        }

        private void bwSend_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {


            // UserState is the image name passed to ReportProgress in BackUploadImage; an empty
            // value means there is nothing to forward.
            string imageName = e.UserState == null ? "" : e.UserState.ToString();
           
            try
            {
                if (imageName != null && imageName.Length > 0) 
                {
                    int array_percentage = e.ProgressPercentage;
              
                    // The percentage comes from Store's onReportProgress and is passed to the page
                    // as a string, keyed by image name.
                    FrmMain.GetInstance().cw.addCSharpToJsEventHandler("cstojs_upSendMsgProgress", new String[] { imageName, array_percentage.ToString() });
                }
            }
            catch (Exception ex)
            {
                // Errors are logged and not rethrown, so a failed progress update never stops the
                // upload.
                logger.Error("bwSend_ProgressChanged", ex);
            }
        }


        private void bwSend_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {

            // Result is null when DoWork returned early on a null argument.
            if (e.Result == null) return;
           


            JObject jo = new JObject();
            MessageResult result = e.Result as MessageResult;

            Msg_info info = result.Body;
            // Result1 is the JSON snapshot from DoWork, so the values below are read back from it
            // by key.
            string temp = result.Result1.ToString();
            string content_temp = temp.getJson("content_temp"); 
            // upImgIsOk is lower-cased before comparison below, so either "True" or "true" counts
            // as success.
            string upImgIsOk = temp.getJson("upImgIsOk"); 


            // code stays empty when an image upload failed, which sends the second delegate to the
            // local-save branch.
            string code = "";
            MainExec exec = new MainExec();
            string result_code="";


            // The second delegate reads code and result_code set by the first, so it relies on
            // Process running them in that order.
            exec.Process(() =>
            {
               
                if ("true".Equals(upImgIsOk.ToLower()))
                {
                    // send_id is the current user from ConstOperation rather than info.Send_id,
                    // and content is the inner text, not the full Content JSON.
                    string[,] paramarr = {{"accept_id",info.Accept_id},
                {"send_id",ConstOperation.User_Id},{"pi_id",info.Pi_id},
                {"proj_id",info.Proj_id},{"content",content_temp},
                {"type",info.Type},{"opera_id",info.Opera_id},{"file_name",info.File_name},{"is_pub",info.Is_pub}};

                    result_code = ServerOperation.doingMethod(MsgParameter.MsgInfoModel, MsgParameter.sendMsg, paramarr);
                   code  = ToolUtils.getJson(result_code, ConstOperation.KeyOfStatus);
                }


            }, () =>
            {
                // Only a 200 status counts as sent; any other status, or the empty code left by a
                // failed upload, saves the message locally.
                if (code.Equals(ServerResultStatus.S200))
                {


                    #region 调用jscode

                    // The datas part of the server reply is the stored message, passed to the page
                    // with the "new" flag.
                    string data = result_code.getJson(ConstOperation.KeyOfDatas);

                    FrmMain.GetInstance().cw.addCSharpToJsEventHandler("cstojs_AddNewGroupMessage", new String[] { data, "new", "" });
                    #endregion



                }
                else//Msg_Info保存本地
                {
                    bool i = false;
                    string msginfojson="";
                    try
                    {

                        // The local copy stores the inner text, status "2" and a 17-character
                        // send-time stamp down to milliseconds.
                        info.Content = content_temp;
                        info.Status = "2";
                        info.Send_time = DateTime.Now.ToString("yyyyMMddhhmmssfff");
                        // The snapshot's src_base64 is kept as Image_data so the failed entry can
                        // show the image.
                        info.Image_data = temp.getJson("src_base64");

                        i = DapperEx.Insert<Msg_info>(PersonalDB, info, null, null);
                        if (i)
                        {

                            // The row is read back by Send_time and Proj_id to get it as stored;
                            // SingleOrDefault yields null when no row matches and throws when more
                            // than one does.
                            string sql_msg2 = " select * from Msg_info  where Send_time=@Send_time and  Proj_id=@Proj_id ";

                            info = SqlMapper.Query<Msg_info>(PersonalDB.DbConnecttion,
                                   sql_msg2, new { Send_time = info.Send_time, Proj_id = info.Proj_id }, null, true, null, null).SingleOrDefault();

                        }

                    }
                    catch (Exception ex)
                    {
                        // Insert or read-back errors are only logged; the in-memory info is still
                        // sent to the page below.
                        logger.Error(ex);
                    }




                    //转化内存对象
                    msginfojson = JsonConvert.SerializeObject(info, Formatting.Indented, new JsonSerializerSettings { ContractResolver = new Newtonsoft.Json.Serialization.CamelCasePropertyNamesContractResolver() });

                    if (!"".Equals(msginfojson))
                    {
                        // The list holding the one message and the "sendedFaile" tag are given to
                        // the constructor, and that object is serialised in place of the single
                        // message.
                        aa<List<Msg_info>, string> one = new aa<List<Msg_info>, string>(new List<Msg_info>() { info }, "sendedFaile");
                        msginfojson = JsonConvert.SerializeObject(one, Formatting.Indented, new JsonSerializerSettings { ContractResolver = new Newtonsoft.Json.Serialization.CamelCasePropertyNamesContractResolver() });


                       
                        logger.Info((i ? "[Insert  Msg_info]成功" : "[Insert  Msg_info]失败"));
                    }


                   // The failed message is pushed to the right-hand list with the "sendedFaile"
                   // flag, whether or not the local insert worked.
                   FrmMain.GetInstance().
                        cw.addCSharpToJsEventHandler("cstojs_LoadRightMessageList", new String[] { msginfojson, "sendedFaile" });

                   

                }



            });







        }



        /// <summary>
        /// 监视回传图片
        /// </summary>
        /// <param name="imageName"></param>
        /// <returns></returns>
        private bool monitorBackUploadImage(string imageName, string pi_id, string proj_id)
        {

            // Polls the upload every 30 seconds; a first non-zero size is recorded, and if the
            // next check 30 seconds later sees the same size the transfer is cancelled and false
            // returned, so a stall is detected after at least 60 seconds.
            Boolean isSuccess = false;
            long lastSize = 0L;
            Store uploadStore = new Store();

            // A null worker means this upload sends no progress reports.
            Task<Boolean> task = new Task<bool>(() => BackUploadImage(imageName, pi_id, proj_id,null));
            task.Start();

            while (true)
            {
                Thread.Sleep(30 * 1000);
                if (!task.IsCompleted)
                {

                    ///当两次下载容量相等,则视为无数据交互

                    if (lastSize != 0)
                    {
                        if (lastSize == uploadStore.glo_down_currentsize)
                        {
                            uploadStore.cancelDownload();
                            Thread.Sleep(500);
                            isSuccess = false;
                            break;
                        }
                    }

                    lastSize = uploadStore.glo_down_currentsize;


                }
                else
                {

                    // Once the task has finished, its own result is returned.
                    isSuccess = task.Result;
                    break;


                }


            }

            uploadStore = null;
            // The task has completed by this point, which Dispose requires.
            task.Dispose();

            return isSuccess;



        }

        /// <summary>
        /// 发送图片至服务器
        /// </summary>
        /// <param name="imageName">图片名称</param>
        /// <param name="pi_id"></param>
        /// <param name="proj_id"></param>
        /// <param name="bwSend"></param>
        private  Boolean BackUploadImage(string imageName,string pi_id,string proj_id,BackgroundWorker bwSend)
        {

            // Runs the upload on a separate task and polls it once a second from the calling
            // thread, so the caller is blocked until it finishes or times out.
            Boolean result_state = false;
            Store uploadStore = new Store();

            
            Task<Boolean> task = Task.Factory.StartNew(() =>
            {

                string result = "";
             

                /// 本地图片上传
                if (imageName != null && imageName.Length > 0)
                {


                    //图片是否存在磁盘
                    string imagePath =Global.getPath(ConstOperation.message+"\\"+ConstOperation.image)+"\\" + imageName;

                    //参数格式化




                    Dictionary<string, object> dict = new Dictionary<string, object>();
                    // These keys are passed to Store.UploadFile along with pi_id and the
                    // Store.MsgImage target.
                    dict.Add("proj_id", proj_id);
                    dict.Add("localpath", imagePath);
                    dict.Add("imagename", imageName);

                    // Progress is forwarded only while the worker has no cancellation pending, so
                    // after the timeout below calls CancelAsync, later images of the same send
                    // report no progress.
                    uploadStore.onReportProgress += p =>
                    {
                        if (bwSend != null && !bwSend.CancellationPending)
                        {
                            bwSend.ReportProgress(p,imageName);
                        }
                    };

                    string img_result = uploadStore.UploadFile(pi_id, Store.MsgImage, dict);
                    // The reply is JSON read by key: result holds "success" or "failed", and
                    // errorCode says why a failure happened.
                    result = img_result.getJson("result");
                    string errorCode = img_result.getJson("errorCode");

                    //如果上传的文件已经存在服务器,返回文件名
                    if ("failed".Equals(result) && "exist".Equals(errorCode))
                    {

                        return true;
                    }

                }

                // Any other reply, including an empty name that skips the upload, returns false.
                return "success".Equals(result) ? true : false;


            });
            // num counts one-second waits; the check comes before the increment, so the timeout
            // fires after 91 sleeps, about 91 seconds.
            int num = 0;//约90S超时
            while (true)
            {
                if (task.IsCompleted)
                {
                    result_state = task.Result;
                    return result_state;
                }
                else
                {
                    if (num > 90)
                    {
                        // The upload is cancelled and the send worker asked to cancel, and false
                        // is returned without waiting for the task.
                        uploadStore.cancelUpload();
                        if (bwSend != null)
                        {
                            bwSend.CancelAsync();
                        }
                        return false;
                    }
                    ++num;
                    Thread.Sleep(1 * 1000);

                }




            }


        }


        /// <summary>
        /// 判断是否为站创建者
        /// </summary>
        /// <param name="paras"></param>
        /// <returns></returns>
        public string AddPro(string paras)
        {

            // When pi_id equals opera_id no server call is made and "" is returned; otherwise the
            // same parameters go to addProj.
            string pi_id = paras.getJson("pi_id");
            string proj_id = paras.getJson("proj_id");
            string opera_id = paras.getJson("opera_id");


            if (!pi_id.Equals(opera_id))
            {
                return addProj(paras);
            }

         
            

            return "";



        }
        /// <summary>
        /// 加入工作站(身份治理)
        /// </summary>
        /// <param name="paras"></param>
        /// <returns></returns>
        public string addProj(string paras)
        {

            string id = paras.getJson("msg_id");//工作站消息UUID
            string pi_id = paras.getJson("pi_id");//工作站创建用户
            string send_id = paras.getJson("send_id");//工作站申请用户
            string type = paras.getJson("type");//操作类型

            string result = "";
            string operateType = paras.getJson("operateType");//操作类型
            string opera_id = paras.getJson("opera_id");//工作站UUID
            // The operation id is used as the project id in every server request below.
            string proj_id = opera_id;
            string[,] paramarr = { };//参数

            result = "";
            string status = "";

            // ProjectParameter.PersonalDB is set on the type itself before
            // insertLocalProjItemOrProj is called below.
            ProjectParameter.PersonalDB = this.PersonalDB;

            string is_server = "false";
            // is_server is "true" only when the cache holds staff info for the applicant.
            StaffInfo staff_info = Cache.getStaffInfoByUserId(send_id);
            if (staff_info != null) is_server = "true";

            paramarr = new string[,] {{"is_server",is_server}, {"msg_id", id }, {"pi_id", pi_id }, 
                {"proj_id", proj_id },{"type",type},{"user_id",ConstOperation.User_Id},{"send_id",send_id},{"operateType",operateType}};//参数

            #region 发出申请

            // Only the exact type "apply_jion" sends a join request; any other type is treated as
            // agree-or-refuse.
            if ("apply_jion".Equals(type))
            {
                result = ServerOperation.doingMethod(ProjectParameter.ProjectModel, ProjectParameter.joinToProjByApply, paramarr);
                status = result.getJson(ConstOperation.KeyOfStatus);
                // On success the server's message is shown and its operateType returned; a 301
                // shows the server's warning; every failure returns "".
                if (status.Equals(ServerResultStatus.S200))
                {

                    string datas = result.getJson(ConstOperation.KeyOfDatas);
                    string msg = datas.getJson("msg");

                    UC.ExAlert.GetInstance().ShowAlert(msg, FrmMain.GetInstance());
                    operateType = datas.getJson("operateType");
                    return operateType;
                }
                else
                {
                    if (status.Equals(ServerResultStatus.S301))
                    {

                        string msg = result.getJson(ConstOperation.KeyOfMsg);
                        FrmAlert.ShowWarning(msg);
                    }
                    return "";
                }

            }
            #endregion



            #region 同意或拒绝
            else
            {


                #region  agreeOrRefuse
                // The same parameter set is sent; the server's operateType in the reply decides
                // whether the local data is added or removed.
                result = ServerOperation.doingMethod(ProjectParameter.ProjectModel, ProjectParameter.agreeOrRefuseAddProj, paramarr);
                status = result.getJson(ConstOperation.KeyOfStatus);
                if (status.Equals(ServerResultStatus.S200))
                {
                   
                    ///工作站拒绝加入(加一条提示信息在信息html)
                    ///工作区同意拒绝(加入的人和工作区创建者可见)
                    string returnDatas = result.getJson(ConstOperation.KeyOfDatas);
                    string msg = returnDatas.getJson("msg");
                    string piInfo = returnDatas.getJson("piInfo");
                    string projInfo = returnDatas.getJson("projInfo");
                 
                    UC.ExAlert.GetInstance().ShowAlert(msg, FrmMain.GetInstance());
                    operateType = returnDatas.getJson("operateType");
                   /// =================================同意=====================================//
                    if (operateType.Equals("agree"))
                    {

                        string addPiMbIsStatus = returnDatas.getJson("addPiMbIsStatus");
                        // The project-item record is inserted only when the server reports the
                        // member was added at that level; the project record is inserted in either
                        // case.
                        if ("ok".Equals(addPiMbIsStatus))
                        {
                            ProjectParameter.insertLocalProjItemOrProj(pi_id, "", ConstOperation.User_Id, piInfo);
                        }

                        ProjectParameter.insertLocalProjItemOrProj(pi_id, proj_id, projInfo, null);

                        ///项目成员信息
                        Task.Factory.StartNew(() =>
                        {
                            string projectMember = returnDatas.getJson("projectMember");
                            if (!string.IsNullOrEmpty(projectMember))
                            {
                                List<Project_Member> projectMemberList = JsonConvert.DeserializeObject<List<Project_Member>>(projectMember);
                                ProjectMemberDAL.Agree(projectMemberList, PersonalDB);
                            }

                            string flag = pi_id + "_" + proj_id;
                            Cache.addCacheForFileOrMsg(Cache.PersonalOtherCacheDB, flag, pi_id, "");
                        });

                        FrmMain frm = FrmMain.GetInstance();
                        // The page gets piInfo when the server returned it, otherwise projInfo.
                        if (!"".Equals(piInfo))
                        {
                            frm.appaddProjItem(piInfo, "projectItem");
                        }
                        else
                        {
                            frm.appaddProjItem(projInfo, "projectInfo");
                        }
                        



                    }
                    /// =================================拒绝=====================================//
                    else if (operateType.Equals("refuse"))
                    {
                        //删除工作区成员信息
                        //如果项目未创建工作站则为删除项目成员信息
                        //如果工作站已经创建用户拒绝,则为删除所有工作区成员
                        string dlePiMbIsStatus = returnDatas.getJson("dlePiMbIsStatus");
                        // On refusal the applicant's membership is removed locally only when the
                        // server reports its own removal worked; the member form is set up with
                        // the applicant and project ids first.
                        if ("ok".Equals(dlePiMbIsStatus))
                        {
                            FrmProjectMember projectMember = new FrmProjectMember();
                            projectMember.CommonDB = this.CommonDB;
                            projectMember.PersonalDB = this.PersonalDB;
                            projectMember.userId = send_id;
                            projectMember.pi_id = pi_id;
                            projectMember.proj_id = proj_id;
                            projectMember.delPjMember(ConstOperation.User_Id, "0", "false");

                        }
                        
                    }

                    // The server's operateType is returned even when it is neither agree nor
                    // refuse, in which case no local change is made.
                    return operateType;

                }
                else
                {
                    if (status.Equals(ServerResultStatus.S301))
                    {

                        string msg = result.getJson(ConstOperation.KeyOfMsg);
                        FrmAlert.ShowWarning(msg);
                    }
                    return "";
                   
                }





                #endregion


            }
            #endregion




        }


        public string getJoinMember(string pi_id, string proj_id)
        {

            try
            {

                // The query uses the RightPIID and Proj_id held in MsgInfoEx; any exception is
                // logged and "" returned.
                return this.GetJoinMemberLocal(MsgInfoEx.RightPIID, MsgInfoEx.Proj_id);

            }
            catch (Exception ex)
            {
                logger.Error(ex);
            }
            return "";
        }

        private string GetJoinMemberLocal(string pi_id, string proj_id)
        {
            StringBuilder sql = new StringBuilder();
            // The left join keeps members with no user_info row, whose name is then null; only
            // status 1 rows are listed.
            sql.Append(" SELECT pm.user_id, pm.id,pm.pi_id,pm.proj_id,pm.role_id,pm.status,pm.call_time,pm.join_time,ui.name from project_member pm LEFT JOIN user_info ui on pm.user_id=ui.user_id ");
            sql.Append(" where pm.pi_id = @pi_id and proj_id = @proj_id and status = 1  GROUP BY ui.user_id");

            var list = SqlMapper.Query<Project_Member>(PersonalDB.DbConnecttion, sql.ToString(), new { pi_id = pi_id, proj_id = proj_id }, null, true, null, null).ToList();

                
            // An empty result serialises as "[]".
            return JsonConvert.SerializeObject(list); 
        }



        /// <summary>
        /// 消息已读
        /// </summary>
        /// <param name="jo"></param>
        /// <returns></returns>
        public string updateMsgType(JObject jo)
        {
            // Missing keys become empty strings rather than nulls.
            string msg_id = jo["msg_id"] == null ? "" : jo["msg_id"].ToString();
            string pi_id = jo["pi_id"] == null ? "" : jo["pi_id"].ToString();
            string type = jo["type"] == null ? "" : jo["type"].ToString();
            string send_id = jo["send_id"] == null ? "" : jo["send_id"].ToString();

            string[,] paramarr = { {"msg_id",msg_id}, {"pi_id",pi_id}, { "type", type },
                                    {"send_id",send_id}};

            string result = ServerOperation.doingMethod(MsgParameter.MsgInfoModel, MsgParameter.updateMsgType, paramarr);
            string status = result.getJson(ConstOperation.KeyOfStatus);
            // Returns the strings "true" or "false" for the page, not a bool.
            if (ServerResultStatus.S200.Equals(status))
            {


                return "true";

            }
            return "false";

        }


        /// <summary>
        /// 消息是否已读操作
        /// </summary>
        /// <param name="pi_id"></param>
        /// <param name="proj_id"></param>
        /// <param name="msg_id"></param>
        /// <returns></returns>
        public string updateMsgStatus(string pi_id, string proj_id, string msg_id, String type)
        {

            // The same type value is sent both as allMsg and as type, and the current user is both
            // accept_id and user_id.
            string[,] paramarr = {{"pi_id",pi_id},
                    {"msg_id",msg_id},{"proj_id",proj_id},
                    {"accept_id",ConstOperation.User_Id},{"allMsg",type},{"type",type},
                    {"user_id",ConstOperation.User_Id}};


            string result = ServerOperation.doingMethod(MsgParameter.MsgInfoModel, MsgParameter.updateMsgStatus, paramarr);
            string status = result.getJson(ConstOperation.KeyOfStatus);

            if (ServerResultStatus.S200.Equals(status))
            {


                string datas = result.getJson(ConstOperation.KeyOfDatas);
                // On success the returned datas go to msgFlicker.
                FrmMain.GetInstance().msgFlicker(datas);

                return "true";

            }
            else if (ServerResultStatus.S201.Equals(status))
            {
                // Invoke runs the alert on the main form's thread, so this method can be called
                // from another thread.
                FrmMain.GetInstance().Invoke(new MethodInvoker(() =>
                {
                    ExAlert.GetInstance().ShowAlert("出现异常，请重试", FrmMain.GetInstance());
                }));
            }
            else if (ServerResultStatus.S301.Equals(status))
            {
                FrmMain.GetInstance().Invoke(new MethodInvoker(() =>
                {
                    ExAlert.GetInstance().ShowAlert("网络异常,请重试", FrmMain.GetInstance());
                }));
            }







            // Every status other than 200 returns "false", including ones that show no alert.
            return "false";

        }

        /// <summary>
        /// 更新mongo消息为已读
        /// </summary>
        /// <param name="pi_id"></param>
        /// <param name="proj_id"></param>
        /// <param name="msg_id"></param>
        /// <param name="type"></param>
        /// <returns></returns>
        public string updateMongoMsgStatus(string pi_id, string proj_id, string msg_id, String type)
        {

            string[,] paramarr = {{"pi_id",pi_id},
                    {"msg_id",msg_id},{"proj_id",proj_id},
                    {"accept_id",ConstOperation.User_Id},{"type",type},
                    {"user_id",ConstOperation.User_Id}};


            // The server reply is not read, so "true" is returned whatever the call's outcome.
            string result = ServerOperation.doingMethod(MsgParameter.MsgInfoModel, MsgParameter.updateMongoMsgStatus, paramarr);



            return "true";

        }





        public string getOtherUser(string userid)
        {

            // The user's image comes from the local cache.
            User_info user = Cache.getUser(userid);
           
            return user.User_img;
        }

        /// <summary>
        /// 获取图像数据
        /// </summary>
        /// <param name="op_type">传入的操作类型</param>
        /// <returns>返回图片文件名</returns>
        public string getImage(string op_type,out string base64Str)
        {

            base64Str = "";

            try
            {


                // The capture tool is started and waited on until it exits; its screenshot is then
                // read from the clipboard.
                Process p = Process.Start(ConstOperation.getInstallPath() + "\\tools\\CatchScreen.exe");
                p.WaitForExit();
                p.Close();

                IDataObject iData = null;
                iData = Clipboard.GetDataObject();
                // Only bitmap data is accepted; anything else restores the window and returns "".
                if (iData.GetDataPresent(typeof(Bitmap)))
                {
                    Image img = (Image)iData.GetData(typeof(Bitmap));
                    /// 生成随机文件名
                    string imgName = ToolUtils.getRandomId();
                    // A random id gives each capture its own .png file under the install path.
                    string imagePath = ConstOperation.getInstallPath() + "\\message\\image\\" + imgName + ".png";
                    try
                    {
                        // The main window is restored before saving, when op_type is "min".
                        showMain(op_type);
                        img.Save(imagePath);
                        
                    }
                    catch (Exception ex)
                    {
                        logger.Error(ex);
                        ExAlert.GetInstance().ShowAlert("出现异常，请重试", FrmMain.GetInstance());
                        imagePath = "";
                        // A failed save shows an alert and returns "", leaving base64Str empty.
                        return "";
                    }

                    finally
                    {

                        ///释放Image
                        try
                        {
                            // The finally block disposes the image on both the success path and
                            // the early return above.
                            if (img != null)
                            {
                                img.Dispose();
                            }
                        }
                        catch (Exception ex) 
                        {
                            logger.Error(ex);
                        }
                    }

                    // The base64 text is read back from the saved file, and the clipboard is
                    // cleared only after a successful save.
                    if (imagePath.existPath())
                    {

                        base64Str = ToolUtils.ImageBase64String(imagePath);
                        Clipboard.Clear();

                        return imgName + ".png";
                    }



                }
                else
                {
                    showMain(op_type);
                }


            }
            catch (Exception ex)
            {
                showMain(op_type);
                logger.Error(ex);
            }

            return "";




        }


        private void showMain(string op_type)
        {
            FrmMain frm = FrmMain.GetInstance();
            // Only "min" brings the window back; other op_type values change nothing.
            if ("min".Equals(op_type))
            {

                frm.Show();
                frm.WindowState = FormWindowState.Normal;
                frm.Activate();

            }


        }





        public void ReSendFaileMsg(IMessageService messageService, string id, string content)
        {

            // An empty id does nothing.
            if (string.IsNullOrEmpty(id)) return;

            string sql_msgInfo = " select * from Msg_info  where id=@id ";
            Msg_InfoEx msgInfoEx = SqlMapper.Query<Msg_InfoEx>(PersonalDB.DbConnecttion,
                                 sql_msgInfo, new { id = id }, null, true, null, null).SingleOrDefault();


            if (msgInfoEx != null)
            {

                // A row with empty stored content is not resent.
                if (string.IsNullOrEmpty(msgInfoEx.Content)) return;
               
                ///替换内容
                msgInfoEx.Content = content;
                string filename = msgInfoEx.File_name;
                string type = msgInfoEx.Type;
                // A file name's last extension replaces the type; "report.final.pdf" splits into
                // three parts and gives "pdf", while a name with no dot keeps the stored Type.
                if(!string.IsNullOrEmpty(filename)&&filename.IndexOf(".")>-1)
                {
                    string[] filenameArr = filename.Split('.');
                    type = filenameArr[filenameArr.Length-1];
                }


                msgInfoEx.Type = type;
                msgInfoEx.File_name = filename;
                
                // SendChat runs outside the try block, so its exceptions reach the caller and the
                // failed row is then kept.
                messageService.SendChat(msgInfoEx);


                try
                {
                  

                    

                    // After sending, the failed element is removed from the page and its row
                    // deleted from PersonalDB; errors there are only logged.
                    FrmMain.GetInstance().cw.addCSharpToJsEventHandler("cstojs_DeletElementOfSdMsgFaile", new String[] { id });
                    


                    #region  删除缓存

                        



                            sql_msgInfo = " delete from Msg_info  where id=@id ";
                            int i_result = SqlMapper.Execute(PersonalDB.DbConnecttion,
                                    sql_msgInfo, new { id = id }, null, null, null);

                 


                 

                    #endregion
                }
                catch (Exception ex)
                {
                    logger.Error(ex);
                }



            }



        }



        /// <summary>
        /// 获取快速回复列表
        /// </summary>
        /// <param name="map"></param>
        /// <returns></returns>
        public string GetQuickAnswerList(Dictionary<string, string> map)
        {


            string[,] paramarr ={
};
            // The request is sent with an empty parameter set.
            string result = ServerOperation.doingMethod(MsgParameter.MsgInfoModel, MsgParameter.getQuickAnswerList, paramarr);
            string status = result.getJson(ConstOperation.KeyOfStatus);

            // On success the datas JSON is returned; otherwise the status string itself, so a 301
            // returns the S301 value, which equals status.
            if (ServerResultStatus.S200.Equals(status))
            {
                string json = result.getJson(ConstOperation.KeyOfDatas);





                return json;
            }
            else if (ServerResultStatus.S301.Equals(status))
            {

                return ServerResultStatus.S301;
            }


            return status;



        }


        public JObject SetRightProject(ref JObject jo)
        {
            Msg_InfoEx msgInfoEx = MsgInfoEx;
            // Resets the right list to page one on the shared MsgInfoEx, then writes the
            // right-list parameters into the caller's object and returns that same object.
            msgInfoEx.RightPageIndex = "1";
     
            jo["user_id"] = ConstOperation.User_Id;
            jo["right_pi_id"] = msgInfoEx.RightPIID;
            jo["proj_id"] = msgInfoEx.Proj_id;
            jo["opera_id"] = msgInfoEx.DisucssFileID;

            jo["fresh_right_id"] = msgInfoEx.FreshRightID;

            jo["right_pageid"] = msgInfoEx.RightPageID;
            jo["right_pageindex"] = msgInfoEx.RightPageIndex;

            return jo;
        }


        public JObject SetLeftProject(ref JObject jo)
        {

            Msg_InfoEx msgInfoEx = MsgInfoEx;
            // Both the personal and common left-list page indexes are reset to "1" on MsgInfoEx
            // before they are written out.
            msgInfoEx.PageIndex = "1";
            msgInfoEx.ComPageIndex = "1";



            jo["user_id"] = ConstOperation.User_Id;
            jo["pi_id"] = msgInfoEx.Pi_id;


            // dateFlag is only sent here, not in GetLeftParameter.
            jo["dateFlag"] = msgInfoEx.DateFlag;

            jo["com_fresh_id"] = msgInfoEx.ComFreshID;
            jo["fresh_id"] = msgInfoEx.FreshID;

            jo["com_pageId"] = msgInfoEx.ComPageID;
            jo["pageId"] = msgInfoEx.PageID;
            jo["comPageindex"] = msgInfoEx.ComPageIndex;

            jo["pageindex"] = msgInfoEx.PageIndex;


            jo["status"] = msgInfoEx.Status;//缓存展示



            return jo;
        }


        public JObject GetLeftParameter()
        {
            // Builds a new object and leaves MsgInfoEx unchanged; pageindex is always "0" and no
            // comPageindex or dateFlag is sent.
            Msg_InfoEx msgInfoEx = MsgInfoEx;
            JObject jo = new JObject();

            jo["user_id"] = ConstOperation.User_Id;
            jo["pi_id"] = msgInfoEx.Pi_id;

            jo["com_fresh_id"] = msgInfoEx.ComFreshID;
            jo["fresh_id"] = msgInfoEx.FreshID;

            jo["com_pageId"] = msgInfoEx.ComPageID;
            jo["pageId"] = msgInfoEx.PageID;

            jo["status"] = msgInfoEx.Status;//缓存展示

            jo["pageindex"] = "0";

            return jo;
        }


        public JObject GetRightParameter()
        {
            // Like SetRightProject, but right_pageindex is always "1" and MsgInfoEx.RightPageIndex
            // is not changed.
            Msg_InfoEx msgInfoEx = MsgInfoEx;
            JObject jo = new JObject();

            jo["user_id"] = ConstOperation.User_Id;
            jo["pi_id"] = msgInfoEx.RightPIID;
            jo["proj_id"] = msgInfoEx.Proj_id;
            jo["opera_id"] = msgInfoEx.DisucssFileID;


            jo["fresh_right_id"] = msgInfoEx.FreshRightID;

            jo["right_pageid"] = msgInfoEx.RightPageID;
            jo["right_pageindex"] = "1";

            return jo;
        }






    }
}
