/*
 * Handles the main window's title-bar buttons, raw window messages, tray icon and network
 * indicator, and loads the signed-in user's profile and a project's member list for the embedded
 * page. Window geometry is shared through winwidth, winheight and isMax: loadSelfConfig seeds them
 * from saved settings and pb_max_Click toggles between them and the screen's working area. Results
 * for the page are pushed through cw.addCSharpToJsEventHandler under cstojs_ event names. Work
 * that calls the server or database runs in a background task or through MainExec, and control
 * updates are marshalled back with BeginInvoke. Member deletion changes the server first and then
 * mirrors the change into the local PersonalDB.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Linq;
using System.Net.NetworkInformation;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using TorreLor.Client.Common;
using TorreLor.Client.Forms;
using TorreLor.Client.Module;
using TorreLor.Client.Module.project;
using TorreLor.Client.Module.Popup;
using TorreLor.Client.Properties;
using TorreLor.Client.UC;
using TorreLor.Client.Util;
using TorreLor.Dapper;
using TorreLor.Message;
using TorreLor.Model;
using TorreLor.Utils;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using TorreLor.Client.model.project;
using TorreLor.Client.model.fileperms;

namespace TorreLor.Client
{
    /// <summary>
    /// 主窗口
    /// </summary>
    public partial class FrmMain : Form
    {
        /// <summary>
        /// When set, getAndShowUserInfo and initJsUserInfo use this object as the profile and skip
        /// both the local user_info lookup and the server request.
        /// </summary>
        public User_info PersonalInfo { get; set; }

        #region 样式

        #region 最大化
        private void pb_max_Click(object sender, EventArgs e)
        {
            // Any temporary search popup in the page is closed before the window changes size.
            cw.addCSharpToJsEventHandler("cstojs_CloseTempSearchWin", new object[] { "" });
            // The toggle goes ahead only when hideAllNoRight accepts the event; otherwise the
            // window keeps its current size.
            if (!hideAllNoRight(e))
            {
                return;
            }
            if (!isMax)
            {
                pb_max.ImageLocation = @".\image\hover\hover_reback.png";
                toolTip1.SetToolTip(this.pb_max, "还原");

                // The current size is saved before maximizing so the restore branch can put it
                // back; loadSelfConfig also seeds these two fields from stored settings.
                winheight = this.Height;
                winwidth = this.Width;
                isMax = true;
                // Maximizing is done by hand: the form moves to the origin and takes the primary
                // screen's working area, which leaves the taskbar visible, so isMax rather than
                // WindowState tracks this state.
                Location = new System.Drawing.Point(0, 0);
                this.Width = Screen.PrimaryScreen.WorkingArea.Width;
                this.Height = Screen.PrimaryScreen.WorkingArea.Height;

            }
            else
            {
                pb_max.ImageLocation = @".\image\hover\hover_max.png";
                toolTip1.SetToolTip(this.pb_max, "最大化");
                isMax = false;
                // Restoring uses oldWinPoint for the position and the size saved by the maximize
                // branch or by loadSelfConfig.
                Location = oldWinPoint;
                this.Width = winwidth;
                this.Height = winheight;


            }

        }
        #endregion
        #endregion

        #region 检查网络状态

        /// <summary>
        /// 检查网络状态，3秒检查一次
        /// </summary>
        public void runCheckNetWork()
        {
            // Starts an endless background loop that pings CheckNetWork.FIELANGSHENCOM every three
            // seconds; nothing here stops it, so it should be started once.
            Task.Factory.StartNew(() =>
            {
                while (true)
                {
                    Thread.Sleep(3000);
                    try
                    {
                        PingReply pr = CheckNetWork.PingNet(CheckNetWork.FIELANGSHENCOM);
                        // The reply is handled on the UI thread because it changes controls;
                        // exceptions from the ping or from BeginInvoke are caught by the outer
                        // handler, so the loop keeps running.
                        this.BeginInvoke(new Action(() =>
                        {
                            // A timed-out ping is treated like a success, so only a null reply or
                            // another failure status counts as offline.
                            if (pr != null && ((pr.Status == IPStatus.Success) || (IPStatus.TimedOut == pr.Status)))
                            {
                                // current_status holds the last state reported; the page event and
                                // tray balloon fire only on a change. For example, going from
                                // offline to online sends cstojs_netToggle with 0 once, and later
                                // good pings only refresh the signal icon.
                                if (!current_status)
                                {
                                    current_status = true;
                                    CheckNetWork.current_status = current_status;
                                    cw.addCSharpToJsEventHandler("cstojs_netToggle", new object[] { "0" });
                                    this.icon_tuopan.ShowBalloonTip(3000, "星桥云协作", "网络已连接", ToolTipIcon.Info);
                                }
                                // Round-trip time in milliseconds picks one of four signal levels:
                                // up to 10, 11 to 50, 51 to 200, and above 200. For example, an
                                // rtt of 30 shows net3.
                                long rtt = pr.RoundtripTime;
                                try
                                {
                                    if (rtt <= 10)
                                    {
                                        this.toolTip1.SetToolTip(this.pb_network, "网络流畅");
                                        this.pb_network.Image = Resources.net4;
                                    }
                                    else if (rtt > 10 && rtt <= 50)
                                    {
                                        this.toolTip1.SetToolTip(this.pb_network, "网络良好");
                                        this.pb_network.Image = Resources.net3;
                                    }
                                    else if (rtt > 50 && rtt <= 200)
                                    {
                                        this.toolTip1.SetToolTip(this.pb_network, "网络一般");
                                        this.pb_network.Image = Resources.net2;
                                    }
                                    else if (rtt > 200)
                                    {
                                        this.toolTip1.SetToolTip(this.pb_network, "网络较差");
                                        this.pb_network.Image = Resources.net1;
                                    }
                                }

                                catch (Exception e)
                                {

                                }
                            }
                            else
                            {
                                // Going offline is reported only when the previous state was
                                // online: it sends cstojs_netToggle with 1, replaces the icon with
                                // NetBroken and shows a tray balloon.
                                if (current_status)
                                {
                                    current_status = false;
                                    CheckNetWork.current_status = current_status;
                                    this.toolTip1.SetToolTip(this.pb_network, "网络已断开，请检查网络连接");
                                    this.pb_network.Image = Resources.NetBroken;
                                    cw.addCSharpToJsEventHandler("cstojs_netToggle", new object[] { "1" });
                                    this.icon_tuopan.ShowBalloonTip(3000, "星桥云协作", "网络已断开", ToolTipIcon.Info);
                                }
                            }
                        }));
                    }
                    catch (Exception e)
                    {
                    }
                }
            });
        }
        #endregion
        private void Main_FormClosing(object sender, FormClosingEventArgs e)
        {
            // Closing is cancelled and routed to pb_close_Click, so every FormClosing, such as one
            // from Alt+F4 or the taskbar, gets the same handling as the close button.
            e.Cancel = true;
            pb_close_Click(null, null);
        }
        private void notifyIcon1_DoubleClick(object sender, EventArgs e)
        {
            // Double-clicking the tray icon is ignored when hideAllNoRight rejects the event.
            if (!hideAllNoRight(e))
            {
                return;
            }

            notifyIconClick();

        }
        private void notifyIconClick()
        {
            // While the privacy lock is on, a tray click shows the unlock dialog instead of the
            // main window. unLockIsOpen stops a second dialog from opening while the flag is set.
            if (islock)//是否显示了隐私锁
            {
                if (!unLockIsOpen)
                {


                    unLockIsOpen = true;
                    // The shared dialog ul gets the current user's id and login name before it is
                    // shown modally above other windows.
                    ul.user_id = main_userId;
                    ul.username = main_loginName;
                    ul.TopMost = true;
                    ul.ShowDialog();



                }
            }
            else
            {
                // Without the lock the form is shown, restored from minimized and brought to the
                // front; Show alone would not undo a minimized WindowState.
                this.Show();
                WindowState = System.Windows.Forms.FormWindowState.Normal;
                Activate();
            }
        }
        /// <summary>
        /// 点击最小化方法
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void pb_min_Click(object sender, EventArgs e)
        {
            // The page's temporary search popup is closed first, and then hideAllNoRight is
            // honoured as with the other title-bar buttons.
            cw.addCSharpToJsEventHandler("cstojs_CloseTempSearchWin", new object[] { "" });
            if (!hideAllNoRight(e))
            {
                return;
            }
            try
            {
                // The per-user login config decides how minimize behaves. When that file does not
                // exist, the click neither hides nor minimizes the window.
                string tempPath = ToolUtils.getLoginConfigPath(ConstOperation.User_Id);
                bool exist = Doc.existPath(tempPath);
                if (exist)//用户文件目录下存在登录配置文件
                {
                    string jsonValue = SysConfig.ReadValue(tempPath, "System", "Config");
                    JObject job = ToolUtils.getJsonObj(jsonValue);
                    // A missing mincloselock key becomes an empty string and takes the plain
                    // minimize branch; only the exact text true turns on hide-and-lock.
                    string mincloselock = job["mincloselock"] == null ? "" : job["mincloselock"].ToString();


                    if (mincloselock.Equals("true"))
                    {
                        //最小化时直接关闭显示锁
                        islock = true;

                        // The transfer window from FrmNewTransForm is hidden as well, so no window
                        // stays visible while locked; the next tray click then goes through
                        // notifyIconClick's unlock path.
                        FrmNewTransForm trans1 = FrmNewTransForm.GetInstance_Trans();
                        if (trans1 != null)
                        {
                            trans1.Hide();
                        }
                        this.Hide();


                    }
                    else
                    {
                        WindowState = FormWindowState.Minimized;
                    }
                }
            }
            catch (Exception et)
            {
                // Errors in reading or parsing the config are logged, and the window stays as it
                // was.
                logger.Error(et);
            }
        }
        //监听主窗体消息--重写 wndProc 函数
        protected override void WndProc(ref System.Windows.Forms.Message m)
        {
            // WM_COPYDATA carries a string from another process. A payload starting with
            // DmsKeys.show_shell shows this window through tsm_show_click; any other payload is
            // only passed on to the base handler.
            if (m.Msg == Win32Helper.WM_COPYDATA)
            {
                Win32Helper.CopyDataStruct cds = (Win32Helper.CopyDataStruct)m.GetLParam(typeof(Win32Helper.CopyDataStruct));
                string param = cds.lpData.ToString();
                if (param.StartsWith(DmsKeys.show_shell.ToString()))
                {
                    tsm_show_click(null, null);
                }
                base.WndProc(ref m);
            }
            else
            {
                switch (m.Msg)
                {
                    // 0x84 is WM_NCHITTEST. RenderHelper.WmNcHitTest answers it for the form using
                    // isMax, and the message is not passed to the base handler.
                    case 0x84:
                        TorreLor.Client.Common.RenderHelper.WmNcHitTest(ref m, (Form)this, isMax);
                        break;
                    // A left-button press in the client area is rewritten as a non-client press on
                    // the caption, so dragging anywhere on the form moves the window.
                    case 0x201://WM_LBUTTONDOWN
                        m.Msg = 0xA1;//WM_NCLBUTTONDOWN
                        m.LParam = IntPtr.Zero;
                        m.WParam = new IntPtr(2);//HTCAPTION
                        base.WndProc(ref m);
                        break;
                    case Win32Helper.WM_HOTKEY://监听快捷键
                        // Hotkeys are told apart by the id in WParam, and only id 100 is acted on;
                        // no WM_HOTKEY reaches the base handler.
                        switch (m.WParam.ToInt32())
                        {
                            case 100:
                                // isCutImage blocks a second capture while one is running, so a
                                // repeated hotkey during that time is dropped.
                                if (isCutImage)
                                    return;


                                isCutImage = true;

                                string error = string.Empty;
                                // getImage runs synchronously on the UI thread, and its result is
                                // passed to the page's openPaint function from a background task.
                                var result = getImage(string.Empty, out error);
                                Task.Factory.StartNew(() =>
                                {

                                    #region cef版本
                                    cw.ExecuteScriptAsync("openPaint", "openPaint(\"" + result + "\")");
                                    #endregion

                                    Task.Factory.StartNew(() =>
                           {
                               Thread.Sleep(200);
                               isCutImage = false;
                           });

                                });
                                isCutImage = false;
                                break;


                        }
                        break;
                    default:
                        base.WndProc(ref m);
                        break;

                }
            }
        }
        /// <summary>
        /// 主要处理来自Windows的消息
        /// </summary>
        /// <param name="m">Windows消息</param>
        protected override void DefWndProc(ref System.Windows.Forms.Message m)
        {
            // Only WM_CLIPBOARDUPDATE is handled here; it tells the page whether the clipboard now
            // holds a list of files.
            switch (m.Msg)
            {
                case Win32Helper.WM_CLIPBOARDUPDATE:
                    object objectData = Clipboard.GetData(DataFormats.FileDrop);
                    //判断是否文件
                    if (objectData == null)
                    {
                        // Any clipboard content that is not a file drop list reports none to the
                        // page.
                        this.cw.addCSharpToJsEventHandler("cstojs_chageCopyType", new object[] { "none" });

                    }
                    else
                    {
                        // The early returns here skip both the page notification and
                        // base.DefWndProc for this message.
                        if (!(objectData is String[]))
                            return;

                        //无文件的情况也认为是空！！！文件的数量必须大于0
                        CopyFiles = (String[])objectData;
                        // CopyFiles has already been replaced at this point, so an empty list
                        // still overwrites the previous one, but the page is told nothing and
                        // keeps its last copy type.
                        if (CopyFiles.Length == 0)
                            return;
                        // A non-empty list of paths reports outer to the page.
                        this.cw.addCSharpToJsEventHandler("cstojs_chageCopyType", new object[] { "outer" });

                    }

                    break;
                default:
                    base.DefWndProc(ref m);
                    break;
            }
        }

        #region 加载用户信息
        /// <summary>
        /// 加载人员登录的信息
        /// </summary>
        public void loadSelfConfig()
        {
            // SetClassLong is applied first, so it runs even when the saved settings cannot be
            // read.
            TorreLor.Client.Common.RenderHelper.SetClassLong(this);
            try
            {

                // Saved window geometry is stored as JSON per user. The keys winwidth, winheight,
                // wintop and winleft must all parse as integers, or the catch below falls back to
                // maximizing.
                string jsonValue = ToolUtils.getWinInfo(main_userId);
                if (jsonValue != null && jsonValue.Length > 0)
                {
                    try
                    {
                        JObject job = ToolUtils.getJsonObj(jsonValue);
                        this.Width = int.Parse(job["winwidth"].ToString());
                        winwidth = this.Width;
                        this.Height = int.Parse(job["winheight"].ToString());
                        winheight = this.Height;
                        // Offsets of zero or below are clamped to the screen edge; for example, a
                        // saved wintop of -8 becomes 0. Width and height are applied without a
                        // range check.
                        int t = int.Parse(job["wintop"].ToString());
                        if (t <= 0)
                        {
                            t = 0;
                        }
                        this.Top = t;
                        int l = int.Parse(job["winleft"].ToString());
                        if (l <= 0)
                        {
                            l = 0;
                        }
                        this.Left = l;
                    }
                    catch (Exception e)
                    {
                        // isMax is forced to false so that the following pb_max_Click takes its
                        // maximize branch. Any width or height already applied before the failing
                        // key stays in winwidth or winheight for a later restore.
                        isMax = false;
                        toolTip1.SetToolTip(this.pb_max, "还原");
                        pb_max_Click(null, null);


                    }



                }
                else
                {

                    // With no saved settings the window also opens maximized, by the same
                    // false-then-toggle step.
                    isMax = false;
                    pb_max_Click(null, null);
                }


            }
            catch (Exception e)
            {
            }
        }
        /// <summary>
        /// 获取当前用户信息并显示在界面上 后面的逻辑用到这里的状态判断 故放在搜索内容
        /// </summary>
        private void getAndShowUserInfo()
        {
            try
            {
                // userInfo and mapResult are filled by the first delegate passed to
                // MainExec.Process and read by the second.
                User_info userInfo = null;
                string mapResult = "";
                MainExec mainExec = new MainExec();
                mainExec.Process(() =>
                {

                    // The local user_info table is tried before the server; the server's
                    // getUserInfo is called only when no local row exists.
                    if (PersonalInfo != null)//离线模式
                    {
                        userInfo = PersonalInfo;
                    }
                    else
                    {


                        string[,] paraMap = { { "user_id", main_userId } };

                        userInfo = getUserInfoById(main_userId);

                        if (userInfo == null)
                            mapResult = ServerOperation.doingMethod("UserModel", "getUserInfo", paraMap);
                    }
                }, () =>
                {
                    string name = "";
                    string user_img = "";
                    string sex = "";
                    if (userInfo != null)
                    {
                        name = userInfo.Name;
                        user_img = userInfo.User_img;
                        sex = userInfo.Sex;
                    }
                    else
                    {
                        // On the server fallback, fields are read from datas only when the status
                        // is S200; otherwise they stay empty.
                        string status = ToolUtils.getJson(mapResult, ConstOperation.KeyOfStatus);

                        if (ServerResultStatus.S200.Equals(status))
                        {
                            string datas = ToolUtils.getJson(mapResult, ConstOperation.KeyOfDatas);
                            name = ToolUtils.getJson(datas, "name");
                            user_img = ToolUtils.getJson(datas, "user_img");
                            sex = ToolUtils.getJson(datas, "sex");

                        }
                    }

                    //获取人员类型（自定义、内部员工）、状态（繁忙、空闲）
                    String custom = Personal.CheckUserIsCustom(main_userId, main_pi_id);
                    // CheckUserIsCustom returns JSON whose isOk and status fields drive the staff
                    // handling, and isOk is compared with true ignoring case.
                    String isOk = ToolUtils.getJson(custom, "isOk");
                    if (isOk.ToLower().Equals("true"))
                    {
                        //请求成功
                        String status = ToolUtils.getJson(custom, "status");

                        // A successful check marks the user with the fixed type eldetoStaff. A
                        // status of 1 is treated as busy and any other value as free.
                        this.main_userType = "eldetoStaff";//人员类型



                        //判断状态
                        string statusO = "free";
                        Bitmap statusIcon = Resources.free_nomal;
                        if (status.Equals("1"))
                        {
                            //忙碌
                            statusIcon = Resources.busy_nomal;
                            statusO = "busy";
                        }
                        // The status from the server is sent back through changeProdStaffStatus
                        // together with the value on.
                        Personal.changeProdStaffStatus(main_userId, status, "on");
                    }

                });
            }
            catch (Exception e) { logger.Error(e); }

        }
        /// <summary>
        /// 主界面加载好之后，获取用户个人信息到Javascript
        /// </summary>
        public void initJsUserInfo()
        {
            try
            {
                // Gathers the profile, staff status and do-not-disturb setting and sends them to
                // the page as one cstojs_InitUserInfo event.
                User_info userInfo = null;
                String mapResult = "";
                User_disturb userdisturb = null;
                MainExec mainExec = new MainExec();

                // The first delegate loads the profile (PersonalInfo, then the local table, then
                // the server) and the local do-not-disturb row; the second builds the values for
                // the page.
                mainExec.Process(() =>
                {
                    if (PersonalInfo != null)
                    {
                        userInfo = PersonalInfo;//离线模式
                    }
                    else
                    {

                        string[,] paraMap = { { "user_id", main_userId } };

                        userInfo = getUserInfoById(main_userId);

                        if (userInfo == null)
                            mapResult = ServerOperation.doingMethod("UserModel", "getUserInfo", paraMap);

                    }
                    //免打扰客户端优化
                    userdisturb = getUserDisturb(main_userId);


                }, () =>
                {
                    string name = "";
                    string user_img = "";
                    string sex = "";
                    string userType = "";
                    string status = "";



                    if (userInfo != null)
                    {
                        name = userInfo.Name;
                        user_img = userInfo.User_img;
                        sex = userInfo.Sex;

                    }
                    else
                    {
                        // The server response is used only when no profile was found locally and
                        // its status is S200.
                        string mapStatus = ToolUtils.getJson(mapResult, ConstOperation.KeyOfStatus);

                        if (ServerResultStatus.S200.Equals(mapStatus))
                        {
                            string mapDatas = ToolUtils.getJson(mapResult, ConstOperation.KeyOfDatas);
                            name = ToolUtils.getJson(mapDatas, "name");
                            user_img = ToolUtils.getJson(mapDatas, "user_img");
                            sex = ToolUtils.getJson(mapDatas, "sex");

                        }
                    }


                    //获取人员类型（自定义、内部员工）、状态（繁忙、空闲）
                    String custom = Personal.CheckUserIsCustom(main_userId, main_pi_id);
                    // status stays empty unless CheckUserIsCustom reports isOk as true, so the
                    // page gets an empty status when the check fails.
                    String isOk = ToolUtils.getJson(custom, "isOk");
                    if (isOk.ToLower().Equals("true"))
                    {
                        //请求成功
                        status = ToolUtils.getJson(custom, "status");
                       
                    }
                    // Normalises the avatar: null, the literal text null and an empty string all
                    // become an empty string, and any other value passes through unchanged.
                    if (!(user_img != null && !user_img.Equals("null")) || user_img.Length == 0)
                        user_img = "";

                    //兼容老版本server
                    //当前用户的免打扰情况
                    string disturb = "";
                    if (userdisturb != null)
                    {
                        disturb = userdisturb.disturb;
                    }
                    else
                    {
                        //兼容老版本server 返回结果没有disturb时 缺省不开启免打扰
                        disturb = "0";
                    }
                    // The chosen value is kept in main_disturb before it is sent, so later code
                    // reads the same setting the page shows.
                    main_disturb = disturb;


                    // The argument order (name, avatar, sex, isOk, status, disturb) must match the
                    // page's cstojs_InitUserInfo handler.
                    cw.addCSharpToJsEventHandler("cstojs_InitUserInfo", new object[] { name, user_img, sex, isOk, status,disturb });
                });

            }
            catch (Exception e) { logger.Error(e); }
        }
        #endregion
        #region 获取个人信息
        /// <summary>
        /// 获取当前用户的信息
        /// </summary>
        /// <param name="userid">userid</param>
        /// <returns>具体用户信息，格式为json</returns>
        public string getUserInfo(string userid)
        {
            // Only the in-memory Cache is consulted; a user who is not cached yields an empty
            // string rather than null.
            User_info userinfo = Cache.getUser(userid);
            if (userinfo == null)
                return "";

            // Serialized with camel-case property names and indentation, so a property Name
            // appears as name in the JSON.
            string stu = JsonConvert.SerializeObject(userinfo, Newtonsoft.Json.Formatting.Indented, new Newtonsoft.Json.JsonSerializerSettings { ContractResolver = new Newtonsoft.Json.Serialization.CamelCasePropertyNamesContractResolver() });

            if (!string.IsNullOrEmpty(stu))
            {
                return stu;
            }

            return "";

        }

        /// <summary>
        /// Reads the user's row from the local user_info table through Dapper and returns null when
        /// there is none; SingleOrDefault throws if more than one row matches.
        /// </summary>
        public User_info getUserInfoById(string user_id)
        {
            User_info User_info = null;

            string sql = "select * from user_info where user_id=@user_id";
            var query = this.PersonalDB.DbConnecttion.Query<User_info>(sql, new { user_id = user_id }).ToList();
            if (query != null && query.Count() > 0)
            {
                User_info = query.SingleOrDefault();
            }

            return User_info;

        }
        
        
        /// <summary>
        /// 取得消息免打扰状态
        /// </summary>
        /// <param name="user_id"></param>
        /// <returns></returns>
        public User_disturb getUserDisturb(string user_id)
        {
            // Uses the same lookup pattern as getUserInfoById against user_disturb; null means no
            // setting is stored locally for this user.
            User_disturb User_disturb = null;

            string sql = "select * from user_disturb where user_id=@user_id";
            var query = this.PersonalDB.DbConnecttion.Query<User_disturb>(sql, new { user_id = user_id }).ToList();
            if (query != null && query.Count() > 0)
            {
                User_disturb = query.SingleOrDefault();
            }

            return User_disturb;

        }
        
        
        /// <summary>
        /// Upserts the current user's do-not-disturb value in the local database: inserts a new row
        /// when none exists, otherwise updates the row with the existing id, and returns the Insert
        /// or Update result.
        /// </summary>
        public bool SetUserDisturbFromLocal(string disturb)
        {
            User_disturb User_disturb = getUserDisturb(main_userId);
            bool re = false;

            User_disturb tempUser_disturb = new User_disturb();
            tempUser_disturb.user_id = main_userId;
            tempUser_disturb.disturb = disturb;

            if (User_disturb == null)
            {
                re = this.PersonalDB.Insert(tempUser_disturb);

            }
            else
            {
                tempUser_disturb.id = User_disturb.id;
                re = this.PersonalDB.Update(tempUser_disturb);
            }

            // main_disturb takes the new value whatever the database write returns.
            main_disturb = disturb;
            return re;

        }

        #endregion


        #region 获取当前用户部分信息，用于聊天窗口的现实
        /// <summary>
        /// 获取当前用户部分信息
        /// </summary>
        /// <param name="userid">userid</param>
        /// <returns>用户姓名</returns>
        public string getUserName(string userid)
        {

            // Like getUserInfo, this reads only the in-memory Cache and returns an empty string
            // for an unknown user.
            User_info userinfo = Cache.getUser(userid);
            if (userinfo == null)
            {
                return "";
            }

            return userinfo.Name;
        }

        public void GetUserInfo()
        {

        }
        #endregion
        #region 获取项目下所有人的列表并显示
        /// <summary>
        /// 获取项目下所有人的列表
        /// </summary>
        /// <param name="pi_id"></param>
        /// <param name="proj_id"></param>
        /// <param name="useType"></param>
        public void GetProjectMemberList(string pi_id, string proj_id, string useType="")
        {


            // All work runs on a background task. The result reaches the page through
            // cstojs_getProjMemberList, except when the server returns an empty member list.
            Task.Factory.StartNew(() =>
            {
                //接受返回数据
                List<Role_info> roleInfos = new List<Role_info>();
                string pjOwner = "";
                bool hasMember = false;

                string roles = "";
                string perms = "";
                string userid = "";
                bool isPiManager = false;

                List<ProjectMember> projectMemberList = new List<ProjectMember>();
                string status = "";
                try
                {
                    userid = main_userId;
                    //调用接口
                    FilePermsManage filePermsManage = new FilePermsManage();
                    // isPiManager lets a manager of pi_id manage members even without the prmember
                    // permission in their project role.
                    isPiManager = filePermsManage.IsPIManager(pi_id, userid);
                    string[,] paraMap = { { "pi_id", pi_id }, { "proj_id", proj_id }, { "use_type", useType } };
                    // One server call returns the project roles, the project info (whose user_id
                    // is the project owner) and all members; use_type is passed through as given
                    // and may be empty.
                    String mapResult = ServerOperation.doingMethod(ProjectParameter.ProjectModel,
                        ProjectParameter.getRoleAndPjMbIdAndAllPjMbList, paraMap);

                    status = ToolUtils.getJson(mapResult, ConstOperation.KeyOfStatus);//状态码是否成功
                    if (status.Equals(ServerResultStatus.S200))//返回成功
                    {
                        string datas = ToolUtils.getJson(mapResult, "datas");
                        string roleList = ToolUtils.getJson(datas, "roleList");
                        if (!string.IsNullOrEmpty(roleList))
                        {
                            if (!string.IsNullOrEmpty(roleList))
                            {
                                roleInfos = JsonConvert.DeserializeObject<List<Role_info>>(roleList);//项目角色
                            }
                        }

                        string projInfoMap = ToolUtils.getJson(datas, "projInfoMap");

                        pjOwner = ToolUtils.getJson(projInfoMap, "user_id");



                        string projMemberList = ToolUtils.getJson(datas, "projMemberList");

                        // An empty member list ends the task here, so the page gets no
                        // cstojs_getProjMemberList event for this request.
                        if (string.IsNullOrEmpty(projMemberList))
                            return;
                        if (!string.IsNullOrEmpty(projMemberList))
                        {
                            // The deserialized members replace the form field list and are then
                            // projected to the fields used below.
                            list = JsonConvert.DeserializeObject<List<MemberInfo>>(projMemberList);
                            var joinedMembers = list.Select(p => new
                            {
                                user_id = p.user_id,
                                name = p.name,
                                role_name = p.role_name,
                                status = p.status,
                                sex = p.sex,
                                role_id = p.role_id
                            });

                            hasMember = false;


                            //找到登录用户 当前项目的 角色 名称 和对应的权限
                            foreach (var it in joinedMembers)
                            {
                                // Finds the signed-in user's own role_name and takes the perm_type
                                // of the matching role. If several roles share that name the last
                                // match wins, and a user missing from the list keeps empty perms.
                                if (GetInstance().main_userId.Equals(it.user_id))
                                {
                                    roles = it.role_name;
                                    foreach (Role_info role in roleInfos)
                                    {
                                        if (role.role_name.Equals(roles))
                                        {
                                            perms = role.perm_type;
                                        }
                                    }
                                }
                            }

                            foreach (var it in joinedMembers)
                            {
                                // A member counts as internal staff when the staff cache has an
                                // entry for their user id.
                                TorreLor.Model.StaffInfo s = Cache.getStaffInfoByUserId(it.user_id);
                                bool isStaff = s == null ? false : true;//是否是内部人员

                                string id = it.user_id;
                                string sex = it.sex;
                                string name = it.name;
                                // The owner is always shown with the fixed project-manager label
                                // instead of their role name.
                                string role_show_name = it.user_id == pjOwner ? "项目管理员" : it.role_name;

                                bool isJoined = it.status.Equals("0") ? false : true;
                                string statusp = it.status;

                                // The current user may manage this member only if they are not the
                                // member themselves. In addition, either the member is not the
                                // owner and the current user has 'prmember':'true' or is a PI
                                // manager, or the current user is the owner. Example: with owner A
                                // and current user B holding prmember, member C gives true and
                                // member A gives false.
                                bool permIsOk = (userid != it.user_id && it.user_id != pjOwner && (perms.IndexOf("'prmember':'true'") > -1 || isPiManager))
                                                || (userid != it.user_id && userid == pjOwner);

                                // Editing also needs the member to have status 1, while deletion
                                // is allowed for any member with status 0 even without permission.
                                bool canEdit = permIsOk && it.status.Equals("1");
                                bool canDel = permIsOk || it.status.Equals("0");

                                // userType is 1 for the owner, 2 for other internal staff and 0
                                // otherwise. hasMember becomes true if any member, the owner
                                // included, is staff.
                                int userType = it.user_id == pjOwner ? 1 : isStaff ? 2 : 0;
                                if (isStaff)
                                    hasMember = true;

                                projectMemberList.Add(new ProjectMember
                                {

                                    user_id = it.user_id,
                                    name = it.name,
                                    sex = it.sex,
                                    roleName = role_show_name,
                                    isJoined = isJoined,
                                    status = it.status,
                                    canEdit = canEdit,
                                    canDel = canDel,
                                    userType = userType,
                                    permIsOk = permIsOk,
                                    role_id = it.role_id
                                });
                            }
                            // Members are ordered by each ProjectMember's roleWeight; OrderBy is
                            // stable, so equal weights keep the server's order.
                            projectMemberList = projectMemberList.OrderBy(m => m.roleWeight).ToList();
                        }
                    }
                    else if (status.Equals(ServerResultStatus.S301))//返回错误
                    {
                        // An S301 response shows the server's message on the UI thread, and the
                        // page still gets the event with empty lists and status S301.
                        var msg = ToolUtils.getJson(mapResult, ConstOperation.KeyOfMsg);
                        this.BeginInvoke(new Action(() =>
                        {
                            ExAlert.GetInstance().ShowAlert(msg, this);
                        }));
                    }
                }
                catch (Exception et)
                {
                    logger.Error(et);
                }

                    // The page gets the member list, the roles, the staff flag and the raw status,
                    // so it can tell a failed request from a project with no members.
                    var member = new
                    {
                        memberList = projectMemberList,
                        roleInfos = roleInfos,
                        hasMember = hasMember,
                        status = status
                    };

                    //序列化
                    string re = JsonConvert.SerializeObject(member);
                    cw.addCSharpToJsEventHandler("cstojs_getProjMemberList", new object[] { re });
            });
        }
        #endregion

        #region 删除成员
        /// <summary>
        /// 删除成员
        /// </summary>
        /// <param name="pi_id"></param>
        /// <param name="proj_id"></param>
        /// <param name="memberId">要删除的成员id</param>
        /// <returns></returns>
        public bool DeleteMember(string pi_id, string proj_id, string memberId, string proj_status,string isTrue)
        {
            // The acting user is the signed-in user of the main form instance; it is sent as the
            // sender and used for the final sync.
            string userId = GetInstance().main_userId;
            bool re = false;
            try
            {
                // When a local project_member row exists, its status replaces the proj_status
                // argument, so the local record decides which server call is made.
                string sql = "select * from project_member where pi_id=@pi_id and proj_id=@proj_id and user_id=@user_id LIMIT 1";
                var query = PersonalDB.DbConnecttion.Query<Project_Member>(sql, new { pi_id = pi_id, proj_id = proj_id, user_id = memberId }).ToList();
                if (query != null && query.Count() != 0)
                {
                    var projMember = query.SingleOrDefault();

                    proj_status = projMember.status;


                }

                string[,] paraMap;
                if (proj_status == "0")
                {
                    // Status 0 is a member who has not joined. The server call is sent with
                    // sendMsg set to noSend, and success needs both S200 and a
                    // removeProMemberStatus of removesuccessed in any letter case.
                    paraMap = new string[,] { { "pi_id", pi_id }, { "user_id", memberId }, { "proj_id", proj_id }, { "sendMsg", "noSend" } };
                    //project_status为新字段，用来判读
                    String mapResult = ServerOperation.doingMethod(ProjectParameter.ProjectModel, ProjectParameter.delInvSatuseProjMember, paraMap);
                    String Status = ToolUtils.getJson(mapResult, ConstOperation.KeyOfStatus);//状态码是否成功
                    if (ServerResultStatus.S200.Equals(Status))//成功
                    {
                        string datas = ToolUtils.getJson(mapResult, ConstOperation.KeyOfDatas);

                        string rstatus = ToolUtils.getJson(datas, "removeProMemberStatus");
                        if (rstatus.ToLower().Equals("removesuccessed"))//剔除成功
                        {
                            re = true;
                            Project_Member projectMember = new Project_Member();
                            projectMember.user_id = memberId;
                            projectMember.pi_id = pi_id;
                            projectMember.proj_id = proj_id;

                            // The local row is removed only after the server confirms, and then
                            // the project info with permissions is reloaded from the server.
                            ProjectMemberDAL.Delete(projectMember, this.PersonalDB);

                            //同步客户端和服务端
                            GetInstance().GetProjInfoWithPerm(pi_id, proj_id, userId);
                        }
                    }
                    else if (ServerResultStatus.S301.Equals(Status))
                    {
                        var msg = ToolUtils.getJson(mapResult, ConstOperation.KeyOfMsg);
                        this.BeginInvoke(new Action(() =>
                        {
                            ExAlert.GetInstance().ShowAlert(msg, this);
                        }));

                    }
                    else
                    {
                        // Any status other than S200 or S301 shows a generic error alert. All
                        // alerts are posted through BeginInvoke, so this method can run off the UI
                        // thread.
                        this.BeginInvoke(new Action(() =>
                        {
                            ExAlert.GetInstance().ShowAlert("程序异常！", this);
                        }));



                    }
                }
                else if (proj_status == "1")
                {
                    // Status 1 is a joined member. The project name and the names of the member
                    // and the acting user come from the cache and are sent along with the ids;
                    // success needs only S200.
                    var proj_name = Cache.getProject(pi_id, proj_id).proj_name;
                    var userName = Cache.getUser(memberId).Name;
                    var nameAdmin = Cache.getUser(userId).Name;
                    paraMap = new string[,] { { "pi_id", pi_id }, { "sendName", nameAdmin }, { "send_id", userId }, { "user_id", memberId }, { "userName", userName }, { "proj_id", proj_id }, { "proj_name", proj_name } };
                    String mapResult = ServerOperation.doingMethod(ProjectParameter.ProjectModel, ProjectParameter.delProjMember, paraMap);

                    String Status = ToolUtils.getJson(mapResult, ConstOperation.KeyOfStatus);//状态码是否成功

                    if (ServerResultStatus.S200.Equals(Status))//成功
                    {
                        // re is set before the local delete, so the method returns true once the
                        // server has succeeded even if a later local step throws.
                        re = true;
                        Project_Member projectMember = new Project_Member();
                        projectMember.user_id = memberId;
                        projectMember.pi_id = pi_id;
                        projectMember.proj_id = proj_id;
                        ProjectMemberDAL.Delete(projectMember, this.PersonalDB);

                        //同步客户端和服务端
                        GetInstance().GetProjInfoWithPerm(pi_id, proj_id, userId);
                    }
                    else if (ServerResultStatus.S301.Equals(Status))
                    {
                        var msg = ToolUtils.getJson(mapResult, ConstOperation.KeyOfMsg);
                        this.BeginInvoke(new Action(() =>
                        {
                            ExAlert.GetInstance().ShowAlert( msg, this);
                        }));

                    }
                    else
                    {
                        this.BeginInvoke(new Action(() =>
                        {
                            ExAlert.GetInstance().ShowAlert("程序异常！", this);
                        }));

                    }
                }
            }
            catch (Exception et)
            {
                // Failures are logged, and the method returns whatever re held at that point. A
                // proj_status other than 0 or 1 makes no server call and returns false.
                logger.Error(et);
            }
            return re;
        }
        #endregion
    }
}
