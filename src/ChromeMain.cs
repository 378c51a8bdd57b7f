/*
 * Bridges calls from page script in an embedded Chromium view to C# work in the desktop client.
 * Init registers every function listed by JSTOCSharp with the ChromWeb wrapper, and each call then
 * arrives at CfxMethod_Execute. That method stores the call's event args in the shared field e and
 * uses reflection to run the public method whose name equals the called function's name. So each
 * CS_Main_/Cs_ handler takes no parameters and reads its inputs by position from e.Arguments.
 * Handlers mostly forward those strings to FrmMain, the message service, caches, Dapper queries on
 * the personal database or helper classes. They then either hand a value back with setReturnValue
 * or push results to the page later through named script callbacks.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using System.IO;
using Chromium;
using Chromium.Remote;
using Chromium.Remote.Event;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Threading;
using System.Data;
using TorreLor.Utils;
using TorreLor.Message;
using TorreLor.Client.Module.onlinebrowser;
using TorreLor.Client.Common;
using TorreLor.Client.model.project;
using TorreLor.Client.Util;
using TorreLor.Client.Forms;
using TorreLor.Client.model.systemset;
using TorreLor.Client.model.fileurl;
using TorreLor.Client.model.filetrans;
using TorreLor.Client.model.fileinfo;
using TorreLor.Client.model.msginfo;
using TorreLor.Client.Module.project;
using TorreLor.Client.Module.msginfo;
using TorreLor.Dapper;
using TorreLor.Model;
using TorreLor.Client.model.custemplate;
using System.Diagnostics;
using System.Web;
using TorreLor.Client.Module.onlineservice;
using TorreLor.Client.model.fileperms;
using TorreLor.Client.Module.Popup;
using TorreLor.Client.Module.serach;
using TorreLor.Client.Common.ProcessManager;
using System.Threading.Tasks;
using TorreLor.Client.Module;
using System.Reflection;

namespace TorreLor.Client
{
    /// <summary>
    /// One instance serves every registered script function through a single shared field e. It
    /// works only after the four-argument constructor has supplied its collaborators and Init has
    /// bound the handlers, in that order.
    /// </summary>
    public class ChromeMain
    {
        /// <summary>
        /// Main form that most handlers delegate to. It also supplies PersonalDB, CommonDB,
        /// main_userId and the cw browser wrapper used by several handlers.
        /// </summary>
        private FrmMain m_main = null;
        /// <summary>
        /// Browser wrapper with two roles: BindEvent registers script functions on it, and handlers
        /// use it to send results back, either with setReturnValue for the pending call or with
        /// addCSharpToJsEventHandler and ExecuteJavascript for pushes that are not tied to that
        /// call.
        /// </summary>
        private TorreLor.Client.Util.ChromWeb m_chromWeb = null;
        /// <summary>
        /// Chat and history service used for group and home history, sending, discussion switching
        /// and unread counters.
        /// </summary>
        private TorreLor.Client.Module.msginfo.IMessageService m_messageService = null;
        /// <summary>
        /// Holds the MsgInfoEx template that CS_Main_Taolun updates and CS_Main_SendMsg copies,
        /// plus status updates, quick answers and failed-message resend.
        /// </summary>
        private MessageInfo m_messageInfo = null;
        /// <summary>
        /// Event args of the call being dispatched. It is overwritten by every incoming call, so a
        /// handler must read its arguments before handing work to another thread or a later
        /// callback.
        /// </summary>
        private CfrV8HandlerExecuteEventArgs e;
        /// <summary>
        /// One static logger for the class; the name comes from the declaring type through
        /// reflection, so renaming the class renames the log source.
        /// </summary>
        private static readonly ILogger logger = LoggerFactory.GetLogger(MethodBase.GetCurrentMethod().DeclaringType.ToString());
        /// <summary>
        /// Leaves all four collaborator fields null; Init would then fail in BindEvent because
        /// m_chromWeb is null.
        /// </summary>
        public ChromeMain()
        {
        }

        /// <summary>
        /// Stores the form, browser wrapper, message service and message info. Nothing is
        /// registered until Init is called.
        /// </summary>
        public ChromeMain(FrmMain main,TorreLor.Client.Util.ChromWeb cw, TorreLor.Client.Module.msginfo.IMessageService messageService, MessageInfo messageInfo)
            : this()
        {
            this.m_main = main;
            this.m_chromWeb = cw;
            this.m_messageService = messageService;
            this.m_messageInfo = messageInfo;
            
        }
        /// <summary>
        /// Must run once after construction; calling it again would register each function a second
        /// time with the same handler.
        /// </summary>
        public void Init()
        {            
            this.BindEvent();
        }

        /// <summary>
        /// Registers one script entry point per FunctionList item. All of them share
        /// CfxMethod_Execute, so the actual target is chosen at call time from the function name.
        /// </summary>
        private void BindEvent()
        {
            JSTOCSharp js_C = new JSTOCSharp();
            js_C.FunctionList.ForEach(m =>
            {
                // The frame name scopes the registration, while the function name later becomes
                // e.Name and must match a public method of this class exactly.
                this.m_chromWeb.addJsEventHandler(m.FrameName, m.FunctionName, this.CfxMethod_Execute);
            });
        }
        /// <summary>
        /// Common entry for every registered script function. It records the call and dispatches by
        /// name.
        /// </summary>
        private void CfxMethod_Execute(object sender, CfrV8HandlerExecuteEventArgs e)
        {
            // A call with an empty or null name returns before e is replaced, so the previous
            // call's args stay in the field.
            if (string.IsNullOrEmpty(e.Name)) return;

            // Handlers take no parameters, so the args must be in the field before the reflective
            // call or the handler would read the previous call's arguments.
            this.e = e;            
            this.MethodInvok(e.Name);
        }
        /// <summary>
        /// Reflective dispatcher: the script function name is looked up as a public method of this
        /// type and invoked with no arguments.
        /// </summary>
        private void MethodInvok(string methodName)
        {
            try
            {
                Type t = this.GetType();
                // GetMethod with only a name finds public methods by exact, case-sensitive name.
                // So "Cs_Main_..." and "CS_Main_..." are different entries, private helpers such
                // as FilterMessageRemove cannot be reached, and an unknown name yields null.
                MethodInfo method = t.GetMethod(methodName);
                if (method != null)
                {
                    // The null argument list means only parameterless methods can be targets; a
                    // method with parameters would throw TargetParameterCountException. A public
                    // static method such as createElangshenFlag is also invoked, with the target
                    // ignored.
                    method.Invoke(this, null);
                }
            }
            catch (Exception ex)
            {
                // Exceptions thrown inside a handler arrive here wrapped in
                // TargetInvocationException and are only logged. The script receives no return
                // value for that call.
                logger.Error(ex);
            }
        }
        public void CS_Main_SubmitOperas()
        {
            string param = e.Arguments.GetValue(0).ToString();
        }
        /// <summary>
        /// Replies with an indented JSON array of whatever OnlineBrowser.getBrowserList returns.
        /// </summary>
        public void CS_Main_GetListBrowser()
        {
           
            try
            {
                OnlineBrowser onlineBrowser = new OnlineBrowser();
                // Indented formatting adds whitespace only; the script parses the same data either
                // way.
                string result = JsonConvert.SerializeObject(onlineBrowser.getBrowserList(), Formatting.Indented);
                m_chromWeb.setReturnValue(result, e);
            }
            catch(Exception ex)
            {
                logger.Error(ex);
            }
        }
        /// <summary>
        /// Returns the string from OnlineBrowser.getInsideProcess unchanged.
        /// </summary>
        public void CS_Main_GetInsideBrowserProcess()
        {
           
            try
            {
                string process = OnlineBrowser.getInsideProcess();
                m_chromWeb.setReturnValue(process, e);
            }
            catch (Exception ex)
            {
                logger.Error(ex);
            }
        }
        /// <summary>
        /// Arguments by position: 0 browser type, 1 URL, 2 util value. Nothing is returned to the
        /// script.
        /// </summary>
        public void CS_Main_SetDefaultAndOpenBrowser()
        {
            
            try
            {
                string stype = e.Arguments.GetValue(0).ToString();
                string url = e.Arguments.GetValue(1).ToString();
                string util = e.Arguments.GetValue(2).ToString();
                OnlineBrowser onlineBrowser = new OnlineBrowser();
                onlineBrowser.setDefaultAndOpenBrowser(stype, url, util);
            }
            catch (Exception ex)
            {
                logger.Error(ex);
            }
        }
        
        /// <summary>
        /// Passes the first argument, a string the page builds, to m_main.addPro and returns its
        /// result string.
        /// </summary>
        public void CS_Main_AddPro()
        {
           
            try
            {
                string obj = e.Arguments.GetValue(0).ToString();
                string result = m_main.addPro(obj);
                m_chromWeb.setReturnValue(result, e);
            }
            catch (Exception ex)
            {
                logger.Error(ex);
            }
        }
        
        /// <summary>
        /// Same as CS_Main_AddPro but through addProject with the fixed second argument "false".
        /// CS_Main_GetProjectForDrop calls addProject with a caller-supplied value instead.
        /// </summary>
        public void CS_Main_AddProject()
        {
           
            try
            {
                string obj = e.Arguments.GetValue(0).ToString();
                string result = m_main.addProject(obj, "false");
                m_chromWeb.setReturnValue(result, e);
            }
            catch (Exception ex)
            {
                logger.Error(ex);
            }
        }
        /// <summary>
        /// Runs a message query on the personal database with nine positional arguments. Nothing is
        /// returned here, so any results reach the page through ReceiveMessage itself.
        /// </summary>
        public void Cs_Main_GetMsgByCondition()
        {
           
            try
            {
                string pi_id = e.Arguments.GetValue(0).ToString();
                string proj_id = e.Arguments.GetValue(1).ToString();
                string typefrom = e.Arguments.GetValue(2).ToString();
                string sendid = e.Arguments.GetValue(3).ToString();
                string content = e.Arguments.GetValue(4).ToString();
                // Arguments 5 to 8 split each time bound into a date part and a time part, one
                // pair for the current user and one for other users, as the inline notes state.
                string stime = e.Arguments.GetValue(5).ToString();//最小时间当前用户（现在：年月加天）
                string stime1 = e.Arguments.GetValue(6).ToString();//最小时间其他用户（现在：年月加天）
                string etime = e.Arguments.GetValue(7).ToString();//最大时间当前用户（现在：时分秒）
                string etime1 = e.Arguments.GetValue(8).ToString();//最大时间其他用户（现在：时分秒）
                ReceiveMessage receiveMessage = new ReceiveMessage();
                receiveMessage.getMsgByCondition(m_main.PersonalDB,pi_id, proj_id, typefrom, sendid, content, stime,stime1,etime,etime1);
            }
            catch (Exception ex)
            {
                logger.Error(ex);
            }
        }
        
        /// <summary>
        /// Arguments: 0 record id, 1 type. Returns the content string read from the personal
        /// database.
        /// </summary>
        public void CS_Main_GetErrorScontent()
        {
            
            try
            {
                string sid = e.Arguments.GetValue(0).ToString();
                string stype = e.Arguments.GetValue(1).ToString();
                ReceiveMessage receiveMessage = new ReceiveMessage();
                string cc = receiveMessage.getErrorScontent(m_main.PersonalDB,sid, stype);
                m_chromWeb.setReturnValue(cc,e);

            }
            catch (Exception ex)
            {
                logger.Error(ex);
            }
        }
       
        /// <summary>
        /// Forwards two opaque strings to AddGroupHistory; no reply is sent.
        /// </summary>
        public void CS_Main_AddRightMesg()
        {
            
            try
            {
                string a = e.Arguments.GetValue(0).ToString();
                string w = e.Arguments.GetValue(1).ToString();
                m_messageService.AddGroupHistory(a, w);
                }
            catch (Exception ex)
            {
                logger.Error(ex);
            }
        }
        
        /// <summary>
        /// Arguments: 0 project id, 1 project item id, 2 item name, 3 who. The values are cached by
        /// the form; nothing is returned.
        /// </summary>
        public void CS_Main_CacheInitUserProjItem()
        {
            
            try
            {
                string proj_id = e.Arguments.GetValue(0).ToString();
                string pi_id = e.Arguments.GetValue(1).ToString();
                string pi_name = e.Arguments.GetValue(2).ToString();
                string who = e.Arguments.GetValue(3).ToString();
                m_main.cacheInitUserProjItem(proj_id, pi_id, pi_name, who);
            }
            catch (Exception ex)
            {
                logger.Error(ex);
            }
        }
        
        /// <summary>
        /// Returns the boolean from m_main.canCreateProject for the single string argument.
        /// </summary>
        public void CS_Main_CanCreateProject()
        {
           
            try
            {
                string ss = e.Arguments.GetValue(0).ToString();
                bool bb = m_main.canCreateProject(ss);
                m_chromWeb.setReturnValue(bb, e);
            }
            catch (Exception ex)
            {
                logger.Error(ex);
            }
        }
        
        /// <summary>
        /// Only the exact lowercase text "true" enables full screen; "True", "1" or any other value
        /// means false.
        /// </summary>
        public void CS_Main_ChangeFileInfoSize()
        {
            
            try
            {
                string isfullscreen = e.Arguments.GetValue(0).ToString();
                bool b_isfullscreen = isfullscreen.Equals("true") ? true : false;
                m_main.ChangeFileInfoSize(b_isfullscreen);
            }
            catch (Exception ex)
            {
                logger.Error(ex);
            }
           
        }
        
        /// <summary>
        /// Forwards the first argument to the form's login text box helper. Failures are logged as
        /// text through string concatenation.
        /// </summary>
        public void CS_Main_Add_exLoginTextBox1Value()
        {
            
            try
            {
                string value = e.Arguments.GetValue(0).ToString();
                m_main.add_exLoginTextBox1Value(value);
            }
            catch (Exception ex)
            {
                logger.Error(ex + "");
            }
        }
        
        /// <summary>
        /// Arguments: 0 project id, 1 project item id, forwarded to clearRecycled with no reply.
        /// </summary>
        public void CS_Main_ClearRecycled()
        {
            
            try
            {
                string str_proj_id = e.Arguments.GetValue(0).ToString();
                string str_pi_id = e.Arguments.GetValue(1).ToString();
                m_main.clearRecycled(str_proj_id, str_pi_id);
            }
            catch (Exception ex)
            {
                logger.Error(ex);
            }
        }
        
        /// <summary>
        /// [Obsolete] only raises a compile-time warning; MethodInvok still finds and runs this
        /// method by name.
        /// </summary>
        [Obsolete]
        public void CS_Main_CloseElangshenAD()
        {
            
            try
            {
                // The flag is created only when it does not already exist, so repeated calls leave
                // a single flag.
                if (!Global.IsExistElangshenAd())
                {
                    Global.createElangshenFlag();
                }
            }
            catch (Exception e)
            {
                logger.Error(e);
            }
        }
        /// <summary>
        /// Takes no arguments and returns nothing; it only calls m_main.consult.
        /// </summary>
        public void CS_Main_Consult()
        {

            try
            {
                m_main.consult();
            }
            catch (Exception ex)
            {
                logger.Error(ex);
            }
        }
        
        /// <summary>
        /// Multi-purpose handler: argument 0 names the sub-operation and decides how many further
        /// arguments are read. An unrecognised name does nothing and sends no reply.
        /// </summary>
        public void CS_Main_CreateProjectWin()
        {
           
            try
            {
                string methodName = e.Arguments.GetValue(0).ToString();
                if (methodName.Equals("getUserInfo"))
                {
                    ProjectParameter.getUserInfo(m_main.PersonalDB);
                }
                else if (methodName.Equals("openFile"))
                {
                    // The "create" tag passed to openFile distinguishes this dialog from the
                    // "info" one used by CS_Main_ProjectInfoWin.
                    ProjectParameter.openFile("create");
                }
                else if (methodName.Equals("createProject"))
                {
                    string json = e.Arguments.GetValue(1).ToString();
                    string logoFile = e.Arguments.GetValue(2).ToString();
                    string logoName = e.Arguments.GetValue(3).ToString();
                    string logo_x = e.Arguments.GetValue(4).ToString();
                    string logo_y = e.Arguments.GetValue(5).ToString();
                    // ProjectParameter keeps the database in a static field, so it must be set
                    // before toCreateProject uses it. The same assignment is repeated before other
                    // ProjectParameter calls in this class.
                    TorreLor.Client.model.project.ProjectParameter.PersonalDB = m_main.PersonalDB;
                    ProjectParameter.toCreateProject(json, logoFile, logoName, logo_x, logo_y);
                }
                else if (methodName.Equals("savaLocal"))
                {
                    string project_id = e.Arguments.GetValue(1).ToString();
                    string id_perms = e.Arguments.GetValue(2).ToString();
                    // This branch uses FrmMain.GetInstance() rather than m_main; both name the
                    // main form only if the instance passed to the constructor is the singleton.
                    FrmMain.GetInstance().SaveProjectToLocal(project_id, id_perms);
                    
                }
            }
            catch (Exception ex)
            {
                // Only the exception message is logged here, so the stack trace is lost, unlike
                // most handlers.
                logger.Error(ex.Message);
            }
            
        }
        
        /// <summary>
        /// Arguments: 0 project id, 1 project item id, forwarded to deleteRecord with no reply.
        /// </summary>
        public void CS_Main_DeleteRecord()
        {
            
            try
            {
                string str_proj_id = e.Arguments.GetValue(0).ToString();
                string str_pi_id = e.Arguments.GetValue(1).ToString();
                m_main.deleteRecord(str_proj_id, str_pi_id);
            }
            catch (Exception ex)
            {
                logger.Error(ex);
            }
        }
        
        public void CS_Main_DeleteSyncPi()
        {
        }
        
        public void CS_Main_DeleteSyncProj()
        {
        }
        
        /// <summary>
        /// Deletes one failed message row by id from the personal database using a parameterised
        /// query.
        /// </summary>
        public void CS_Main_DeletSendFaileMsg()
        {
           
            try
            {
                string id = e.Arguments.GetValue(0).ToString();
                int state = 0;
                string sql = " delete from Msg_info  where id=@id ";
                // Dapper's Execute returns the number of affected rows, so state is 0 when no row
                // had that id.
                state = m_main.PersonalDB.DbConnecttion.Execute(sql, new { id = id });
                if (state > 0)
                {
                    // The id is echoed back only when a row was removed; on zero rows the script
                    // gets no return value at all.
                    m_chromWeb.setReturnValue(id, e);
                }
            }
            catch (Exception ex)
            {
                logger.Error(ex);
            }
        }
        
        /// <summary>
        /// Returns the boolean from delLoaclPiOrProj for arguments 0 id and 1 project id.
        /// </summary>
        public void CS_Main_DelLoaclPiOrProj()
        {
        
            try
            {
                string id = e.Arguments.GetValue(0).ToString();
                string proj_id = e.Arguments.GetValue(1).ToString();
                bool flag = m_main.delLoaclPiOrProj(id, proj_id);
                m_chromWeb.setReturnValue(flag, e);
            }
            catch (Exception ex)
            {
                logger.Error(ex);
            }
        }
        
        /// <summary>
        /// Sub-dispatch for the delete-project window: "getProj", "validatePassword" or
        /// "deleteProject" in argument 0. Other names do nothing.
        /// </summary>
        public void CS_Main_DeleteProjWin()
        {
           
            try
            {
                string methodName = e.Arguments.GetValue(0).ToString();
                if (methodName.Equals("getProj"))
                {
                    string pi_id = e.Arguments.GetValue(1).ToString();
                    string proj_id = e.Arguments.GetValue(2).ToString();
                    // The project name comes from the local cache; when nothing is cached the
                    // window still receives an empty name.
                    TorreLor.Model.Project_info info = Cache.getProject(pi_id, proj_id);
                    string projName = "";
                    if (info != null)
                    {
                        projName = info.proj_name;
                    }
                    // The name is pushed through a named script callback rather than returned, so
                    // the page receives it even though no return value is set.
                    m_chromWeb.addCSharpToJsEventHandler("cstojs_SetDeleteProjWin", new object[] { projName });
                }
                else if (methodName.Equals("validatePassword"))
                {
                    string pwd = e.Arguments.GetValue(1).ToString();
                    // Returns whatever string validatePassword produces; the page decides what to
                    // do with it.
                    string backValue = ProjectParameter.validatePassword(pwd);
                    m_chromWeb.setReturnValue(backValue, e);
                }
                else if (methodName.Equals("deleteProject"))
                {
                    string proj_id = e.Arguments.GetValue(1).ToString();
                    string pi_id = e.Arguments.GetValue(2).ToString();
                    // Argument order here is project id then project item id, the reverse of the
                    // "getProj" branch.
                    FrmMain.GetInstance().DeleteProjectFromLocal(proj_id, pi_id);
                }
            }
            catch (Exception ex)
            {
                logger.Error(ex);
            }
        }
        
        /// <summary>
        /// [Obsolete] does not stop MethodInvok from dispatching this method by name.
        /// </summary>
        [Obsolete]
        public void CS_Main_DirProperties()
        {
            
            try
            {
                string str_proj_id = e.Arguments.GetValue(0).ToString();
                string str_id = e.Arguments.GetValue(1).ToString();
                m_main.dirProperties(str_proj_id, str_id);
            }
            catch (Exception ex)
            {
                logger.Error(ex);
            }
        }
        
        /// <summary>
        /// Starts a version load unless one is already running for the same key.
        /// </summary>
        public void CS_Main_DoVersion()
        {
            
            try
            {
                string str_proj_id = e.Arguments.GetValue(0).ToString();
                string str_id = e.Arguments.GetValue(1).ToString();
                string str_parent_id = e.Arguments.GetValue(2).ToString();
                string str_version = e.Arguments.GetValue(3).ToString();
                string str_revs = e.Arguments.GetValue(4).ToString();
                string str_pi_id = e.Arguments.GetValue(5).ToString();

                // Key format is project id, parent id and file id joined by "-", for example
                // "p1-d2-f3". It must match the key the process manager registered for the load.
                string process_id = str_proj_id + "-" + str_parent_id + "-" + str_id;
                // While a load with that key exists, the user is told another file is loading and
                // asked to try later, and the request is dropped with no reply.
                if (ShowProcessManager.GetInstance().IsExists(process_id))
                {
                    UC.ExAlert.GetInstance().ShowAlert("其他文件正在进行加载，请稍后再试", FrmMain.GetInstance());
                    return;
                }
                m_main.doVersion(str_proj_id, str_id, str_parent_id, str_version, str_revs, str_pi_id);
            }
            catch (Exception ex)
            {
                logger.Error(ex);
            }
        }
        
        /// <summary>
        /// [Obsolete] only warns at compile time; this is still callable from script by name.
        /// </summary>
        [Obsolete]
        public void CS_Main_EnterElangshenAD()
        {
            
            try
            {
                if (!Global.IsExistElangshenAd())
                {
                    Global.createElangshenFlag();
                }
                // The login parameter is built from m_main.main_userId and appended directly to
                // the configured base address.
                string param = SystemConfig.getElangShenLogin(m_main.main_userId);
                // Process.Start with an address opens it with the system's default handler.
                System.Diagnostics.Process.Start(SystemConfig.elangshen_login + param);
            }
            catch (Exception e)
            {
                // Every failure, whatever the cause, is logged with the text saying no default
                // browser is set.
                logger.Error("系统没有指定默认浏览器" + e);
            }

        }

        /// <summary>
        /// Sub-dispatch for the quit-project window with the same "getProj" and "validatePassword"
        /// branches as the delete window plus "quitProject".
        /// </summary>
        public void CS_Main_QuitProjWin()
        {
          
            try
            {
                string methodName = e.Arguments.GetValue(0).ToString();
                if (methodName.Equals("getProj"))
                {
                    string pi_id = e.Arguments.GetValue(1).ToString();
                    string proj_id = e.Arguments.GetValue(2).ToString();
                    TorreLor.Model.Project_info info = Cache.getProject(pi_id, proj_id);
                    string projName = "";
                    if (info != null)
                    {
                        projName = info.proj_name;
                    }
                    // IsLastProject reads the static PersonalDB, so the assignment has to come
                    // first.
                    ProjectParameter.PersonalDB = m_main.PersonalDB;
                    bool isLastProject = TorreLor.Client.model.project.ProjectParameter.IsLastProject(pi_id);
                    // The boolean is sent as lowercase text, "true" or "false", so the page can
                    // compare strings.
                    m_chromWeb.addCSharpToJsEventHandler("cstojs_SetQuitProjWin", new object[] { projName, isLastProject.ToString().ToLower() });

                }
                else if (methodName.Equals("validatePassword"))
                {
                    string pwd = e.Arguments.GetValue(1).ToString();
                    string backValue = ProjectParameter.validatePassword(pwd);
                    m_chromWeb.setReturnValue(backValue, e);
                }
                else if (methodName.Equals("quitProject"))
                {
                    string project_id = e.Arguments.GetValue(1).ToString();
                    string pi_id = e.Arguments.GetValue(2).ToString();
                    string type = e.Arguments.GetValue(3).ToString();
                    // The quit operation receives both the common and the personal database.
                    TorreLor.Client.model.project.ProjectParameter.quitProject(project_id, pi_id, type, m_main.CommonDB, m_main.PersonalDB);
                }
            }
            catch (Exception ex)
            {
                logger.Error(ex);
            }
        }
        
        /// <summary>
        /// Arguments: project id, file id, parent id, type, doc type. Returns the permission string
        /// from getFilePerms.
        /// </summary>
        public void CS_Main_GetFilePerms()
        {
           
            try
            {
                string str_proj_id = e.Arguments.GetValue(0).ToString();
                string str_id = e.Arguments.GetValue(1).ToString();
                string str_parent_id = e.Arguments.GetValue(2).ToString();
                string str_type = e.Arguments.GetValue(3).ToString();
                string str_doc_type = e.Arguments.GetValue(4).ToString();
                string perms = m_main.getFilePerms(str_proj_id, str_id, str_parent_id, str_type, str_doc_type);
                m_chromWeb.setReturnValue(perms, e);
            }
            catch (Exception ex)
            {
                logger.Error(ex);
            }
        }
        
        /// <summary>
        /// Fetches an image for the URL in argument 0 and returns its id and size as JSON.
        /// </summary>
        public void CS_Main_GetImage()
        {
           
            try
            {
                string imageId = "";
                string imgSize = "";
                // When the gate declines, the method returns before reading arguments and sets no
                // return value.
                if (!m_main.TimeAllowTips(15)) return;
                string url = e.Arguments.GetValue(0).ToString();
                // imgSize is filled through the out parameter alongside the returned id.
                imageId = m_main.getImage(url, out imgSize);
                if (!String.IsNullOrEmpty(imageId))
                {
                    // Only a non-empty id is wrapped, giving an object such as imageId "a1" and
                    // imgSize "20x30". An empty id is returned as the bare empty string so the
                    // page can detect failure.
                    var m = new { imageId = imageId, imgSize = imgSize };
                    imageId = JsonConvert.SerializeObject(m, Formatting.Indented);
                }
                m_chromWeb.setReturnValue(imageId, e);
            }
            catch (Exception ex)
            {
                logger.Error(ex);
            }
        }
        
        /// <summary>
        /// Returns m_main.getJoinMember's string for the project id in argument 0.
        /// </summary>
        public void CS_Main_GetJoinMember()
        {
            
            try
            {
                string str_pro_id = e.Arguments.GetValue(0).ToString();
                string result = m_main.getJoinMember(str_pro_id);
                m_chromWeb.setReturnValue(result, e);
            }
            catch (Exception ex)
            {
                logger.Error(ex);
            }
        }
        
        /// <summary>
        /// Arguments: project id, id, parent id and a scroll flag. The list is not returned here,
        /// so results reach the page through the form.
        /// </summary>
        public void CS_Main_GetLeftDirList()
        {
           
            try
            {
                string str_proj_id = e.Arguments.GetValue(0).ToString();
                string str_id = e.Arguments.GetValue(1).ToString();
                string str_parent_id = e.Arguments.GetValue(2).ToString();
                string scroll_get = e.Arguments.GetValue(3).ToString();
                m_main.getLeftDirList(str_proj_id, str_id, str_parent_id, scroll_get);
            }
            catch (Exception ex)
            {
                logger.Error(ex);
            }

        }
        
        /// <summary>
        /// Forwards the project id; the count is not returned by this method.
        /// </summary>
        public void CS_Main_GetNotAuditNum()
        {
           
            try
            {
                string str_pro_id = e.Arguments.GetValue(0).ToString();
                m_main.getNotAuditNum(str_pro_id);
            }
            catch (Exception ex)
            {
                logger.Error(ex);
            }
        }
        
        /// <summary>
        /// Returns the permission string for the project id in argument 0.
        /// </summary>
        public void CS_Main_GetPermsFromPItemByUser()
        {
           
            try
            {
                string str_pro_id = e.Arguments.GetValue(0).ToString();
                string result = m_main.getPermsFromPItemByUser(str_pro_id);
                m_chromWeb.setReturnValue(result, e);
            }
            catch (Exception ex)
            {
                logger.Error(ex);
            }
        }
        
        /// <summary>
        /// Arguments: 0 project id, 1 project item id. Returns the permission string.
        /// </summary>
        public void CS_Main_GetPermsFromPorjByUser()
        {
           
            try
            {
                string str_pro_id = e.Arguments.GetValue(0).ToString();
                string str_pi_id = e.Arguments.GetValue(1).ToString();
                string result = m_main.getPermsFromPorjByUser(str_pro_id, str_pi_id);
                m_chromWeb.setReturnValue(result, e);
            }
            catch (Exception ex)
            {
                logger.Error(ex);
            }
        }
        
        /// <summary>
        /// Returns the logo name for the project id in argument 0.
        /// </summary>
        public void CS_Main_GetProjLogo()
        {
           
            try
            {
                string proj_id = e.Arguments.GetValue(0).ToString();
                string logoName = m_main.getProjLogo(proj_id);
                m_chromWeb.setReturnValue(logoName, e);
            }
            catch (Exception ex)
            {
                logger.Error(ex);
            }
        }
        
        /// <summary>
        /// Arguments: 0 project id, 1 project item id. Returns the project name.
        /// </summary>
        public void CS_Main_GetProjName()
        {
           
            try
            {
                string str_projid = e.Arguments.GetValue(0).ToString();
                string str_pi_id = e.Arguments.GetValue(1).ToString();
                string projName = m_main.getProjName(str_projid, str_pi_id);
                m_chromWeb.setReturnValue(projName, e);
            }
            catch (Exception ex)
            {
                logger.Error(ex);
            }
        }
        
        /// <summary>
        /// Five positional arguments: project id, order, page, rows and a page-change flag, all
        /// passed as text.
        /// </summary>
        public void CS_Main_GetRecycledList()
        {
            
            try
            {
                string str_pro_id = e.Arguments.GetValue(0).ToString();
                string str_order = e.Arguments.GetValue(1).ToString();
                string str_page = e.Arguments.GetValue(2).ToString();
                string str_rows = e.Arguments.GetValue(3).ToString();
                string str_page_change = e.Arguments.GetValue(4).ToString();
                m_main.getRecycledList(str_pro_id, str_order, str_page, str_rows, str_page_change);
            }
            catch (Exception ex)
            {
                logger.Error(ex);
            }
        }
        
        /// <summary>
        /// Returns the user JSON for the id in argument 0; CS_Main_GetUserInfoById does the same
        /// through the same form method.
        /// </summary>
        public void CS_Main_GetUserInfo()
        {
           
            try
            {
                string str_id = e.Arguments.GetValue(0).ToString();
                string file_json = m_main.getUserInfo(str_id);
                m_chromWeb.setReturnValue(file_json, e);
            }
            catch (Exception ex)
            {
                logger.Error(ex);
            }
        }
        
        /// <summary>
        /// Returns whatever getUserName produces for the user id in argument 0.
        /// </summary>
        public void CS_Main_GetUserName()
        {
           
            try
            {
                string user_id = e.Arguments.GetValue(0).ToString();
                string user_json = m_main.getUserName(user_id);
                m_chromWeb.setReturnValue(user_json, e);
            }
            catch (Exception ex)
            {
                logger.Error(ex);
            }
        }
        
        /// <summary>
        /// Opens a configured address with the system default handler. Every failure is logged as a
        /// missing default browser.
        /// </summary>
        public void CS_Main_GoToBravaTra()
        {
           
            try
            {
                System.Diagnostics.Process.Start(TorreLor.Client.Common.SystemConfig.yxz_kr);
            }
            catch (Exception e)
            {
                logger.Error("系统没有指定默认浏览器" + e);
            }
        }
        
        /// <summary>
        /// This handler has no try block, so any exception is logged by MethodInvok.
        /// </summary>
        public void CS_Main_HideMore()
        {
           
            m_main.HideMore();
        }
        
        /// <summary>
        /// Inserts a local record for arguments 0 id and 1 project id.
        /// </summary>
        public void CS_Main_InsertLoaclPiOrProj()
        {
          
            try
            {
                string id = e.Arguments.GetValue(0).ToString();
                string proj_id = e.Arguments.GetValue(1).ToString();
                m_main.insertLoaclPiOrProj(id, proj_id);
                // addProjItem runs only when a project id was given; an empty one means only the
                // item record is inserted.
                if (proj_id != "")
                {
                    m_main.addProjItem();
                }
            }
            catch (Exception ex)
            {
                logger.Error(ex);
            }
        }
        
        /// <summary>
        /// Returns true when the user manages the project item, using a new FilePermsManage.
        /// </summary>
        public void CS_Main_IsProjItemManager()
        {
           
            try
            {
                string proj_id = e.Arguments.GetValue(0).ToString();
                string pi_id = e.Arguments.GetValue(1).ToString();
                FilePermsManage fm = new FilePermsManage();
                bool isProjManager = fm.IsPIManager(proj_id, pi_id);
                m_chromWeb.setReturnValue(isProjManager, e);
            }
            catch (Exception ex)
            {
                logger.Error(ex);
            }
        }
        
        /// <summary>
        /// Returns true when the user manages either the project item or the project; the two
        /// checks run in that order and both always run.
        /// </summary>
        public void CS_Main_IsProjManager()
        {
           
            try
            {
                string proj_id = e.Arguments.GetValue(0).ToString();
                string id_perms = e.Arguments.GetValue(1).ToString();
                string pi_id = e.Arguments.GetValue(2).ToString();
                FilePermsManage fm = new FilePermsManage();
                // 项目项管理员判断
                bool isPIManager = fm.IsPIManager(proj_id, pi_id);
                // 项目管理员判断
                bool isProjManager = fm.IsProjManager(proj_id, id_perms, pi_id);
                m_chromWeb.setReturnValue(isPIManager || isProjManager, e);
            }
            catch (Exception ex)
            {
                logger.Error(ex);
            }
        }
        
        /// <summary>
        /// Sub-dispatch for the apply-to-join window: "getProjByPrNumber" looks up by number,
        /// "applyToJoinProject" also sends a reason. Neither branch returns a value.
        /// </summary>
        public void CS_Main_ApplyJoinProjectWin()
        {
           
            try
            {
                string methodName = e.Arguments.GetValue(0).ToString();
                if (methodName.Equals("getProjByPrNumber"))
                {
                    string prNumber = e.Arguments.GetValue(1).ToString();
                    ProjectParameter.getProjByPrNumber(prNumber);
                }
                else if (methodName.Equals("applyToJoinProject"))
                {
                    string prNumber = e.Arguments.GetValue(1).ToString();
                    string applyReason = e.Arguments.GetValue(2).ToString();
                    ProjectParameter.applyToJoinProject(prNumber, applyReason);
                }
            }
            catch (Exception ex)
            {
                logger.Error(ex);
            }
        }
      
        public void CS_Main_LoadMesgImage()
        {
           
            try
            {
            }
            catch (Exception ex)
            {
                logger.Error(ex);
            }
        }
        /// <summary>
        /// Sends an image in the message window and returns its id and size as JSON.
        /// </summary>
        public void CS_Main_MsgSendimg()
        {
            
            try
            {
                string imageId = "";
                string imgSize = "";
                // Unlike CS_Main_GetImage, a declined gate still replies, with an empty string, so
                // the page is not left waiting.
                if (m_main.TimeAllowTips(15))
                {
                    imageId = m_main.msg_sendimg(out imgSize);
                }
                string value = "";
                if (!String.IsNullOrEmpty(imageId))
                {
                    // An empty id leaves value empty, which the page can read as no image sent.
                    var m = new { imageId = imageId, imgSize = imgSize };
                    value = JsonConvert.SerializeObject(m, Formatting.Indented);
                }
                m_chromWeb.setReturnValue(value, e);
            }
            catch (Exception ex)
            {
                logger.Error(ex);
            }
        }
        

    /// <summary>
    /// Drops a message id from the form's MsgBuffer once the page confirms the message was added.
    /// </summary>
    public void CS_Main_NoticeCsharpAddPMsgIsOK()
        {
          try
          {
              string MsgIdAddIsOk = e.Arguments.GetValue(0).ToString();
              logger.Error("将此次查询的消息从缓存中移除------------------------------------------"+MsgIdAddIsOk);
              // The key is removed only when present.
              if (m_main.MsgBuffer.ContainsKey(MsgIdAddIsOk))
              {
                 m_main.MsgBuffer.Remove(MsgIdAddIsOk);
              }
              
          }
          catch (Exception)
          {
              
          }
        }
        
        /// <summary>
        /// Opens an image file after the same TimeAllowTips(15) gate; a declined gate returns
        /// before the arguments are read.
        /// </summary>
        public void CS_Main_OpenImage()
        {
            
            try
            {
                if (!m_main.TimeAllowTips(15)) return;
                string str_pi_id = e.Arguments.GetValue(0).ToString();
                string str_proj_id = e.Arguments.GetValue(1).ToString();
                string str_file_id = e.Arguments.GetValue(2).ToString();
                m_main.openImage(str_pi_id, str_proj_id, str_file_id);
            }
            catch (Exception ex)
            {
                logger.Error(ex);
            }
        }
        
        /// <summary>
        /// Arguments: 0 image id, 1 image name, forwarded to downImageWhere after the gate.
        /// </summary>
        public void CS_Main_downMsgImage()
        {

            try
            {
                if (!m_main.TimeAllowTips(15)) return;
                string imageid = e.Arguments.GetValue(0).ToString();
                string imagename = e.Arguments.GetValue(1).ToString();
                m_main.downImageWhere(imageid, imagename);
            }
            catch (Exception ex)
            {
                logger.Error(ex);
            }
        }
        /// <summary>
        /// Opens a link from a chat message in the default handler, but only when it resolves to an
        /// absolute http or https address.
        /// </summary>
        public void CS_Main_OpenMsgLink()
        {
           
            try
            {
                string url = e.Arguments.GetValue(0).ToString();
                if (url.IndexOf("http://") < 0 && url.IndexOf("https://") < 0)
                {
                    url = "http://" + url;
                }
                // HTML entities are decoded after prefixing, so a link shown in the page as
                // "a&amp;b" is opened as "a&b".
                url = System.Web.HttpUtility.HtmlDecode(url);
                Uri uri;
                // Anything that does not parse as absolute, or parses with another scheme, is
                // logged and not opened.
                if (!Uri.TryCreate(url, UriKind.Absolute, out uri)
                    || (uri.Scheme != Uri.UriSchemeHttp && uri.Scheme != Uri.UriSchemeHttps))
                {
                    logger.Error("无效的消息链接：" + url);
                    return;
                }
                // AbsoluteUri passes the normalised form of the address to Process.Start, not the
                // raw input.
                System.Diagnostics.Process.Start(uri.AbsoluteUri);
            }
            catch (Exception e)
            {
                logger.Error("系统没有指定默认浏览器" + e);
            }

        }
        
        /// <summary>
        /// No arguments; calls FileUrlParameter.initFileLinkGuide and returns nothing.
        /// </summary>
        public void CS_Main_InitFileLinkGuide()
        {
          
            try
            {
                FileUrlParameter.initFileLinkGuide();
            }
            catch (Exception ex)
            {
                logger.Error(ex);
            }
        }
        
        /// <summary>
        /// Builds a web template page address from seven positional arguments plus cached item and
        /// project data, and opens it through OnlineBrowser.
        /// </summary>
        public void CS_Main_JumpToWebTemplate()
        {
            try
            {
                string pi_id = e.Arguments.GetValue(0).ToString();
                string proj_id = e.Arguments.GetValue(1).ToString();
                string parent_id = e.Arguments.GetValue(2).ToString();
                string template_path = e.Arguments.GetValue(3).ToString();
                string parent_ids = e.Arguments.GetValue(4).ToString();
                string template_type =  e.Arguments.GetValue(5).ToString();
                string post = e.Arguments.GetValue(6).ToString();

                // With post set to "true", the project's check time is updated before the page is
                // opened; any other value skips the update.
                if ("true".Equals(post))
                {
                    SysTemplatePara.updateCheckTime(m_main.PersonalDB, proj_id);
                }                

                // A missing cache entry gives an empty pi_name rather than an error.
                TorreLor.Model.ExProjItemInfo piInfo = Cache.getProjItem(pi_id);
                string pi_name = "";
                if (piInfo != null)
                {
                    pi_name = piInfo.pi_name;
                }

                TorreLor.Model.Project_info proejctInfo = Cache.getProject(pi_id, proj_id);
                string proj_temp_type = "";
                if (proejctInfo != null)
                {
                    proj_temp_type = proejctInfo.proj_temp_type;
                }              

                string yxz_path = "";
                // "cus" selects the custom template page; every other value, including empty,
                // selects the system template page.
                if ("cus".Equals(template_type))
                {
                    yxz_path = "/web/custemplate?";
                }
                else
                {
                    yxz_path = "/web/systemplate?";
                }
                // Parameters are appended in a fixed order; only tem_path and pi_name are
                // URL-encoded here, so the other values are used as they arrive.
                yxz_path = yxz_path + "loginType=pcclient";
                yxz_path = yxz_path +"&pi_id=" + pi_id;
                yxz_path = yxz_path +"&proj_id=" + proj_id;
                yxz_path = yxz_path +"&user_id=" + ConstOperation.User_Id;
                yxz_path = yxz_path +"&parent_id=" + parent_id;
                yxz_path = yxz_path +"&tem_path=" + System.Web.HttpUtility.UrlEncode(template_path);
                yxz_path = yxz_path +"&token_id=" + ConstOperation.ParaTokenValue;
                yxz_path = yxz_path + "&pi_name=" + System.Web.HttpUtility.UrlEncode(pi_name);
                yxz_path = yxz_path + "&parent_ids=" + parent_ids;
                // proj_temp_type is added only when the cached project has a non-empty value.
                if (!"".Equals(proj_temp_type) && proj_temp_type != null)
                {
                    yxz_path = yxz_path + "&proj_temp_type=" + proj_temp_type;
                }
                // The page address is appended to ConstOperation.YXZWebIndexValue, which must
                // therefore be the base address without a trailing path.
                String url = ConstOperation.YXZWebIndexValue + yxz_path;
                OnlineBrowser onlineBrowser = new OnlineBrowser();
                onlineBrowser.StartBroswerOne(url);
            }
            catch (Exception ex)
            {
                // Any failure, including a cache or encoding error, is logged with the
                // default-browser text.
                logger.Error("系统没有指定默认浏览器" + ex);
            }
        }
        /// <summary>
        /// Returns the boolean from hasUpdateProjPerm for arguments 0 project item id and 1 user
        /// id. There is no try block, so errors go to MethodInvok's log.
        /// </summary>
        public void CS_Main_GetUpdatePrPerm()
        {

            string pi_id = e.Arguments.GetValue(0).ToString();
            string user_id = e.Arguments.GetValue(1).ToString();
            bool value = ProjectParameter.hasUpdateProjPerm(pi_id, user_id);
            m_chromWeb.setReturnValue(value, e);
        }
        
        /// <summary>
        /// Sub-dispatch for the project info window: "hasUpdateProjPerm", "copyNumber", "openFile"
        /// or "updateInfo". Only the first sets a return value.
        /// </summary>
        public void CS_Main_ProjectInfoWin()
        {
          
            try
            {
                string methodName = e.Arguments.GetValue(0).ToString();
                if ("hasUpdateProjPerm".Equals(methodName))
                {
                    string pi_id = e.Arguments.GetValue(1).ToString();
                    string user_id = e.Arguments.GetValue(2).ToString();
                    bool isHasUpdateProjPerm = ProjectParameter.hasUpdateProjPerm(pi_id, user_id);
                    m_chromWeb.setReturnValue(isHasUpdateProjPerm, e);
                }
                else if ("copyNumber".Equals(methodName))
                {
                    string prNumber = e.Arguments.GetValue(1).ToString();
                    ProjectParameter.CopyNumber(prNumber);
                }
                else if (methodName.Equals("openFile"))
                {
                    ProjectParameter.openFile("info");
                }
                else if (methodName.Equals("updateInfo"))
                {
                    string proj_id = e.Arguments.GetValue(1).ToString();
                    string json = e.Arguments.GetValue(2).ToString();
                    string logoFile = e.Arguments.GetValue(3).ToString();
                    string logoName = e.Arguments.GetValue(4).ToString();
                    string logo_x = e.Arguments.GetValue(5).ToString();
                    string logo_y = e.Arguments.GetValue(6).ToString();
                    // updateProjectInfo relies on the static PersonalDB, so it is set before the
                    // call.
                    TorreLor.Client.model.project.ProjectParameter.PersonalDB = m_main.PersonalDB;
                    ProjectParameter.updateProjectInfo(proj_id, json, logoFile, logoName, logo_x, logo_y);
                }
            }
            catch (Exception ex)
            {
                logger.Error(ex);
            }

        }
        
        /// <summary>
        /// Arguments: 0 project id, 1 project item id, forwarded to projectMember.
        /// </summary>
        public void CS_Main_ProjectMember()
        {
           
            try
            {
                string str_project_id = e.Arguments.GetValue(0).ToString();
                string str_pi_id = e.Arguments.GetValue(1).ToString();
                m_main.projectMember(str_project_id, str_pi_id);
            }
            catch (Exception ex)
            {
                logger.Error(ex);
            }
        }
        
        /// <summary>
        /// [Obsolete] with a reason text still leaves this method dispatchable from script.
        /// </summary>
        [Obsolete("移交项目")]
        public void CS_Main_TurnProjectWin()
        {
         
            try
            {
                string methodName = e.Arguments.GetValue(0).ToString();
                if (methodName.Equals("validatePassword"))
                {
                    string pwd = e.Arguments.GetValue(1).ToString();
                    string proj_id = e.Arguments.GetValue(2).ToString();
                    string str_pi_id = e.Arguments.GetValue(3).ToString();
                    string str_new_users = e.Arguments.GetValue(4).ToString();
                    // Both branches read the same trailing arguments: project id, project item id
                    // and the new users string.
                    ProjectParameter.validateAndGetMemberList(pwd, proj_id, str_pi_id, str_new_users);
                }
                else if (methodName.Equals("turnProject"))
                {
                    string json = e.Arguments.GetValue(1).ToString();
                    string proj_id = e.Arguments.GetValue(2).ToString();
                    string str_pi_id = e.Arguments.GetValue(3).ToString();
                    string str_new_users = e.Arguments.GetValue(4).ToString();
                    ProjectParameter.turnProjManager(json, proj_id, str_pi_id, str_new_users);
                }
            }
            catch (Exception ex)
            {
                logger.Error(ex);
            }
        }
        
        /// <summary>
        /// Only the "quitProjItem" sub-operation exists. Password validation runs with the static
        /// PersonalDB set just before it, and there is no local try block.
        /// </summary>
        public void CS_Main_QuitProjItemWin()
        {
          
            string methodName = e.Arguments.GetValue(0).ToString();
            if (methodName.Equals("quitProjItem"))
            {
                string pi_id = e.Arguments.GetValue(1).ToString();
                string pwd = e.Arguments.GetValue(2).ToString();
                TorreLor.Client.model.projectitem.ProjItemParameters.PersonalDB = m_main.PersonalDB;
                TorreLor.Client.model.projectitem.ProjItemParameters.validatePassWord(pi_id, pwd);
            }
        }
        
        /// <summary>
        /// Arguments: project id, file id, project item id, parent id, in that order, forwarded to
        /// rebackRecord.
        /// </summary>
        public void CS_Main_RebackRecord()
        {
            
            try
            {
                string str_proj_id = e.Arguments.GetValue(0).ToString();
                string str_file_id = e.Arguments.GetValue(1).ToString();
                string str_pi_id = e.Arguments.GetValue(2).ToString();
                string str_parent_id = e.Arguments.GetValue(3).ToString();
                m_main.rebackRecord(str_proj_id, str_file_id, str_pi_id, str_parent_id);
            }
            catch (Exception ex)
            {
                logger.Error(ex);
            }
        }
       
        /// <summary>
        /// Records the previous project item and project ids in static ConstOperation fields and
        /// resets LOAD_COUNT to 0 before the ids are read.
        /// </summary>
        public void CS_Main_SetOldId()
        {
         
            ConstOperation.LOAD_COUNT = 0;
            string piId = e.Arguments.GetValue(0).ToString();
            string projId = e.Arguments.GetValue(1).ToString();
            ConstOperation.OLD_PI_ID = piId;
            ConstOperation.OLD_PROJ_ID = projId;
        }
        
        public void CS_Main_RefreshAllContent()
        {
            
            m_main.refreshAllContent();
        }

        /// <summary>
        /// Returns the current static IS_REFRESH value without arguments.
        /// </summary>
        public void CS_Main_IsRefresh()
        {
            m_chromWeb.setReturnValue(ConstOperation.IS_REFRESH, e);
        }
        
        /// <summary>
        /// Removes a transfer entry by id from the transfer form, if that form instance exists; a
        /// null form means nothing to remove.
        /// </summary>
        public void CS_Main_RemoveTranspi()
        {
            
            try
            {
                string id = e.Arguments.GetValue(0).ToString();
                FrmNewTransForm form = FrmNewTransForm.GetInstance_Trans();
                if (form != null)
                {
                    form.removeitem(id);
                }
            }
            catch (Exception ex)
            {
                logger.Error(ex);
            }
        }
        
        /// <summary>
        /// Same behaviour as CS_Main_RemoveTranspi; both call removeitem on the same form.
        /// </summary>
        public void CS_Main_RemoveTransproj()
        {
            
            try
            {
                string id = e.Arguments.GetValue(0).ToString();
                FrmNewTransForm form = FrmNewTransForm.GetInstance_Trans();
                if (form != null)
                {
                    form.removeitem(id);
                }
            }
            catch (Exception ex)
            {
                logger.Error(ex);
            }
        }
       
        /// <summary>
        /// Returns the content and image data of a stored message so the page can resend it.
        /// </summary>
        public void CS_Main_GetReSendFaileMsg()
        {
           
            string id = e.Arguments.GetValue(0).ToString();
            string sql = " select * from Msg_info  where id=@id ";
            // SingleOrDefault yields null when no row has this id and throws when more than one
            // does; either way the exception reaches MethodInvok's log and no value is returned.
            var item = m_main.PersonalDB.DbConnecttion.Query<Msg_InfoEx>(sql, new { id = id }).SingleOrDefault();          
            // The anonymous object serialises to JSON keys named Content and Image_data.
            var ms = new { item.Content, item.Image_data };
            string value = JsonConvert.SerializeObject(ms, Newtonsoft.Json.Formatting.Indented);           
            m_chromWeb.setReturnValue(value, e);
        }
     
        /// <summary>
        /// Resends a failed message on a task; both arguments are read first because the task must
        /// not read the shared field e.
        /// </summary>
        public void CS_Main_ReSendFaileMsg()
        {
          string id = e.Arguments.GetValue(0).ToString();
            string content = e.Arguments.GetValue(1).ToString();
           Task.Factory.StartNew(() =>
            {
                // With the network status false, the page is told through cstojs_ShouWuwang with
                // the message id and no resend is attempted.
                if (!CheckNetWork.current_status)
                {
                    FrmMain.GetInstance().cw.addCSharpToJsEventHandler("cstojs_ShouWuwang",new object[]{id});
                }
                else
                    m_messageInfo.ReSendFaileMsg(m_messageService, id, content);
            });
        }
       
        /// <summary>
        /// Arguments: 0 project item id, 1 who, forwarded to roleinfo.
        /// </summary>
        public void CS_Main_Roleinfo()
        {
            
            try
            {
                string pi_id = e.Arguments.GetValue(0).ToString();
                string str_who = e.Arguments.GetValue(1).ToString();
                m_main.roleinfo(pi_id, str_who);
            }
            catch (Exception ex)
            {
                logger.Error(ex);
            }
        }
        
        /// <summary>
        /// Sends a chat message built from seven positional arguments and reports the service
        /// result back through a script callback.
        /// </summary>
        public void CS_Main_SendMsg()
        {
        
            try
            {
                string operate_id = e.Arguments.GetValue(0).ToString();
                string accept_id = e.Arguments.GetValue(1).ToString();
                string content = e.Arguments.GetValue(2).ToString();
                string type = e.Arguments.GetValue(3).ToString();
                string is_pub = e.Arguments.GetValue(4).ToString();
                string file_name = e.Arguments.GetValue(5).ToString();
                string right_pi_id = e.Arguments.GetValue(6).ToString();

                // The task only queues work on the form's UI thread through BeginInvoke, so the
                // send itself runs on the UI thread; this handler returns immediately.
                Task.Factory.StartNew(() =>
                {
                    this.m_main.BeginInvoke(new Action(() =>
                    {                        
                        // Works on a copy made by Clone, so per-message fields do not change the
                        // template that CS_Main_Taolun maintains.
                        Msg_InfoEx info = this.m_messageInfo.MsgInfoEx.Clone() as Msg_InfoEx;                        
                        info.RightPIID = right_pi_id;
                        info.Opera_id = operate_id;
                        info.Accept_id = accept_id;
                        info.Content = content;
                        info.Type = type;
                        info.Is_pub = is_pub;
                        info.File_name = file_name;
                        // Pi_id and RightPIID are both set from argument 6.
                        info.Pi_id = right_pi_id;
                        // The sender is always the logged-in user, independent of the operate_id
                        // argument.
                        info.Send_id = ConstOperation.User_Id; 
                        string ret = m_messageService.SendChat(info);
                        // The page learns the outcome only through cstojs_FeedbackOfsendMesg,
                        // since the original call has returned by then.
                        m_chromWeb.addCSharpToJsEventHandler("cstojs_FeedbackOfsendMesg", new object[] { ret });
                    }));
                });
            }
            catch (Exception ex)
            {
                logger.Error(ex);
            }
        }
       
        /// <summary>
        /// Shows a confirmation with the text in argument 0 and returns the user's choice as a
        /// boolean.
        /// </summary>
        public void CS_Main_ShowConfirm()
        {
            
            try
            {
                string msgText = e.Arguments.GetValue(0).ToString();
                bool result = m_main.ShowConfirm(msgText);
                m_chromWeb.setReturnValue(result, e);
            }
            catch (Exception ex)
            {
                logger.Error(ex);
            }
        }
        
        /// <summary>
        /// Shows the text in argument 0 through m_main.showError.
        /// </summary>
        public void CS_Main_ShowError()
        {
            
            try
            {
                string strMsg = e.Arguments.GetValue(0).ToString();
                m_main.showError(strMsg);
            }
            catch (Exception ex)
            {
                logger.Error(ex);
            }
        }
       
        /// <summary>
        /// Shows the text in argument 0 through m_main.showMesg.
        /// </summary>
        public void CS_Main_ShowMesg()
        {
            
            try
            {
                string strMsg = e.Arguments.GetValue(0).ToString();
                m_main.showMesg(strMsg);
            }
            catch (Exception ex)
            {
                logger.Error(ex);
            }
        }
        
        /// <summary>
        /// Also routes its text through m_main.showMesg.
        /// </summary>
        public void CS_Main_ShowWarning()
        {
            
            try
            {
                string strMsg = e.Arguments.GetValue(0).ToString();
                m_main.showMesg(strMsg);
            }
            catch (Exception ex)
            {
                logger.Error(ex);
            }
        }
        public void CS_Main_SkipToRenewUrl()
        {
        }
       
        public void CS_Main_Sync()
        {
        }
       
        /// <summary>
        /// Switches the message view to discussing a file.
        /// </summary>
        public void CS_Main_Taolun()
        {
            try
            {
                string proj_id = e.Arguments.GetValue(0).ToString();
                string pi_id = e.Arguments.GetValue(1).ToString();
                string fileid = e.Arguments.GetValue(2).ToString();
                // The shared template is updated first so later sends, which clone it, carry this
                // project, item and file.
                m_messageInfo.MsgInfoEx.RightPIID = pi_id;
                m_messageInfo.MsgInfoEx.Proj_id = proj_id;
                m_messageInfo.MsgInfoEx.DisucssFileID = fileid;
                m_messageService.ChangeDiscuss(pi_id, proj_id, fileid);
            }
            catch (Exception ex)
            {
                logger.Error(ex);
            }
        }
        /// <summary>
        /// Forwards the project item id to toPIInfo.
        /// </summary>
        public void CS_Main_ToPIInfo()
        {
            
            try
            {
                string pi_id = e.Arguments.GetValue(0).ToString();
                m_main.toPIInfo(pi_id);
            }
            catch (Exception ex)
            {
                logger.Error(ex);
            }
        }

        #region updateProjItemInfo、updatePiLogo、SetDataObject
        /// <summary>
        /// Seven positional string arguments are passed unchanged to UpdateProjItemInfo; nothing is
        /// returned.
        /// </summary>
        public void CS_Main_updateProjItemInfo()
        {            
            try
            {
                string json = e.Arguments.GetValue(0).ToString();
                string objstr = e.Arguments.GetValue(1).ToString();
                string piId = e.Arguments.GetValue(2).ToString();
                string projId = e.Arguments.GetValue(3).ToString();
                string ispub = e.Arguments.GetValue(4).ToString();
                string addspace = e.Arguments.GetValue(5).ToString();
                string renew = e.Arguments.GetValue(6).ToString();
                this.m_main.UpdateProjItemInfo(json, objstr, piId, projId, ispub, addspace, renew);

            }
            catch (Exception ex)
            {
                logger.Error(ex);
            }
        }

        /// <summary>
        /// Arguments: logo path, name, x and y offsets as text, forwarded to UpdatePiLogo.
        /// </summary>
        public void CS_Main_updatePiLogo()
        {            
            try
            {
                string path = e.Arguments.GetValue(0).ToString();
                string name = e.Arguments.GetValue(1).ToString();
                string x = e.Arguments.GetValue(2).ToString();
                string y = e.Arguments.GetValue(3).ToString();
                this.m_main.UpdatePiLogo(path, name, x, y);

            }
            catch (Exception ex)
            {
                logger.Error(ex);
            }
        }

        /// <summary>
        /// Passes the single string argument to the form's SetDataObject.
        /// </summary>
        public void CS_Main_SetDataObject()
        {            
            try
            {
                string objstr = e.Arguments.GetValue(0).ToString();
                this.m_main.SetDataObject(objstr);

            }
            catch (Exception ex)
            {
                logger.Error(ex);
            }
        }
        #endregion
        
        
        /// <summary>
        /// Plays the message sound and, when the main window is minimised or hidden, also shows a
        /// pop-up tip. Returns whether the window was in that state.
        /// </summary>
        public void CS_Main_JudgeWindowMin()
        {
            bool windowMinFlag = false;
            // The window counts as minimised when FrmMain's state is Minimized or m_main is not
            // visible.
            if (FrmMain.GetInstance().WindowState == FormWindowState.Minimized || !m_main.Visible)
            {
                windowMinFlag = true;
                // The argument is read only in this branch, so a call with no arguments works
                // while the window is shown.
                string nc = e.Arguments.GetValue(0).ToString();
                string content = ToolUtils.getJson(nc, "content");
                content = ToolUtils.GetHtmlContent(content);
                // Pop-up and sound are controlled by two separate settings; either can be on
                // without the other.
                if (SystemSetPara.canRunPop)
                {
                    FrmMain.GetInstance().ShowTipNew(nc);
                }
                if (SystemSetPara.canRunPlay)
                {
                    ToolUtils.play();
                }
            }
            else
            {
                if (SystemSetPara.canRunPlay)
                {
                    ToolUtils.play();//提示音设置判断正常播放
                }
            }
            // The page receives true only when the window was minimised or hidden.
            m_chromWeb.setReturnValue(windowMinFlag, e);
        }

        /// <summary>
        /// Shows a pop-up tip and plays the sound for an incoming message, unless it was sent by
        /// the logged-in user.
        /// </summary>
        public void CS_Main_ShowBalloonTip()
        {
            string msg = e.Arguments.GetValue(0).ToString();
            string content = ToolUtils.getJson(msg, "content");
            string san_id = ToolUtils.getJson(msg, "send_id");
            // Messages whose send_id equals Global.LoginUserId are skipped entirely, so one's own
            // messages never raise a tip.
            if (!san_id.Equals(Global.LoginUserId))
            {
                content = ToolUtils.GetHtmlContent(content);
                if (SystemSetPara.canRunPop)
                {
                    FrmMain.GetInstance().ShowTipNew(msg);
                }
                if (SystemSetPara.canRunPlay)
                {
                    ToolUtils.play();
                }
            }
        }
        
        /// <summary>
        /// Marks messages as read through one of two update paths, then refreshes counters, the
        /// page and the notification window.
        /// </summary>
        public void CS_Main_UpdateMsgStatus()
        {
           
            try
            {
                string pi_id = e.Arguments.GetValue(0).ToString();
                string proj_id = e.Arguments.GetValue(1).ToString();
                string msg_id = e.Arguments.GetValue(2).ToString();
                string type = e.Arguments.GetValue(3).ToString();
                string currentPiid = e.Arguments.GetValue(4).ToString();
                string isAt = e.Arguments.GetValue(5).ToString();
                string result = "";
                MainExec me = new MainExec();
                // isAt "multi" uses updateMongoMsgStatus; any other value uses updateMsgStatus.
                if (isAt.Equals("multi"))
                {
                    // MainExec.Process receives the update as the first delegate and the follow-up
                    // as the second.
                    me.Process(delegate()
                   {
                       result = m_messageInfo.updateMongoMsgStatus(pi_id, proj_id, msg_id, type);
                   }, delegate()
                   {
                       if ("true".Equals(result))
                       {
                           m_messageService.UpLeftTreeUnReadNumber(currentPiid);
                       }

                       // In this path FilterMessageRemove runs whatever the update returned, and
                       // receives isAt "multi", so "upPersonOneMsg" maps to ProjectItem.
                       FilterMessageRemove(pi_id, proj_id, type, isAt);
                   }
                   );
                }
                else
                {
                    me.Process(delegate()
                      {
                          result = m_messageInfo.updateMsgStatus(pi_id, proj_id, msg_id, type);
                      }, delegate()
                      {
                          if ("true".Equals(result))
                          {
                              // Left tree counts refresh only for item or project message types,
                              // and only when a current item id was sent.
                              if (("upPiMsg".Equals(type) || "upProMsg".Equals(type)) && !"".Equals(currentPiid))
                              {
                                  m_messageService.UpLeftTreeUnReadNumber(currentPiid);
                              }
                              // "upAllComMsg" refreshes the common message count instead.
                              if ("upAllComMsg".Equals(type) && !"".Equals(currentPiid))
                              {
                                  m_messageService.UpComMsgUnReadNumber(currentPiid);
                              }

                              // The page is told about the change only after a successful update
                              // in this path.
                              FrmMain.GetInstance().cw.addCSharpToJsEventHandler("cstojs_upHomeMsgStatusAndNum", new object[] { msg_id, pi_id, proj_id, type });

                              FilterMessageRemove(pi_id, proj_id, type, isAt);
                          }
                      }
                   );
                }


                // The reply carries whatever result holds when Process returns: "true", another
                // status, or still "" if the first delegate has not assigned it.
                m_chromWeb.setReturnValue(result, e);
            }
            catch (Exception ex)
            {
                logger.Error(ex);
            }
        }
       
        /// <summary>
        /// Clears notification flashing for one message group without changing any stored status.
        /// </summary>
        public void Cs_Main_CancelFilcker()
        {
            try
            {
                string pi_id = e.Arguments.GetValue(0).ToString();
                string proj_id = e.Arguments.GetValue(1).ToString();
                string type = e.Arguments.GetValue(2).ToString();
                string isAt = e.Arguments.GetValue(3).ToString();
               
                FilterMessageRemove(pi_id, proj_id, type, isAt);
            }
            catch (Exception ex)
            {
                logger.Error(ex);
            }
        }

        /// <summary>
        /// Maps a status type string and isAt flag to a MessageType and tells the notification
        /// window those messages are read.
        /// </summary>
        private void FilterMessageRemove(string pi_id, string proj_id, string type, string isAt)
        {
            MessageType messageType = MessageType.UnKnown;
            // Both common message types map to System.
            if ("upCommonOneMsg".Equals(type) || "upAllComMsg".Equals(type))
            {
                messageType = MessageType.System;
            }
            else if ("upPiMsg".Equals(type))
            {
                messageType = MessageType.PiMe;
            }
            else if ("upProMsg".Equals(type))
            {
                messageType = MessageType.ProjectMe;
            }
            else if ("upPersonOneMsg".Equals(type))
            {
                // For personal messages, isAt "true" means Me; any other value, such as "multi" or
                // "false", means ProjectItem.
                if (isAt == "true")
                {
                    messageType = MessageType.Me;
                }
                else
                {
                    messageType = MessageType.ProjectItem;
                }
            }
            // Unrecognised types still call Read with MessageType.UnKnown.
            FrmNotify.GetInstance().Read(pi_id, proj_id, messageType);
        }

        /// <summary>
        /// Arguments: item id, project id, type from, type to. Returns updateMsgType's result
        /// string.
        /// </summary>
        public void CS_Main_UpdateMsgType()
        {
            
            try
            {
                string pi_id = e.Arguments.GetValue(0).ToString();
                string proj_id = e.Arguments.GetValue(1).ToString();
                string typeFrom = e.Arguments.GetValue(2).ToString();
                string typeTo = e.Arguments.GetValue(3).ToString();
                string result = m_main.updateMsgType(pi_id, proj_id, typeFrom, typeTo);
                m_chromWeb.setReturnValue(result, e);
            }
            catch (Exception ex)
            {
                logger.Error(ex);
            }
        }
        
        /// <summary>
        /// Eight positional arguments describe the file and whether Office opens it. Returns
        /// canOpen's boolean.
        /// </summary>
        public void CS_Main_CanOpen()
        {
            
            try
            {
                string str_pi_id = e.Arguments.GetValue(0).ToString();
                string str_proj_id = e.Arguments.GetValue(1).ToString();
                string str_file_id = e.Arguments.GetValue(2).ToString();
                string str_file_name = e.Arguments.GetValue(3).ToString();
                string str_file_version = e.Arguments.GetValue(4).ToString();
                string str_file_rev = e.Arguments.GetValue(5).ToString();
                string str_file_parent_id = e.Arguments.GetValue(6).ToString();
                string isOfficeOpen = e.Arguments.GetValue(7).ToString();
                bool flag = m_main.canOpen(str_pi_id, str_proj_id, str_file_id, str_file_name, str_file_version, str_file_rev, str_file_parent_id, isOfficeOpen);
                m_chromWeb.setReturnValue(flag, e);
            }
            catch (Exception ex)
            {
                logger.Error(ex);
            }
        }
        
        /// <summary>
        /// Returns the string from getFileParentOfNoDel for item id, project id and file id.
        /// </summary>
        public void CS_Main_GetFileParentOfNoDel()
        {
           
            try
            {
                string str_pi_id = e.Arguments.GetValue(0).ToString();
                string str_proj_id = e.Arguments.GetValue(1).ToString();
                string str_id = e.Arguments.GetValue(2).ToString();
                string result = m_main.getFileParentOfNoDel(str_pi_id, str_proj_id, str_id);
                m_chromWeb.setReturnValue(result, e);
            }
            catch (Exception ex)
            {
                logger.Error(ex);
            }
        }
        
        /// <summary>
        /// Calls addProject with the second argument as id_perms, instead of the fixed "false" used
        /// by CS_Main_AddProject.
        /// </summary>
        public void CS_Main_GetProjectForDrop()
        {
           
            try
            {
                string param = e.Arguments.GetValue(0).ToString();
                string id_perms = e.Arguments.GetValue(1).ToString();
                string data = m_main.addProject(param, id_perms);
                m_chromWeb.setReturnValue(data, e);
            }
            catch (Exception ex)
            {
                logger.Error(ex);
            }
        }
        
        /// <summary>
        /// No arguments; returns getProjItemForDrop's data string.
        /// </summary>
        public void CS_Main_GetProjItemForDrop()
        {
           
            try
            {
                string data = m_main.getProjItemForDrop();
                m_chromWeb.setReturnValue(data, e);
            }
            catch (Exception ex)
            {
                logger.Error(ex);
            }
        }
        
        /// <summary>
        /// Returns the member id string read from the personal database.
        /// </summary>
        public void CS_Main_GetLocalMembers()
        {
           
            try
            {
                string param = TorreLor.Client.model.project.ProjectParameter.getMemberIds(m_main.PersonalDB);
                m_chromWeb.setReturnValue(param, e);
            }
            catch (Exception ex)
            {
                logger.Error(ex);
            }
        }
        
        /// <summary>
        /// Arguments: project id, file name, dir. Results reach the page through the form, not as a
        /// return value.
        /// </summary>
        public void CS_Main_SearchDirList()
        {
          
            try
            {
                string str_pro_id = e.Arguments.GetValue(0).ToString();
                string str_fileName = e.Arguments.GetValue(1).ToString();
                string dir = e.Arguments.GetValue(2).ToString();
                m_main.searchDirList(str_pro_id, str_fileName, dir);
            }
            catch (Exception ex)
            {
                logger.Error(ex);
            }
        }
       
        /// <summary>
        /// Returns whether the name in argument 0 passes Doc.check_reName for the type in argument
        /// 1; the async create handlers use the same check.
        /// </summary>
        public void CS_Main_CheckReName()
        {
            
            try
            {
                string strName = e.Arguments.GetValue(0).ToString();
                string type = e.Arguments.GetValue(1).ToString();
                bool flag = Doc.check_reName(strName, type);
                m_chromWeb.setReturnValue(flag, e);
            }
            catch (Exception ex)
            {
                logger.Error(ex);
            }
        }
   
        /// <summary>
        /// Builds a FileInfoCheck from name, deal type, file id and project id and returns
        /// getCheckInfo's text form.
        /// </summary>
        public void CS_Main_CheckFile()
        {
           
            try
            {
                string fileName = e.Arguments.GetValue(0).ToString();

                string dealtype = e.Arguments.GetValue(1).ToString();
                string fileid = e.Arguments.GetValue(2).ToString();
                string project_id = e.Arguments.GetValue(3).ToString();
                FileInfoCheck checkfile = new FileInfoCheck(fileName,dealtype,fileid,project_id);
                string backValue = checkfile.getCheckInfo().ToString();
                m_chromWeb.setReturnValue(backValue, e);
            }
            catch (Exception ex)
            {
                logger.Error(ex);
            }
        }
        
        /// <summary>
        /// Synchronous folder creation returning the form's result string; CS_Main_Async_CreateDir
        /// is the non-blocking variant with name validation.
        /// </summary>
        public void CS_Main_CreateDir()
        {
           
            try
            {
                string pro_id = e.Arguments.GetValue(0).ToString();
                string pi_id = e.Arguments.GetValue(1).ToString();
                string par_id = e.Arguments.GetValue(2).ToString();
                string dir_name = e.Arguments.GetValue(3).ToString();
                string user_id = e.Arguments.GetValue(4).ToString();
                string dir_time = e.Arguments.GetValue(5).ToString();
                string result = m_main.createDir(pro_id, pi_id, par_id, dir_name, user_id, dir_time);
                m_chromWeb.setReturnValue(result, e);
            }
            catch (Exception ex)
            {
                logger.Error(ex);
            }
        }
        
        /// <summary>
        /// Synchronous Office file creation with a seven-argument order; the async variant sends
        /// ten arguments.
        /// </summary>
        public void CS_Main_CreateOfficeFile()
        {
          
            try
            {
                string pro_id = e.Arguments.GetValue(0).ToString();
                string pi_id = e.Arguments.GetValue(1).ToString();
                string par_id = e.Arguments.GetValue(2).ToString();
                string office_name = e.Arguments.GetValue(3).ToString();
                string user_id = e.Arguments.GetValue(4).ToString();
                string office_time = e.Arguments.GetValue(5).ToString();
                string doctype = e.Arguments.GetValue(6).ToString();
                string result = m_main.createOfficeFile(pro_id, pi_id, par_id, office_name, user_id, office_time, doctype);


                m_chromWeb.setReturnValue(result, e);
            }
            catch (Exception ex)
            {
                logger.Error(ex);
            }
        }
        
        /// <summary>
        /// Arguments: item id, project id, file id, name, doc type, parent id. Returns cutFile's
        /// result.
        /// </summary>
        public void CS_Main_CutFile()
        {
            
            try
            {
                string pi_id = e.Arguments.GetValue(0).ToString();
                string proj_id = e.Arguments.GetValue(1).ToString();
                string file_id = e.Arguments.GetValue(2).ToString();
                string file_name = e.Arguments.GetValue(3).ToString();
                string doctype = e.Arguments.GetValue(4).ToString();
                string parent_id = e.Arguments.GetValue(5).ToString();

                string result = m_main.cutFile(pi_id, proj_id, file_id, file_name, doctype, parent_id);
                m_chromWeb.setReturnValue(result, e);
            }
            catch (Exception ex)
            {
                logger.Error(ex);
            }
        }
       
        /// <summary>
        /// Eight positional arguments, the last being a file info string; no value is returned.
        /// </summary>
        public void CS_Main_DeleteFile()
        {
            
            try
            {
                string pro_id = e.Arguments.GetValue(0).ToString();
                string file_id = e.Arguments.GetValue(1).ToString();
                string parent_id = e.Arguments.GetValue(2).ToString();
                string type = e.Arguments.GetValue(3).ToString();
                string doc_type = e.Arguments.GetValue(4).ToString();
                string names = e.Arguments.GetValue(5).ToString();
                string pi_id = e.Arguments.GetValue(6).ToString();
                string fileinfo = e.Arguments.GetValue(7).ToString();
                m_main.deleteFile(pro_id, file_id, parent_id, type, doc_type, names, pi_id, fileinfo);
            }
            catch (Exception ex)
            {
                logger.Error(ex);
            }
        }
        
        /// <summary>
        /// Returns delteleConn's result for item id, project id, source id and file id.
        /// </summary>
        public void CS_Main_DelteleConn()
        {
          
            try
            {
                string pi_id = e.Arguments.GetValue(0).ToString();
                string proj_id = e.Arguments.GetValue(1).ToString();
                string source_id = e.Arguments.GetValue(2).ToString();
                string file_id = e.Arguments.GetValue(3).ToString();
                string result = m_main.delteleConn(pi_id, proj_id, source_id, file_id);
                m_chromWeb.setReturnValue(result, e);
            }
            catch (Exception ex)
            {
                logger.Error(ex);
            }
        }
        
        /// <summary>
        /// [Obsolete] does not stop MethodInvok from running it.
        /// </summary>
        [Obsolete]
        public void CS_Main_DocOperationLog()
        {
            
            try
            {
                string pi_id = e.Arguments.GetValue(0).ToString();
                string proj_id = e.Arguments.GetValue(1).ToString();
                string search = e.Arguments.GetValue(2).ToString();
                string result = m_main.docOperationLog(pi_id, proj_id, search);
                m_chromWeb.setReturnValue(result, e);
            }
            catch (Exception ex)
            {
                logger.Error(ex);
            }
        }
        
        /// <summary>
        /// Copies a file to a target folder; arguments 6 and 7 name the target and its parent.
        /// Returns doCopy's result.
        /// </summary>
        public void CS_Main_DoCopy()
        {
            
            try
            {
                string pi_id = e.Arguments.GetValue(0).ToString();
                string proj_id = e.Arguments.GetValue(1).ToString();
                string file_id = e.Arguments.GetValue(2).ToString();
                string source_parent_id = e.Arguments.GetValue(3).ToString();
                string file_name = e.Arguments.GetValue(4).ToString();
                string doc_type = e.Arguments.GetValue(5).ToString();
                string target_id = e.Arguments.GetValue(6).ToString();
                string target_parent_id = e.Arguments.GetValue(7).ToString();
                string result = m_main.doCopy(pi_id, proj_id, file_id, source_parent_id, file_name, doc_type, target_id, target_parent_id);
                m_chromWeb.setReturnValue(result, e);
            }
            catch (Exception ex)
            {
                logger.Error(ex);
            }
        }
        
        /// <summary>
        /// Saves files from a project into the user's own disk space.
        /// </summary>
        public void CS_Main_SaveToMyDisk()
        {
           
            try
            {
                string pi_id = e.Arguments.GetValue(0).ToString();
                string proj_id = e.Arguments.GetValue(1).ToString();
                string files = e.Arguments.GetValue(2).ToString();
                Project_info info = Cache.GetMyDiskInfo();
                // Without cached disk info the method returns without replying.
                if (info == null) return;
                // The target is always the root of the disk, with an empty scroll value and the
                // main form's user id.
                string who = "root";
                string target_pi_id = info.pi_id;
                string target_proj_id = info.proj_id;
                string target_user_id = m_main.main_userId;
                string scroll_get = "";
                string result = m_main.SaveToMyDisk(pi_id, proj_id, files, who, target_pi_id, target_proj_id, target_user_id, scroll_get);

                m_chromWeb.setReturnValue(result, e);
            }
            catch (Exception ex)
            {
                logger.Error(ex);
            }
        }
        
        /// <summary>
        /// [Obsolete] attribute has no runtime effect on script dispatch.
        /// </summary>
        [Obsolete]
        public void CS_Main_DocProperties()
        {
           
            try
            {
                string str_pi_id = e.Arguments.GetValue(0).ToString();
                string str_proj_id = e.Arguments.GetValue(1).ToString();
                string str_file_id = e.Arguments.GetValue(2).ToString();
                string str_parent_id = e.Arguments.GetValue(3).ToString();
                m_main.docProperties(str_pi_id, str_proj_id, str_file_id, str_parent_id);
            }
            catch (Exception ex)
            {
                logger.Error(ex);
            }
        }
        
        /// <summary>
        /// Turns a comma-separated run of JSON values into an object array for downloadFile.
        /// </summary>
        public void CS_Main_DownloadFile()
        {
            try
            {
                string param = e.Arguments.GetValue(0).ToString();
                // Wrapping in brackets makes the list parse as one array, e.g. {"a":1},{"b":2}
                // becomes a two-element JArray and pars holds two JTokens.
                param = "[" + param + "]";
                JArray jsonArray = JArray.Parse(param);
                object[] pars = new object[jsonArray.Count];
                for (int i = 0; i < jsonArray.Count; i++)
                {
                    pars[i] = jsonArray[i];
                }
                m_main.downloadFile(pars);
            }
            catch (Exception ex)
            {
                logger.Error(ex);
            }
        }
      
        /// <summary>
        /// Arguments: item id, project id and a file id string, forwarded after the
        /// TimeAllowTips(15) gate.
        /// </summary>
        public void CS_Main_DownloadFiles()
        {
            try
            {
                if (!m_main.TimeAllowTips(15)) return;
                string piId = e.Arguments.GetValue(0).ToString();
                string projId = e.Arguments.GetValue(1).ToString();
                string fileIds = e.Arguments.GetValue(2).ToString();
                m_main.getDocListByIds(piId, projId, fileIds);
            }
            catch (Exception ex)
            {
                logger.Error(ex);
            }
        }
       
        public void CS_Main_DownloadFiles2()
        {
            try
            {
                if (!m_main.TimeAllowTips(15)) return;
                string files = e.Arguments.GetValue(0).ToString();
                // The first argument must be a JSON array of File_info objects; a parse failure is
                // logged by the catch.
                List<File_info> items = JsonConvert.DeserializeObject<List<File_info>>(files);
                m_main.getDocListByIds2(items);
            }
            catch (Exception ex)
            {
                logger.Error(ex);
            }
        }
      
        /// <summary>
        /// Records the upload target for dropped files on the transmission singleton, unless the
        /// drop landed on an input field.
        /// </summary>
        public void CS_Main_DropFiles()
        {
            try
            {
                string str_pi_id = e.Arguments.GetValue(0).ToString();
                string str_proj_id = e.Arguments.GetValue(1).ToString();
                string str_parent_id = e.Arguments.GetValue(2).ToString();
                string str_position = e.Arguments.GetValue(3).ToString();
                // Comparison is done on the lowercased text, so "Input" and "INPUT" are also
                // skipped.
                str_position = str_position.ToLower();
                if (!str_position.Equals("input"))
                {
                    // These upload_* fields are shared singleton state that later uploads read, so
                    // they must be set before DropFiles_ runs.
                    TransmissionService tra = TransmissionService.GetInstance();
                    tra.upload_parent_id = str_parent_id;
                    tra.upload_type = "common";
                    tra.upload_pi_id = str_pi_id;
                    tra.upload_proj_id = str_proj_id;
                    m_main.DropFiles_();
                }
            }
            catch (Exception ex)
            {
                logger.Error(ex);
            }
        }
       
        /// <summary>
        /// Returns whether a path exists in the given item and project.
        /// </summary>
        public void CS_Main_ExistDirOrDoc()
        {
           
            try
            {
                string str_pi_id = e.Arguments.GetValue(0).ToString();
                string str_proj_id = e.Arguments.GetValue(1).ToString();
                string str_path = e.Arguments.GetValue(2).ToString();
                bool flag = m_main.existDirOrDoc(str_pi_id, str_proj_id, str_path);
                m_chromWeb.setReturnValue(flag, e);
            }
            catch (Exception ex)
            {
                logger.Error(ex);
            }
        }
      
        /// <summary>
        /// Five arguments: item id, project id, parent id, file name, file type. Returns
        /// existPath's string.
        /// </summary>
        public void CS_Main_ExistPath()
        {
           
            try
            {
                string piid = e.Arguments.GetValue(0).ToString();
                string projid = e.Arguments.GetValue(1).ToString();
                string parentid = e.Arguments.GetValue(2).ToString();
                string fileName = e.Arguments.GetValue(3).ToString();
                string fileType = e.Arguments.GetValue(4).ToString();
                string result = m_main.existPath(piid, projid, parentid, fileName, fileType);
                m_chromWeb.setReturnValue(result, e);
            }
            catch (Exception ex)
            {
                logger.Error(ex);
            }
        }
       
        /// <summary>
        /// Returns the permission object string for one file.
        /// </summary>
        public void CS_Main_GetAFilePerm()
        {
           
            try
            {
                string str_pi_id = e.Arguments.GetValue(0).ToString();
                string str_proj_id = e.Arguments.GetValue(1).ToString();
                string str_file_id = e.Arguments.GetValue(2).ToString();
                string obj = m_main.getAFilePerm(str_pi_id, str_proj_id, str_file_id);
                m_chromWeb.setReturnValue(obj, e);
            }
            catch (Exception ex)
            {
                logger.Error(ex);
            }
        }
       
        /// <summary>
        /// Argument 0 is read outside the try, so a failure there is logged only by MethodInvok.
        /// </summary>
        public void CS_Main_GetCurrentDirMyNoiVsible()
        {
            string str_user_perms = e.Arguments.GetValue(0).ToString();
            try
            {
                string str_project_id = e.Arguments.GetValue(1).ToString();
                string str_pi_id = e.Arguments.GetValue(2).ToString();
                string str_file_parent_id = e.Arguments.GetValue(3).ToString();
                string json = m_main.getCurrentDirMyNoiVsible(str_user_perms, str_project_id, str_pi_id, str_file_parent_id);
                m_chromWeb.setReturnValue(json, e);
            }
            catch (Exception ex)
            {
                logger.Error(ex);
            }
        }
       
        /// <summary>
        /// Arguments: 0 item id, 1 project id; the list reaches the page through the form.
        /// </summary>
        public void CS_Main_GetDirList()
        {
         
            try
            {
                string str_pi_id = e.Arguments.GetValue(0).ToString();
                string str_proj_id = e.Arguments.GetValue(1).ToString();
                m_main.getDirList(str_pi_id, str_proj_id);
            }
            catch (Exception ex)
            {
                logger.Error(ex);
            }
        }
      
        /// <summary>
        /// Returns getDirOrDoc's result for a path in a project.
        /// </summary>
        public void CS_Main_GetDirOrDoc()
        {
           
            try
            {
                string str_pi_id = e.Arguments.GetValue(0).ToString();
                string str_proj_id = e.Arguments.GetValue(1).ToString();
                string str_path = e.Arguments.GetValue(2).ToString();
                string result = m_main.getDirOrDoc(str_pi_id, str_proj_id, str_path);
                m_chromWeb.setReturnValue(result, e);
            }
            catch (Exception ex)
            {
                logger.Error(ex);
            }
        }
        
        /// <summary>
        /// Argument 2 carries the file id list as one string.
        /// </summary>
        public void CS_Main_GetFileConnList()
        {
            
            try
            {
                string str_pi_id = e.Arguments.GetValue(0).ToString();
                string str_proj_id = e.Arguments.GetValue(1).ToString();
                string obj_file_ids = e.Arguments.GetValue(2).ToString();
                string result = m_main.getFileConnList(str_pi_id, str_proj_id, obj_file_ids);
                m_chromWeb.setReturnValue(result, e);
            }
            catch (Exception ex)
            {
                logger.Error(ex);
            }
        }
        
        /// <summary>
        /// Returns whether the file is in audit.
        /// </summary>
        public void CS_Main_GetFileisAudit()
        {
           
            try
            {
                string str_pi_id = e.Arguments.GetValue(0).ToString();
                string str_file_id = e.Arguments.GetValue(1).ToString();
                bool isAudit = m_main.getFileisAudit(str_pi_id, str_file_id);
                m_chromWeb.setReturnValue(isAudit, e);
            }
            catch (Exception ex)
            {
                logger.Error(ex);
            }
        }

        /// <summary>
        /// Returns getFileIsLock's string for project id and file id.
        /// </summary>
        public void CS_Main_GetFileIsLock()
        {
           
            try
            {
                string proj_id = e.Arguments.GetValue(0).ToString();
                string file_id = e.Arguments.GetValue(1).ToString();
                string result = m_main.getFileIsLock(proj_id, file_id);
                m_chromWeb.setReturnValue(result, e);
            }
            catch (Exception ex)
            {
                logger.Error(ex);
            }
        }
      
        /// <summary>
        /// Returns whether any of the listed files is locked, using a new FileLock.
        /// </summary>
        public void CS_Main_HasLockFile()
        {
           
            try
            {
                string pi_id = e.Arguments.GetValue(0).ToString();
                string proj_id = e.Arguments.GetValue(1).ToString();
                string file_ids = e.Arguments.GetValue(2).ToString();
                FileLock fl = new FileLock();
                bool flag = fl.HasLockFile(pi_id, proj_id, file_ids);
                m_chromWeb.setReturnValue(flag, e);
            }
            catch (Exception ex)
            {
                logger.Error(ex);
            }
        }
        
        /// <summary>
        /// Returns getFileParent's string for item id, project id and file id.
        /// </summary>
        public void CS_Main_GetFileParent()
        {
           
            try
            {
                string piid = e.Arguments.GetValue(0).ToString();
                string proj_id = e.Arguments.GetValue(1).ToString();
                string file_id = e.Arguments.GetValue(2).ToString();
                string result = m_main.getFileParent(piid, proj_id, file_id);
                m_chromWeb.setReturnValue(result, e);
            }
            catch (Exception ex)
            {
                logger.Error(ex);
            }
        }
       
        /// <summary>
        /// Returns the lock list for an item and project.
        /// </summary>
        public void CS_Main_GetLockList()
        {
        
            try
            {
                string str_pi_id = e.Arguments.GetValue(0).ToString();
                string str_proj_id = e.Arguments.GetValue(1).ToString();
                string result = m_main.getLockList(str_pi_id, str_proj_id);
                m_chromWeb.setReturnValue(result, e);
            }
            catch (Exception ex)
            {
                logger.Error(ex);
            }
        }
        
        /// <summary>
        /// Returns whether an unlockable file exists.
        /// </summary>
        public void CS_Main_HasUnlockFile()
        {
           
            try
            {
                string str_pi_id = e.Arguments.GetValue(0).ToString();
                string str_proj_id = e.Arguments.GetValue(1).ToString();
                bool flag = m_main.hasUnlockFile(str_pi_id, str_proj_id);
                m_chromWeb.setReturnValue(flag, e);
            }
            catch (Exception ex)
            {
                logger.Error(ex);
            }
        }
        
        /// <summary>
        /// Returns isFileLock's string for item id and file id.
        /// </summary>
        public void CS_Main_IsFileLock()
        {
           
            try
            {
                string str_pi_id = e.Arguments.GetValue(0).ToString();
                string str_file_id = e.Arguments.GetValue(1).ToString();
                string result = m_main.isFileLock(str_pi_id, str_file_id);
                m_chromWeb.setReturnValue(result, e);
            }
            catch (Exception ex)
            {
                logger.Error(ex);
            }
        }
        
        /// <summary>
        /// Argument 0 is the id list; argument 3 says who is locking. Returns lockDoc's result.
        /// </summary>
        public void CS_Main_LockDoc()
        {
           
            try
            {
                string ids = e.Arguments.GetValue(0).ToString();
                string str_pi_id = e.Arguments.GetValue(1).ToString();
                string str_proj_id = e.Arguments.GetValue(2).ToString();
                string who = e.Arguments.GetValue(3).ToString();
                string result = m_main.lockDoc(ids, str_pi_id, str_proj_id, who);
                m_chromWeb.setReturnValue(result, e);
            }
            catch (Exception ex)
            {
                logger.Error(ex);
            }
        }
        
        /// <summary>
        /// Seven arguments, starting with the file list. Returns makeSureDelete's boolean.
        /// </summary>
        public void CS_Main_MakeSureDelete()
        {
           
            try
            {
                String files = e.Arguments.GetValue(0).ToString();
                string proj_id = e.Arguments.GetValue(1).ToString();
                string pi_id = e.Arguments.GetValue(2).ToString();
                string isVersion = e.Arguments.GetValue(3).ToString();
                string type = e.Arguments.GetValue(4).ToString();
                string doc_type = e.Arguments.GetValue(5).ToString();
                string names = e.Arguments.GetValue(6).ToString();
                bool flag = m_main.makeSureDelete(files, proj_id, pi_id, isVersion, type, doc_type, names);
                m_chromWeb.setReturnValue(flag, e);
            }
            catch (Exception ex)
            {
                logger.Error(ex);
            }
        }
        
        /// <summary>
        /// Checks only project management; CS_Main_IsProjManager also accepts project item
        /// managers.
        /// </summary>
        public void CS_Main_OnlyProjManager()
        {
           
            try
            {
                string str_pro_id = e.Arguments.GetValue(0).ToString();
                string str_id_perm = e.Arguments.GetValue(1).ToString();
                string pi_id = e.Arguments.GetValue(2).ToString();
                FilePermsManage fm = new FilePermsManage();
                bool isProjManager = fm.IsProjManager(str_pro_id, str_id_perm, pi_id);
                m_chromWeb.setReturnValue(isProjManager, e);
            }
            catch (Exception ex)
            {
                logger.Error(ex);
            }
        }
      
        /// <summary>
        /// Passes the full path in argument 0 to openConnFile.
        /// </summary>
        public void CS_Main_OpenConnFile()
        {
            
            try
            {
                string fileFullPath = e.Arguments.GetValue(0).ToString();
                m_main.openConnFile(fileFullPath);
            }
            catch (Exception ex)
            {
                logger.Error(ex);
            }
        }
       
        /// <summary>
        /// Passes the full path in argument 0 to openFile.
        /// </summary>
        public void CS_Main_OpenFile()
        {
           
            try
            {
                string fileFullPath = e.Arguments.GetValue(0).ToString();
                m_main.openFile(fileFullPath);
            }
            catch (Exception ex)
            {
                logger.Error(ex);
            }
        }
       
        /// <summary>
        /// Returns the file's properties text from FileFuncInfo.getProperties; note the item id
        /// comes third in the arguments but first in the call.
        /// </summary>
        public void CS_Main_GetDocProcpertie()
        {
           
            try
            {
                string str_file_id = e.Arguments.GetValue(0).ToString();
                string proj_id = e.Arguments.GetValue(1).ToString();
                string pi_id = e.Arguments.GetValue(2).ToString();
                FileFuncInfo ffi = new FileFuncInfo();
                string f_name_size_type = ffi.getProperties(pi_id, str_file_id, proj_id);
                m_chromWeb.setReturnValue(f_name_size_type, e);
            }
            catch (Exception ex)
            {
                logger.Error(ex);
            }
        }
       
        /// <summary>
        /// Argument 3 is the permission JSON, argument 4 the version update flag.
        /// </summary>
        public void CS_Main_PermsConfig()
        {
          
            try
            {
                string str_pi_id = e.Arguments.GetValue(0).ToString();
                string str_proj_id = e.Arguments.GetValue(1).ToString();
                string str_file_id = e.Arguments.GetValue(2).ToString();
                string str_perm_json = e.Arguments.GetValue(3).ToString();
                string str_version_update = e.Arguments.GetValue(4).ToString();
                m_main.permsConfig(str_pi_id, str_proj_id, str_file_id, str_perm_json, str_version_update);
            }
            catch (Exception ex)
            {
                logger.Error(ex);
            }
        }
       
        /// <summary>
        /// Arguments: project id, id, parent id and the local file path to upload as a new version.
        /// </summary>
        public void CS_Main_UploadVersion()
        {
           
            try
            {
                string str_proj_id = e.Arguments.GetValue(0).ToString();
                string str_id = e.Arguments.GetValue(1).ToString();
                string str_parent_id = e.Arguments.GetValue(2).ToString();
                string str_filePath = e.Arguments.GetValue(3).ToString();
                m_main.uploadVersion(str_proj_id, str_id, str_parent_id, str_filePath);
            }
            catch (Exception ex)
            {
                logger.Error(ex);
            }
        }

       
        /// <summary>
        /// Starts a preview on a task so the script call returns at once. The arguments are copied
        /// to locals first because e may change before the task runs.
        /// </summary>
        public void CS_Main_PreviewFiles()
        {
            
            try
            {
                string pi_id = e.Arguments.GetValue(0).ToString();
                string proj_id = e.Arguments.GetValue(1).ToString();
                string file_id = e.Arguments.GetValue(2).ToString();
                string version = e.Arguments.GetValue(3).ToString();
                string rev = e.Arguments.GetValue(4).ToString();
                string parent_id = e.Arguments.GetValue(5).ToString();

                Task.Factory.StartNew(() =>
                {
                    // The trailing false is passed unchanged to previewFiles.
                    m_main.previewFiles(pi_id, proj_id, file_id, version, rev, parent_id, false);
                });
            }
            catch (Exception ex)
            {
                logger.Error(ex);
            }
        }
       
        /// <summary>
        /// Returns reName's boolean for new name, item id, project id and file id.
        /// </summary>
        public void CS_Main_ReName()
        {
          
            try
            {
                string str_fileName = e.Arguments.GetValue(0).ToString();
                string str_pi_id = e.Arguments.GetValue(1).ToString();
                string str_proj_id = e.Arguments.GetValue(2).ToString();
                string str_id = e.Arguments.GetValue(3).ToString();
                bool flag = m_main.reName(str_fileName, str_pi_id, str_proj_id, str_id);
                m_chromWeb.setReturnValue(flag, e);
            }
            catch (Exception ex)
            {
                logger.Error(ex);
            }
        }
       
        /// <summary>
        /// Like CS_Main_ReName with a parent id added; returns a string instead of a boolean.
        /// </summary>
        public void CS_Main_ReNameExistPath()
        {
            try
            {
                string str_fileName = e.Arguments.GetValue(0).ToString();
                string str_pi_id = e.Arguments.GetValue(1).ToString();
                string str_proj_id = e.Arguments.GetValue(2).ToString();
                string str_id = e.Arguments.GetValue(3).ToString();
                string parent_id = e.Arguments.GetValue(4).ToString();
                string result = m_main.reName_existPath(str_fileName, str_pi_id, str_proj_id, str_id, parent_id);
                m_chromWeb.setReturnValue(result, e);
            }
            catch (Exception ex)
            {
                logger.Error(ex);
            }
        }
        
        /// <summary>
        /// Shows the text through m_main.showmsg.
        /// </summary>
        public void CS_Main_Showmsg()
        {
            
            try
            {
                string str_msg = e.Arguments.GetValue(0).ToString();
                m_main.showmsg(str_msg);
            }
            catch (Exception ex)
            {
                logger.Error(ex);
            }
        }
       
        public void CS_Main_SyncFolderClick()
        {
        }
        
        /// <summary>
        /// Tells the page whether to show the activity tip: "1" to show, "0" to hide.
        /// </summary>
        public void CS_Main_GetIsShowActivityTip()
        {
            // The flag is set on every call, before any branch.
            FrmLogin.LoadChormFlag = true;
            String result = "1";//该开关表示是否显示消息提示|0表示不显示|1表示显示
            DateTime st = new DateTime(2020, 8, 3, 0, 0, 0);
            DateTime et = new DateTime(2020, 9, 9, 0, 0, 0);
            long _stSTicks = st.Ticks;
            long _etETicks = et.Ticks;
            // The comparison uses the server-supplied time converted to local time, not the
            // machine clock.
            DateTime dt = ToolUtils.ToLocalDateTime(ConstOperation.ServerDateTime);
            long currentDt = dt.Ticks;
            // Outside the fixed window between st and et, compared in ticks with both ends counted
            // as inside, the reply is "0" and the user's config is not read.
            if (currentDt < _stSTicks || currentDt > _etETicks)
            {
                result = "0";
                m_chromWeb.setReturnValue(result, e);
                return;
            }
            String configPath = ToolUtils.getLoginConfigPath(m_main.main_userId);
            Boolean isExist = Doc.existPath(configPath);
            if (isExist)
            {
                // Inside the window, the user's login config can turn the tip off through
                // isShowActivityTip.
                String value = SysConfig.ReadValue(configPath, "System", "Config");
                JObject jsonObject = ToolUtils.getJsonObj(value);

                // A config without that key keeps the default "1".
                result = jsonObject["isShowActivityTip"] == null ? "1" : jsonObject["isShowActivityTip"].ToString();

                m_chromWeb.setReturnValue(result, e);
            }
            else
            {
                m_chromWeb.setReturnValue(result, e);
            }
        }

        /// <summary>
        /// Hands the first argument to ServerOperation.SetIsShowActivityTip; no reply.
        /// </summary>
        public void CS_Main_SetIsShowActivityTip()
        {
            string result = e.Arguments.GetValue(0).ToString();
            ServerOperation.SetIsShowActivityTip(result);
        }

        public void CS_Main_DirectElangs()
        {
            m_main.DirectElangs();
        }

        /// <summary>
        /// Calls DirectCheckTreasure with the fixed value "1"; no arguments are read.
        /// </summary>
        public void CS_Main_DirectRechargeNow()
        {
            SystemConfig.DirectCheckTreasure("1");
        }

        /// <summary>
        /// Single-file unlock; CS_Main_UnLockDocs takes the same four arguments for a list.
        /// </summary>
        public void CS_Main_UnLockDoc()
        {
          
            try
            {
                string str_id = e.Arguments.GetValue(0).ToString();
                string str_pi_id = e.Arguments.GetValue(1).ToString();
                string str_proj_id = e.Arguments.GetValue(2).ToString();
                string who = e.Arguments.GetValue(3).ToString();
                string result = m_main.unLockDoc(str_id, str_pi_id, str_proj_id, who);
                m_chromWeb.setReturnValue(result, e);
            }
            catch (Exception ex)
            {
                logger.Error(ex);
            }
        }
     
        /// <summary>
        /// Multi-file unlock; argument 0 is the id list.
        /// </summary>
        public void CS_Main_UnLockDocs()
        {
            
            try
            {
                string str_id = e.Arguments.GetValue(0).ToString();
                string str_pi_id = e.Arguments.GetValue(1).ToString();
                string str_proj_id = e.Arguments.GetValue(2).ToString();
                string who = e.Arguments.GetValue(3).ToString();
                string result = m_main.unLockDocs(str_id, str_pi_id, str_proj_id, who);
                m_chromWeb.setReturnValue(result, e);
            }
            catch (Exception ex)
            {
                logger.Error(ex);
            }
        }
       
        /// <summary>
        /// Uploads the files most recently dropped on the main form to the target stored on the
        /// transmission singleton, as set for example by CS_Main_DropFiles.
        /// </summary>
        public void CS_Main_UpDropFiles()
        {
            try
            {
                if (!m_main.TimeAllowTips(15)) return;
                TransmissionService tra = TransmissionService.GetInstance();
                tra.uploadCommonFile(FrmMain.GetInstance().DropFiles);
                // Clearing the list after handing it over keeps the same drop from being uploaded
                // again by a later call.
                FrmMain.GetInstance().DropFiles = null;               
            }
            catch (Exception ex)
            {
                logger.Error(ex);
            }
        }
        
        /// <summary>
        /// Arguments: item id, project id, parent id and a guid, forwarded after the gate.
        /// </summary>
        public void CS_Main_UploadDir()
        {                  
            try
            {
                if (!m_main.TimeAllowTips(15)) return;
                string str_pi_id = e.Arguments.GetValue(0).ToString();
                string str_proj_id = e.Arguments.GetValue(1).ToString();
                string str_parent_id = e.Arguments.GetValue(2).ToString();
                string guid = e.Arguments.GetValue(3).ToString();
                m_main.uploadDir(str_pi_id, str_proj_id, str_parent_id, guid);
            }
            catch (Exception ex)
            {
                logger.Error(ex);
            }
        }
       
        /// <summary>
        /// Same gate and arguments as CS_Main_UploadDir, but for documents.
        /// </summary>
        public void CS_Main_UploadDoc()
        {
          
            try
            {
                if (!m_main.TimeAllowTips(15)) return;
                string str_pi_id = e.Arguments.GetValue(0).ToString();
                string str_proj_id = e.Arguments.GetValue(1).ToString();
                string str_parent_id = e.Arguments.GetValue(2).ToString();
                string guid = e.Arguments.GetValue(3).ToString();
                m_main.uploadDoc(str_pi_id, str_proj_id, str_parent_id, guid);
            }
            catch (Exception ex)
            {
                logger.Error(ex);
            }
        }
      
        /// <summary>
        /// Loads project info on a separate thread so the script call does not wait.
        /// </summary>
        public void CS_Main_GetProjInfoWithPerm()
        {
            
            try
            {
                string pi_id = e.Arguments.GetValue(0).ToString();
                string proj_id = e.Arguments.GetValue(1).ToString();
                string user_id = e.Arguments.GetValue(2).ToString();

                Thread getproj = new Thread(delegate()
                {
                    m_main.GetProjInfoWithPerm(pi_id, proj_id, user_id);
                });
                // A background thread does not keep the process alive at exit.
                getproj.IsBackground = true;
                getproj.Start();
            }
            catch (Exception ex)
            {
                logger.Error(ex);
            }
        }
    
        /// <summary>
        /// Returns a cached system template as indented JSON.
        /// </summary>
        public void CS_Main_GetSysTemplate()
        {
            
            try
            {
                string template_no = e.Arguments.GetValue(0).ToString();
                Sys_template template = Cache.getSysTemplate(template_no);
                // The camel-case resolver lowercases the first letter of each property name, so
                // the page sees camelCase keys; a missing template serialises as "null".
                string json = JsonConvert.SerializeObject(template, Formatting.Indented, new JsonSerializerSettings
                {
                    ContractResolver = new Newtonsoft.Json.Serialization.CamelCasePropertyNamesContractResolver()
                });
                m_chromWeb.setReturnValue(json, e);
            }
            catch (Exception ex)
            {
                logger.Error(ex);
            }
        }
        
        public void CS_Main_GetUserInfoById()
        {
           
            try
            {
                string user_id = e.Arguments.GetValue(0).ToString();
                string user_json = m_main.getUserInfo(user_id);
                m_chromWeb.setReturnValue(user_json, e);
            }
            catch (Exception ex)
            {
                logger.Error(ex);
            }
        }

        /// <summary>
        /// No try block; errors in AddHomeHistory are logged by MethodInvok.
        /// </summary>
        public void CS_Main_AddHomeMsgOld()
        {
            string param = e.Arguments.GetValue(0).ToString();
            m_messageService.AddHomeHistory(param);

        }

        /// <summary>
        /// Arguments: 0 param, 1 type, forwarded to ChangeUnreadOrAll.
        /// </summary>
        public void CS_Main_ChangeUnreadOrAllMsg()
        {
            
            try
            {
                string param = e.Arguments.GetValue(0).ToString();
                string type = e.Arguments.GetValue(1).ToString();
                m_messageService.ChangeUnreadOrAll(param, type);
            }
            catch (Exception ex)
            {
                logger.Error(ex);
            }
        }

        /// <summary>
        /// Switches the group message view to the given item and project.
        /// </summary>
        public void CS_Main_ChangeGroupMsg()
        {
            try
            {
                string piID = e.Arguments.GetValue(0).ToString();
                string projID = e.Arguments.GetValue(1).ToString();
                m_messageService.ChangeGroup(piID, projID);
            }
            catch (Exception ex)
            {
                logger.Error(ex);
            }
        }

        /// <summary>
        /// Searches group messages with the keyword in argument 2.
        /// </summary>
        public void CS_Main_SearchGroupMsg()
        {
            try
            {
                string piID = e.Arguments.GetValue(0).ToString();
                string projID = e.Arguments.GetValue(1).ToString();
                string keyWord = e.Arguments.GetValue(2).ToString();
                m_messageService.SearchGroupMsg(piID, projID, keyWord);
            }
            catch (Exception ex)
            {
                logger.Error(ex);
            }
        }

        /// <summary>
        /// Forwards the single parameter to ChangeHome.
        /// </summary>
        public void CS_Main_ChangeHomeMsg()
        {
           
            try
            {
                string param = e.Arguments.GetValue(0).ToString();
                m_messageService.ChangeHome(param);
            }
            catch (Exception ex)
            {
                logger.Error(ex);
            }
        }
        
        /// <summary>
        /// Refreshes the unread count shown in the left tree for one project item.
        /// </summary>
        public void CS_Main_UpLeftTreeUnreadNum()
        {
            
            try
            {
                string pi_id = e.Arguments.GetValue(0).ToString();
                m_messageService.UpLeftTreeUnReadNumber(pi_id);
            }
            catch (Exception ex)
            {
                logger.Error(ex);
            }
        }
        /// <summary>
        /// Opens the online service page with login details in the query string.
        /// </summary>
        public void CS_Main_OnlineService()
        {
         
            try
            {
                string pi_id = e.Arguments.GetValue(0).ToString();
                string proj_id = e.Arguments.GetValue(1).ToString();
                // The logged-in user must be in the cache; a failure here is caught and logged
                // with the default-browser text.
                User_info user = Cache.getUser(ConstOperation.User_Id);
                string login_username = user.Name;
                string yxz_path = "/web/onlineserve?";
                yxz_path = yxz_path + "login_type=pcclient";
                yxz_path = yxz_path + "&pi_id=" + pi_id;
                yxz_path = yxz_path + "&proj_id=" + proj_id;
                yxz_path = yxz_path + "&login_user=" + ConstOperation.User_Id; ;
                // The user name and the other values are appended without URL encoding.
                yxz_path = yxz_path + "&login_username=" + login_username;
                yxz_path = yxz_path + "&token_id=" + ConstOperation.ParaTokenValue;
                string url = ConstOperation.YXZWebIndexValue + yxz_path;
                OnlineBrowser onlineBrowser = new OnlineBrowser();
                onlineBrowser.StartBroswerOne(url);
            }
            catch (Exception ex)
            {
                logger.Error("系统没有指定默认浏览器" + ex);
            }
        }
        /// <summary>
        /// Same construction as CS_Main_OnlineService but for the service page with tab=order.
        /// </summary>
        public void CS_Main_MyOrder()
        {
          
            try
            {
                string pi_id = e.Arguments.GetValue(0).ToString();
                string proj_id = e.Arguments.GetValue(1).ToString();
                User_info user = Cache.getUser(ConstOperation.User_Id);
                string login_username = user.Name;
                string yxz_path = "/web/myservice?";
                yxz_path = yxz_path + "login_type=pcclient";
                yxz_path = yxz_path + "&pi_id=" + pi_id;
                yxz_path = yxz_path + "&proj_id=" + proj_id;
                yxz_path = yxz_path + "&login_user=" + ConstOperation.User_Id;
                yxz_path = yxz_path + "&login_username=" + login_username;
                yxz_path = yxz_path + "&tab=" + "order";
                yxz_path = yxz_path + "&token_id=" + ConstOperation.ParaTokenValue;
                string url = ConstOperation.YXZWebIndexValue + yxz_path;
                OnlineBrowser onlineBrowser = new OnlineBrowser();
                onlineBrowser.StartBroswerOne(url);
            }
            catch (Exception ex)
            {
                logger.Error("系统没有指定默认浏览器" + ex);
            }
        }
       
        /// <summary>
        /// Requests the quick answer list with an empty parameter dictionary and returns the data
        /// string.
        /// </summary>
        public void CS_Main_GetQuickAnswerList()
        {
            try
            {
                Dictionary<string, string> parameters = new Dictionary<string, string>();
                string data = m_messageInfo.GetQuickAnswerList(parameters);
                m_chromWeb.setReturnValue(data, e);
            }
            catch (Exception ex)
            {
                logger.Error(ex);
            }
        }
        /// <summary>
        /// Updates one quick reply: argument 0 is the custom id, argument 1 the new content.
        /// Returns the update's result string.
        /// </summary>
        public void CS_Main_GetCustomerFastReplayUpdate()
        {
            try
            {
                string custom_id = e.Arguments.GetValue(0).ToString();
                string content = e.Arguments.GetValue(1).ToString();
                CustomerFastReplayModel model = new CustomerFastReplayModel();
                model.custom_id = custom_id;
                model.content = content;
                string rs = CustomerFastReplay.Update(model);
                m_chromWeb.setReturnValue(rs, e);
            }
            catch (Exception ex)
            {
                logger.Error(ex);
            }
        }


        /// <summary>
        /// Asks the server to extract messages and pushes the status field of the response to the
        /// page.
        /// </summary>
        public void CS_Main_ExtractMsgInfo()
        {
            string pi_id = e.Arguments.GetValue(0).ToString();
            string proj_id = e.Arguments.GetValue(1).ToString();
            string msgIds = e.Arguments.GetValue(2).ToString();
            // A 4x2 array of name/value pairs; the user id always comes from the main form, not
            // from the arguments.
            string[,] param = new string[4, 2] { { "pi_id", pi_id }, { "proj_id", proj_id }, { "user_id", m_main.main_userId }, { "msgIds", msgIds } };
            string result = ServerOperation.doingMethod("MsgInfoModel", "extractMsgInfo", param);
            // Only the status field, named by ConstOperation.KeyOfStatus, is forwarded to the
            // page.
            String value = ToolUtils.getJson(result, ConstOperation.KeyOfStatus);
            m_main.cw.addCSharpToJsEventHandler("cstojs_ExtractMsgInfoResult", new object[] { value });
        }

        /// <summary>
        /// Returns the pay flag for the project item, computed by a new FrmProjItemInfo for the
        /// main user.
        /// </summary>
        public void CS_Main_GetPIPayFlag()
        {
            try
            {
                FrmProjItemInfo pii = new FrmProjItemInfo();
                string pi_id = e.Arguments.GetValue(0).ToString();
                String payFlag = pii.getPIPayFlag(pi_id, m_main.main_userId);
                m_chromWeb.setReturnValue(payFlag, e);
            }
            catch (Exception ex)
            {
                logger.Error("[CS_Main_getPIPayFlag]", ex);
            }
        }

        public void CS_Main_IsInProject()
        {
            m_chromWeb.setReturnValue("0", e);//无数据库版本本端主数据库与手机交互不允许锁定项目空间，改为返回不在项目空间内
        }

        /// <summary>
        /// Sends the two image base addresses to the page before initialising the page's user info.
        /// </summary>
        public void CS_Main_GetAndShowUserInfo()
        {
            m_chromWeb.addCSharpToJsEventHandler("cstojs_initPaserImgUrl", new object[] { ConstOperation.OssChatMsgImageUrl, ConstOperation.OssImageUrl });
            m_main.initJsUserInfo();
        }

        /// <summary>
        /// Saves the custom status for the logged-in user and returns whether it was saved.
        /// </summary>
        public void CS_Main_SetCustomStatus()
        {
            string status = e.Arguments.GetValue(0).ToString();
            bool isSave = TorreLor.Client.Module.Popup.Personal.changeCustomStatus(ConstOperation.User_Id, status);
            m_chromWeb.setReturnValue(isSave, e);
        }

        /// <summary>
        /// Arguments: 0 item id, 1 project id, forwarded without reply.
        /// </summary>
        public void CS_Main_GetProjItemInfo()
        {
            string piId = e.Arguments.GetValue(0).ToString();
            string projId = e.Arguments.GetValue(1).ToString();
            m_main.GetProjItemInfo(piId, projId);
        }

        /// <summary>
        /// Forwards item id, limit status and type to JumpPayUrl.
        /// </summary>
        public void CS_Main_JumpPayUrl()
        {
            string piId = e.Arguments.GetValue(0).ToString();
            string projLimitStatus = e.Arguments.GetValue(1).ToString();
            string type = e.Arguments.GetValue(2).ToString();
            m_main.JumpPayUrl(piId, projLimitStatus, type);
        }

        /// <summary>
        /// Works out the pay page type from the item's pay flag and where the request came from,
        /// then opens it.
        /// </summary>
        public void CS_Main_MesgWinPay()
        {
            string piId = e.Arguments.GetValue(0).ToString();
            string from = e.Arguments.GetValue(1).ToString();
            FrmProjItemInfo pii = new FrmProjItemInfo();
            string projLimitStatus = pii.getPIPayFlag(piId, ConstOperation.User_Id);
            string type = "";
            // For example flag "2" with from "tipReNew" gives type "4"; flag "0" gives "1"
            // whatever from is, and any unmatched pair leaves type "".
            if ("0".Equals(projLimitStatus))
            {
                type = "1";//非会员
            }
            else if ("2".Equals(projLimitStatus) && "tipAddSpace".Equals(from))
            {
                type = "2";//会员超限
            }
            else if ("2".Equals(projLimitStatus) && "tipReNew".Equals(from))
            {
                type = "4";//会员即将到期
            }
            pii.JumpPayUrl(piId, projLimitStatus, type);
        }

        /// <summary>
        /// Sets the static database, then asks ProjItemParameters to show the member limit tip for
        /// the given count.
        /// </summary>
        public void CS_Main_TipProjItemLimit()
        {
            string piId = e.Arguments.GetValue(0).ToString();
            string memberNumber = e.Arguments.GetValue(1).ToString();
            TorreLor.Client.model.projectitem.ProjItemParameters.PersonalDB = m_main.PersonalDB;
            TorreLor.Client.model.projectitem.ProjItemParameters.tipProjItemLimit(piId, memberNumber); }

        /// <summary>
        /// Sets the static database before updateLimitStatus, which reads it.
        /// </summary>
        public void CS_Main_updateLimitStatus()
        {
            string piId = e.Arguments.GetValue(0).ToString();
            TorreLor.Client.model.projectitem.ProjItemParameters.PersonalDB = m_main.PersonalDB;
            TorreLor.Client.model.projectitem.ProjItemParameters.updateLimitStatus(piId);
        }
        /// <summary>
        /// Returns the static chat image base address.
        /// </summary>
        public void CS_Main_GetOssChatMsgImageUrl()
        {
                                                 
            try
            {
                m_chromWeb.setReturnValue(ConstOperation.OssChatMsgImageUrl, e);
            }
            catch (Exception ex)
            {
                logger.Error(ex + "");
            }
        }
        /// <summary>
        /// Pins a project item for a user and returns the result string.
        /// </summary>
        public void CS_Main_StickProjItem()
        {
            string piId = e.Arguments.GetValue(0).ToString();
            string userId = e.Arguments.GetValue(1).ToString();
            TorreLor.Client.model.projectitem.ProjItemParameters.PersonalDB = m_main.PersonalDB;
            string result = TorreLor.Client.model.projectitem.ProjItemParameters.stickProjItem(piId, userId);
            m_chromWeb.setReturnValue(result, e);
        }

        /// <summary>
        /// Returns the template type text read from the personal database.
        /// </summary>
        public void CS_Main_GetProjTemplateType()
        {
            String allType = SysTemplatePara.getProjTemplateType(m_main.PersonalDB);
            m_chromWeb.setReturnValue(allType, e);
        }
        /// <summary>
        /// Creates a folder on a task and drives the page directly by executing script snippets
        /// rather than by a return value.
        /// </summary>
        public void CS_Main_Async_CreateDir()
        {
            // One builder is reused for every snippet; each path clears it before appending.
            StringBuilder jsContent = new StringBuilder();
            try
            {                
                string thisName = e.Arguments.GetValue(0).ToString();
                string type = e.Arguments.GetValue(1).ToString();
                string pi_id = e.Arguments.GetValue(2).ToString();
                string proj_id = e.Arguments.GetValue(3).ToString();
                string parent_id = e.Arguments.GetValue(4).ToString();
                string user_id = e.Arguments.GetValue(5).ToString();
                string create_time = e.Arguments.GetValue(6).ToString();

                Task.Factory.StartNew(() =>
                {
                    // An invalid name shows an error and restores the input with its initial name,
                    // refocused and selected, then releases isFileDoWork.
                    if (!Doc.check_reName(thisName, type))
                    {
                        m_main.showError("文件夹名不合法！");
                        jsContent.Clear();
                        jsContent.Append("$(\"#newInput\").val(chushiming);");
                        jsContent.Append("$(\"#newInput\").focus();");
                        jsContent.Append("$(\"#newInput\").select();");
                        jsContent.Append("setComListener();");
                        jsContent.Append("isFileDoWork = false;");
                        // The snippets contain only double quotes, so they fit inside the
                        // single-quoted argument without encoding.
                        m_chromWeb.ExecuteJavascript("{cstojs_Async_Common('" + jsContent.ToString() + "')}");
                        return;
                    }                    
                    string json = m_main.createDir(pi_id, proj_id, parent_id, thisName, user_id, create_time);
                    // An empty result means creation failed: the placeholder element is removed
                    // and the flag released before the error is shown.
                    if (json.Equals(""))
                    {
                        jsContent.Clear();
                        jsContent.Append("$(\"#newHtml\").remove();");
                        jsContent.Append("setComListener();");
                        jsContent.Append("isFileDoWork = false;");
                        
                        m_chromWeb.ExecuteJavascript("{cstojs_Async_Common('" + jsContent.ToString() + "')}");
                        
                        m_main.showError("创建失败");
                    }
                    else
                    {
                        // The JSON is escaped with JavaScriptStringEncode so quotes in it cannot
                        // end the single-quoted literal.
                        m_chromWeb.ExecuteJavascript("{cstojs_Async_CreateDir('" + System.Web.HttpUtility.JavaScriptStringEncode(json) + "')}");
                    }
                });
            }
            catch (Exception ex)
            {
                
                // This catch sees only failures before the task starts, such as reading arguments;
                // the builder is then empty, so the page just has isFileDoWork reset.
                jsContent.Append("isFileDoWork = false;");
                m_chromWeb.ExecuteJavascript("{cstojs_Async_Common('" + jsContent.ToString() + "')}");

                logger.Error(ex);
            }
        }

        /// <summary>
        /// Shows the text in argument 0 as a warning through FrmAlert.
        /// </summary>
        public void CS_Main_ShowAlert()
        {
            string msg = e.Arguments.GetValue(0).ToString();
            FrmAlert.ShowWarning(msg);
        }

        /// <summary>
        /// Office file variant of CS_Main_Async_CreateDir with ten arguments and an extra gate
        /// inside the task.
        /// </summary>
        public void CS_Main_Async_CreateOfficeFile()
        {
            StringBuilder jsContent = new StringBuilder();
            try
            {   
                string officeName = e.Arguments.GetValue(0).ToString();
                string type = e.Arguments.GetValue(1).ToString();
                string pi_id = e.Arguments.GetValue(2).ToString();
                string proj_id = e.Arguments.GetValue(3).ToString();
                string parent_id = e.Arguments.GetValue(4).ToString();
                string user_id = e.Arguments.GetValue(5).ToString();
                string create_time = e.Arguments.GetValue(6).ToString();
                string doc_type = e.Arguments.GetValue(7).ToString();
                string _icon = e.Arguments.GetValue(8).ToString();
                string create_user = e.Arguments.GetValue(9).ToString();

                Task.Factory.StartNew(() =>
                {
                    // A declined gate removes the placeholder and releases the flag without any
                    // error message.
                    if (!m_main.TimeAllowTips(15))
                    {
                        
                        jsContent.Clear();
                        jsContent.Append("$(\"#newHtml\").remove();");
                        jsContent.Append("setComListener();");
                        jsContent.Append("isFileDoWork = false;");
                        m_chromWeb.ExecuteJavascript("{cstojs_Async_Common('" + jsContent.ToString() + "')}");
                        return;
                    }

                    if (!Doc.check_reName(officeName, type))
                    {
                        m_main.showError("文件名不合法！");
                        jsContent.Clear();
                        jsContent.Append("$(\"#newInput\").val(chushiming);");
                        jsContent.Append("$(\"#newInput\").focus();");
                        jsContent.Append("$(\"#newInput\").select();");
                        jsContent.Append("setComListener();");
                        jsContent.Append("isFileDoWork = false;");
                       m_chromWeb.ExecuteJavascript("{cstojs_Async_Common('" + jsContent.ToString() + "')}");
                        return;
                    }
                  
                    string json = m_main.createOfficeFile(pi_id, proj_id, parent_id, officeName, user_id, create_time, doc_type);
                    // On an empty result the method returns after cleanup, so the success callback
                    // below runs only for a non-empty result.
                    if (json.Equals(""))
                    {
                        jsContent.Clear();
                        jsContent.Append("$(\"#newHtml\").remove();");
                        jsContent.Append("setComListener();");
                        jsContent.Append("isFileDoWork = false;");
                        m_chromWeb.ExecuteJavascript("{cstojs_Async_Common('" + jsContent.ToString() + "')}");
                        m_main.showError("创建失败");
                        return;

                    }
                    
                    // All three values are escaped separately because each sits in its own
                    // single-quoted literal.
                    m_chromWeb.ExecuteJavascript("{cstojs_Async_CreateOfficeFile('" + System.Web.HttpUtility.JavaScriptStringEncode(json) + "','" + System.Web.HttpUtility.JavaScriptStringEncode(_icon) + "','" + System.Web.HttpUtility.JavaScriptStringEncode(create_user) + "')}");
                   
                });                              
            }
            catch (Exception ex)
            {                
               
                jsContent.Append("isFileDoWork = false;");
                m_chromWeb.ExecuteJavascript("{cstojs_Async_Common('" + jsContent.ToString() + "')}");
                logger.Error(ex);
            }
        }

        /// <summary>
        /// Sends invitations for each entry of a JSON list and reports each outcome to the page by
        /// its index.
        /// </summary>
        public void CS_Main_MultiInvite()
        {
            try
            {
                string pi_id = e.Arguments.GetValue(0).ToString();
                string proj_id = e.Arguments.GetValue(1).ToString();
                string user_id = e.Arguments.GetValue(2).ToString();
                string jsonStr = e.Arguments.GetValue(3).ToString();
                List<MultiInvitModel> items = JsonConvert.DeserializeObject<List<MultiInvitModel>>(jsonStr);
                // A null or empty list returns before cstojs_inviteDisabled, so the page's invite
                // control is not re-enabled by this call.
                if (items == null || items.Count <= 0) return;
                FrmMain frmMain = FrmMain.GetInstance();
                // An empty user id falls back to the main form's user.
                user_id = string.IsNullOrEmpty(user_id) ? frmMain.main_userId : user_id;
                items.ForEach(m =>
                {
                    ProjectMulitInvite pm = new ProjectMulitInvite(pi_id, proj_id, user_id, m.text);
                    // Queries run one after another on the calling thread; only the page updates
                    // are queued to the UI thread.
                    string result = pm.Query();
                    frmMain.BeginInvoke(new Action(() =>
                    {
                        // Each result is tagged with the entry's index so the page can match it to
                        // the right row.
                        frmMain.cw.addCSharpToJsEventHandler("cstojs_showInviteState", new object[] { m.index.ToString(), result });
                    }));
                });

                // Sent once after the loop to re-enable inviting.
                frmMain.cw.addCSharpToJsEventHandler("cstojs_inviteDisabled", new object[] { "false" });                
            }
            catch (Exception ex)
            {
                logger.Error("[CS_Main_MultiInvite]", ex);
            }
        }

        /// <summary>
        /// Exactly "open" turns hot keys on; any other text turns them off.
        /// </summary>
        public void CS_Main_ProjectIsOpen()
        {
            try
            {
                String flag = e.Arguments.GetValue(0).ToString();
                var isOpen = flag.Equals("open") ? true : false;
                m_main.SetHotKey(isOpen);
            }
            catch (Exception ex)
            {
                logger.Error(ex + "");
            }
        }
       
        /// <summary>
        /// Uploads the files copied outside the client into the given folder of a project.
        /// </summary>
        public void CS_Main_CopyOuter()
        {
            try
            {
                if (!m_main.TimeAllowTips(15)) return;
                string piId = e.Arguments.GetValue(0).ToString();
                string projId = e.Arguments.GetValue(1).ToString();
                string id = e.Arguments.GetValue(2).ToString();
                // Without copied files the method returns before touching the transmission
                // singleton's target fields.
                if (m_main.CopyFiles == null || m_main.CopyFiles.Length == 0) return;
                TransmissionService tra = TransmissionService.GetInstance();
                tra.upload_pi_id = piId;
                tra.upload_proj_id = projId;
                tra.upload_parent_id = id;
                tra.uploadCommonFile(m_main.CopyFiles);
            }
            catch (Exception ex)
            {
                logger.Error(ex + "");
            }
        }
        
        /// <summary>
        /// Clears the records of deleted files after the user confirms.
        /// </summary>
        public void CS_Main_ClearDeleteFiles()
        {
            bool isClearing = FrmAlert.ShowConfirm("是否清除个人中心中所有已删除文件的记录？");

            if (!isClearing)
            {
                return;
            }

            // The loading indicator is shown only after confirmation, right before the clearing
            // starts.
            m_main.cw.addCSharpToJsEventHandler("cstojs_clearLoading", new object[] { "" });
            m_main.ClearDeleteFiles();
        }

        /// <summary>
        /// Loads joined items and members first, then the member list for the given project with
        /// the "monitor" mode.
        /// </summary>
        public void CS_Main_GetProjMemberList()
        {
            try
            {
                m_main.GetJoinItemAndMemberList();

                string pi_id = e.Arguments.GetValue(0).ToString();
                string proj_id = e.Arguments.GetValue(1).ToString();
                m_main.GetProjectMemberList(pi_id, proj_id, "monitor");
            }
            catch (Exception ex)
            {
                logger.Error(ex + "");
            }
        }

        /// <summary>
        /// Removes an invited member through DeleteMember with a null final argument.
        /// </summary>
        public void Cs_Main_DeleteInvited()
        {            
            try
            {
                string pi_id = e.Arguments.GetValue(0).ToString();
                string proj_id = e.Arguments.GetValue(1).ToString();
                string user_id = e.Arguments.GetValue(2).ToString();
                string del_type = e.Arguments.GetValue(3).ToString(); ;

                del_type = "0";
                m_main.DeleteMember(pi_id, proj_id, user_id, del_type, null);
            }
            catch (Exception ex)
            {
                logger.Error("Cs_Main_DeleteInvited" + ex);
            }
        }

        /// <summary>
        /// Confirms and performs removal of a member, deciding between a project-only and a
        /// project-item-wide removal.
        /// </summary>
        public void CS_Main_DeleteMember()
        {
            try
            {
                string pi_id = e.Arguments.GetValue(0).ToString();
                string proj_id = e.Arguments.GetValue(1).ToString();
                string user_id = e.Arguments.GetValue(2).ToString();
                string del_type = e.Arguments.GetValue(3).ToString();
                string login_user = FrmMain.GetInstance().main_userId;

                bool isOwner = false;
                // The member is the owner when they created the project item according to the
                // local cache; with no cache entry isOwner stays false.
                ExProjItemInfo pj = Cache.GetLocalExProjItemInfo(pi_id);
                if (pj != null)
                {
                    isOwner = pj.user_id == user_id ? true : false;
                }

                bool isMgr = Cache.IsPiManager(pi_id, login_user);

                FrmMemberTip fmt = new FrmMemberTip();
                bool isMgrSelf = fmt.IsManager(pi_id, user_id);
                bool isMgrOther = fmt.IsManager(pi_id, login_user);
                // The extra choice is offered only when the logged-in user is a manager by both
                // checks and the target is neither owner nor manager; for example a manager
                // removing an ordinary member qualifies.
                bool isMgrSelfCanDeletePI = isMgr && isMgrOther && !isOwner && !isMgrSelf;

                // The choice is also shown only for del_type "1".
                fmt.ShowInfo(isMgrSelfCanDeletePI && "1".Equals(del_type));

                if (fmt.ShowDialog() == DialogResult.OK)//确认删除时
                {
                    // The item-wide path is taken only for a non-owner, non-manager target when
                    // the dialog says so; the page then performs that deletion.
                    if (!isOwner && !isMgrSelf && fmt.IsDeleteFromPI())
                    {
                        //此处如果使用m_main.Invoke会导致页面中没有加载完成，造成部弋Js对象不存在
                        m_main.cw.addCSharpToJsEventHandler("cstojs_delProjItemMember", new object[] { pi_id, user_id, del_type });
                    }
                    else
                    {
                        m_main.DeleteMember(pi_id, proj_id, user_id, del_type, null);
                    }

                    // The member list is refreshed after either path, but only when the dialog was
                    // confirmed.
                    m_main.GetProjectMemberList(pi_id, proj_id, "");
                }
            }
            catch (Exception ex)
            {
                logger.Error(ex + "");
            }
        }

        /// <summary>
        /// Five arguments, ending with role id and name; the status text passed is always the fixed
        /// "已加入".
        /// </summary>
        public void CS_Main_UpdateRole() 
        {
            try
            {
                string pi_id = e.Arguments.GetValue(0).ToString();
                string proj_id = e.Arguments.GetValue(1).ToString();
                string user_id = e.Arguments.GetValue(2).ToString();
                string role_id = e.Arguments.GetValue(3).ToString();
                string role_name = e.Arguments.GetValue(4).ToString();
                m_main.UpdateRole(pi_id, proj_id, user_id, role_id, role_name,"已加入");
            }
            catch (Exception ex)             
            {
                logger.Error(ex + "");
            }
        }

        /// <summary>
        /// Returns member info for the project item in argument 0.
        /// </summary>
        public void CS_Main_GetMemberInfo()
        {
            try 
            {        
                string pi_id = e.Arguments.GetValue(0).ToString();                
                string s = m_main.GetMemberInfo(pi_id);                               
                m_chromWeb.setReturnValue(s, e);
            }
            catch (Exception ex) 
            {
                logger.Error(ex + "");
            }
        }

        /// <summary>
        /// Returns the user found by the email in argument 0, as GetUserByEmail's string.
        /// </summary>
        public void CS_Main_GetUserByEmail()
        {
            try 
            {
                string email = e.Arguments.GetValue(0).ToString();
                string s = m_main.GetUserByEmail(email);
                m_chromWeb.setReturnValue(s, e);
            }
            catch (Exception ex) 
            {
                logger.Error(ex + "");
            }
        }

        /// <summary>
        /// Argument 2 is the email list string; argument 3 is the inviting user.
        /// </summary>
        public void CS_Main_SendInviteByEmail()
        {
            try
            {
                string pi_id = e.Arguments.GetValue(0).ToString();
                string proj_id = e.Arguments.GetValue(1).ToString();
                string emaillist = e.Arguments.GetValue(2).ToString();
                string user_id = e.Arguments.GetValue(3).ToString();                
                m_main.SendInviteByEmail(pi_id, proj_id, emaillist, user_id);
            }
            catch (Exception ex) 
            {
                logger.Error(ex + "");
            }
        }

        /// <summary>
        /// Arguments: email, user id, project item id, forwarded to SendEmail.
        /// </summary>
        public void CS_Main_SendEmail()
        {
            try 
            {
                string email = e.Arguments.GetValue(0).ToString();
                string user_id = e.Arguments.GetValue(1).ToString();
                string pi_id = e.Arguments.GetValue(2).ToString();
                               
                m_main.SendEmail(email, user_id, pi_id);
            } 
            catch (Exception ex) 
            {
                logger.Error(ex + "");
            }
        }

        /// <summary>
        /// Arguments: item id, project id, user id, forwarded to SendMessage.
        /// </summary>
        public void CS_Main_SendMessage()
        {
            try 
            {
                string pi_id = e.Arguments.GetValue(0).ToString();
                string proj_id = e.Arguments.GetValue(1).ToString();
                string user_id = e.Arguments.GetValue(2).ToString();
                
                m_main.SendMessage(pi_id, proj_id, user_id);
            }
            catch (Exception ex) 
            {
                logger.Error(ex + "");
            }
        }

        /// <summary>
        /// Replies "success" or "failure" rather than a boolean.
        /// </summary>
        public void CS_Main_InviteInner()
        {
            try 
            {
                string pi_id = e.Arguments.GetValue(0).ToString();
                string proj_id = e.Arguments.GetValue(1).ToString();
                string user_id = e.Arguments.GetValue(2).ToString();

                bool s = m_main.InviteInner(pi_id, proj_id, user_id);
                m_chromWeb.setReturnValue(s ? "success" : "failure", e);
            }
            catch (Exception ex) 
            {
                logger.Error(ex + "");
            }
        }

        /// <summary>
        /// Argument 2 is a JSON string of user ids.
        /// </summary>
        public void CS_Main_InviteMembers()
        {
            try 
            {                
                string pi_id = e.Arguments.GetValue(0).ToString();
                string proj_id = e.Arguments.GetValue(1).ToString();
                string json_user_id = e.Arguments.GetValue(2).ToString();

                m_main.InviteMembers(pi_id, proj_id, json_user_id);                               
            } 
            catch (Exception ex) 
            {
                logger.Error(ex + "");
            }
        }

        /// <summary>
        /// Returns the local project item list string; no arguments.
        /// </summary>
        public void CS_Main_GetLocalPIList()
        {
            try 
            {
                string s = m_main.GetLocalPIList();

                m_chromWeb.setReturnValue(s, e);
            }
            catch (Exception ex)
            {
                logger.Error(ex + "");
            }
        }

        /// <summary>
        /// Returns the cached member list for an item and project.
        /// </summary>
        public void CS_Main_GetLocalProjectMember()
        {
            try
            {
                string pi_id = e.Arguments.GetValue(0).ToString();
                string proj_id = e.Arguments.GetValue(1).ToString();
                string arg = m_main.GetCachProjectMember(pi_id, proj_id);

                m_chromWeb.setReturnValue(arg, e);
            }
            catch (Exception ex) 
            {
                logger.Error(ex + "");
            }
        }

        /// <summary>
        /// Arguments: item id, project id, user id; the list reaches the page through the form.
        /// </summary>
        public void CS_Main_GetFileList()
        {
            try
            {
                string pi_id = e.Arguments.GetValue(0).ToString();
                string proj_id = e.Arguments.GetValue(1).ToString();
                string user_id = e.Arguments.GetValue(2).ToString();
                m_main.getFileList(pi_id, proj_id, user_id);
            }
            catch (Exception ex) 
            {
                logger.Error(ex);
            } 
        }

        /// <summary>
        /// Marks a file tip as read for a user; no reply.
        /// </summary>
        public void CS_Main_SetFileTipRead()
        {
            try
            {
                string fileid = e.Arguments.GetValue(0).ToString();
                string userid = e.Arguments.GetValue(1).ToString();
                m_main.SetFileTipRead(fileid, userid);                
            }
            catch (Exception ex) 
            {
                logger.Error(ex);
            }
        }

        /// <summary>
        /// Passes a JSON string of favourite file data to the form.
        /// </summary>
        public void CS_Main_UpdateFavFilesInfo()
        {
            try 
            {
                string json_str = e.Arguments.GetValue(0).ToString();
                m_main.UpdateFavFilesInfo(json_str);
            }
            catch (Exception ex) 
            {
                logger.Error(ex);
            }
        }

        /// <summary>
        /// Returns the data string stored for a file id.
        /// </summary>
        public void CS_Main_GetDatasByFileId()
        {
            try 
            {
                string fileid = e.Arguments.GetValue(0).ToString();
                string arg = m_main.GetDatasByFileId(fileid);

                m_chromWeb.setReturnValue(arg, e);
            }
            catch (Exception ex) 
            {
                logger.Error(ex);
            }
        }

        /// <summary>
        /// Returns HasFixedOrChangeTip's string for a file id.
        /// </summary>
        public void CS_Main_HasFixedOrChangeTip()
        {
            try 
            {
                string fileid = e.Arguments.GetValue(0).ToString();
                string arg = m_main.HasFixedOrChangeTip(fileid);

                m_chromWeb.setReturnValue(arg, e);
            }
            catch (Exception ex) 
            {
                logger.Error(ex);
            }
        }

        /// <summary>
        /// Passes a file name to NewFileChangePathName; no reply.
        /// </summary>
        public void CS_Main_NewFileChangePathName()
        {
            try 
            {
                string filename = e.Arguments.GetValue(0).ToString();
                m_main.NewFileChangePathName(filename);
            }
            catch (Exception ex) 
            {
                logger.Error(ex);
            }
        }

        /// <summary>
        /// Eight arguments describe the tip and its fixed and update flags; all are passed as text.
        /// </summary>
        public void CS_Main_AddOrUpdateFileTip()
        {
            try 
            {
                string piod = e.Arguments.GetValue(0).ToString();
                string projid = e.Arguments.GetValue(1).ToString();
                string fileid = e.Arguments.GetValue(2).ToString();
                string version = e.Arguments.GetValue(3).ToString();
                string userid = e.Arguments.GetValue(4).ToString();
                string tip = e.Arguments.GetValue(5).ToString();
                string isfixed = e.Arguments.GetValue(6).ToString();
                string isupda = e.Arguments.GetValue(7).ToString();
               m_main.AddOrUpdateFileTip(piod, projid, fileid, version, userid, tip, isfixed, isupda);                
            }
            catch (Exception ex) 
            {
                logger.Error(ex);
            }
        }

        /// <summary>
        /// Arguments: 0 user id, 1 file id.
        /// </summary>
        public void CS_Main_AddFavoriteFile()
        {
            try 
            {
                string userid = e.Arguments.GetValue(0).ToString();
                string fileid = e.Arguments.GetValue(1).ToString();
                m_main.AddFavoriteFile(userid, fileid);
            }
            catch (Exception ex) 
            {
                logger.Error(ex);
            }
        }

        /// <summary>
        /// Marks a file tip unread and returns the form's result string.
        /// </summary>
        public void CS_Main_SetFileTipUnRead()
        {
            try 
            {
                string fileid = e.Arguments.GetValue(0).ToString();
                string userid = e.Arguments.GetValue(1).ToString();
                string s = m_main.SetFileTipUnRead(fileid, userid);
                m_chromWeb.setReturnValue(s, e);
            }
            catch (Exception ex) 
            {
                logger.Error(ex);
            }
        }

        /// <summary>
        /// Calls GetNewFiles with the count text and user id.
        /// </summary>
        public void CS_Main_UpdateFilescCount()
        {
            try 
            {
                string num = e.Arguments.GetValue(0).ToString();
                string user_id = e.Arguments.GetValue(1).ToString();
                m_main.GetNewFiles(num, user_id);
            }
            catch (Exception ex) 
            {
                logger.Error(ex);
            }
        }

        /// <summary>
        /// Returns project items for the user id in argument 0.
        /// </summary>
        public void CS_Main_GetProjItem()
        {
            try 
            {
                string user_id = e.Arguments.GetValue(0).ToString();                
                string s = m_main.GetProjeItem(user_id);
                m_chromWeb.setReturnValue(s, e);
            }
            catch (Exception ex) 
            {
                logger.Error(ex);
            }
        }

        /// <summary>
        /// Replies with the text "true" or "false" instead of a boolean.
        /// </summary>
        public void CS_Main_IsMyDisk()
        {
            try 
            {
                string pi_id = e.Arguments.GetValue(0).ToString();
                string proj_id = e.Arguments.GetValue(1).ToString();

                string s = m_main.IsMyDisk(pi_id, proj_id) ? "true" : "false";
                m_chromWeb.setReturnValue(s, e);
            }
            catch (Exception ex) 
            {
                logger.Error(ex);
            }
        }

        /// <summary>
        /// Returns the form's disk info string; no arguments.
        /// </summary>
        public void CS_Main_GetDiskInfo()
        {
            try 
            {
                string s = m_main.GetMyDiskInfo();
                m_chromWeb.setReturnValue(s, e);
            }
            catch (Exception ex) 
            {
                logger.Error(ex);
            }
        }

        /// <summary>
        /// Closes the main or disk tip; any other value of argument 0 does nothing.
        /// </summary>
        public void CS_Main_SetTipClose()
        {
            try 
            {
                string who = e.Arguments.GetValue(0).ToString();
                if (who.Equals("main"))
                {
                    Global.SetMainTip();
                }
                else if (who.Equals("disk")) 
                {
                    Global.SetMyDiskTip();
                }
            }
            catch (Exception ex) 
            {
                logger.Error(ex);
            }
        }

        /// <summary>
        /// Returns the status text for the given user name from OnlineService.
        /// </summary>
        public void CS_Main_FirstComIsFinish()
        {
            try 
            {
                string username = e.Arguments.GetValue(0).ToString();
                OnlineService onlineservice = new OnlineService();
                string s = onlineservice.FirstComIsFinish(username);

                m_chromWeb.setReturnValue(s, e);
            } 
            catch (Exception ex) 
            {
                logger.Error(ex);
            }
        }
        
        
        public static void createElangshenFlag()
        {
        }

        /// <summary>
        /// Opens the address in argument 0 through OnlineBrowser without checking it.
        /// </summary>
        public void CS_Main_OpenUrlToWeb()
        {
            try
            {
                string url = e.Arguments.GetValue(0).ToString();
                OnlineBrowser onlineBrowser = new OnlineBrowser();
                onlineBrowser.StartBroswerOne(url);
            }
            catch(Exception ex)
            {
                logger.Error("系统没有指定默认浏览器" + ex);
            }
        }

        /// <summary>
        /// Queries an order's status; exceptions are discarded without logging.
        /// </summary>
        public void CS_Main_QueryOrderStatus()
        {
            try
            {
                string orderNumber = e.Arguments.GetValue(0).ToString();
                string payTime = e.Arguments.GetValue(1).ToString();
                string payType = e.Arguments.GetValue(2).ToString();
                OnlineService onlineservice = new OnlineService();
                onlineservice.QueryOrderStatus(orderNumber, payTime, payType);

            }
            catch (Exception)
            {
                
            }
        }

        /// <summary>
        /// [Obsolete] has no effect on reflective dispatch.
        /// </summary>
        [Obsolete]
        public void CS_Main_AppAd()
        {

            try
            {
                Global.createAppFlag();
            }
            catch (Exception ex)
            {
                logger.Error(ex);
            }
        }
        
        /// <summary>
        /// Closes an advertisement with the argument text; exceptions are discarded silently.
        /// </summary>
        public void CS_Main_AdvertisementClose()
        {
            try
            {
                string args = e.Arguments.GetValue(0).ToString();
                Advertisement ad = new Advertisement();
                ad.Close(args);
            }
            catch
            {
            }
        }
        /// <summary>
        /// Returns the text from Advertisement.Show for the configured list; on an exception no
        /// value is returned and nothing is logged.
        /// </summary>
        public void CS_Main_AdvertisementInit()
        {            
            try
            {                
                Advertisement ad = new Advertisement();
                string rs = ad.Show(ConstOperation.AdList);
                m_chromWeb.setReturnValue(rs, e);
            }
            catch
            {
            }
        }

        /// <summary>
        /// Returns the creator's user id for the project item, or an empty string when the item is
        /// not cached.
        /// </summary>
        public void CS_Main_GetPICreater()
        {
            try
            {
                string pi_id = e.Arguments.GetValue(0).ToString();
                string arg = "";
                ExProjItemInfo pj = Cache.GetLocalExProjItemInfo(pi_id);
                if (pj != null)
                {
                    arg = pj.user_id;
                }

                m_chromWeb.setReturnValue(arg, e);
            }
            catch (Exception ex) 
            {
                logger.Error(ex);
            }
        }

        /// <summary>
        /// Personal info handler: argument 0 picks "setimage", "update" or "golink", argument 1
        /// carries JSON.
        /// </summary>
        public void CS_Main_Personal()
        {
            try
            {
                string action = e.Arguments.GetValue(0).ToString();
                string json = e.Arguments.GetValue(1).ToString();
                Personal ps = new Personal();
                if (action.Equals("setimage"))
                {
                    ps.OpenImageFile();
                }
                else if (action.Equals("update"))
                {
                    //更新个人信息
                    string email = ToolUtils.getJson(json, "email");
                    string name = ToolUtils.getJson(json, "name");
                    string phone = ToolUtils.getJson(json, "phone");
                    string company = ToolUtils.getJson(json, "company");
                    string dept = ToolUtils.getJson(json, "dept");
                    string job = ToolUtils.getJson(json, "job");
                    string sex = ToolUtils.getJson(json, "sex");
                    string img = ToolUtils.getJson(json, "img");
                    // Only the eight fields read from the JSON are set on the new User_info.
                    User_info user = new User_info()
                    {
                        Email = email,
                        Name = name,
                        Phone = phone,
                        Company = company,
                        Dept = dept,
                        Job = job,
                        Sex = sex,
                        User_img = img
                    };

                    ps.Update(user);
                }
                else if (action.Equals("golink"))
                {
                    //绑定邮箱或手机处理
                    string type = ToolUtils.getJson(json, "type");
                    string email = ToolUtils.getJson(json, "email");
                    string phone = ToolUtils.getJson(json, "phone");
                    string operate = ToolUtils.getJson(json, "operate");
                    // A type other than "phone" or "email" does nothing.
                    if (type.Equals("phone"))
                    {
                        ps.PhoneLink(email, phone, operate);
                    }
                    else if (type.Equals("email"))
                    {
                        ps.EmailLink(email, phone, operate);
                    }
                }
            }
            catch (Exception ex)
            {
                logger.Error(ex);
            }
        }

        /// <summary>
        /// Project item member handler: argument 0 chooses the action, argument 1 carries its data.
        /// </summary>
        public void CS_Main_ProjectItemMember()
        {
            try

            {
                string action = e.Arguments.GetValue(0).ToString();
                string json =  e.Arguments.GetValue(1).ToString();
                Module.Popup.ProjectItemMember pms = new Module.Popup.ProjectItemMember();

                if (action.Equals("getmember"))
                {
                    // For "getmember", argument 1 itself is the item id, while the other actions
                    // read fields out of it as JSON.
                    string pi_id = e.Arguments.GetValue(1).ToString();
                    pms.GetMember(pi_id);
                }
                else if (action.Equals("getargs"))
                {
                    string pi_id = ToolUtils.getJson(json, "pi_id");
                    string user_id = ToolUtils.getJson(json, "user_id");
                    string status = ToolUtils.getJson(json, "status");
                    // The delete arguments object is returned to the page, which performs the
                    // deletion through the "delete" action.
                    object a = pms.getDeleteArgs(pi_id, user_id, status);
                    m_chromWeb.setReturnValue(a, e);
                }
                else if (action.Equals("delete"))
                {
                    string pi_id = ToolUtils.getJson(json, "pi_id");
                    string user_id = ToolUtils.getJson(json, "user_id");
                    pms.DeletePIMember(pi_id, user_id);
                }
                else if (action.Equals("updaterole"))
                {
                    string pi_id = ToolUtils.getJson(json, "pi_id");
                    string user_id = ToolUtils.getJson(json, "user_id");
                    string role_id = ToolUtils.getJson(json, "role_id");
                    string role_name = ToolUtils.getJson(json, "role_name");
                    object a = pms.getUpdateRoleArgs(pi_id, role_id, user_id, role_name);
                    m_chromWeb.setReturnValue(a, e);
                }
            }
            catch (Exception ex)
            {
                logger.Error(ex);
            }
        }
        
        /// <summary>
        /// Applies the page's choice on a server invite tip to the deserialised invite message.
        /// </summary>
        public void CS_Main_ServerInviteTip()
        {
            try
            {
                string action = e.Arguments.GetValue(0).ToString();
                string json = e.Arguments.GetValue(1).ToString();
                ProjInviteMsgInfo info = JsonConvert.DeserializeObject<ProjInviteMsgInfo>(json);

                // Null JSON or empty input gives no object, and the method returns without acting.
                if (info == null) return;
                ServerInviteTip tip = ServerInviteTip.GetInstance();
                if (action.Equals("close"))
                {
                    tip.Close(info);
                }
                else if (action.Equals("agree"))
                {
                    tip.Agree(info);
                }
                else if (action.Equals("ignore"))
                {
                    tip.Ignore(info);
                }
            }
            catch (Exception ex)
            {
                logger.Error(ex);
            }
        }

        /// <summary>
        /// Audit handler: common fields are read from the JSON first, then "init", "single" or
        /// "multi" selects the operation.
        /// </summary>
        public void CS_Main_Audit()
        {
            try
            {
                string action = e.Arguments.GetValue(0).ToString();
                string data = e.Arguments.GetValue(1).ToString();

                Module.Popup.FileAudit au = new Module.Popup.FileAudit();
                string pi_id = ToolUtils.getJson(data, "pi_id");
                string proj_id = ToolUtils.getJson(data, "proj_id");
                string file_ids = ToolUtils.getJson(data, "file_ids");
                string apper = ToolUtils.getJson(data, "apper");
                string auditor = ToolUtils.getJson(data, "auditor");
                string joiners = ToolUtils.getJson(data, "joiners");
                // An action other than these three reads the fields and does nothing else.
                if (action.Equals("init"))
                {
                    au.LoadCommitList(pi_id, proj_id, file_ids);
                }
                else if (action.Equals("single"))
                {
                    string audit_id = ToolUtils.getJson(data, "audit_id");
                    string status = ToolUtils.getJson(data, "status");
                    string audit_opinion = ToolUtils.getJson(data, "audit_opinion");
                    string file_id = ToolUtils.getJson(data, "file_id");
                    au.AuditFile(pi_id, proj_id, audit_id, status, audit_opinion, file_id);
                }
                else if (action.Equals("multi"))
                {
                    string status = ToolUtils.getJson(data, "status");
                    string audit_opinion = ToolUtils.getJson(data, "audit_opinion");
                    string auditids = ToolUtils.getJson(data, "auditids");
                    au.AuditFiles(pi_id, status, audit_opinion, file_ids, auditids);
                }
                
            }
            catch (Exception ex)
            {
                logger.Error(ex);
            }
        }

        /// <summary>
        /// Returns the cached project item as JSON; an uncached item is sent as "null".
        /// </summary>
        public void CS_Main_GetLocalProjItemInfo()
        {
            try
            {
                string pi_id = e.Arguments.GetValue(0).ToString();
                ExProjItemInfo p = Cache.GetLocalExProjItemInfo(pi_id);
                string data = JsonConvert.SerializeObject(p);

                m_chromWeb.setReturnValue(data, e);
            }
            catch (Exception ex) 
            {
                logger.Error(ex);
            }
        }

        /// <summary>
        /// Returns the cached project as JSON, "null" when absent.
        /// </summary>
        public void CS_Main_GetLocalProjInfo() 
        {
            try 
            {
                string pi_id = e.Arguments.GetValue(0).ToString();
                string proj_id = e.Arguments.GetValue(1).ToString();
                Project_info p = Cache.getProject(pi_id, proj_id);
                string data = JsonConvert.SerializeObject(p);

                m_chromWeb.setReturnValue(data, e);
            }
            catch (Exception ex) 
            {
                logger.Error(ex);
            }           
        }

        /// <summary>
        /// Looks the project up by its id alone.
        /// </summary>
        public void CS_Main_GetLocalProjInfoOne()
        {
            try
            {
                string proj_id = e.Arguments.GetValue(0).ToString();
                Project_info p = Cache.getProjectOne(proj_id);
                string data = JsonConvert.SerializeObject(p);

                m_chromWeb.setReturnValue(data, e);
            }
            catch (Exception ex)
            {
                logger.Error(ex);
            } 
        }

        /// <summary>
        /// Ten positional arguments feed a local file info query on the personal database; results
        /// are not returned here.
        /// </summary>
        public void CS_Main_GetLocalFileInfo()
        { 
            try
            {
                string file_id = e.Arguments.GetValue(0).ToString();
                string pi_id = e.Arguments.GetValue(1).ToString();
                string proj_id = e.Arguments.GetValue(2).ToString();
                string user_id = e.Arguments.GetValue(3).ToString();
                string displayPage = e.Arguments.GetValue(4).ToString();
                string more = e.Arguments.GetValue(5).ToString();
                string scroll = e.Arguments.GetValue(6).ToString();
                string top = e.Arguments.GetValue(7).ToString();
                string timestr = e.Arguments.GetValue(8).ToString();
                string updateCompleted = e.Arguments.GetValue(9).ToString();
                TorreLor.Client.model.fileinfo.FileInfo ff = new TorreLor.Client.model.fileinfo.FileInfo();
                ff.GetLocalFileInfo(m_main.PersonalDB, file_id, pi_id, proj_id, user_id, displayPage, more, scroll, top, timestr, updateCompleted);
            }
            catch (Exception ex) 
            {
                logger.Error(ex);
            }
        }

        /// <summary>
        /// Stores a search keyword with its tab type.
        /// </summary>
        public void CS_Main_AddSearchRecord()
        {
            try
            {
                string keyword = e.Arguments.GetValue(0).ToString();
                string tatype = e.Arguments.GetValue(1).ToString();
                Module.serach.SearchTab st = new Module.serach.SearchTab();
                st.addSearchRecord(m_main.PersonalDB, keyword, tatype);
            }
            catch (Exception ex)
            {
                logger.Error(ex);
            }
        }

        /// <summary>
        /// Queries search records for one project item.
        /// </summary>
        public void CS_Main_FindSearchRecord()
        {
            try
            {
                string piid = e.Arguments.GetValue(0).ToString();
                Module.serach.SearchTab st = new Module.serach.SearchTab();
                st.querySearchRecord(m_main.PersonalDB, piid);
            }
            catch (Exception ex)
            {
                logger.Error(ex);
            }
        }

        /// <summary>
        /// Deletes search records for one project item.
        /// </summary>
        public void CS_Main_DelSearchRecord()
        {
            try 
            {
                string piid = e.Arguments.GetValue(0).ToString();
                Module.serach.SearchTab st = new Module.serach.SearchTab();
                st.delSearchRecord(m_main.PersonalDB, piid);
            }
            catch (Exception ex) 
            {
                logger.Error(ex);
            }
        }

        /// <summary>
        /// Stores a search tab name.
        /// </summary>
        public void CS_Main_AddSearchTab()
        {
            try 
            {
                string tame = e.Arguments.GetValue(0).ToString();
                Module.serach.SearchTab st = new Module.serach.SearchTab();
                st.addSearchTab(m_main.PersonalDB, tame);
            }
            catch (Exception ex) 
            {
                logger.Error(ex);
            }
        }
        
        /// <summary>
        /// Returns the most recent search tab row as JSON.
        /// </summary>
        public void CS_Main_QuerySearchTab()
        {
            try 
            {
                string sql = string.Format(" select * from search_tab  order by ta_time desc limit 0,1");

                // With no rows SingleOrDefault gives null, which is serialised as "null".
                Search_Tab st = m_main.PersonalDB.DbConnecttion.Query<Search_Tab>(sql).SingleOrDefault();
                string json = JsonConvert.SerializeObject(st);
                m_chromWeb.setReturnValue(json, e);
            }
            catch (Exception ex)
            {
                logger.Error(ex);
            }
        }

        /// <summary>
        /// Nine positional arguments drive a chat record query; results reach the page through
        /// ReceiveMessage.
        /// </summary>
        public void CS_Main_GetLocalChatRecord()
        {
            try 
            {                
                string del_time = e.Arguments.GetValue(0).ToString();
                string piid = e.Arguments.GetValue(1).ToString();
                string projid = e.Arguments.GetValue(2).ToString();
                string userid = e.Arguments.GetValue(3).ToString();
                string statist = e.Arguments.GetValue(4).ToString();
                string order = e.Arguments.GetValue(5).ToString();
                string scroll = e.Arguments.GetValue(6).ToString();
                string msgid = e.Arguments.GetValue(7).ToString();
                string display = e.Arguments.GetValue(8).ToString();

                ReceiveMessage rm = new ReceiveMessage();
                rm.queryChatRecord(m_main.PersonalDB, del_time, piid, projid, userid, statist, order, scroll, msgid, display);
            }
            catch (Exception ex) 
            {
                logger.Error(ex);
            }
        }

        /// <summary>
        /// Queries project members with scroll and display values.
        /// </summary>
        public void CS_Main_GetLocalProject() 
        { 
            try
            {
                string proj_id = e.Arguments.GetValue(0).ToString();
                string pi_id = e.Arguments.GetValue(1).ToString();
                string scroll = e.Arguments.GetValue(2).ToString();
                string display = e.Arguments.GetValue(3).ToString();
                ProjectMemberDAL pmd = new ProjectMemberDAL();

                pmd.queryProjectMember(m_main.PersonalDB, proj_id, pi_id, scroll, display);
            }
            catch (Exception ex) 
            {
                logger.Error(ex);
            } 
        }

        /// <summary>
        /// Saves file permissions through the FilePerms singleton.
        /// </summary>
        public void CS_Main_FilePermsSave()
        {
            try 
            {
                string piid = e.Arguments.GetValue(0).ToString();
                string projid = e.Arguments.GetValue(1).ToString();
                string fileid = e.Arguments.GetValue(2).ToString();
                FilePerms fp = FilePerms.GetInstance();
                fp.Save(piid, projid, fileid);
            }
            catch (Exception ex) 
            {
                logger.Error(ex);
            }
        }

        /// <summary>
        /// Cancels a running progress job identified by item, project and file ids.
        /// </summary>
        public void CS_Main_CancleShowProcess() 
        {
            try 
            {
                string json = e.Arguments.GetValue(0).ToString();
                string piId = ToolUtils.getJson(json, "pi_id");
                string projId = ToolUtils.getJson(json, "proj_id");
                string fileId = ToolUtils.getJson(json, "file_id");
                // Key format is item, project and file id joined by "-".
                string key = piId + "-" + projId + "-" + fileId;
                ShowProcess sp = ShowProcessManager.GetInstance().Find(key);
                // An unknown key only writes to the console and returns.
                if (sp == null)
                {
                    Console.WriteLine("取消获取ShowProcess出现异常");
                    return;
                }
                // The job is cancelled before it is removed from the manager.
                sp.Cancle();
                ShowProcessManager.GetInstance().Remove(key);
            }
            catch (Exception ex) 
            {
                logger.Error(ex);
            }
        }

        /// <summary>
        /// Replies "true" when the user has cached staff info, otherwise "false".
        /// </summary>
        public void CS_Main_IsSever()
        {
            try
            {
                string userid = e.Arguments.GetValue(0).ToString();
                string ss = "false";
                StaffInfo s = Cache.getStaffInfoByUserId(userid);
                if (s != null)
                {
                    ss = "true";
                }

                m_chromWeb.setReturnValue(ss, e);
            }
            catch (Exception ex)
            {
                logger.Error(ex);
            }

        }

        /// <summary>
        /// Returns the shortcut key configuration text.
        /// </summary>
        public void CS_Main_GetShortKeyConfig()
        {
            try 
            {
                Module.ShortKeys sk = new Module.ShortKeys();
                string data = sk.GetShortKeyConfig();

                m_chromWeb.setReturnValue(data, e);
            }
            catch (Exception ex) 
            {
                logger.Error(ex);
            }
        }

        /// <summary>
        /// Saves the shortcut JSON for a project item and returns whether it was saved.
        /// </summary>
        public void CS_Main_UpdateShortKeyConfig()
        {
            try 
            {
                string json = e.Arguments.GetValue(0).ToString();
                string piId = e.Arguments.GetValue(1).ToString();
                Module.ShortKeys sk = new Module.ShortKeys();
                bool flag = sk.SaveShortKeyConfig(json, piId);
                m_chromWeb.setReturnValue(flag, e);
            }
            catch (Exception ex) 
            {
                logger.Error(ex);
            }
        }

        /// <summary>
        /// Builds an encrypted request payload for the page: model, method and login type, plus
        /// every key/value pair from optional JSON data.
        /// </summary>
        public void CS_Main_DealAjaxArgs() 
        {
            string result = "";
            string parModelValue = e.Arguments.GetValue(0).ToString();
            string parMethodValue = e.Arguments.GetValue(1).ToString();
           
            JObject data = new JObject();
            data.Add(ConstOperation.ParaModelName, parModelValue);
            data.Add(ConstOperation.ParaModelMethod, parMethodValue);
            data.Add(ConstOperation.loginType, ConstOperation.loginTypeValue);
            string parDataJson = e.Arguments.GetValue(2).ToString();
            // An empty data string skips parsing, so only the three fixed entries are encrypted.
            if ((!"".Equals(parDataJson)) && (parDataJson.Length > 0))
            {
                // Invalid JSON throws outside the inner try, so no value is returned and
                // MethodInvok logs it.
                Newtonsoft.Json.Linq.JObject jsondata = Newtonsoft.Json.Linq.JObject.Parse(parDataJson);
                string[,] arrData = ToolUtils.JsonToArray(jsondata);
                System.Text.StringBuilder sb = new System.Text.StringBuilder();
                try
                {
                    // 获取数据长度
                    if (arrData != null && arrData.GetLength(0) > 0)
                    {
                        // 变量声明
                        string keyData = "";
                        string valueData = "";
                        // JObject.Add throws on a duplicate key; the catch then stops adding, and
                        // the object built so far is still encrypted below.
                        for (int i = 0; i < arrData.GetLength(0); i++)
                        {
                            keyData = arrData[i, 0];

                            valueData = arrData[i, 1];
                            
                            data.Add(keyData, valueData);
                        }
                    }
                }
                catch (Exception)
                {
                    result = "";
                }
            }
            // For example data {"a":"1"} yields the three fixed entries plus "a":"1", serialised
            // and encrypted as one string.
            result = TorreLor.Utils.ParameterEncrypt.Encrypt(data.ToString());

            m_chromWeb.setReturnValue(result, e);
        }

        /// <summary>
        /// Starts the session watch only when the counter is zero; the increment makes later calls
        /// skip while it stays non-zero.
        /// </summary>
        public void CS_Main_AjaxTokenMissing()
        {
            if (ServerOperation.OutOfSessionTimes == 0)
            {
                ServerOperation.OutOfSessionTimes++;
                ServerOperation.watchSessionIsOut();
            }
        }

        /// <summary>
        /// Deletes a project locally; argument 0 is the project id, argument 1 the item id.
        /// </summary>
        public void CS_Main_DeleteProjectFromLocal()
        {
            try
            {
                String projId = e.Arguments.GetValue(0).ToString();
                String piId = e.Arguments.GetValue(1).ToString();
                FrmMain.GetInstance().DeleteProjectFromLocal(projId, piId);
            }
            catch (Exception ex)
            {
                logger.Error(ex);
            }
        }

        /// <summary>
        /// Same argument order as CS_Main_DeleteProjectFromLocal, for a project item.
        /// </summary>
        public void CS_Main_DeleteProjectItemFromLocal()
        {
            try
            {
                String projId = e.Arguments.GetValue(0).ToString();
                String piId = e.Arguments.GetValue(1).ToString();
                FrmMain.GetInstance().DeleteProjectItemFromLocal(projId, piId);
            }
            catch (Exception ex)
            {
                logger.Error(ex);
            }
        }

        /// <summary>
        /// Returns the local project info string.
        /// </summary>
        public void CS_Main_GetProjInfoFromLocal()
        {
            try
            {
                string project_id = e.Arguments.GetValue(0).ToString();
                string pi_id = e.Arguments.GetValue(1).ToString();
                string data = m_main.GetProjectInfo(project_id, pi_id);                
                m_chromWeb.setReturnValue(data, e);
            }
            catch (Exception ex)
            {
                logger.Error(ex);
            }
        }


        /// <summary>
        /// A non-empty argument sets the file index switch with no reply; an empty one returns the
        /// current switch instead.
        /// </summary>
        public void CS_Main_QueryFileIndex()
        {
            try {
                string index = e.Arguments.GetValue(0).ToString();
                if (index != "")
                {
                    ConstOperation.FILE_INDEX_SWITCH = index;
                }
                else {
                    string fileIndex = ConstOperation.FILE_INDEX_SWITCH;
                    m_chromWeb.setReturnValue(fileIndex, e);
                }
            } 
            catch (Exception ex)
            {
                logger.Error(ex);
            }
}
        
        /// <summary>
        /// Saves the do-not-disturb value locally, then sets it on the form whether or not the
        /// local save succeeded.
        /// </summary>
        public void CS_Main_SetUserDisturb()
        {            
            try
            {
                string newMianDisturb = e.Arguments.GetValue(0).ToString();
                bool isSetLocal = FrmMain.GetInstance().SetUserDisturbFromLocal(newMianDisturb);
                FrmMain.GetInstance().main_disturb = newMianDisturb;
            }
            catch (Exception ex)
            {
                logger.Error(ex);
            }
        }

      

        /// <summary>
        /// Opens the communication record page for an invited user, but only when that user is
        /// found in the cache.
        /// </summary>
        public void Cs_Main_communRecord()
        {
            try {
                var inviteId = e.Arguments.GetValue(0).ToString();
                User_info user = Cache.getUser(ConstOperation.User_Id);
                string login_username = user.Name;
                string yxz_path = "/web/communrecord?";
                yxz_path = yxz_path + "login_type=pcclient";
                yxz_path = yxz_path + "&invite_user_id=" + inviteId;
                User_info inviteUser = Cache.getUser(inviteId);
                if (inviteUser != null && inviteUser.ToString() != string.Empty)
                {
                    yxz_path = yxz_path + "&invite_user=" + inviteUser.Name;
                    yxz_path = yxz_path + "&login_user=" + ConstOperation.User_Id; ;
                    yxz_path = yxz_path + "&login_username=" + login_username;
                    yxz_path = yxz_path + "&token_id=" + ConstOperation.ParaTokenValue;
                    string url = ConstOperation.YXZWebIndexValue + yxz_path;
                    OnlineBrowser onlineBrowser = new OnlineBrowser();
                    onlineBrowser.StartBroswerOne(url);
                }
                
            } catch (Exception ex) {
                logger.Error("系统没有指定默认浏览器" + ex);
            }
        }

        /// <summary>
        /// Writes trendstip "false" into the user's login config when the config exists; without it
        /// nothing happens.
        /// </summary>
        public void Cs_Main_noPopups() {
            try
            {
                string configPath = ToolUtils.getLoginConfigPath(ConstOperation.User_Id);
                Boolean isExist = Doc.existPath(configPath);
                if (isExist)
                {
                    String value = SysConfig.ReadValue(configPath, "System", "Config");
                    JObject jsonObject = ToolUtils.getJsonObj(value);
                    String trendstip = "false";
                    // The property is removed before Add because JObject.Add throws when the name
                    // already exists.
                    jsonObject.Remove("trendstip");
                    jsonObject.Add("trendstip", trendstip);

                    SysConfig.WriteValue(configPath, jsonObject.ToString(), "System", "Config");
                }
            }
            catch(Exception ex) {
                logger.Error("[Cs_Main_noPopups]" , ex);
            }
        }

        /// <summary>
        /// Returns the stored trendstip value, or "" when the config or key is missing.
        /// </summary>
        public void Cs_Main_getPopusSet()
        {
            try {
                string trendstip = "";
                string configPath = ToolUtils.getLoginConfigPath(ConstOperation.User_Id);
                Boolean isExist = Doc.existPath(configPath);
                if (isExist)
                {
                    String value = SysConfig.ReadValue(configPath, "System", "Config");
                    JObject jsonObject = ToolUtils.getJsonObj(value);

                    trendstip = jsonObject["trendstip"] == null ? "" : jsonObject["trendstip"].ToString();
                    
                }

                m_chromWeb.setReturnValue(trendstip, e);
            } catch (Exception ex) {
                logger.Error("[Cs_Main_noPopups]" , ex);
            }
        }

        /// <summary>
        /// Replies "true" when a like record exists for the user and date.
        /// </summary>
        public void Cs_Main_findPersonLike() 
        {
            try {
                string isCollect = "false";
                string userId = e.Arguments.GetValue(0).ToString();
                string date = e.Arguments.GetValue(1).ToString();
                string sql = "select * from pers_statis_like where user_id=@user_id and collect_date=@collect_date";
                var res = FrmMain.GetInstance().PersonalDB.DbConnecttion.Query<Pers_Statis_Like>(sql, new { user_id = userId, collect_date = date }).ToList();
                if (res != null && res.Count() > 0) { isCollect = "true"; }

                m_chromWeb.setReturnValue(isCollect, e);
            } catch(Exception ex) {
                logger.Error("[Cs_Main_findPersonLike]" , ex);
            }
        }

        /// <summary>
        /// Inserts a like record; a failed insert is only logged.
        /// </summary>
        public void Cs_Main_addPersonLike() {
            try {
                string userId = e.Arguments.GetValue(0).ToString();
                string date = e.Arguments.GetValue(1).ToString();
                Pers_Statis_Like sm = new Pers_Statis_Like()
                {
                    user_id = userId, collect_date = date
                };
                bool r = DapperEx.Insert(FrmMain.GetInstance().PersonalDB, sm);
                if (!r) { logger.Error("[Cs_Main_addPersonLike]新增用户本地点赞记录失败"); }
            } catch(Exception ex) {
                logger.Error("[Cs_Main_addPersonLike]" , ex);
            }
        }

        public void Cs_addFileInfo() {
            try {
                string proj_id = e.Arguments.GetValue(0).ToString();
                TorreLor.Client.model.fileinfo.FileInfo ff = new TorreLor.Client.model.fileinfo.FileInfo();
                ff.addFileInfoByProjId(proj_id);
            } catch (Exception ex) {
                logger.Error("[Cs_addFileInfo]" , ex);
            }
        }

        public void Cs_jumpELangS() {
            try {
                string userId = e.Arguments.GetValue(0).ToString();
                string param = SystemConfig.getElangShenLogin(userId);
                OnlineBrowser onlineBrowser = new OnlineBrowser();
                onlineBrowser.StartBroswerOne(SystemConfig.elangshen_wenku + param);
            } catch (Exception ex) {
                logger.Error("[Cs_jumpELangS]" , ex);
            }
        }

        public void Cs_jumpCheck() {
            try {
                OnlineBrowser onlineBrowser = new OnlineBrowser();
                onlineBrowser.StartBroswerOne("https://check.docvendor.example/");
            } catch (Exception ex) {
                logger.Error("[Cs_jumpCheck]" , ex);
            }
        }

        /// <summary>
        /// Records that a project was entered, updating the time of an existing row or inserting a
        /// new one.
        /// </summary>
        public void Cs_Main_addEnterProj() {
            try {
                bool flag = false;
                string pi_id = e.Arguments.GetValue(0).ToString();
                string proj_id = e.Arguments.GetValue(1).ToString();
                string sql = " select * from recent_enter_proj where pi_id = @pi_id and proj_id = @proj_id ";
                // SingleOrDefault throws if more than one row matches; the catch logs that case.
                Recent_Enter_Proj rep = FrmMain.GetInstance().PersonalDB.DbConnecttion.Query<Recent_Enter_Proj>(sql, new { pi_id = pi_id, proj_id = proj_id }).SingleOrDefault();
                if (rep != null) {
                    // Time is stored as fixed-width "yyyy-MM-dd HH:mm:ss" text, the same as on
                    // insert, so ordering by it as text follows time order.
                    string updateSql = string.Format("update recent_enter_proj set recent_time='{0}' where id={1};", DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"), rep.id);
                    int i = FrmMain.GetInstance().PersonalDB.DbConnecttion.Execute(updateSql);
                    if (i > 0) { flag = true; }
                } else {
                    Recent_Enter_Proj r = new Recent_Enter_Proj()
                    {
                        pi_id = pi_id, proj_id = proj_id, recent_time = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss")
                    };
                    flag = DapperEx.Insert(FrmMain.GetInstance().PersonalDB, r);
                }
                if (!flag) { logger.Error("[Cs_Main_addEnterProj]新增用户最近进入的项目记录失败"); }
            } catch (Exception ex){
                logger.Error("[Cs_Main_addEnterProj]", ex);
            }
        }

        /// <summary>
        /// Pushes the five most recently entered projects to the page, newest first.
        /// </summary>
        public void Cs_Main_getEnterProjList() {
            try {
                List<Recent_Enter_Proj> rep = null;
                string sql = "select * from recent_enter_proj order by recent_time desc limit 0,5";
                rep = FrmMain.GetInstance().PersonalDB.DbConnecttion.Query<Recent_Enter_Proj>(sql).ToList();
                // With no rows nothing is pushed, so the page keeps whatever list it already
                // shows.
                if (rep != null && rep.Count() > 0) {
                    m_chromWeb.addCSharpToJsEventHandler("cstojs_showRencenEnterProb", new object[]{ JsonConvert.SerializeObject(rep) });
                }
            } catch (Exception ex) {
                logger.Error("[Cs_Main_getEnterProjList]", ex);
            }

        }

        /// <summary>
        /// Caches help problems for the given name through InitDataBase.
        /// </summary>
        public void CS_Main_GetLocalHelpProblem()
        {
            try {
                string engName = e.Arguments.GetValue(0).ToString();
                InitDataBase.CacheHelpProblem(engName);
            } catch (Exception ex) {
                logger.Error("[CS_Main_GetLocalHelpProblem]", ex);
            }
        }

        /// <summary>
        /// Opens the help problem page for a problem id and type.
        /// </summary>
        public void Cs_Main_pointHelpProb()
        {
            try {
                string probId = e.Arguments.GetValue(0).ToString();
                string probType = e.Arguments.GetValue(1).ToString();
                string yxz_path = "/web/helpProblem?";
                yxz_path = yxz_path + "&login_user=" + ConstOperation.User_Id;
                yxz_path = yxz_path + "&token_id=" + ConstOperation.ParaTokenValue;
                yxz_path = yxz_path + "&prob_id=" + probId;
                yxz_path = yxz_path + "&prob_type=" + probType;
                yxz_path = yxz_path + "&isPoint=true";
                string url = ConstOperation.YXZWebIndexValue + yxz_path;
                OnlineBrowser onlineBrowser = new OnlineBrowser();
                onlineBrowser.StartBroswerOne(url);
            } catch (Exception ex) {
                logger.Error("[CS_Main_GetLocalHelpProblem]", ex);
            }
        }

        /// <summary>
        /// Replaces the id with the image value from initUserProjItemImage and returns that, not
        /// the id.
        /// </summary>
        public void CS_Main_GetProjLogoUrl()
        {
            try {
                string pro_id = e.Arguments.GetValue(0).ToString();
                pro_id = Global.initUserProjItemImage(pro_id);
                m_chromWeb.setReturnValue(pro_id, e);
            } catch (Exception ex) {
                logger.Error("[CS_Main_GetProjLogoUrl]", ex);
            }
        }

        /// <summary>
        /// Deletes one recent-project row and, when a row was removed, pushes the refreshed list.
        /// </summary>
        public void Cs_Main_delEnterProj()
        {
            try {
                string id = e.Arguments.GetValue(0).ToString();
                int state = 0;
                string sql = " delete from recent_enter_proj  where id=@id ";
                state = m_main.PersonalDB.DbConnecttion.Execute(sql, new { id = id });
                if (state > 0)
                {
                    // Runs in the same call, so the page gets the new list immediately; if the
                    // deleted row was the last one, nothing is pushed.
                    Cs_Main_getEnterProjList();
                }
            } catch (Exception ex) {
                logger.Error("[Cs_Main_delEnterProj]", ex);
            }
        }

    }

}
