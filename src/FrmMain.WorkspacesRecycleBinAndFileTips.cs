/*
 * Connects the embedded web page to local data and server-side services for workspaces, projects,
 * the recycle bin, file permissions and file tips. Each method takes ids from the page and does
 * one of two things. Some read the local PersonalDB through DapperEx or the Cache helpers and
 * return a string at once. Others call FileUserCenter, FileRecycled, FilePermsManage or a dialog
 * form and report back by raising a named event through cw.addCSharpToJsEventHandler. Many of
 * those calls run on a background Thread or Task, so their answer comes only through the event and
 * never through the return value. cw must be set before any event-raising method runs, and
 * main_userId supplies the acting user for most service calls.
 */
using ICSharpCode.SharpZipLib.Zip;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Serialization;
using TorreLor.Client.Common;
using TorreLor.Client.Forms;
using TorreLor.Client.model.filerecycled;
using TorreLor.Client.model.fileinfo;
using TorreLor.Client.model.fileperms;
using TorreLor.Client.model.project;
using TorreLor.Client.Module.fileinfo;
using TorreLor.Client.Module.msginfo;
using TorreLor.Client.Module.project;
using TorreLor.Client.Module.projectitem;
using TorreLor.Client.Util;
using TorreLor.Dapper;
using TorreLor.Dapper.SQL;
using TorreLor.Model;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace TorreLor.Client
{
    public partial class FrmMain : Form
    {
        /// <summary>
        /// 聊天窗口
        /// </summary>
        public ChromeMain chromeMain = null;

        /// <summary>
        /// The logger is keyed by the declaring type's full name, so every partial part of FrmMain
        /// logs under the same name.
        /// </summary>
        public readonly TorreLor.Utils.ILogger logger = TorreLor.Utils.LoggerFactory.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType.ToString());
        public string main_userId = "";
        /// <summary>
        /// Starts as "commonCustomer" until something assigns another user type.
        /// </summary>
        public string main_userType = "commonCustomer";
        public string main_pi_id = "";
        public string main_loginName = "";
        public string mask_proj_id = "";
        public string main_disturb = "";
        public bool islock = false;
        public ChromWeb cw = null;
        public bool hasChatBox = true;
        Color c1 = Color.FromArgb(220, 240, 255);

        IMessageService messageService = null;
        public string hoverAuditPng = @".\image\hover\hover_audit.png";
        public string normalAuditPng = @".\image\normal\normal_audit.png";
        public string downAuditPng = @".\image\down\down_audit.png";

        String pathMain = @"\webapp\app\main.html";
        String pathLoading = "image\\\\loading.gif";

        /// <summary>
        /// Shared instance used only by getRecycledList. The recycle-bin query inputs are set on
        /// static FileRecycled members rather than on this object.
        /// </summary>
        FileRecycled fileRecycled = new FileRecycled();

        MessageInfo msgInfo = null;
        public int main_width = 0;
        public int main_height = 0;
        public int main_x = 0;
        public int main_y = 0;

        NotifyIconMouseHelper iconMouserHelper = new NotifyIconMouseHelper();
        private Boolean canMove = false;
        Point mouseOffset = new Point();
        public double factorWidth = 1;
        public Dictionary<string, string> MsgBuffer = new Dictionary<string, string>();
        //等待下载的信息
        public string _Msg_waitdownimage_Str = "";

        public bool hasNoreadMessage = false;
        /// <summary>
        /// Starts at 1 rather than 0.
        /// </summary>
        public int hasNoreadMessage_count = 1;//提示条数
        /// <summary>
        /// Taken once when the form is constructed, so every use in the form refers to the same
        /// FrmNotify instance.
        /// </summary>
        private FrmNotify frmNotify = FrmNotify.GetInstance();
        //是否是本地
        public bool current_status = true;
        FrmUnLock ul = new FrmUnLock();
        public bool unLockIsOpen = false;
        private bool isMax = false;

        private int winwidth = 1100;
        private int winheight = 600;

        private Point oldWinPoint = new Point();

        //是否曾经正在使用剪切的图片
        bool isCutImage = false;

        /// <summary>
        /// GetProject declares a local variable with the same name, which hides this field inside
        /// that method.
        /// </summary>
        List<MemberInfo> list = new List<MemberInfo>();
        public string[] CopyFiles = null;

        /// <summary>
        /// One FileUserCenter shared by every file-tip, favourite and file-list method below.
        /// Several of those call it from separate background tasks, so calls may overlap.
        /// </summary>
        FileUserCenter userCenter = new FileUserCenter();
        private BackgroundWorker bw = null;

        private string prompt_value = "";

        private IContainer components = null;

        /// <summary>
        /// InitializeComponent runs first so the designer-created controls exist before
        /// initControls runs.
        /// </summary>
        public FrmMain()
        {
            InitializeComponent();

            initControls();
        }

        /// <summary>
        /// 获取个人网盘信息
        /// </summary>
        /// <returns></returns>
        public string GetMyDiskInfo()
        {
            // Starts empty so that a cache miss or any exception produces "" for the caller.
            string info = string.Empty;

            try
            {
                //无网情况下读取个人网盘数据
                Project_info pi = Cache.GetMyDiskInfo();
                if (pi != null)
                {
                    // The camel-case resolver makes each JSON property name start with a lowercase
                    // letter, and Indented adds line breaks. The page receives that shape rather
                    // than the C# property names.
                    info = JsonConvert.SerializeObject(pi, Formatting.Indented, new JsonSerializerSettings { ContractResolver = new CamelCasePropertyNamesContractResolver() });

                }
            }
            catch (Exception) { }

            return info;
        }

        /// <summary>
        /// 添加项目组到local数据库project，以后改为syncTime处理
        /// </summary>
        /// <param name="pi_id"></param>
        /// <param name="proj_id"></param>
        public void SaveProjectToLocal(string pi_id, string proj_id)
        {
            // The steps run in order and share a single catch. If one step throws, the later steps
            // are skipped and only the message is logged.
            try
            {
                //附加相应的项目的值
               TorreLor.Client.model.project.ProjectParameter.insertLocalProjItemOrProj(pi_id ,proj_id);

                // The membership row ties the current logged-in user to the workspace and project.
                // Status "1" is written as a string.
                Project_Member pm = new Project_Member();
                pm.user_id = TorreLor.Client.Common.ConstOperation.User_Id;
                pm.pi_id = pi_id;
                pm.proj_id = proj_id;
                pm.status = "1";
                pm.call_time = DateTime.Now.ToString("yyyy-M-dd hh:mm:ss");
                ProjectMemberDAL.Insert(pm, PersonalDB);

                // The refresh and focus go through FrmMain.GetInstance() rather than this, so
                // mask_proj_id is also set on that instance.
                FrmMain fm = FrmMain.GetInstance();
                fm.addProjItem();
                fm.piFocus(pi_id);

                fm.mask_proj_id = proj_id;
            }
            catch (Exception x)
            {
                logger.Error("SaveProjectToLocal:" + x.Message);
            }
        }

        public void DeleteProjectFromLocal(string pi_id, string proj_id)
        {
            // Steps in order: drop the project from the transfer form if it is open, clear the
            // local project cache, delete the membership row, then tell the page to close its open
            // tabs.
            try
            {
                FrmNewTransForm frmNewTrans = FrmNewTransForm.GetInstance_Trans();
                if (frmNewTrans != null)
                {
                    frmNewTrans.removepi(proj_id);
                }

                // ProjectParameter holds the database in a static member, so it is pointed at
                // PersonalDB before delLocalProjItemOrProj runs.
                TorreLor.Client.model.project.ProjectParameter.PersonalDB = PersonalDB;
                //去除本地项目的缓存
                TorreLor.Client.model.project.ProjectParameter.delLocalProjItemOrProj(pi_id ,proj_id, "[ExMain_Project]_deleteProjectFromLocal");

                Project_Member pm = new Project_Member();
                pm.user_id = TorreLor.Client.Common.ConstOperation.User_Id;
                pm.pi_id = pi_id;
                pm.proj_id = proj_id;
                ProjectMemberDAL.Delete(pm, PersonalDB);


                //删除项目成功以后，要把所有未关闭的标签对应的项目关闭                
                cw.addCSharpToJsEventHandler("cstojs_RemoveAllTab", new object[] { });
            }
            catch (Exception x)
            {
                logger.Error("DeleteProject:" + x.Message);
            }
        }
        /// <summary>
        ///  获取本地项目信息
        /// </summary>
        /// <param name="pi_id"></param>
        /// <param name="proj_id"></param>
        /// <returns></returns>
        public string GetProjectInfo(string pi_id, string proj_id)
        {
            // Returns "" both when the cache has no such project and when lookup or serialization
            // throws. The caller cannot tell the two cases apart.
            string proj_info = string.Empty;
            try
            {
                Project_info pi = Cache.getProject(pi_id, proj_id);
                if (pi == null)
                {
                    return "";
                }
                // Same camel-case, indented JSON shape as GetMyDiskInfo.
                proj_info = JsonConvert.SerializeObject(pi, Formatting.Indented, new JsonSerializerSettings { ContractResolver = new CamelCasePropertyNamesContractResolver() });
                return proj_info;
            }
            catch (Exception)
            {
                return "";
            }
        }

        public bool createDefaultPiProj()
        {
            // Any value of Created_Proj_Item other than "" (including null) counts as already
            // created and returns true without showing the form. Only an exact empty string
            // triggers creation.
            if (!"".Equals(ConstOperation.Created_Proj_Item))
            {
                return true;
            }
            else
            {
                // The form is created only to run its creation logic and is not shown here; its
                // bool result is returned unchanged.
                FrmCreateProjItem pi = new FrmCreateProjItem();
                pi.PersonalDB = PersonalDB;
                pi.commonDto = new CommonDto
                {
                    UserId = main_userId
                };
                return pi.createDefaultPiProj();
            }
        }

        public string getProjItemForDrop()
        {
            string piList = "";
            // Reads every workspace row from the local database. ToList never returns null, so the
            // null check below only guards the count.
            List<ExProjItemInfo> pitems = DapperEx.Query<ExProjItemInfo>(PersonalDB).ToList();

            //置顶项目
            List<ExProjItemInfo> Topitems = new List<ExProjItemInfo>();
            //未置顶项目
            List<ExProjItemInfo> nomoleitems = new List<ExProjItemInfo>();

            // Builds the drop-down order: pinned workspaces first, newest topdatetime first, then
            // unpinned ones in ProjItemComparer order. Example: A pinned, B unpinned, C pinned
            // later than A gives C, A, B.
            if (pitems != null && pitems.Count > 0)
            {

                foreach (ExProjItemInfo pi in pitems)
                {
                    string topdatetime = pi.topdatetime;
                    // A pinned item is one with a non-empty topdatetime. A null topdatetime is
                    // treated as not pinned.
                    if (!string.IsNullOrEmpty(topdatetime))
                    {
                        Topitems.Add(pi);
                    }
                    else
                    {
                        nomoleitems.Add(pi);
                    }
                }

                //获取置顶项目排序
                if (Topitems.Count > 1)
                {
                    // topdatetime is compared as a string, so the order is chronological only when
                    // all values share one sortable text format.
                    Topitems = Topitems.OrderByDescending(m => m.topdatetime).ToList();
                }

                //获取非置顶项目排序
                if (nomoleitems.Count > 1)
                {
                    //按照名称拼音排序
                    nomoleitems.Sort(new ProjItemComparer());
                }
                if (nomoleitems.Count > 0)
                {
                    Topitems.AddRange(nomoleitems);
                }
            }

            // Default serializer settings keep the C# property names, unlike the camel-case output
            // of GetMyDiskInfo. An empty database yields "[]".
            piList = JsonConvert.SerializeObject(Topitems);
            return piList;
        }

        /// <summary>
        /// 增加项目组
        /// </summary>
        public void addProjItem()
        {
            // piList always reaches the page, even after an exception. It then holds whatever JSON
            // was assigned before the failure.
            string piList = "";
            try
            {

                List<ExProjItemInfo> pitems = DapperEx.Query<ExProjItemInfo>(PersonalDB).ToList();

                // Serializes the local rows first. With no rows, piList is "[]", and it stays "[]"
                // if the server call below does not return 200.
                piList = JsonConvert.SerializeObject(pitems);

                // Falls back to the server only when the local table is empty. The server's datas
                // JSON then replaces the local serialization.
                if (pitems == null || pitems.Count == 0)
                {
                    //如果没有项目组，就加载服务器数据
                    String[,] dotat = {
                        {  "user_id",this.main_userId  }
                    };

                    string poJo = ServerOperation.doingMethod("ProjectItemModel", "getCanSeeProjItem", dotat);

                    string status = ToolUtils.getJson(poJo, "status");
                    if (status.Equals(ServerResultStatus.S200))
                    {
                        piList = ToolUtils.getJson(poJo, ConstOperation.KeyOfDatas);
                    }
                }

                //置顶项目
                List<ExProjItemInfo> Topitems = new List<ExProjItemInfo>();
                //未置顶项目
                List<ExProjItemInfo> nomoleitems = new List<ExProjItemInfo>();

                // The JSON is deserialized again so that local and server data both go through the
                // same pin-and-sort step as getProjItemForDrop.
                List<ExProjItemInfo> itemList = JsonConvert.DeserializeObject<List<ExProjItemInfo>>(piList);
                if (itemList != null && itemList.Count > 0)
                {

                    foreach (ExProjItemInfo pi in itemList)
                    {
                        string topdatetime = pi.topdatetime;
                        // Treats a non-empty topdatetime as pinned. Example: "" goes to the
                        // unpinned list, while any text of length one or more is pinned.
                        if (!"".Equals(topdatetime) && topdatetime.Length > 0)
                        {
                            Topitems.Add(pi);
                        }
                        else
                        {
                            nomoleitems.Add(pi);
                        }
                    }

                    //获取置顶项目排序
                    if (Topitems.Count > 1)
                    {
                        Topitems = Topitems.OrderByDescending(m => m.topdatetime).ToList();
                    }

                    //获取非置顶项目排序
                    if (nomoleitems.Count > 1)
                    {
                        //按照名称拼音排序
                        nomoleitems.Sort(new ProjItemComparer());
                    }
                    if (nomoleitems.Count > 0)
                    {
                        Topitems.AddRange(nomoleitems);
                    }

                }

                piList = JsonConvert.SerializeObject(Topitems);
            }
            catch (Exception x)
            {
                logger.Error("FrMain  addProjItem 获取项目组列表失败  " + x);
            }
            // Sends the ordered list together with ConstOperation.OLD_PI_ID and OLD_PROJ_ID in one
            // event.
            cw.addCSharpToJsEventHandler("cstojs_AddProjectItem", new object[] { piList, ConstOperation.OLD_PI_ID, ConstOperation.OLD_PROJ_ID });

            // Clears the refresh flag after the event is sent, including the exception path.
            ConstOperation.IS_REFRESH = false;
        }

        /// <summary>
        /// 增加一个新的项目组，增加一个新的项目
        /// </summary>
        public void appaddProjItem(string piInfo, string pitype)
        {
            // Only the exact string "projectItem" selects the workspace event. Any other value,
            // null included, is sent as a single project.
            if (pitype == "projectItem")
            {
                cw.addCSharpToJsEventHandler("cstojs_AddOneProjectItem", new object[] { piInfo });
            }
            else
            {
                cw.addCSharpToJsEventHandler("cstojs_AddOneProjectInfo", new object[] { piInfo });
            }

        }

        /// <summary>
        /// 获取项目组信息
        /// </summary>
        public void toPIInfo(string pi_id)
        {
            // ShowDialog is modal, so this call does not return until the dialog is closed.
            FrmProjItemInfo info = new FrmProjItemInfo();
            info.commonDto = new CommonDto
            {
                PiId = pi_id,
                UserId = main_userId
            };
            info.pb = PersonalDB;
            info.ShowDialog();
        }

        /// <summary>
        /// 获取项目组信息
        /// </summary>
        public void GetProjItemInfo(string pi_id, string user_id)
        {
            // Builds the same CommonDto as toPIInfo, but only fetches the data without showing the
            // dialog.
            FrmProjItemInfo info = new FrmProjItemInfo();
            info.commonDto = new CommonDto
            {
                PiId = pi_id,
                UserId = main_userId
            };
            info.pb = PersonalDB;
            string pjo = info.getProjItemInfo();

            string pnj = "";
            // The logo path is resolved through Global.initUserProjItemImage only on a 200 status.
            // Otherwise pnj stays "" while the raw response is still sent.
            string status = ToolUtils.getJson(pjo, ConstOperation.KeyOfStatus);
            if (status.Equals(ServerResultStatus.S200))
            {
                pnj = ToolUtils.getJson(pjo, "logo");
                pnj = Global.initUserProjItemImage(pnj);
            }

            cw.addCSharpToJsEventHandler("cstojs_SetProjItemInfoWin", new object[] { pi_id, pjo, pnj });
        }

        public void TipPay(string pi_id)
        {
            cw.addCSharpToJsEventHandler("cstojs_TipPay", new object[] { pi_id });
        }

        public void AfterPay(string pi_id, string user_id, string payMode)
        {
            // Same fetch-and-logo steps as GetProjItemInfo. payMode is passed through to the page
            // unchanged.
            FrmProjItemInfo info = new FrmProjItemInfo();
            info.commonDto = new CommonDto
            {
                PiId = pi_id,
                UserId = main_userId
            };
            info.pb = PersonalDB;
            string pjo = info.getProjItemInfo();

            string pnj = "";
            string status = ToolUtils.getJson(pjo, ConstOperation.KeyOfStatus);
            if (status.Equals(ServerResultStatus.S200))
            {
                pnj = ToolUtils.getJson(pjo, "logo");
                pnj = Global.initUserProjItemImage(pnj);
            }

            //打开权限设置
            cw.addCSharpToJsEventHandler("cstojs_AfterPay", new object[] { pi_id, pjo, pnj, payMode });

        }

        /// <summary>
        /// 支付跳转
        /// </summary>
        /// <param name="pi_id"></param>
        /// <param name="payFlag"></param>
        /// <param name="payMode"></param>
        public void JumpPayUrl(string pi_id, string payFlag, string payMode)
        {
            // Delegates entirely to FrmProjItemInfo.JumpPayUrl and does not show the form.
            FrmProjItemInfo info = new FrmProjItemInfo();
            info.JumpPayUrl(pi_id, payFlag, payMode);
        }

        /// <summary>
        /// 修改项目组信息
        /// </summary>
        public void UpdateProjItemInfo(string user_id, string pi_id, string pi_name, string pi_info, string logo, string remark_name = "", string update_remark = "false")
        {

            // Unlike GetProjItemInfo, the CommonDto here uses the user_id argument. update_remark
            // is a string flag that defaults to "false", not a bool.
            FrmProjItemInfo info = new FrmProjItemInfo();
            info.commonDto = new CommonDto
            {
                PiId = pi_id,
                UserId = user_id
            };
            info.pb = PersonalDB;

            string pjo = info.updateProjItem(user_id, pi_id, pi_name, pi_info, logo, remark_name, update_remark);

            // The page receives the workspace id and the raw update response, whatever its status.
            cw.addCSharpToJsEventHandler("cstojs_UpdatePISuccess", new object[] { pi_id, pjo });
        }

        /// <summary>
        /// 修改项目的logo
        /// </summary>
        /// <param name="user_id"></param>
        /// <param name="pi_id"></param>
        /// <param name="pi_name"></param>
        /// <param name="pi_info"></param>
        public void UpdatePiLogo(string user_id, string pi_id, string pi_name, string pi_info)
        {
            // The form work runs inside ActionDialog with the label "打开" and the flag true.
            // openFile receives the same four arguments given to this method.
            ActionDialog(() => {
                FrmProjItemInfo info = new FrmProjItemInfo();
                info.commonDto = new CommonDto
                {
                    PiId = pi_id,
                    UserId = user_id
                };
                info.pb = PersonalDB;

                info.openFile(user_id, pi_id, pi_name, pi_info);

            }, "打开", true);
        }

        /// <summary>
        /// 复制编号
        /// </summary>
        /// <param name="pi_number"></param>
        public void SetDataObject(string pi_number)
        {
            // The form instance is used only for its copyNumber helper and is never shown.
            FrmProjItemInfo info = new FrmProjItemInfo();
            info.copyNumber(pi_number);
        }

        /// <summary>
        /// 获取权限
        /// </summary>
        /// <param name="pi_id"></param>
        /// <returns></returns>
        public string getPermsFromPItemByUser(string pi_id)
        {
            // Read from the Cache helper for the logged-in user only, whatever user the page has
            // in view.
            string perL = TorreLor.Client.Common.Cache.getUserProjItemRolePerms(pi_id, this.main_userId);
            return perL;
        }

        public void cacheInitUserProjItem(string pi_id, string proj_id, string opera_id, string user_id)
        {

        }
        /// <summary>
        /// 退出项目组，删除本地记录
        /// </summary>
        /// <param name="pi_id"></param>
        /// <param name="user_id"></param>
        public void DeleteProjectItemFromLocal(string pi_id, string user_id)
        {
            try
            {
                // As in DeleteProjectFromLocal, the static database must be set first. Passing ""
                // as proj_id clears the whole workspace rather than one project.
                TorreLor.Client.model.project.ProjectParameter.PersonalDB = PersonalDB;
                //去除本地项目项目组的缓存
                TorreLor.Client.model.project.ProjectParameter.delLocalProjItemOrProj(pi_id,"", "[ExMain_ProjItem]_DeleteProjectItemFromLocal");

                // Deletes by workspace id and the given user_id through DeleteItem, not by
                // project.
                Project_Member pm = new Project_Member();
                pm.pi_id = pi_id;
                pm.user_id = user_id;
                ProjectMemberDAL.DeleteItem(pm, PersonalDB);
            }
            catch (Exception x) { logger.Error(x.Message); }
        }
        /// <summary>
        /// 获取废纸篓的数据
        /// </summary>
        /// <param name="pi_id"></param>
        /// <param name="proj_id"></param>
        public void getRecycledList(string pi_id, string proj_id, string sort, string field, string page)
        {

            // The paging and sort inputs go into static FileRecycled members on the calling thread
            // before the worker starts. Every FileRecycled instance therefore sees the last values
            // set.
            FileRecycled.Pi_id = pi_id;
            FileRecycled.Proj_id = proj_id;
            FileRecycled.UserId = main_userId;
            FileRecycled.sort = sort;
            FileRecycled.field = field;
            FileRecycled.page = page;

            string result = "";
            // The list is fetched on a background thread and delivered only through
            // cstojs_LoadRecycledList. The page number is echoed back with it so the page knows
            // which page arrived.
            Thread th = new Thread(delegate ()
            {
                result = fileRecycled.getRecycledList();

                cw.addCSharpToJsEventHandler("cstojs_LoadRecycledList", new object[] { result, page });
            });
            th.IsBackground = true;
            th.Start();
        }
        /// <summary>
        /// 删除指定记录
        /// </summary>
        /// <param name="recycled_ids"></param>
        /// <param name="file_ids"></param>
        public void deleteRecord(string recycled_ids, string file_ids)
        {
            // A new FileRecycled is created per call; this local hides the field of the same name.
            // The call runs synchronously on the caller's thread.
            FileRecycled fileRecycled = new FileRecycled();
            fileRecycled.doDeleteRecord(recycled_ids, file_ids);
        }

        /// <summary>
        /// 还原指定记录
        /// </summary>
        /// <param name="recycled_ids"></param>
        /// <param name="file_ids"></param>
        public void rebackRecord(string recycled_ids, string file_ids, string types, string parentId)
        {
            // Restores the records on the caller's thread. types and parentId go to doRebackRecord
            // unchanged.
            FileRecycled fileRecycled = new FileRecycled();
            fileRecycled.doRebackRecord(recycled_ids, file_ids, types, parentId);
        }

        /// <summary>
        /// 彻底删除指定记录
        /// </summary>
        /// <param name="recycled_ids"></param>
        /// <param name="file_ids"></param>
        public void clearRecycled(string recycled_ids, string file_ids)
        {
            // Same pattern as deleteRecord, but calls doClearRecycled.
            FileRecycled fileRecycled = new FileRecycled();
            fileRecycled.doClearRecycled(recycled_ids, file_ids);
        }

        /// <summary>
        /// 最前端权限设置窗口调用
        /// </summary>
        public void permsConfig(string pi_id, string proj_id, string fold_id, string file_name, string type)
        {
            // FilePerms is obtained through GetInstance, so these fields overwrite any earlier
            // values before LoadMember runs. fold_id is stored as file_id.
            FilePerms fp = FilePerms.GetInstance();
            fp.pi_id = pi_id;
            fp.proj_id = proj_id;
            fp.file_id = fold_id;
            fp.file_name = file_name;
            fp.type = type;
            fp.LoadMember();
        }

        /// <summary>
        /// 获取当前目录下自己不可见的文件
        /// </summary>
        /// <param name="pi_id"></param>
        /// <param name="proj_id"></param>
        /// <param name="file_id"></param>
        public string getCurrentDirMyNoiVsible(string pi_id, string proj_id, string file_id, string user_id)
        {

            // A new FilePermsManage per call. Its string result is returned to the page unchanged.
            FilePermsManage pm = new FilePermsManage();
            return pm.getCurrentDirMyNoiVsible(pi_id, proj_id, file_id, user_id);
        }

        /// <summary>
        /// 获取全部的项目文件权限
        /// </summary>
        /// <param name="pi_id"></param>
        /// <param name="proj_id"></param>
        /// <param name="file_id"></param>
        public string getFilePerms(string pi_id, string proj_id, string file_id, string user_id, string parentids)
        {

            FilePermsManage pm = new FilePermsManage();
            return pm.getFilePerms(pi_id, proj_id, file_id, user_id, parentids);
        }

        /// <summary>
        /// 获取指定的项目文件权限
        /// </summary>
        /// <param name="pi_id"></param>
        /// <param name="proj_id"></param>
        /// <param name="file_id"></param>
        public string getAFilePerm(string pi_id, string proj_id, string file_id)
        {
            FilePermsManage pm = new FilePermsManage();
            // The user comes from main_userId rather than an argument. Note that loadAFilePerm
            // takes the user before the file id.
            return pm.loadAFilePerm(pi_id, proj_id, main_userId, file_id);
        }

        /// <summary>
        /// 打开个人角色
        /// </summary>
        /// <param name="pi_id"></param>
        /// <param name="proj_id"></param>
        public void roleinfo(string pi_id, string proj_id)
        {
            //文件组左侧最下边【管理设置】触发
            ActionForm(() =>
            {
                // type "0" opens the role layer for a project. An empty or null proj_id switches
                // it to "1", the workspace level.
                FrmRoleLayer rl = new FrmRoleLayer();
                rl.pi_id = pi_id;
                rl.proj_id = proj_id;
                rl.type = "0";
                if (string.IsNullOrEmpty(proj_id))
                {
                    rl.type = "1";
                }
                rl.ShowDialog();
            }, "FrmRoleLayer", true);

        }

        /// <summary>
        /// 获取最新文件列表
        /// </summary>
        /// <param name="pi_id"></param>
        /// <param name="proj_id"></param>
        /// <returns></returns>
        public string getFileList(string pi_id, string proj_id, string query_type)
        {
            string result = "";
            // Uses the static CheckNetWork.current_status, not this form's current_status field.
            if (CheckNetWork.current_status)
            {
                // The return below does not wait for this thread, so the page must take the list
                // from the cstojs_GetFileList event. query_type is echoed back so it can match the
                // reply.
                Thread th = new Thread(delegate ()
                {
                    string err = "";
                    result = userCenter.GetFiles(pi_id, proj_id, main_userId, query_type, "monitor");

                    cw.addCSharpToJsEventHandler("cstojs_GetFileList", new object[] { result, query_type });

                });
                th.IsBackground = true;//设置为后台线程
                th.Start();
            }
            else
            {
                // Offline, no request is made and the page only gets cstojs_NetBroken.
                cw.addCSharpToJsEventHandler("cstojs_NetBroken", new object[] { });
            }
            return result;
        }

        /// <summary>
        /// 已阅读变为未读
        /// </summary>
        /// <param name="fileids"></param>
        /// <param name="opera_type"></param>
        public void SetFileTipRead(string fileids, string opera_type)
        {
            // Runs on a Task. The page is told through cstojs_cancleTip only when the service
            // reports success; a failure raises no event.
            Task.Factory.StartNew(() =>
            {
                bool success = userCenter.SetFileTipRead(main_userId, fileids, opera_type);

                if (!success)
                    return;

                //回到主页面
                cw.addCSharpToJsEventHandler("cstojs_cancleTip", new object[] { fileids, opera_type });
            });

        }

        /// <summary>
        /// 取消收藏
        /// </summary>
        /// <param name="fileids"></param>
        public void UpdateFavFilesInfo(string fileids)
        {
            // Same pattern: cstojs_canclefav fires only on success, with the same file ids.
            Task.Factory.StartNew(() =>
            {
                bool success = userCenter.UpdateFavFilesInfo(main_userId, fileids);

                if (!success)
                    return;

                //回到主页面
                cw.addCSharpToJsEventHandler("cstojs_canclefav", new object[] { fileids });
            });

        }
        public void AddOrUpdateFileTip(string pi_ids, string file_ids, string sub_fixed, string sub_fixed_type, string sub_fixed_time, string sub_changetip, string sub_fixed_weekday, string opera_type)
        {
            Task.Factory.StartNew(() =>
            {
                // main_userId is inserted as the second argument. An empty or null result means
                // failure and raises no event.
                string success = userCenter.AddOrUpdateFileTip(pi_ids, main_userId, file_ids, sub_fixed, sub_fixed_type, sub_fixed_time, sub_changetip, sub_fixed_weekday);

                if (string.IsNullOrEmpty(success))
                    return;

                //回到主页面
                cw.addCSharpToJsEventHandler("cstojs_setTip", new object[] { success, opera_type, "local" });
            });
        }

        /// <summary>
        /// 清空数据线程（计划任务）
        /// </summary>
        public void ClearDeleteFiles()
        {
            // Unlike the tip methods, cstojs_clearDone fires on both success and failure and
            // carries the bool.
            Task.Factory.StartNew(() =>
            {
                bool success = userCenter.ClearDeleteFiles();

                cw.addCSharpToJsEventHandler("cstojs_clearDone", new object[] { success });
            });
        }

        public string GetDatasByFileId(string fileid)
        {
            // Synchronous lookup in "monitor" mode. NewFileChangePathName makes the same call with
            // "" as the mode.
            return userCenter.GetDatasByFileId(fileid, main_userId, "monitor");
        }


        /// <summary>
        /// 更改id提示
        /// </summary>
        /// <param name="fileid"></param>
        public void NewFileChangePathName(string fileid)
        {
            // Runs the lookup on a Task. Only a non-empty result is forwarded through
            // cstojs_newFileChange.
            Task.Factory.StartNew(() =>
            {
                string success = userCenter.GetDatasByFileId(fileid, main_userId, "");

                if (string.IsNullOrEmpty(success))
                    return;

                //回到主页面
                cw.addCSharpToJsEventHandler("cstojs_newFileChange", new object[] { success });
            });
        }

        /// <summary>
        /// 设为收藏
        /// </summary>
        public void AddFavoriteFile(string pi_id, string file_id)
        {
            Task.Factory.StartNew(() =>
            {
                // The service takes the user, file and workspace in that order, which differs from
                // this method's parameter order.
                string success = userCenter.AddFavoriteFile(main_userId, file_id, pi_id);

                if (string.IsNullOrEmpty(success))
                    return;

                //回到主页面
                cw.addCSharpToJsEventHandler("cstojs_file_fav", new object[] { file_id, success });
            });
        }

        /// <summary>
        /// 变成已阅
        /// </summary>
        /// <param name="file_ids"></param>
        /// <param name="opera_type"></param>
        /// <returns></returns>
        public string SetFileTipUnRead(string file_ids, string opera_type)
        {
            // Synchronous, unlike SetFileTipRead. The service's string is returned directly to the
            // caller.
            return userCenter.SetFileTipUnRead(main_userId, file_ids, opera_type);
        }

        /// <summary>
        /// 记录最近使用的文件
        /// </summary>
        public void AddOrUpdateSubUsedFile(string pi_id, string proj_id, string file_id, string opera_type)
        {
            // The personal-disk check runs inside the task, so that lookup also stays off the
            // calling thread.
            Task.Factory.StartNew(() =>
            {
                // 个人网盘不记录范围
                var isMyDisk = IsMyDisk(pi_id, proj_id);
                if (isMyDisk)
                    return;
                string success = userCenter.AddOrUpdateSubUsedFile(pi_id, main_userId, file_id, opera_type);

                if (string.IsNullOrEmpty(success))
                    return;

                //回到主页面
                cw.addCSharpToJsEventHandler("cstojs_fileused", new object[] { file_id, success });
            });
        }

        public string AddFile(string pi_id, string file_id)
        {
            // Synchronous; main_userId is inserted between the workspace and file ids.
            return userCenter.AddFile(pi_id, main_userId, file_id);
        }

        public void GetNewFiles(string pi_id, string proj_id)
        {
            Task.Factory.StartNew(() =>
            {
                string success = userCenter.GetNewFiles(pi_id, proj_id, main_userId);

                // The event fires whatever the service returned. The fixed "all" value goes with
                // the ids.
                cw.addCSharpToJsEventHandler("cstojs_updatefilescount", new object[] { success, pi_id, proj_id, "all" });
            });
        }

        public string HasFixedOrChangeTip(string file_ids)
        {
            bool status = userCenter.HasFixedOrChangeTip(file_ids, main_userId);
            // Turns the bool into the strings "true" and "false" for the page.
            return status ? "true" : "false";
        }

        /// <summary>
        /// 获取项目组下的项目id
        /// </summary>
        public string GetProjeItem(string pi_id)
        {
            // Returns project ids joined by commas. Example: projects p1, p2 and p3 give
            // "p1,p2,p3"; no rows give "".
            string result = "";
             
            List<Project_info> pitems = null;
            // An empty or null pi_id drops the filter and returns every local project.
            if (!string.IsNullOrEmpty(pi_id))
            {
                SqlQuery<Project_info> s = SqlQuery<Project_info>.Builder(PersonalDB)
                   .AndWhere(m => m.pi_id, OperationMethod.Equal, pi_id);
                pitems = DapperEx.Query<Project_info>(PersonalDB, s).ToList();
            }
            else
            {
                pitems = DapperEx.Query<Project_info>(PersonalDB).ToList();
            }
            if (pitems != null)
            {
                result = string.Join(",", pitems.Select(m => m.proj_id));
            }

            return result;
        }  
        private List<Project_info> GetProject(string pi_id, string proj_id)
        {
            // This local list hides the field named list.
            List<Project_info> list = new List<Project_info>();
            // With both ids empty, no query runs and one placeholder holding the empty ids is
            // returned.
            if (string.IsNullOrEmpty(pi_id) && string.IsNullOrEmpty(proj_id))
            {
                list.Add(new Project_info
                {
                    pi_id = pi_id,
                    proj_id = proj_id
                });
            }
            else
            {
                // A non-empty pi_id filters by workspace. When only proj_id is given, every
                // project is returned and proj_id is not used as a filter.
                if (!string.IsNullOrEmpty(pi_id))
                {
                    SqlQuery<Project_info> s = SqlQuery<Project_info>.Builder(PersonalDB)
                       .AndWhere(m => m.pi_id, OperationMethod.Equal, pi_id);
                    list.AddRange(DapperEx.Query<Project_info>(PersonalDB, s).ToList());
                }
                else
                {
                    list.AddRange(DapperEx.Query<Project_info>(PersonalDB).ToList());
                }
            }

            return list;
        }
    }
}
