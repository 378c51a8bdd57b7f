/*
 * Displays and edits one project group's name, ID, manager, space and member usage, description
 * and logo. It also exposes methods that other code calls, sometimes without showing the form.
 * openFile and UpdatePiLogo upload an image through Store under a new random name, then pass it to
 * updateProjItem. updateProjItem sends the change to the server, rewrites the matching row in the
 * local ExProjItemInfo table through pb when the server answers 200, and returns a camel-case JSON
 * summary; openFile forwards that summary to the JS side. JumpPayUrl builds a request for a pay
 * code and opens the pay page, and getPIPayFlag reads the pay flag locally before asking the
 * server.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Windows.Forms;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using TorreLor.Client.Common;
using TorreLor.Client.Common.store;
using TorreLor.Client.model.projectitem;
using TorreLor.Client.UC;
using TorreLor.Client.Util;
using TorreLor.Dapper;
using TorreLor.Model;
using TorreLor.Utils;
using Alphaleonis.Win32.Filesystem;

namespace TorreLor.Client.Forms
{
    public class FrmProjItemInfo : FrmBaseFormEx
    {
        /// <summary>
        /// The logger is named after the full name of the declaring type, so log entries from this
        /// form share one category.
        /// </summary>
        private static readonly ILogger logger = LoggerFactory.GetLogger(MethodBase.GetCurrentMethod().DeclaringType.ToString());

        private TableLayoutPanel tlp_body;
        private Label label_piname;
        private Label label_pinumber;
        private Label label_space;
        private Label label_count;
        private Label label_piinfo;
        private LinkLabel linkLabel_copy;
        private Label label_pinumberval;
        private Label label_manager;
        private Label label_managerval;
        private ProgressBar progressBar_space;
        private ProgressBar progressBar_count;
        private Label label_spaceval;
        private LinkLabel linkLabel_spaceadd;
        private Label label_countval;
        private LinkLabel linkLabel_countadd;
        private ExTextBox txt_piinfoval;
        private PictureBox pb_logo;
        private ExPanel panelEx1;
        private LinkLabel linkLabel_setmanager;
        private ExImageButton imageButton2;
        private ExImageButton imageButton1;
        private ExTextBox txt_piname;
        private Panel panel_dangban;
        private ExLabel label_changelogo;
        private Label msg_piName;
        private ExLabel label_validate2;
        private ExLabel label_outofdatetip;

        private String pi_number = "";
        private String pi_name = "";
        private String fileSize = "";
        private String fileSum = "";
        private String userCount = "";
        private String pi_info = "";
        private String name = "";
        private String logo = "";

        private String maxSize = "";
        private String maxCount = "";
        private String pay_flag = "";
        private String start_date = "";
        private String end_date = "";
        private String now_date = "";
        private String pre_end_date = "";
        private String pre_user_space = "";
        private String pre_user_number = "";

        private String old_user_space = "";
        private String old_user_number = "";
        public String manager_id = "";

        /// <summary>
        /// Read by the hover and mouse-leave handlers; when false, the change-logo overlay is
        /// neither shown nor hidden.
        /// </summary>
        public Boolean show_db = true;//是否展示 更改 logo 蒙层

        /// <summary>
        /// Both fields are overwritten by openFile, and img_name also by UpdatePiLogo; openFile
        /// clears img_name again when the upload fails.
        /// </summary>
        private String img_name = "";
        private String imgurl = "";

        private IContainer components = null;

        public FrmProjItemInfo()
        {
            InitializeComponent();

            FormFontSet.SetFont(this.Controls);

            // Hooked on Load, so both expansion links are hidden every time the form loads,
            // whatever the designer set.
            this.Load += ProjItemInfo_Load;
        }

        private void ProjItemInfo_Load(object sender, EventArgs e)
        {
            linkLabel_spaceadd.Hide();
            linkLabel_countadd.Hide();
        }

        /// <summary>
        /// getProjItemInfo reads PiId and UserId from this and has no try block, so it must be set
        /// before that call.
        /// </summary>
        public CommonDto commonDto { get; set; }

        /// <summary>
        /// updateProjItem uses this connection both to query the cached row and to write it back.
        /// </summary>
        public DbBase pb { get; set; }

        /// <summary>
        /// 复制项目组序列号到剪贴板
        /// </summary>
        public void copyNumber(String pi_number)
        {
            try
            {
                // Any clipboard exception is logged by message only and never reaches the caller.
                Clipboard.SetDataObject(pi_number);
            }
            catch (Exception ex)
            {
                logger.Error(ex.Message);
            }
        }

        public String getProjItemInfo()
        {
            // Parameters go to ServerOperation as a two-column array of name/value pairs.
            String[,] param = new String[,] { { "pi_id", commonDto.PiId }, { "user_id", commonDto.UserId } };
            // The raw server response string is returned unparsed.
            return ServerOperation.doingMethod(ProjItemParameters.ProjectItemModel, ProjItemParameters.getProjItem, param);
        }

        /// <summary>
        /// 选择并上传项目组 logo
        /// </summary>
        public void openFile(String user_id, String pi_id, String pi_name, String pi_info)
        {
            try
            {
                OpenFileDialog dialog = new OpenFileDialog();
                dialog.Filter = "jpg文件 |*.jpg|jpeg 文件 |*.jpeg|gif文件 |*.gif|png文件 |*.png|bmp 文件 |*.bmp";
                if (dialog.ShowDialog() == DialogResult.OK)
                {
                    // Stored before the time check below, so the field keeps the chosen path even
                    // when that check stops the upload.
                    imgurl = dialog.FileName;
                    FileInfo fileInfo = new FileInfo(dialog.FileName);
                    // If FrmMain's TimeAllowTips(15) returns false, nothing is uploaded and no
                    // event is sent to the JS side.
                    if (!FrmMain.GetInstance().TimeAllowTips(15))
                    {
                        return;
                    }
                    String errorMsg = "";
                    // 1048576 bytes is 1 MiB and the test is strict: a 1048575-byte file is
                    // uploaded, while a 1048576-byte file gets the size error.
                    if (fileInfo.Length < 1048576L)
                    {
                        if (!String.IsNullOrEmpty(imgurl))
                        {
                            // The server-side name is a fresh random id plus the type returned by
                            // Doc.getDocType; the local file name is passed only as localpath.
                            img_name = ToolUtils.getRandomId() + "." + Doc.getDocType(imgurl);
                            Store store = new Store();
                            Dictionary<String, Object> uploadParam = new Dictionary<String, Object>();
                            uploadParam.Add("localpath", imgurl);
                            uploadParam.Add("filename", img_name);
                            String uploadResult = store.UploadFile("", Store.UserImage, uploadParam);
                            String resultFlag = ToolUtils.getJson(uploadResult, "result");
                            // The upload reply is JSON, and any "result" value other than
                            // "success" is treated as a failure.
                            if (!resultFlag.Equals("success"))
                            {
                                img_name = "";
                                errorMsg = "上传图片出错";
                                FrmMain.GetInstance().cw.addCSharpToJsEventHandler("cstojs_ShowErrorMsgForPiTab", new String[] { pi_id, errorMsg });
                            }
                            else
                            {
                                // An empty remark with "false" leaves the cached remark name
                                // untouched.
                                String updateResult = updateProjItem(user_id, pi_id, pi_name, pi_info, img_name, "", "false");
                                // The JSON from updateProjItem is forwarded as is; it is an empty
                                // string if updateProjItem hit an exception.
                                FrmMain.GetInstance().cw.addCSharpToJsEventHandler("cstojs_UpdatePISuccess", new String[] { pi_id, updateResult });
                            }
                        }
                    }
                    else
                    {
                        errorMsg = "上传失败，请上传1M以下图片";
                        FrmMain.GetInstance().cw.addCSharpToJsEventHandler("cstojs_ShowErrorMsgForPiTab", new String[] { pi_id, errorMsg });
                    }
                }
            }
            catch (Exception ex)
            {
                logger.Error(ex.StackTrace);
                logger.Error(ex.Message);
            }
        }

        /// <summary>
        /// 更新项目组信息，并同步本地缓存
        /// </summary>
        public String updateProjItem(String user_id, String pi_id, String pi_name, String pi_info, String img_name, String remark_name = "", String update_remark = "false")
        {
            try
            {
                // Seven name/value pairs; the logo is sent as the bare stored file name, not a
                // URL.
                String[,] param = new String[,]
                {
                    { "user_id", user_id },
                    { "pi_id", pi_id },
                    { "pi_name", pi_name },
                    { "pi_info", pi_info },
                    { "logo", img_name },
                    { "remark_name", remark_name },
                    { "update_remark", update_remark }
                };
                String result = ServerOperation.doingMethod(ProjItemParameters.ProjectItemModel, ProjItemParameters.updateProjItem, param);
                String msg = ToolUtils.getJson(result, ConstOperation.KeyOfMsg);
                String status = ToolUtils.getJson(result, ConstOperation.KeyOfStatus);
                // The local cache changes only on status 200. For other statuses the JSON below is
                // still built, carrying that status so the caller can tell.
                if (status.Equals(ServerResultStatus.S200))
                {
                    String sql = " select * from ExProjItemInfo  where pi_id=@pi_id ";
                    // SingleOrDefault gives null when no row matches, so the next assignment
                    // throws and the catch returns an empty string. It also throws if more than
                    // one row matches.
                    ExProjItemInfo info = SqlMapper.Query<ExProjItemInfo>(pb.DbConnecttion, sql, new { pi_id = pi_id }, null, true, null, null).SingleOrDefault();
                    info.pi_name = pi_name;
                    info.pi_info = pi_info;
                    info.logo = img_name;
                    // Only the exact string "true" overwrites the remark; otherwise the cached
                    // remark is kept.
                    if (update_remark.Equals("true"))
                    {
                        info.remark_name = remark_name;
                    }
                    List<ExProjItemInfo> list = new List<ExProjItemInfo>();
                    list.Add(info);
                    // The one-item list is written with a batch update, and its outcome is only
                    // logged.
                    bool success = DapperEx.UpdateBatch<ExProjItemInfo>(pb, list, null, null);
                    logger.Info(success ? "[Update  ExProjItemInfo]成功" : "[Update  ExProjItemInfo]失败");
                    // Copies the cached remark back into the parameter, so the returned JSON shows
                    // the stored remark even when update_remark was "false".
                    remark_name = info.remark_name;
                }
                // The stored file name becomes a displayable URL, even when the server update
                // failed.
                String logoUrl = Global.initUserProjItemImage(img_name);
                var data = new
                {
                    status = status,
                    pi_id = pi_id,
                    pi_name = pi_name,
                    pi_info = pi_info,
                    logo = logoUrl,
                    update_remark = update_remark,
                    remark_name = remark_name
                };
                // The camel-case resolver only lowercases a leading capital, so keys such as pi_id
                // and update_remark come out unchanged in indented JSON.
                return JsonConvert.SerializeObject(data, Formatting.Indented, new JsonSerializerSettings { ContractResolver = new CamelCasePropertyNamesContractResolver() });
            }
            catch (Exception ex)
            {
                logger.Error(ex.Message);
                return "";
            }
        }

        public String UpdatePiLogo(String user_id, String pi_id, String pi_name, String pi_info, String img)
        {
            try
            {
                // img is a local file path. As in openFile, it gets a random server name, and the
                // img_name field is overwritten.
                img_name = ToolUtils.getRandomId() + "." + Doc.getDocType(img);
                Store store = new Store();
                Dictionary<String, Object> uploadParam = new Dictionary<String, Object>();
                uploadParam.Add("localpath", img);
                uploadParam.Add("filename", img_name);
                String uploadResult = store.UploadFile("", Store.UserImage, uploadParam);
                String resultFlag = ToolUtils.getJson(uploadResult, "result");
                String updateResult = "";
                // A failed upload returns an empty string, the same as an exception, so callers
                // cannot tell the two apart.
                if (resultFlag.Equals("success"))
                {
                    updateResult = updateProjItem(user_id, pi_id, pi_name, pi_info, img_name, "", "false");
                }
                return updateResult;
            }
            catch (Exception ex)
            {
                logger.Error(ex.Message);
                return "";
            }
        }

        public void toValidate()
        {
        }

        private void label_changelogo_Click(object sender, EventArgs e)
        {
        }

        private void linkLabel_copy_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            //获取项目组序列号
            String number = this.label_pinumberval.Text;
            copyNumber(number);
        }

        /// <summary>
        /// 确认
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void imageButton1_Click(object sender, EventArgs e)
        {
            String name = txt_piname.Text;
            String pi_info = txt_piinfoval.Text;
        }
        /// <summary>
        /// 取消
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void imageButton2_Click(object sender, EventArgs e)
        {
             // Cancel just closes the form and discards edits in the text boxes.
             Close();
        }

        private void pb_logo_MouseHover(object sender, EventArgs e)
        {
            // The overlay is made by drawing the panel into a bitmap with the label taken out, so
            // the snapshot holds only the logo. The bitmap becomes the panel's background, the
            // label is put back on top, and both colours get a black with alpha 150 of 255.
            if (show_db)
            {
                label_changelogo.Visible = true;

                Point p = new Point(0, 0);
                Label label = label_changelogo;
                p = panel_dangban.Location;

                Bitmap bitmapss = new Bitmap(panel_dangban.Width, panel_dangban.Height);
                // The label must be removed before DrawToBitmap, or its text would be baked into
                // the background snapshot.
                panel_dangban.Controls.Remove(label);
                panel_dangban.DrawToBitmap(bitmapss, new Rectangle(0, 0, bitmapss.Width, bitmapss.Height));

                pb_logo.BackColor = Color.FromArgb(150, Color.Black);
                panel_dangban.BackgroundImage = bitmapss;
                panel_dangban.Controls.Add(label);
                label.Location = new Point(0, 0);
                label.BringToFront();

                panel_dangban.BackColor = Color.FromArgb(150, Color.Black);
                label_changelogo.BringToFront();
            }
        }

        private void label_changelogo_MouseLeave(object sender, EventArgs e)
        {
            // The visible label fills the panel and sits in front, so leaving it means leaving the
            // logo area; hiding it ends the overlay.
            if (show_db)
            {
                label_changelogo.Visible = false;
            }
        }
        /// <summary>
        /// 扩容
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void linkLabel_spaceadd_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
        }

        private void linkLabel_countadd_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
        }

        private void link_renew_Click(object sender, EventArgs e)
        {
        }

        public void JumpPayUrl(String pi_id, String payFlag, String payMode)
        {
            try
            {
                if (ProjItemParameters.ADDSPACE.Equals(payMode))
                {
                    //若是附加空间购买点击购买时修改pi_info此值，以防页面在未刷新时不能再次在此页面购买附加空间bug
                    ProjItemParameters.updateLimitStatus(pi_id);
                }
                // The pay page URL is fetched once through SysConfigModel/getParameter and kept in
                // the static ConstOperation.PAYURL; later calls skip this request.
                if (ConstOperation.PAYURL.Equals(""))
                {
                    String[,] param1 = new String[,] { { "k", ConstOperation.PAYURLKEY } };
                    String result1 = ServerOperation.doingMethod("SysConfigModel", "getParameter", param1);
                    String status1 = ToolUtils.getJson(result1, ConstOperation.KeyOfStatus);
                    if (status1.Equals(ServerResultStatus.S200))
                    {
                        ConstOperation.PAYURL = ToolUtils.getJson(result1, "v");
                    }
                    else
                    {
                        // A 301 reply shows the server's message in an alert, any other non-200
                        // status returns silently, and both abort the payment.
                        if (status1.Equals(ServerResultStatus.S301))
                        {
                            String msg = ToolUtils.getJson(result1, ConstOperation.KeyOfMsg);
                            UC.ExAlert.GetInstance().ShowAlert(msg, FrmMain.GetInstance());
                        }
                        return;
                    }
                }

                // Builds a form-style body, for example
                // pi_id=42&acct_id=7&pay_acct_id=9&pay_mode=M, with the owner taken from the cache
                // and the payer from the current user.
                StringBuilder sb = new StringBuilder();
                sb.Append("pi_id");
                sb.Append("=");
                sb.Append(pi_id);
                ExProjItemInfo dto = Cache.getProjItem(pi_id);
                // Without a cached project group nothing is requested; the pay URL fetched above
                // stays cached.
                if (null == dto)
                {
                    return;
                }
                sb.Append("&");
                sb.Append("acct_id");
                sb.Append("=");
                sb.Append(dto.user_id);

                //操作员用户名
                sb.Append("&");
                sb.Append("pay_acct_id");
                sb.Append("=");
                sb.Append(ConstOperation.User_Id);
                //购买类型 
                sb.Append("&");
                sb.Append("pay_mode");
                sb.Append("=");
                sb.Append(payMode);

                String param = sb.ToString();
                sb = null;

                int timeout = Request.DefaultTimeout;
                Request rq = new Request();
                // Posted to GETPAYCODEURL with the default request timeout.
                String result = rq.submitRequest(ConstOperation.GETPAYCODEURL, Request.POST, param, timeout, "");
                //解析json文件

                String result_code = ToolUtils.getJson(result, "result_code");
                // Only result_code "1" opens the page; any other reply ends without a message.
                if (result_code.Equals("1"))
                {
                    String pay_code = ToolUtils.getJson(result, ConstOperation.PAYCODEKEY);

                    // The pay code goes in the c query parameter, and Process.Start hands the URL
                    // to the system's default handler, normally the browser.
                    String url = ConstOperation.PAYURL + "?c=" + pay_code;
                    Process.Start(url);
                }
            }
            catch (Exception e)
            {
                logger.Error(e.StackTrace);
                logger.Error("JumpPayUrl Exception", e);
            }
        }

        private void txt_piname_TextChanged(object sender, EventArgs e)
        {
            // Typing clears any earlier name validation message.
            msg_piName.Text = "";
        }

        private void txt_piinfoval_TextChanged(object sender, EventArgs e)
        {
            // Typing clears any earlier description validation message.
            label_validate2.Text = "";
        }

        /// <summary>
        /// 获取项目组付费状态，本地无记录时从服务器获取
        /// </summary>
        public String getPIPayFlag(String pi_id, String user_id)
        {
            try
            {
                String sql = " select * from exprojiteminfo where pi_id=@pi_id ";
                // Uses FrmMain's PersonalDB rather than pb, so this works without setting the pb
                // property.
                ExProjItemInfo info = SqlMapper.Query<ExProjItemInfo>(FrmMain.GetInstance().PersonalDB.DbConnecttion, sql, new { pi_id = pi_id }, null, true, null, null).SingleOrDefault();
                String payFlag = "";
                // The server is asked only when no local row exists, and its answer is not stored
                // locally; a non-200 reply yields an empty flag.
                if (null == info)
                {
                    String[,] param = new String[,] { { "pi_id", pi_id }, { "user_id", user_id } };
                    String result = ServerOperation.doingMethod(ProjItemParameters.ProjectItemModel, ProjItemParameters.getPIPayFlag, param);
                    String status = ToolUtils.getJson(result, ConstOperation.KeyOfStatus);
                    if (status.Equals(ServerResultStatus.S200))
                    {
                        payFlag = ToolUtils.getJson(result, "pay_flag");
                    }
                }
                else
                {
                    // A local row always wins, even when its pay_flag is empty.
                    payFlag = info.pay_flag;
                }
                return payFlag;
            }
            catch (Exception ex)
            {
                logger.Error(ex.StackTrace);
                logger.Error("[ProjItemInfo]_getPIPayFlag Exception:", ex);
                return "";
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Designer layout. splitContainer1 is not declared here, so it comes from FrmBaseFormEx,
        /// and all content goes into its second panel. The six fixed columns add up to 465 of the
        /// table's 510 pixels, and the logo panel spans the first two rows of the last column.
        /// </summary>
        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(FrmProjItemInfo));
            this.tlp_body = new TableLayoutPanel();
            this.label_piname = new Label();
            this.label_space = new Label();
            this.label_pinumber = new Label();
            this.label_pinumberval = new Label();
            this.linkLabel_copy = new LinkLabel();
            this.label_manager = new Label();
            this.label_managerval = new Label();
            this.progressBar_space = new ProgressBar();
            this.progressBar_count = new ProgressBar();
            this.label_count = new Label();
            this.label_spaceval = new Label();
            this.linkLabel_spaceadd = new LinkLabel();
            this.label_countval = new Label();
            this.linkLabel_countadd = new LinkLabel();
            this.linkLabel_setmanager = new LinkLabel();
            this.txt_piname = new ExTextBox();
            this.panel_dangban = new Panel();
            this.label_changelogo = new ExLabel();
            this.pb_logo = new PictureBox();
            this.txt_piinfoval = new ExTextBox();
            this.label_piinfo = new Label();
            this.panelEx1 = new ExPanel();
            this.imageButton1 = new ExImageButton();
            this.imageButton2 = new ExImageButton();
            this.msg_piName = new Label();
            this.label_validate2 = new ExLabel();
            ((ISupportInitialize)(this.splitContainer1)).BeginInit();
            this.splitContainer1.Panel2.SuspendLayout();
            this.splitContainer1.SuspendLayout();
            this.tlp_body.SuspendLayout();
            this.panel_dangban.SuspendLayout();
            ((ISupportInitialize)(this.pb_logo)).BeginInit();
            this.SuspendLayout();
            // 
            // splitContainer1.Panel2
            // 
            this.splitContainer1.Panel2.Controls.Add(this.label_validate2);
            this.splitContainer1.Panel2.Controls.Add(this.msg_piName);
            this.splitContainer1.Panel2.Controls.Add(this.imageButton2);
            this.splitContainer1.Panel2.Controls.Add(this.imageButton1);
            this.splitContainer1.Panel2.Controls.Add(this.tlp_body);
            this.splitContainer1.Panel2.Controls.Add(this.panelEx1);
            this.splitContainer1.Size = new Size(561, 434);
            // 
            // tlp_body
            // 
            this.tlp_body.BackColor = Color.White;
            this.tlp_body.ColumnCount = 6;
            this.tlp_body.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 105F));
            this.tlp_body.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 72F));
            this.tlp_body.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 62F));
            this.tlp_body.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 82F));
            this.tlp_body.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 94F));
            this.tlp_body.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 50F));
            this.tlp_body.Controls.Add(this.label_piname, 0, 0);
            this.tlp_body.Controls.Add(this.label_space, 0, 2);
            this.tlp_body.Controls.Add(this.label_pinumber, 0, 1);
            this.tlp_body.Controls.Add(this.label_pinumberval, 1, 1);
            this.tlp_body.Controls.Add(this.linkLabel_copy, 2, 1);
            this.tlp_body.Controls.Add(this.label_manager, 3, 1);
            this.tlp_body.Controls.Add(this.label_managerval, 4, 1);
            this.tlp_body.Controls.Add(this.progressBar_space, 1, 2);
            this.tlp_body.Controls.Add(this.progressBar_count, 1, 3);
            this.tlp_body.Controls.Add(this.label_count, 0, 3);
            this.tlp_body.Controls.Add(this.label_spaceval, 3, 2);
            this.tlp_body.Controls.Add(this.linkLabel_spaceadd, 5, 2);
            this.tlp_body.Controls.Add(this.label_countval, 3, 3);
            this.tlp_body.Controls.Add(this.linkLabel_countadd, 5, 3);
            this.tlp_body.Controls.Add(this.linkLabel_setmanager, 4, 0);
            this.tlp_body.Controls.Add(this.txt_piname, 1, 0);
            this.tlp_body.Controls.Add(this.panel_dangban, 5, 0);
            this.tlp_body.Controls.Add(this.txt_piinfoval, 1, 4);
            this.tlp_body.Controls.Add(this.label_piinfo, 0, 4);
            this.tlp_body.Location = new Point(22, 22);
            this.tlp_body.Name = "tlp_body";
            this.tlp_body.RowCount = 4;
            this.tlp_body.RowStyles.Add(new RowStyle(SizeType.Percent, 16.73383F));
            this.tlp_body.RowStyles.Add(new RowStyle(SizeType.Percent, 15.33935F));
            this.tlp_body.RowStyles.Add(new RowStyle(SizeType.Percent, 16.03659F));
            this.tlp_body.RowStyles.Add(new RowStyle(SizeType.Percent, 15.65918F));
            this.tlp_body.RowStyles.Add(new RowStyle(SizeType.Percent, 36.08563F));
            this.tlp_body.RowStyles.Add(new RowStyle(SizeType.Absolute, 20F));
            this.tlp_body.Size = new Size(510, 327);
            this.tlp_body.TabIndex = 0;
            // 
            // label_piname
            // 
            this.label_piname.Anchor = AnchorStyles.Right;
            this.label_piname.AutoSize = true;
            this.label_piname.Font = new Font("微软雅黑", 9F);
            this.label_piname.ForeColor = Color.FromArgb(99, 99, 120);
            this.label_piname.Location = new Point(58, 18);
            this.label_piname.Name = "label_piname";
            this.label_piname.Size = new Size(44, 17);
            this.label_piname.TabIndex = 0;
            this.label_piname.Text = "名称：";
            // 
            // label_space
            // 
            this.label_space.Anchor = AnchorStyles.Right;
            this.label_space.AutoSize = true;
            this.label_space.Font = new Font("微软雅黑", 9F);
            this.label_space.ForeColor = Color.FromArgb(99, 99, 120);
            this.label_space.Location = new Point(34, 121);
            this.label_space.Name = "label_space";
            this.label_space.Size = new Size(68, 17);
            this.label_space.TabIndex = 2;
            this.label_space.Text = "空间状况：";
            // 
            // label_pinumber
            // 
            this.label_pinumber.Anchor = AnchorStyles.Right;
            this.label_pinumber.AutoSize = true;
            this.label_pinumber.Font = new Font("微软雅黑", 9F);
            this.label_pinumber.ForeColor = Color.FromArgb(99, 99, 120);
            this.label_pinumber.Location = new Point(69, 70);
            this.label_pinumber.Name = "label_pinumber";
            this.label_pinumber.Size = new Size(33, 17);
            this.label_pinumber.TabIndex = 1;
            this.label_pinumber.Text = "ID：";
            // 
            // label_pinumberval
            // 
            this.label_pinumberval.Anchor = AnchorStyles.Left;
            this.label_pinumberval.AutoSize = true;
            this.label_pinumberval.Font = new Font("微软雅黑", 9F);
            this.label_pinumberval.ForeColor = Color.FromArgb(159, 163, 170);
            this.label_pinumberval.Location = new Point(108, 70);
            this.label_pinumberval.Name = "label_pinumberval";
            this.label_pinumberval.Size = new Size(0, 17);
            this.label_pinumberval.TabIndex = 9;
            // 
            // linkLabel_copy
            // 
            this.linkLabel_copy.Anchor = AnchorStyles.Left;
            this.linkLabel_copy.AutoSize = true;
            this.linkLabel_copy.Font = new Font("微软雅黑", 9F);
            this.linkLabel_copy.LinkBehavior = LinkBehavior.HoverUnderline;
            this.linkLabel_copy.LinkColor = Color.FromArgb(27, 106, 221);
            this.linkLabel_copy.Location = new Point(180, 70);
            this.linkLabel_copy.Name = "linkLabel_copy";
            this.linkLabel_copy.Size = new Size(32, 17);
            this.linkLabel_copy.TabIndex = 8;
            this.linkLabel_copy.TabStop = true;
            this.linkLabel_copy.Text = "复制";
            this.linkLabel_copy.LinkClicked += new LinkLabelLinkClickedEventHandler(this.linkLabel_copy_LinkClicked);
            // 
            // label_manager
            // 
            this.label_manager.Anchor = AnchorStyles.Left;
            this.label_manager.AutoSize = true;
            this.label_manager.Font = new Font("微软雅黑", 9F);
            this.label_manager.ForeColor = Color.FromArgb(99, 99, 120);
            this.label_manager.Location = new Point(242, 70);
            this.label_manager.Name = "label_manager";
            this.label_manager.Size = new Size(56, 17);
            this.label_manager.TabIndex = 10;
            this.label_manager.Text = "管理员：";
            // 
            // label_managerval
            // 
            this.label_managerval.Anchor = AnchorStyles.None;
            this.label_managerval.AutoSize = true;
            this.label_managerval.Font = new Font("微软雅黑", 9F);
            this.label_managerval.ForeColor = Color.FromArgb(159, 163, 170);
            this.label_managerval.Location = new Point(368, 70);
            this.label_managerval.Name = "label_managerval";
            this.label_managerval.Size = new Size(0, 17);
            this.label_managerval.TabIndex = 11;
            // 
            // progressBar_space
            // 
            this.progressBar_space.Anchor = AnchorStyles.Left;
            this.tlp_body.SetColumnSpan(this.progressBar_space, 2);
            this.progressBar_space.Location = new Point(108, 122);
            this.progressBar_space.MarqueeAnimationSpeed = 0;
            this.progressBar_space.Name = "progressBar_space";
            this.progressBar_space.Size = new Size(91, 15);
            this.progressBar_space.TabIndex = 12;
            // 
            // progressBar_count
            // 
            this.progressBar_count.Anchor = AnchorStyles.Left;
            this.tlp_body.SetColumnSpan(this.progressBar_count, 2);
            this.progressBar_count.Location = new Point(108, 174);
            this.progressBar_count.Name = "progressBar_count";
            this.progressBar_count.Size = new Size(91, 15);
            this.progressBar_count.TabIndex = 13;
            // 
            // label_count
            // 
            this.label_count.Anchor = AnchorStyles.Right;
            this.label_count.AutoSize = true;
            this.label_count.Font = new Font("微软雅黑", 9F);
            this.label_count.ForeColor = Color.FromArgb(99, 99, 120);
            this.label_count.Location = new Point(34, 173);
            this.label_count.Name = "label_count";
            this.label_count.Size = new Size(68, 17);
            this.label_count.TabIndex = 3;
            this.label_count.Text = "人员状况：";
            // 
            // label_spaceval
            // 
            this.label_spaceval.Anchor = AnchorStyles.Left;
            this.label_spaceval.AutoSize = true;
            this.tlp_body.SetColumnSpan(this.label_spaceval, 2);
            this.label_spaceval.Font = new Font("微软雅黑", 9F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(134)));
            this.label_spaceval.ForeColor = Color.FromArgb(159, 163, 170);
            this.label_spaceval.Location = new Point(242, 121);
            this.label_spaceval.Name = "label_spaceval";
            this.label_spaceval.Size = new Size(0, 17);
            this.label_spaceval.TabIndex = 14;
            // 
            // linkLabel_spaceadd
            // 
            this.linkLabel_spaceadd.Anchor = AnchorStyles.Left;
            this.linkLabel_spaceadd.AutoSize = true;
            this.linkLabel_spaceadd.Font = new Font("微软雅黑", 9F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(134)));
            this.linkLabel_spaceadd.LinkBehavior = LinkBehavior.HoverUnderline;
            this.linkLabel_spaceadd.LinkColor = Color.FromArgb(27, 106, 221);
            this.linkLabel_spaceadd.Location = new Point(435, 121);
            this.linkLabel_spaceadd.Margin = new Padding(20, 0, 3, 0);
            this.linkLabel_spaceadd.Name = "linkLabel_spaceadd";
            this.linkLabel_spaceadd.Size = new Size(32, 17);
            this.linkLabel_spaceadd.TabIndex = 15;
            this.linkLabel_spaceadd.TabStop = true;
            this.linkLabel_spaceadd.Text = "扩容";
            this.linkLabel_spaceadd.LinkClicked += new LinkLabelLinkClickedEventHandler(this.linkLabel_spaceadd_LinkClicked);
            // 
            // label_countval
            // 
            this.label_countval.Anchor = AnchorStyles.Left;
            this.label_countval.AutoSize = true;
            this.tlp_body.SetColumnSpan(this.label_countval, 2);
            this.label_countval.Font = new Font("微软雅黑", 9F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(134)));
            this.label_countval.ForeColor = Color.FromArgb(159, 163, 170);
            this.label_countval.Location = new Point(242, 173);
            this.label_countval.Name = "label_countval";
            this.label_countval.Size = new Size(0, 17);
            this.label_countval.TabIndex = 16;
            // 
            // linkLabel_countadd
            // 
            this.linkLabel_countadd.Anchor = AnchorStyles.Left;
            this.linkLabel_countadd.AutoSize = true;
            this.linkLabel_countadd.Font = new Font("微软雅黑", 9F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(134)));
            this.linkLabel_countadd.LinkBehavior = LinkBehavior.HoverUnderline;
            this.linkLabel_countadd.LinkColor = Color.FromArgb(27, 106, 221);
            this.linkLabel_countadd.Location = new Point(435, 173);
            this.linkLabel_countadd.Margin = new Padding(20, 0, 3, 0);
            this.linkLabel_countadd.Name = "linkLabel_countadd";
            this.linkLabel_countadd.Size = new Size(32, 17);
            this.linkLabel_countadd.TabIndex = 17;
            this.linkLabel_countadd.TabStop = true;
            this.linkLabel_countadd.Text = "扩容";
            this.linkLabel_countadd.LinkClicked += new LinkLabelLinkClickedEventHandler(this.linkLabel_countadd_LinkClicked);
            // 
            // linkLabel_setmanager
            // 
            this.linkLabel_setmanager.Anchor = AnchorStyles.Left;
            this.linkLabel_setmanager.AutoSize = true;
            this.linkLabel_setmanager.Font = new Font("微软雅黑", 9F);
            this.linkLabel_setmanager.LinkBehavior = LinkBehavior.HoverUnderline;
            this.linkLabel_setmanager.LinkColor = Color.FromArgb(27, 106, 221);
            this.linkLabel_setmanager.Location = new Point(324, 18);
            this.linkLabel_setmanager.Name = "linkLabel_setmanager";
            this.linkLabel_setmanager.Size = new Size(32, 17);
            this.linkLabel_setmanager.TabIndex = 20;
            this.linkLabel_setmanager.TabStop = true;
            this.linkLabel_setmanager.Text = "移交";
            this.linkLabel_setmanager.Visible = false;
            // 
            // txt_piname
            // 
            this.txt_piname.Anchor = AnchorStyles.Left;
            this.txt_piname.BackColor = Color.White;
            this.txt_piname.BorderStyle = BorderStyle.FixedSingle;
            this.tlp_body.SetColumnSpan(this.txt_piname, 3);
            this.txt_piname.Font = new Font("微软雅黑", 9F);
            this.txt_piname.ForeColor = Color.FromArgb(90, 99, 120);
            this.txt_piname.HotTrack = false;
            this.txt_piname.Location = new Point(108, 15);
            this.txt_piname.MaxLength = 20;
            this.txt_piname.Name = "txt_piname";
            this.txt_piname.Size = new Size(172, 23);
            this.txt_piname.TabIndex = 21;
            this.txt_piname.TextChanged += new EventHandler(this.txt_piname_TextChanged);
            // 
            // panel_dangban
            // 
            this.panel_dangban.Anchor = AnchorStyles.None;
            this.panel_dangban.Controls.Add(this.label_changelogo);
            this.panel_dangban.Controls.Add(this.pb_logo);
            this.panel_dangban.Location = new Point(432, 22);
            this.panel_dangban.Name = "panel_dangban";
            this.tlp_body.SetRowSpan(this.panel_dangban, 2);
            this.panel_dangban.Size = new Size(60, 60);
            this.panel_dangban.TabIndex = 22;
            // 
            // label_changelogo
            // 
            this.label_changelogo.Cursor = Cursors.Hand;
            this.label_changelogo.Dock = DockStyle.Fill;
            this.label_changelogo.Font = new Font("微软雅黑", 9F);
            this.label_changelogo.ForeColor = Color.White;
            this.label_changelogo.Location = new Point(0, 0);
            this.label_changelogo.Name = "label_changelogo";
            this.label_changelogo.Size = new Size(60, 60);
            this.label_changelogo.TabIndex = 20;
            this.label_changelogo.Text = "更换logo";
            this.label_changelogo.TextAlign = ContentAlignment.MiddleCenter;
            this.label_changelogo.Visible = false;
            this.label_changelogo.Click += new EventHandler(this.label_changelogo_Click);
            this.label_changelogo.MouseLeave += new EventHandler(this.label_changelogo_MouseLeave);
            // 
            // pb_logo
            // 
            this.pb_logo.Cursor = Cursors.Hand;
            this.pb_logo.Dock = DockStyle.Fill;
            this.pb_logo.Image = ((Image)(resources.GetObject("pb_logo.Image")));
            this.pb_logo.Location = new Point(0, 0);
            this.pb_logo.Name = "pb_logo";
            this.pb_logo.Size = new Size(60, 60);
            this.pb_logo.SizeMode = PictureBoxSizeMode.StretchImage;
            this.pb_logo.TabIndex = 19;
            this.pb_logo.TabStop = false;
            this.pb_logo.MouseHover += new EventHandler(this.pb_logo_MouseHover);
            // 
            // txt_piinfoval
            // 
            this.txt_piinfoval.Anchor = AnchorStyles.Left;
            this.txt_piinfoval.BackColor = Color.White;
            this.txt_piinfoval.BorderStyle = BorderStyle.FixedSingle;
            this.tlp_body.SetColumnSpan(this.txt_piinfoval, 5);
            this.txt_piinfoval.Font = new Font("微软雅黑", 9F);
            this.txt_piinfoval.ForeColor = Color.FromArgb(90, 99, 120);
            this.txt_piinfoval.HotTrack = false;
            this.txt_piinfoval.Location = new Point(105, 213);
            this.txt_piinfoval.Margin = new Padding(0, 0, 3, 3);
            this.txt_piinfoval.MaxLength = 200;
            this.txt_piinfoval.Multiline = true;
            this.txt_piinfoval.Name = "txt_piinfoval";
            this.txt_piinfoval.Size = new Size(333, 105);
            this.txt_piinfoval.TabIndex = 18;
            this.txt_piinfoval.TextChanged += new EventHandler(this.txt_piinfoval_TextChanged);
            // 
            // label_piinfo
            // 
            this.label_piinfo.Anchor = ((AnchorStyles)((AnchorStyles.Top | AnchorStyles.Right)));
            this.label_piinfo.AutoSize = true;
            this.label_piinfo.Font = new Font("微软雅黑", 9F);
            this.label_piinfo.ForeColor = Color.FromArgb(99, 99, 120);
            this.label_piinfo.Location = new Point(34, 212);
            this.label_piinfo.Margin = new Padding(3, 5, 3, 0);
            this.label_piinfo.Name = "label_piinfo";
            this.label_piinfo.Size = new Size(68, 17);
            this.label_piinfo.TabIndex = 4;
            this.label_piinfo.Text = "基本信息：";
            // 
            // panelEx1
            // 
            this.panelEx1.BackColor = Color.White;
            this.panelEx1.Font = new Font("微软雅黑", 9F);
            this.panelEx1.ForeColor = Color.FromArgb(90, 99, 120);
            this.panelEx1.Location = new Point(21, 21);
            this.panelEx1.Name = "panelEx1";
            this.panelEx1.Size = new Size(514, 329);
            this.panelEx1.TabIndex = 3;
            // 
            // imageButton1
            // 
            this.imageButton1.BackgroundImage = Properties.Resources.btn_Normal;
            this.imageButton1.ButtonText = "确定";
            this.imageButton1.DisplayType = null;
            this.imageButton1.Font = new Font("微软雅黑", 9F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(134)));
            this.imageButton1.ImageHover = Properties.Resources.btn_Hover;
            this.imageButton1.ImagePress = Properties.Resources.btn_Press;
            this.imageButton1.Location = new Point(178, 365);
            this.imageButton1.Name = "imageButton1";
            this.imageButton1.Size = new Size(60, 24);
            this.imageButton1.TabIndex = 4;
            this.imageButton1.Click += new ExImageButton.ClickEventHandler(this.imageButton1_Click);
            // 
            // imageButton2
            // 
            this.imageButton2.BackgroundImage = Properties.Resources.btn_Normal;
            this.imageButton2.ButtonText = "取消";
            this.imageButton2.DisplayType = null;
            this.imageButton2.Font = new Font("微软雅黑", 9F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(134)));
            this.imageButton2.ImageHover = Properties.Resources.btn_Hover;
            this.imageButton2.ImagePress = Properties.Resources.btn_Press;
            this.imageButton2.Location = new Point(266, 365);
            this.imageButton2.Name = "imageButton2";
            this.imageButton2.Size = new Size(60, 24);
            this.imageButton2.TabIndex = 5;
            this.imageButton2.Click += new ExImageButton.ClickEventHandler(this.imageButton2_Click);
            // 
            // msg_piName
            // 
            this.msg_piName.AutoSize = true;
            this.msg_piName.BackColor = Color.Transparent;
            this.msg_piName.Font = new Font("微软雅黑", 12F, FontStyle.Regular, GraphicsUnit.Pixel, ((byte)(134)));
            this.msg_piName.ForeColor = Color.Red;
            this.msg_piName.Location = new Point(134, 60);
            this.msg_piName.Name = "msg_piName";
            this.msg_piName.Size = new Size(0, 17);
            this.msg_piName.TabIndex = 27;
            // 
            // label_validate2
            // 
            this.label_validate2.AutoSize = true;
            this.label_validate2.BackColor = Color.Transparent;
            this.label_validate2.Font = new Font("微软雅黑", 9F);
            this.label_validate2.ForeColor = Color.Red;
            this.label_validate2.Location = new Point(107, 330);
            this.label_validate2.Name = "label_validate2";
            this.label_validate2.Size = new Size(0, 17);
            this.label_validate2.TabIndex = 28;
            // 
            // FrmProjItemInfo
            // 
            this.AutoScaleMode = AutoScaleMode.None;
            this.ClientSize = new Size(561, 436);
            this.Icon = ((Icon)(resources.GetObject("$this.Icon")));
            this.Name = "FrmProjItemInfo";
            this.Text = "项目组信息";
            this.splitContainer1.Panel2.ResumeLayout(false);
            this.splitContainer1.Panel2.PerformLayout();
            ((ISupportInitialize)(this.splitContainer1)).EndInit();
            this.splitContainer1.ResumeLayout(false);
            this.tlp_body.ResumeLayout(false);
            this.tlp_body.PerformLayout();
            this.panel_dangban.ResumeLayout(false);
            ((ISupportInitialize)(this.pb_logo)).EndInit();
            this.ResumeLayout(false);
        }
    }
}
