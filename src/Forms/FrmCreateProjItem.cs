/*
 * Collects a project group's name, company, description and optional logo, checks them, and sends
 * a create request to the server on a background worker through MainExec. If the server answers
 * S200, it records the new group id locally, tells the main window to add and focus the group, and
 * closes. Clicking the logo opens a picker that uploads the image at once and keeps the generated
 * file name in img_name, which the confirm button later sends. On load, getUserInfo fills the
 * manager, email and phone labels from a background task. createDefaultPiProj and ShowCreateMenu
 * read only commonDto or PersonalDB and this form's fields, not its controls.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using TorreLor.Client.Common;
using TorreLor.Client.Common.store;
using TorreLor.Client.model.project;
using TorreLor.Client.model.projectitem;
using TorreLor.Client.UC;
using TorreLor.Client.Util;
using TorreLor.Dapper;
using TorreLor.Dapper.SQL;
using TorreLor.Model;
using TorreLor.Utils;
using Newtonsoft.Json;

namespace TorreLor.Client.Forms
{
    public partial class FrmCreateProjItem : FrmBaseFormEx
    {
        private static readonly ILogger logger = LoggerFactory.GetLogger(System.Reflection.MethodInfo.GetCurrentMethod().DeclaringType.ToString());

        public FrmCreateProjItem()
        {
            InitializeComponent();
            // Runs after InitializeComponent so the controls it receives already exist.
            FormFontSet.SetFont(Controls);
        }

        /// <summary>
        /// Local database that ShowCreateMenu queries and that is handed to ProjectParameter after
        /// a successful create; the caller must set it before either runs.
        /// </summary>
        public DbBase PersonalDB { set; get; }

        /// <summary>
        /// Path of the last chosen image, set before the size check, so it can hold a file that was
        /// rejected.
        /// </summary>
        public string imgurl = "";

        public string tipFlag = "0";

        /// <summary>
        /// Supplies the UserId read on load, on create and by createDefaultPiProj, so it must be
        /// assigned before the form is shown.
        /// </summary>
        public CommonDto commonDto { get; set; }

        //项目组logo存储路径
        private string img_name = "";
        private void CreateProjItem_Load(object sender, EventArgs e)
        {
            getUserInfo();
        }

        /// <summary>
        /// 点击“确定”按钮
        /// </summary>
        private void imageButton1_Click(object sender, EventArgs e)
        {
            try
            {
                // Emptiness is tested on the untrimmed text, so a name made only of spaces passes
                // here and is then checked in trimmed form. Each check stops at the first failure,
                // so only one message shows at a time.
                if (string.IsNullOrEmpty(txt_piname.Text))
                {
                    label_validate1.Text = "项目组名称不能为空";
                    return;
                }
                if (RegexHelper.CheckStr(txt_piname.Text.Trim()))
                {
                    label_validate1.Text = "项目组名称含有特殊字符，请重新填写";
                    return;
                }
                if (RegexHelper.CheckSlash(txt_company.Text.Trim()))
                {
                    label_validate2.Text = "公司名称不能包含\\";
                    return;
                }
                if (RegexHelper.CheckSlash(txt_piinfo.Text.Trim()))
                {
                    label_validate3.Text = "项目组基本信息不能包含\\";
                    return;
                }
                // The raw, untrimmed text is sent even though the checks above used trimmed text.
                string pi_name = txt_piname.Text;
                string pi_company = txt_company.Text;
                string pi_info = txt_piinfo.Text;

                createProjItem(img_name, pi_name, pi_company, pi_info);
            }
            catch (Exception ex)
            {
                // Errors are only logged; the user gets no message.
                logger.Error(ex.Message);
            }
        }

        /// <summary>
        /// 创建项目组
        /// </summary>
        public void createProjItem(string img_name, string pi_name, string pi_company, string pi_info)
        {
            string pi_id = "";
            MainExec mainExec = new MainExec();
            string status = "";
            string result = "";
            string msg = "";
            // Disabled to block a second submit while the request runs. The failure branch enables
            // it again; on success the form closes instead.
            this.imageButton1.Enabled = false;
            mainExec.Process(
                new MainExec.DoWorkMethod(() =>
                {
                    try
                    {
                        string[,] parameters = {{"pi_name",pi_name},{"pi_company",pi_company},{"pi_info",pi_info},{"user_id",this.commonDto.UserId},
                            {"logo",img_name},
                            {"storepath",Store.storepath}
                        };
                        result = ServerOperation.doingMethod(ProjItemParameters.ProjectItemModel, ProjItemParameters.createProjItem, parameters);
                        // If the request throws, status stays an empty string, so the callback
                        // takes the failure branch.
                        status = ToolUtils.getJson(result, ConstOperation.KeyOfStatus);
                    }
                    catch (Exception e)
                    {
                        logger.Error("createProjItemError", e);
                    }
                }),
                new MainExec.CallBackMethod(() =>
                {
                    try
                    {
                        if (status.Equals(ServerResultStatus.S200))
                        {
                            pi_id = ToolUtils.getJson(result, "pi_id");
                            // The static PersonalDB must be set before insertLocalProjItemOrProj,
                            // which runs next.
                            ProjectParameter.PersonalDB = PersonalDB;
                            ProjectParameter.insertLocalProjItemOrProj(pi_id, "", commonDto.UserId, null);
                            var frmMain = FrmMain.GetInstance();
                            // main_pi_id is set before addProjItem and piFocus, which follow it.
                            frmMain.main_pi_id = pi_id;
                            frmMain.addProjItem();
                            frmMain.piFocus(pi_id);
                            tipFlag = "0";
                            Close();
                        }
                        else
                        {
                            BeginInvoke(new Action(() =>
                            {
                                // Only S301 shows the server's message. Any other status,
                                // including the empty one from a failed request, just enables the
                                // button again so the user can retry.
                                if (status.Equals(ServerResultStatus.S301))
                                {
                                    msg = ToolUtils.getJson(result, ConstOperation.KeyOfMsg);
                                    ExAlert.GetInstance().ShowAlert(msg, this);
                                }
                                this.imageButton1.Enabled = true;
                            }));
                        }
                    }
                    catch (Exception e)
                    {
                        logger.Error("updateFlagError after createProjItem", e);
                    }
                }));
        }

        /// <summary>
        /// 创建默认项目组
        /// </summary>
        public bool createDefaultPiProj()
        {
            try
            {
                string[,] parameters = {{"user_id",this.commonDto.UserId},
                            {"storepath",Store.storepath}
                        };
                // Synchronous call that blocks the caller until the server replies.
                string result = ServerOperation.doingMethod(ProjItemParameters.ProjectItemModel, ProjItemParameters.createDefaultPiProj, parameters);
                string status = ToolUtils.getJson(result, ConstOperation.KeyOfStatus);
                if (status.Equals(ServerResultStatus.S301))
                {
                    string msg = ToolUtils.getJson(result, ConstOperation.KeyOfMsg);
                    // The alert is parented to the main window, so this form need not be shown.
                    ExAlert.GetInstance().ShowAlert(msg, FrmMain.GetInstance());
                }
                // Returns true on every path, including when an exception is caught.
                return true;
            }
            catch (Exception ex)
            {
                logger.Error("createDefaultPiProj", ex);
                return true;
            }
        }

        /// <summary>
        /// 判断是否有创建项目组的按钮
        /// </summary>
        public bool ShowCreateMenu(string userId)
        {
            try
            {
                // The local database is checked first; the server is asked only when it has no
                // groups.
                List<ExProjItemInfo> list = DapperEx.Query<ExProjItemInfo>(PersonalDB, null).ToList();
                if (list.Count == 0)
                {
                    string[,] parameters = {{"user_id",userId}};
                    string result = ServerOperation.doingMethod("ProjectItemModel", "getCanSeeProjItem", parameters);
                    string status = ToolUtils.getJson(result, "status");
                    if (status.Equals(ServerResultStatus.S200))
                    {
                        string datas = ToolUtils.getJson(result, ConstOperation.KeyOfDatas);
                        // If the server status is not S200, list stays empty and the method
                        // returns true.
                        list = JsonConvert.DeserializeObject<List<ExProjItemInfo>>(datas);
                    }
                }

                if (list.Count > 0)
                {
                    foreach (var info in list)
                    {
                        // The menu is hidden (false) as soon as any group's user_id equals userId.
                        // A null user_id throws, and the catch also returns false.
                        if (info.user_id.Equals(userId))
                        {
                            return false;
                        }
                    }
                }
                return true;
            }
            catch (Exception ex)
            {
                logger.Error("[CreateProjItem]_ShowCreateMenu", ex);
                return false;
            }
        }

        /// <summary>
        /// 上传项目组logo
        /// </summary>
        public void openFile()
        {
            OpenFileDialog ofd = new OpenFileDialog();
            ofd.Filter = "jpg文件 |*.jpg|jpeg 文件 |*.jpeg|gif文件 |*.gif|png文件 |*.png|bmp 文件 |*.bmp";
            if (ofd.ShowDialog() == DialogResult.OK)
            {
                imgurl = ofd.FileName;
                var file = new Alphaleonis.Win32.Filesystem.FileInfo(ofd.FileName);
                // The limit is 3 × 1024 × 1024 bytes, matching the 3M message.
                if (file.Length > 3145728)
                {
                    ExAlert.GetInstance().ShowAlert("请上传3M以下图片!", this);
                    return;
                }
                else
                {
                    if (!string.IsNullOrEmpty(imgurl))
                    {
                        // The file is uploaded now, at pick time, under a random id plus the
                        // source file's extension, not when the user confirms.
                        img_name = ToolUtils.getRandomId() + "." + Util.Doc.getDocType(imgurl);
                        Store store = new Store();
                        Dictionary<string, object> parameters = new Dictionary<string, object>();
                        parameters.Add("localpath", imgurl);
                        parameters.Add("filename", img_name);
                        string resultInfo = store.UploadFile("", Store.UserImage, parameters);
                        string result = ToolUtils.getJson(resultInfo, "result");
                        if (!result.Equals("success"))
                        {
                            // On failure img_name is cleared, so an earlier successful logo is
                            // dropped too and create sends an empty logo, while the preview still
                            // shows the earlier image.
                            img_name = "";
                            ExAlert.GetInstance().ShowAlert("上传图片出错", this);
                            return;
                        }
                        // The preview loads the local file, not the uploaded copy.
                        string fileUrl = "file:///" + ofd.FileName;
                        this.pb_logo.ImageLocation = fileUrl;
                    }
                }
            }
        }

        /// <summary>
        /// 获取创建人的信息
        /// </summary>
        public void getUserInfo()
        {
            // The user lookup runs off the UI thread; BeginInvoke brings the label updates back to
            // it.
            System.Threading.Tasks.Task.Factory.StartNew(() =>
            {
                try
                {
                    User_info info = Cache.getUser(commonDto.UserId);
                    string resultUserId = info.User_id;
                    BeginInvoke(new Action(() =>
                    {
                        // A null User_id means the lookup failed and triggers the alert. A null
                        // info throws instead, and that is only logged.
                        if (resultUserId == null)
                        {
                            ExAlert.GetInstance().ShowAlert("网络异常,请重试", this);
                        }
                        else
                        {
                            this.label_managerval.Text = info.Name;
                            this.label_emailval.Text = info.Email;
                            this.label_phoneval.Text = info.Phone;
                        }
                    }));
                }
                catch (Exception ex)
                {
                    logger.Error(ex.Message);
                }
            });
        }

        private void imageButton2_Click(object sender, EventArgs e)
        {
            Close();
        }

        /// <summary>
        /// 设置项目组logo
        /// </summary>
        private void pb_logo_Click(object sender, EventArgs e)
        {
            openFile();
        }

        private void txt_piname_TextChanged(object sender, EventArgs e)
        {
            // Editing the name clears its error message so a stale one is not left on screen.
            this.label_validate1.Text = "";
        }

        private void txt_company_TextChanged(object sender, EventArgs e)
        {
            this.label_validate2.Text = "";
        }

        private void txt_piinfo_TextChanged(object sender, EventArgs e)
        {
            this.label_validate3.Text = "";
        }
    }
}
