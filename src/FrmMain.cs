/*
 * Main window of the client. It hosts an embedded Chromium browser in panel_center and pushes data
 * and commands to the page through cw.addCSharpToJsEventHandler with "cstojs_" event names.
 * Server-side checks such as file locks, audit state and pending audit counts stay in C#, and
 * their results become booleans or icon changes. Loading runs in a set order: LoadChrome replaces
 * any previous browser and subscribes CfxDocument_Loading, which starts bw_chrome_load; that
 * worker's progress and completion handlers update the loading labels, then hide them and restart
 * the update timer. The form draws its own title-bar buttons and moves itself when dragged,
 * recording its geometry on the instance returned by GetInstance. Menu labels dispatch by Tag, and
 * logout and exit first confirm pending edits or transfers and clear temp files.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Diagnostics;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;
using Chromium;
using Chromium.Event;
using Chromium.WebBrowser;
using Newtonsoft.Json.Linq;
using TorreLor.Client.Common;
using TorreLor.Client.Common.store;
using TorreLor.Client.Forms;
using TorreLor.Client.Module.msginfo;
using TorreLor.Client.Module.onlinebrowser;
using TorreLor.Client.Module.Popup;
using TorreLor.Client.UC;
using TorreLor.Client.Util;
using TorreLor.Client.model.fileaudit;
using TorreLor.Client.model.fileinfo;
using TorreLor.Dapper;
using TorreLor.Utils;

namespace TorreLor.Client
{
    public partial class FrmMain : Form
    {
        #region 变量
        public DbBase CommonDB;
        public DbBase PersonalDB;
        public DbBase PersonalBaseDataDB;
        public DbBase PersonalPublicSearchDB;
        public DbBase PersonalOtherDB;
        public DbBase PersonalOtherCacheDB;

        /// <summary>
        /// Backing field for GetInstance, holding the one FrmMain it creates on first use.
        /// </summary>
        private static FrmMain _instance;
        /// <summary>
        /// Message number Windows sends when a hotkey registered with RegisterHotKey is pressed.
        /// </summary>
        private const int WM_HOTKEY = 0x0312;

        private PictureBox pb_img;
        private Label lb_name;
        private PictureBox pb_close;
        private PictureBox pb_max;
        private PictureBox pb_min;
        public NotifyIcon icon_tuopan;
        private Panel panel1;
        private Panel panel3;
        private ContextMenuStrip cms_contextmenu;
        private ToolStripMenuItem tsm_show;
        private ToolStripMenuItem tsm_exit;
        public Panel panel_center;
        private PictureBox pictureBox6;
        private PictureBox pb_more;
        private PictureBox pb_audit;
        public PictureBox pb_updown;
        private PictureBox pb_lockwin;
        private FolderBrowserDialog folder_downfile;
        private OpenFileDialog msg_selectimg;
        public OpenFileDialog file_upload;
        public BackgroundWorker bw_downmsgimg;
        public ToolTip toolTip1;
        public System.Windows.Forms.Timer timer_update;
        private ExMyPanel panel_drop;
        public BackgroundWorker bw_chrome_load;
        private PictureBox pb_network;
        public BackgroundWorker bw_initSystem;
        public FolderBrowserDialog upLoadFolder;
        private TableLayoutPanel tableLayoutPanel1;
        public PictureBox pb_loading;
        private Label lb_load_info;
        public BackgroundWorker bw_memory_clear;
        private Panel panel_more;
        private Label label1;
        private Label label6;
        private Label label5;
        private Label label4;
        private Label label3;
        private Label label2;
        private PictureBox pb_elangs;
        private PictureBox pbApp;
        private PictureBox pb_refresh;
        private PictureBox pictureBox1;
        private TableLayoutPanel tableLayoutPanel2;
        private ExLoginTextBox exLoginTextBox1;
        private TableLayoutPanel tableLayoutPanel3;
        private Label label7;
        private Label lb_load_prompt;
        private PictureBox picBoxCheckTreasure;

        /// <summary>
        /// Set by panel_drop_DragEnter from the drag data. It is null when the drag carries no file
        /// list, because the as-cast yields null.
        /// </summary>
        public string[] DropFiles { get; set; }

        /// <summary>
        /// Forwards the file ids and auditor id unchanged to the page's cstojs_GetIconForAudit
        /// handler. No server call is made here.
        /// </summary>
        public void getIconForAudit(String fileIds, String auditorId)
        {
            cw.addCSharpToJsEventHandler("cstojs_GetIconForAudit", fileIds, auditorId);
        }
        /// <summary>
        /// Counterpart of getIconForAudit that asks the page to drop the audit icon for one file
        /// id.
        /// </summary>
        public void delIconForAudit(String file_id)
        {
            cw.addCSharpToJsEventHandler("cstojs_DelIconForAudit", file_id);
        }
        /// <summary>
        /// 用来检查当前项目下是否有已经放弃锁的文件
        /// </summary>
        /// <param name="pi_id"></param>
        /// <param name="file_ids"></param>
        /// <returns></returns>
        public bool hasUnlockFile(string pi_id, string file_ids)
        {
            // The lock service replies with JSON and only its status field is read. S201 means the
            // project has abandoned locks. Every other status, including S200, gives false.
            FileLock fl = new FileLock();
            String rtnv = "";
            String retvalue = fl.hasUnlockFile(pi_id, file_ids);
            rtnv = ToolUtils.getJson(retvalue, ConstOperation.KeyOfStatus);
            if (ServerResultStatus.S201.Equals(rtnv))
            {
                return true;
            }
            return false;
        }
        /// <summary>
        /// Fills a FileAudit with the project id and file ids and returns its getFileisAudit result
        /// as is, with no status parsing here.
        /// </summary>
        public bool getFileisAudit(String pi_id, String file_ids)
        {
            model.fileaudit.FileAudit fa = new model.fileaudit.FileAudit();
            fa.pi_id = pi_id;
            fa.file_ids = file_ids;
            Boolean flag = fa.getFileisAudit();
            return flag;
        }
        /// <summary>
        /// 告诉ui调用该方法重新拉取文件属性中的 使用情况
        /// </summary>
        public void reloadFileAudit()
        {
            // Only a notification: the page itself re-fetches the usage data.
            cw.addCSharpToJsEventHandler("cstojs_RefreshFileAudit");
        }
        /// <summary>
        /// 查询未审核量
        /// </summary>
        /// <param name="pi_id"></param>
        public void getNotAuditNum(string pi_id)
        {
            //默认客户端右上角审核图标是正常的
            string num = "0";
            // num is shared by the two delegates passed to MainExec.Process. The first writes the
            // server count into it, and the second picks the icon set from it.
            MainExec exec = new MainExec();
            exec.Process(delegate
            {
                model.fileaudit.FileAudit fa = new model.fileaudit.FileAudit();
                // An empty project id skips the query, so num stays "0" and the normal icon set is
                // used.
                if (!"".Equals(pi_id))
                {
                    //初始化主页左上角审核
                    string retvalue = fa.getNotAuditNum(pi_id, this.main_userId);
                    string rtnv = ToolUtils.getJson(retvalue, ConstOperation.KeyOfStatus);
                    // Both 200 and 201 count as success. The count is read from the datas field as
                    // a string.
                    if (ServerResultStatus.S200.Equals(rtnv) || ServerResultStatus.S201.Equals(rtnv))
                    {
                        num = ToolUtils.getJson(retvalue, ConstOperation.KeyOfDatas);
                    }
                }
            }, delegate
            {
                // Any value other than "0" or empty, for example "3", switches to the red icon
                // set.
                if (!"0".Equals(num) && !"".Equals(num))
                {
                    // All three state images are swapped together so hover and press images match
                    // the current count. Only the normal image is applied at once.
                    this.hoverAuditPng = ".\\image\\hover\\hover_audit_red.png";
                    this.normalAuditPng = ".\\image\\normal\\normal_audit_red.png";
                    this.downAuditPng = ".\\image\\down\\down_audit_red.png";
                    pb_audit.ImageLocation = normalAuditPng;
                }
                else
                {
                    this.hoverAuditPng = ".\\image\\hover\\hover_audit.png";
                    this.normalAuditPng = ".\\image\\normal\\normal_audit.png";
                    this.downAuditPng = ".\\image\\down\\down_audit.png";
                    pb_audit.ImageLocation = normalAuditPng;
                }
            });
        }
        #endregion

        #region 主界面的初始化
        /// <summary>
        /// 页面加载状态变化时启动加载进度
        /// </summary>
        public void CfxDocument_Loading(object sender, CfxOnLoadingStateChangeEventArgs e)
        {
            // Ignores loads of browsers without a document and of browsers whose frames are dialog
            // frames (see IsArtFrame), so only main page loads are counted.
            if (!e.Browser.HasDocument || IsArtFrame(e.Browser)) return;
            // LOAD_COUNT is global and grows with every counted load. When IS_REFRESH is set, the
            // first counted event returns early, so the worker starts on the second. Example: on
            // refresh, count 1 returns and count 2 starts bw_chrome_load.
            ConstOperation.LOAD_COUNT++;
            if (ConstOperation.IS_REFRESH && ConstOperation.LOAD_COUNT == 1) return;
            // RunWorkerAsync throws if the worker is already running, so loading events that
            // arrive while it is busy are dropped.
            if (!this.bw_chrome_load.IsBusy)
            {
                this.bw_chrome_load.RunWorkerAsync();
            }
        }

        /// <summary>
        /// 并加载chrome
        /// </summary>
        public void LoadChrome()
        {
            long time1 = ToolUtils.getTime();
            try
            {
                // A browser from an earlier load is disposed and its control removed before the
                // new one is built. This leaves one ChromiumWebBrowser in panel_center.
                if (this.panel_center.HasChildren)
                {
                    if (cw != null)
                    {
                        cw.chrome.Dispose();
                    }
                    Control control = null;
                    // When several browser controls are present, only the last one found by this
                    // loop is removed.
                    foreach (Control c in this.panel_center.Controls)
                    {
                        if (c is ChromiumWebBrowser)
                        {
                            control = c;
                        }
                    }
                    if (control != null)
                    {
                        this.panel_center.Controls.Remove(control);
                    }
                }
                string path = Common.Global.getPath(this.pathMain);
                this.cw = new ChromWeb(path, this.panel_center);
                // Ties every loading-state change of the new browser to CfxDocument_Loading, and
                // through it to the progress worker.
                this.cw.getWebBrowser().OnLoadingStateChange += new CfxOnLoadingStateChangeEventHandler(CfxDocument_Loading);

                // ChromeMain receives the form, the browser wrapper and the message objects, and
                // is initialised only after the browser exists.
                this.chromeMain = new ChromeMain(this, this.cw, this.messageService, this.msgInfo);
                this.chromeMain.Init();
            }
            catch (Exception e)
            {
                // Exceptions are logged and not rethrown, so the caller gets no result telling it
                // whether the browser was built.
                logger.Error(e);
            }

            long time2 = ToolUtils.getTime();
        }


        /// <summary>
        /// 加载元数据到ui
        /// </summary>
        public void initAllUserToHtml()
        {
            // Sends the cached all-user string to the page unchanged.
            this.cw.addCSharpToJsEventHandler("cstojs_InitAllUserToHtml", Cache.AllUserInfoStr);
        }

        /// <summary>
        /// 将基本信息交给前段页面进行一个保存
        /// </summary>
        public void initBasicInfoToHtml()
        {
            // Eleven values are passed by position, so adding or reordering one must be matched by
            // the page handler that receives cstojs_InitBasicInfoToHtml.
            this.cw.addCSharpToJsEventHandler("cstojs_InitBasicInfoToHtml",
                this.main_userId,
                ConstOperation.LocalVersion,
                ToolUtils.getServerIp(),
                ConstOperation.ParaTokenValue,
                this.main_userType,
                ConstOperation.YXZWebIndexValue,
                ConstOperation.YXZOperativeServer,
                ConstOperation.OssImageUrl,
                Store.storepath,
                ConstOperation.FILE_INDEX_SWITCH,
                this.main_disturb);
        }

        /// <summary>
        /// 将文件的展开焦点交由ui进行展开
        /// </summary>
        /// <param name="focus_pi_id"></param>
        public void piFocus(string focus_pi_id)
        {
            this.cw.addCSharpToJsEventHandler("cstojs_PiFocus", focus_pi_id);
        }

        /// <summary>
        /// 重设导航上的路径值
        /// </summary>
        /// <param name="proj_name"></param>
        /// <param name="proj_id"></param>
        /// <param name="img_name"></param>
        public void reSetPath(string proj_name, string proj_id, string img_name)
        {
            this.cw.addCSharpToJsEventHandler("cstojs_ReSetPath", proj_name, proj_id, img_name);
        }

        /// <summary>
        /// 显示进度条
        /// </summary>
        private void bw_chrome_load_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            // Only array user states are handled. A string[] with at least two entries sets the
            // step line and the prompt line, for example {"(2/5) ...", ""}. Other array types fail
            // the cast and are logged.
            if (e.UserState is System.Array)
            {
                try
                {
                    string[] message = (string[])e.UserState;
                    if (message.Length >= 2)
                    {
                        this.lb_load_info.Text = message[0];
                        this.lb_load_prompt.Text = message[1];
                    }
                }
                catch (Exception ex)
                {
                    logger.Error(ex);
                }
            }
        }
        /// <summary>
        /// 显示主窗口并隐藏进度窗口
        /// </summary>
        private void bw_chrome_load_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            //隐藏进度条
            this.lb_load_info.Hide();
            // Same teardown as changeProcessWaitStatus with empty text, followed by the page
            // signals and the timer restart.
            this.lb_load_prompt.Hide();
            // Setting Image to null lets the picture box drop the bitmap created in ShowtheWait
            // before it is hidden.
            this.pb_loading.Image = null;
            this.pb_loading.Hide();
            // Copies the window title into a global once loading has finished.
            ConstOperation.RDClientName = this.Text;
            panel_more.BringToFront();

            // Page-side tips are requested only after loading completes, in this order: the disk
            // tip when needed, the service highlight when no online service ad exists, then the
            // load-done signal.
            if (Global.HasMyDiskTip())
            {
                cw.addCSharpToJsEventHandler("cstojs_showMyDiskTip");
            }
            
            if(!Global.IsExistOnlineServiceAd())
                cw.addCSharpToJsEventHandler("cstojs_SetHithLight");//设置客服Hi高亮

            cw.addCSharpToJsEventHandler("cstojs_SetMainIsLoadDone");//客户端已经加载成功


            // The update timer restarts with a new random interval after each load. Next(120000,
            // 300000) gives 120,000 to 299,999 ms, that is 2 minutes to just under 5.
            timer_update.Stop();
            Random rd = new Random();

            this.timer_update.Interval = rd.Next(120000, 300000);
            this.timer_update.Start();
        }
        #endregion

        #region init_page
        public static FrmMain GetInstance()
        {
            // Creates the form on the first call and returns the same instance on later calls.
            if (_instance == null) _instance = new FrmMain();
            return _instance;
        }

        public void initControls()
        {
            this.toolTip1.SetToolTip(this.pb_updown, "传输队列");
            this.toolTip1.SetToolTip(this.pb_audit, "文件审核");
            this.toolTip1.SetToolTip(this.pb_lockwin, "窗口锁定");
            this.toolTip1.SetToolTip(this.pb_more, "通用设置");
            this.toolTip1.SetToolTip(this.pb_refresh, "刷新");
            this.toolTip1.SetToolTip(this.pb_min, "最小化");
            this.toolTip1.SetToolTip(this.pb_max, "最大化");
            this.toolTip1.SetToolTip(this.pb_close, "关闭");
            this.toolTip1.SetToolTip(this.pb_img, "晨光云协作");

            // Double buffering with all painting done in WM_PAINT reduces flicker for the
            // custom-drawn border.
            this.SetStyle(ControlStyles.OptimizedDoubleBuffer | ControlStyles.AllPaintingInWmPaint, true);
            this.UpdateStyles();
            // Needs a window handle; reading Handle creates one if none exists yet. After this
            // call the window receives clipboard-change messages.
            Win32.AddClipboardFormatListener(this.Handle);
            // Each call adds another subscription, so calling initControls twice would run these
            // handlers twice per event.
            frmNotify.onLocation += frmNotify_Click;
            frmNotify.onMouseChange += frmNotify_MouseChange;
            frmNotify.onMessageCountChange += frmNotify_MessageCountChange;
        }

        private void _load_initControls()
        {
            CursorHelper helper = new CursorHelper();
            // Each listed title-bar control gets a hand cursor through CursorHelper, with
            // factorWidth passed along.
            Control[] handControls = { pbApp, pb_elangs, pb_network, pb_updown, pb_audit, pb_lockwin, pb_more, pb_refresh, pb_min, pb_max, pb_close };
            foreach (Control ctl in handControls)
            {
                helper.CursorNew(ctl, Cursors.Hand, factorWidth);
            }
        }

        public void ShowtheWait()
        {
            this.pb_loading.Show();
            // A new Bitmap is loaded from the pathLoading file on every call.
            Bitmap loadingGif = new Bitmap(Global.getPath(pathLoading));
            this.pb_loading.SizeMode = PictureBoxSizeMode.StretchImage;
            this.pb_loading.Image = loadingGif;
            // Reparenting to the form and bringing to front lets the loading image and text cover
            // the browser panel.
            this.pb_loading.Parent = this;
            this.pb_loading.BringToFront();
            // Shows step 1 of 5. Later steps arrive through bw_chrome_load_ProgressChanged, which
            // also sets the prompt line.
            this.lb_load_info.Text = "(1/5) 正在加载缓存数据...";
            this.lb_load_info.Visible = true;
            this.lb_load_prompt.Text = "";
            this.lb_load_prompt.Visible = true;
            this.lb_load_info.Parent = this;
            this.lb_load_info.BringToFront();
        }

        /// <summary>
        /// Adds the minimise-box style to the base window styles each time the handle is created.
        /// </summary>
        protected override CreateParams CreateParams
        {
            get
            {
                CreateParams cp = base.CreateParams;
                cp.Style |= 131072; //set the WS_MINIMIZEBOX style
                return cp;
            }
        }

        /// <summary>
        /// 改变 加载进度窗口的 提示信息
        /// 当 text 为 null或者为空的时候 关闭进度窗口
        /// </summary>
        /// <param name="text"></param>
        public void changeProcessWaitStatus(string text)
        {
            // Null or empty text tears down the loading UI, the same way the load worker's
            // completion does, but sends no page signals and leaves the timer alone.
            if (text == null || text.Length == 0)
            {
                this.lb_load_info.Hide();
                this.lb_load_prompt.Hide();
                this.pb_loading.Image = null;
                this.pb_loading.Hide();
                panel_more.BringToFront();
            }
            else
            {
                this.lb_load_info.Text = text;
            }
        }

        public bool TimeAllowTips(int minute = 15)
        {
            // When the clock check fails, the alert is queued on the UI thread with BeginInvoke,
            // and false is returned before the alert appears.
            if (ToolUtils.TimeAllow(15))
                return true;

            this.BeginInvoke(new Action(() =>
            {
                ExAlert.GetInstance().ShowAlert("计算机时间与服务器时间误差较大，请修改本地时间后重试", this);
            }));
            
            return false;
        }

        public void SetHotKey(bool isOpend)
        {
            try
            {
                // Passing false only unregisters hotkey id 100 and returns.
                if (!isOpend)
                {
                    HotKey.UnregisterHotKey(this.Handle, 100);
                    return;
                }

                // Registration needs the per-user login config file. If the file is missing, no
                // hotkey is registered.
                var configPath = ToolUtils.getLoginConfigPath(ConstOperation.User_Id);
                bool isExit = Doc.existPath(configPath);
                if (!isExit) return;
                string json = SysConfig.ReadValue(configPath, "System", "Config");
                JObject jo = ToolUtils.getJsonObj(json);
                string canscreen = jo["canscreen"] == null ? "" : jo["canscreen"].ToString();
                // canscreen equal to "false" in any letter case turns the screenshot hotkey off.
                if (canscreen.ToLower().Equals("false"))
                {
                    return;
                }
                string screenshot = jo["screenshot"] == null ? "" : jo["screenshot"].ToString();
                // Default key when the config has no screenshot value.
                Keys key = Keys.D1;
              
                if (!string.IsNullOrEmpty(screenshot))
                {
                    // The first character's code is cast to Keys. For example, "A" (65) gives
                    // Keys.A and "1" (49) gives Keys.D1.
                    key = (Keys)Enum.ToObject(typeof(Keys), (ushort)screenshot.ToCharArray()[0]);
                }
                // Registered under id 100 with Ctrl+Shift, the same id that SetHotKey(false)
                // unregisters.
                HotKey.RegisterHotKey(this.Handle, 100, HotKey.KeyModifiers.Ctrl | HotKey.KeyModifiers.Shift, key);
            }
            catch (Exception ex)
            {
                // Only the exception message is logged; the stack trace is dropped.
                logger.Error(ex.Message);
            }
        }
        #endregion

        private bool IsArtFrame(Chromium.CfxBrowser browseer)
        {
            bool isArt = false;
            // Case-insensitive substring match on every frame name. One matching frame is enough
            // to mark the browser as a dialog frame, which CfxDocument_Loading then ignores.
            List<string> list = browseer.GetFrameNames();
            foreach (string frameName in list)
            {
                if (frameName != null && ((frameName.ToLower().IndexOf("openartdialog") >= 0 || frameName.ToLower().IndexOf("framepath") >= 0) || frameName.ToLower().IndexOf("openbeinvited") >= 0))
                {
                    return true;
                }
            }
            return isArt;
        }

        #region  窗体事件
        private void FrmMain_Resize(object sender, EventArgs e)
        {
            // Keeps the update window in step with the main window: hidden when minimised,
            // activated when restored, and repositioned on every resize, including maximise.
            if (this.WindowState == FormWindowState.Minimized)
            {
                FrmUpdate.HideForm();
            }
            else if (this.WindowState == FormWindowState.Normal)
            {
                FrmUpdate.ActivateForm();
            }
            FrmUpdate.ChangeLocation();
        }

        private bool IsOpenForm(string formName)
        {
            // Only forms in the TorreLor.Client.Forms namespace of this assembly can be found.
            // An unknown name returns false, so the action still runs.
            string path = "TorreLor.Client.Forms." + formName;
            Type type = Type.GetType(path);
            if (type == null)
                return false;

            // Application.OpenForms finds forms by their Name property, which is compared here
            // with the class name.
            Form form = Application.OpenForms[type.Name];
            if (form != null)
            {
                // An already open form is raised, and true makes ActionForm skip the action.
                form.BringToFront();
                return true;
            }
            else
                return false;
        }
        /*
        * @对某个form进行操作时必须使用此方法进行调用
        */
        public void ActionForm(Action action, string name, bool issyn = true)
        { 
            // With issyn true the action is queued on the UI thread with BeginInvoke and runs
            // after the current handler returns. With false it runs at once on the calling thread.
            if (this.IsOpenForm(name)) return;

            if (issyn)
            {
                this.BeginInvoke(action);
            }
            else action.Invoke();
        }
        public void ActionDialog(Action action, string title, bool issyn = true)
        {
            // FindWindow with a null class matches any top-level window with exactly this title. A
            // non-zero handle means the dialog is already open, so the action is dropped.
            int fwin = Win32.FindWindow(null, title);
            if (fwin != 0) return;
            if (issyn)
            {
                this.BeginInvoke(action);
            }
            else action.Invoke();
        }
        #endregion

        #region 文件浏览区域
        private void panel_center_Paint(object sender, PaintEventArgs e)
        {
        }
        #endregion

        #region 窗体事件
        private void FrmMain_Paint(object sender, PaintEventArgs e)
        {
            // Besides drawing the border, every paint copies the current size and position onto
            // the singleton. Dragging updates the same fields.
            BaseDraw.drawBorder(e, this.ClientRectangle, ConstOperation.borderColor);
            GetInstance().main_width = this.Width; ;
            GetInstance().main_height = this.Height;
            GetInstance().main_x = this.Location.X;
            GetInstance().main_y = this.Location.Y;
        }

        private void panelMenu_Paint(object sender, PaintEventArgs e)
        {
            BaseDraw.drawBorder(e, panel_more.ClientRectangle, Color.Silver);
        }

        private void menu_Click(object sender, EventArgs e)
        {
            // Shared by the menu labels. The lowercased Tag picks the action, and an unknown tag
            // does nothing.
            Label lbl = (Label)sender;
            if (lbl == null || lbl.Tag == null) return;
            // hideAllNoRight runs before dispatch; a false result ignores the click.
            if (!hideAllNoRight(e)) { return; }
            string tag = lbl.Tag.ToString().ToLower();
            switch (tag)
            {
                case "systemsetting":
                    SystemSetting();
                    break;

                case "changepassword":
                    ChangePassword();
                    break;

                case "about":
                    About();
                    break;

                case "systemhelp":
                    SystemHelp();
                    break;
                case "feedback":
                    Feedback();
                    break;

                case "checkout":
                    CheckOut();
                    break;

                case "exit":
                    Exit();
                    break;

                    
                default:
                    break;
            }
        }

        private void menu_MouseMove(object sender, MouseEventArgs e)
        {
            Label lbl = (Label)sender;
            // c1 is the hover colour, and leaving the label resets it to transparent.
            lbl.BackColor = c1;
        }

        private void menu_MouseLeave(object sender, EventArgs e)
        {
            Label lbl = (Label)sender;
            lbl.BackColor = Color.Transparent;
        }
        #endregion

        #region 菜单点击事件
        private void SystemSetting()
        {
            FrmSystemSet fm = new FrmSystemSet();
            // The login name is set before the dialog is shown modally.
            fm.username = this.main_loginName;
            fm.ShowDialog();
        }

        private void ChangePassword()
        {
            FrmChangePassWord fm = new FrmChangePassWord();
            fm.ShowDialog();
        }

        private void About()
        {
            FrmAbout fm = new FrmAbout();
            fm.ShowDialog();
        }
        private void SystemHelp()
        {
            try
            {
                // Records the help click on the page before the help page opens.
                cw.addCSharpToJsEventHandler("cstojs_AddMonDatas", "helpclick");
                
                // The help address is built from the web index value plus the user id and token as
                // query parameters, and opened through OnlineBrowser.
                string url = ConstOperation.YXZWebIndexValue + "/web/helpProblem?login_user=" + ConstOperation.User_Id + 
                    "&token_id=" + ConstOperation.ParaTokenValue + "&isPoint=false";
                OnlineBrowser web = new OnlineBrowser();
                web.StartBroswerOne(url);
            }
            catch (Exception) { }
        }

        private void Feedback()
        {
            try
            {
                // Feedback is handled entirely by the page. Errors are swallowed.
                cw.addCSharpToJsEventHandler("cstojs_AddFeedback");
            }
            catch (Exception) { }
        }

        private void CheckOut()
        {
            //检查编辑文件和保存文件数目
            if (FilePreview.ModifyFileLifeDic.Count > 0)
            {
                // Asks only when ModifyFileLifeDic has entries. Declining returns before any
                // cleanup.
                if (FrmAlert.ShowConfirm("有正在编辑或正在保存中的文件，是否继续注销？"))
                {
                }
                else
                {
                    return;
                }
            }
            // 如果有正在下载或者上传中的文件 直接提示用户正在传输中的文件 继续此操作会导致文件下载被中断
            FrmNewTransForm ff = FrmNewTransForm.GetInstance_Trans();
            if (ff != null) {
                if (ff.isDoingWork()) {
                    if (FrmAlert.ShowConfirm("有正在传输的文件，是否继续退出么？")) { } else { return; }
                }
                else { }
            }
           
            // Unlike Exit, the result of the temp cleanup is not checked here, and child_logout
            // runs regardless.
            ClearTempFile.clear(false);
            child_logout();
        }

        private void Exit()
        {
            // 如果有正在下载或者上传中的文件 直接提示用户正在传输中的文件 继续此操作会导致文件下载被中断
            FrmNewTransForm ff = FrmNewTransForm.GetInstance_Trans();
            // Same transfer confirmation as CheckOut. There is no check for files being edited
            // here.
            if (ff != null)
            {
                if (ff.isDoingWork())
                {
                    if (FrmAlert.ShowConfirm("有正在传输的文件，是否继续退出么？")) { } else { return; }
                }
                else { }
            }
            // The application exits only if the temp cleanup reports success. Otherwise the user
            // is told a file is in use, and the window stays open.
            bool isClear = ClearTempFile.clear(false);
            if (!isClear)
            {
                ExAlert.GetInstance().ShowAlert("文件被占用,请关闭！",this);
            }
            else
                ExitSystem();
        }

        public void relogin()
        {
            // Goes through the same confirmations and restart as the menu's logout entry.
            CheckOut();
        }

        public void child_logout()
        {
            try
            {
                // Sends a staff status change for the user. A failure is logged and does not stop
                // the logout.
                Personal.changeProdStaffStatus(main_userId, "2", "on");
                this.icon_tuopan.Visible = false;
            }
            catch (Exception e) { logger.Error(e); }

            // The auto-login setting for this user is changed before the restart.
            ToolUtils.changeAutoLogin(main_userId);
            try
            {
                this.icon_tuopan.Visible = false;
                // Saves the window size and position, clears the session, then starts a new client
                // process with the Restart argument. This method does not close the current
                // process.
                ToolUtils.saveWinInfo(this.Width, this.Height, this.Top, this.Left, main_loginName);
                ToolUtils.clearSessionInfo(main_userId);
                string arg = "Restart";
                Process.Start("\"Rd_Cloud.exe\"", arg);
            }
            catch (Exception e) { logger.Error(e); }
        }
        /// <summary>
        /// 新消息机器人点击方法
        /// </summary>
        public void consult()
        {
            // The address is opened on a separate thread, so a slow Process.Start does not block
            // the caller. Any error there is dropped.
            System.Threading.Thread t = new System.Threading.Thread(new System.Threading.ThreadStart(() =>
            {
                try
                {
                    // A null or empty address is replaced by a default and stored back into the
                    // global, so later calls reuse it.
                    if (ConstOperation.Faqrobot_Url == null || !(ConstOperation.Faqrobot_Url.Length > 0))
                    {
                        ConstOperation.Faqrobot_Url = "http://v3.faqrobot.org/robot/chat1.html?sysNum=YOUR_SYS_NUM";
                    }
                    Process.Start(ConstOperation.Faqrobot_Url);
                }
                catch (Exception)
                {
                }
            }));
            t.Start();
        }
        /// <summary>
        /// 打开跳转续费界面
        /// </summary>
        public void skipToRenewUrl()
        { 
           
        }
        #endregion


        public void ChangeFileInfoSize(bool hasChatBox)
        {
            // hasChatBox is stored and the drop panel width recomputed: the form width minus 600
            // with the chat box, minus 250 without. For a 1400-pixel form that gives 800 or 1150.
            // The panel is then hidden.
            this.hasChatBox = hasChatBox;
            if (hasChatBox)
            {
                this.panel_drop.Width = this.Width - 600;
            }
            else
            {
                this.panel_drop.Width = this.Width - 250;
            }
            this.panel_drop.Visible = false;
        }

        /// <summary>
        /// 上传提示窗体
        /// </summary>
        public void DropFiles_()
        {
            // Shows the drop overlay on top. Leaving it or dropping on it hides it again.
            this.panel_drop.Visible = true;
            this.panel_drop.BringToFront();
        }
        private void panel_drop_DragEnter(object sender, DragEventArgs e)
        {
            // Copy is offered only for file drops. DropFiles is overwritten on every DragEnter,
            // even by a drag that carries no files.
            if (e.Data.GetDataPresent(DataFormats.FileDrop)) e.Effect = DragDropEffects.Copy;
            else e.Effect = DragDropEffects.None;
            DropFiles = e.Data.GetData(DataFormats.FileDrop, false) as string[];
        }

        private void panel_drop_DragDrop(object sender, DragEventArgs e)
        {
            // The message to the page carries no paths; they stay in DropFiles from DragEnter.
            this.panel_drop.Visible = false;
            this.cw.addCSharpToJsEventHandler("cstojs_UpDropDoc");
        }

        private void panel_drop_DragLeave(object sender, EventArgs e)
        {
            this.panel_drop.Visible = false;
        }

        private void panel_drop_DragOver(object sender, DragEventArgs e)
        {
        }

        public void HideMore() {
            this.panel_more.Hide();
        }

        private void bw_memory_clear_DoWork(object sender, DoWorkEventArgs e)
        {
            // Endless loop: it sleeps one hour (3,600,000 ms) and then calls ClearMemory, ignoring
            // any error. The worker never completes, so it stays busy and its completion handler
            // never runs.
            while (true)
            {
                int sleep = 3600000;
                Thread.Sleep(sleep);
                try
                {
                    ToolUtils.ClearMemory();
                }
                catch (Exception) { }
            }
        }

        private void bw_memory_clear_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {

        }

        private void bw_memory_clear_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {

        }

        /// <summary>
        /// 定时检测更新
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void timer_update_Tick(object sender, EventArgs e)
        {
            // A Windows Forms timer ticks on the UI thread, so the update check and automatic temp
            // cleanup run there.
            ToolUtils.checkupdate(this);
            ClearTempFile.AutoClear();
        }

        #region 隐藏与显示
        private void mainform_MouseDown(object sender, MouseEventArgs e)
        {
            // A left-button press starts a drag and stores the press point within the control that
            // raised the event.
            if (e.Button == MouseButtons.Left)
            {
                canMove = true;
                mouseOffset.X = e.X;
                mouseOffset.Y = e.Y;
            }
        }

        private void mainform_MouseUp(object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Left)
            {
                canMove = false;
            }
        }

        private void mainform_MouseMove(object sender, MouseEventArgs e)
        {
            if (canMove)
            {
                // New position equals the screen mouse position minus the stored offset. For
                // example, pressing at (20,10) and moving the mouse to (500,300) puts the form at
                // (480,290). This works while the event's control sits at the form's origin.
                this.Top = Control.MousePosition.Y - mouseOffset.Y;
                this.Left = Control.MousePosition.X - mouseOffset.X;
                // oldWinPoint and the singleton's geometry fields are refreshed on every move
                // step.
                this.oldWinPoint = this.Location;
                GetInstance().main_width = this.Width;
                GetInstance().main_height = this.Height;
                GetInstance().main_x = this.Location.X;
                GetInstance().main_y = this.Location.Y;
            }
        }
        #endregion

        #region 窗口事件
        private void pb_close_MouseMove(object sender, MouseEventArgs e)
        {
            // Title-bar buttons swap among normal, hover and down images in the hover, normal and
            // down image folders as the mouse moves over, presses or leaves them.
            pb_close.ImageLocation = ".\\image\\hover\\hover_close.png";
        }
        private void pb_close_MouseDown(object sender, MouseEventArgs e)
        {
            pb_close.ImageLocation = ".\\image\\down\\down_close.png";
        }
        private void pb_close_MouseLeave(object sender, EventArgs e)
        {
            pb_close.ImageLocation = ".\\image\\normal\\normal_close.png";
        }
        private void pb_max_MouseMove(object sender, MouseEventArgs e)
        {
            // isMax selects the restore ("reback") images instead of the maximise ones, for hover,
            // leave and press alike.
            if (!isMax)
            {
                pb_max.ImageLocation = ".\\image\\hover\\hover_max.png";
            }
            else
            {
                pb_max.ImageLocation = ".\\image\\hover\\hover_reback.png";
            }
        }
        private void pb_max_MouseLeave(object sender, EventArgs e)
        {
            if (!isMax)
            {
                pb_max.ImageLocation = ".\\image\\normal\\normal_max.png";
            }
            else
            {
                pb_max.ImageLocation = ".\\image\\normal\\normal_reback.png";
            }
        }

        private void pb_max_MouseDown(object sender, MouseEventArgs e)
        {
            if (!isMax)
            {
                pb_max.ImageLocation = ".\\image\\down\\down_max.png";
            }
            else
            {
                pb_max.ImageLocation = ".\\image\\down\\down_reback.png";
            }
        }
        private void pb_min_MouseDown(object sender, MouseEventArgs e)
        {
            pb_min.ImageLocation = ".\\image\\down\\down_min.png";
        }

        private void pb_min_MouseMove(object sender, MouseEventArgs e)
        {
            pb_min.ImageLocation = ".\\image\\hover\\hover_min.png";
        }

        private void pb_min_MouseLeave(object sender, EventArgs e)
        {
            pb_min.ImageLocation = ".\\image\\normal\\normal_min.png";
        }

        private void pb_more_MouseMove(object sender, MouseEventArgs e)
        {
            pb_more.ImageLocation = ".\\image\\hover\\hover_more.png";
        }

        private void pb_more_MouseLeave(object sender, EventArgs e)
        {
            pb_more.ImageLocation = ".\\image\\normal\\normal_more.png";
        }

        private void pb_more_MouseDown(object sender, MouseEventArgs e)
        {
            pb_more.ImageLocation = ".\\image\\down\\down_more.png";
        }
        /// <summary>
        /// The lock button only has hover and leave images handled here; it has no pressed image.
        /// </summary>
        private void pb_lockwin_MouseMove(object sender, MouseEventArgs e)
        {
            pb_lockwin.ImageLocation = ".\\image\\hover\\hover_lockwin.png";
        }

        private void pb_lockwin_MouseLeave(object sender, EventArgs e)
        {
            pb_lockwin.ImageLocation = ".\\image\\normal\\normal_lockwin.png";
        }
        #endregion
    }
}
