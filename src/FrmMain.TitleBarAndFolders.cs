/*
 * Handles the main form's title-bar buttons and its folder operations for an embedded page reached
 * through cw.addCSharpToJsEventHandler. Hover, leave and press events swap button pictures or pass
 * offsets to the page. Clicks usually first close the page's temporary search window, then go on
 * only when hideAllNoRight returns true. Folder listing and search run on background threads and
 * send their results back as named cstojs_ events: the list first, then lock, connection and URL
 * icon lists, then favorites. Copy, save and delete run on the calling thread behind modal
 * dialogs, after a size and disk-space check. Shared state includes cw, main_userId,
 * CheckNetWork.current_status and ConstOperation flags.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using TorreLor.Client.Common;
using TorreLor.Client.Forms;
using TorreLor.Client.Module.onlinebrowser;
using TorreLor.Client.model.fileconn;
using TorreLor.Client.model.fileinfo;
using TorreLor.Client.model.fileurl;
using TorreLor.Client.UC;
using TorreLor.Client.Util;
using TorreLor.Model;
using TorreLor.Utils;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;
using TorreLor.Client.model.fileperms;

namespace TorreLor.Client
{
    /// <summary>
    /// 客户端的主窗体，包括用户登录后的所有需要操作
    /// </summary>
    public partial class FrmMain : Form
    {
        /// <summary>
        /// 处理鼠标按下事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void pb_lockwin_MouseDown(object sender, MouseEventArgs e)
        {
            //设置image
            pb_lockwin.ImageLocation = @".\image\down\down_lockwin.png";
        }

        /// <summary>
        /// Hover, leave and press on the audit button switch its picture among three paths held in
        /// fields, so the button's look follows the pointer.
        /// </summary>
        private void pb_audit_MouseMove(object sender, MouseEventArgs e)
        {
            pb_audit.ImageLocation = hoverAuditPng;
        }

        private void pb_audit_MouseLeave(object sender, EventArgs e)
        {
            pb_audit.ImageLocation = normalAuditPng;
        }

        private void pb_audit_MouseDown(object sender, MouseEventArgs e)
        {
            pb_audit.ImageLocation = downAuditPng;
        }

        private void pb_updown_MouseMove(object sender, MouseEventArgs e)
        {
            // While ConstOperation.hasTask is true, hover, leave and press leave the transfer
            // button's current picture untouched; the picture is swapped only when it is false.
            if (!ConstOperation.hasTask)
            {
                pb_updown.ImageLocation = @".\image\hover\hover_updown.png";
            }
        }

        private void pb_updown_MouseLeave(object sender, EventArgs e)
        {
            if (!ConstOperation.hasTask)
            {
                pb_updown.ImageLocation = @".\image\normal\normal_updown.png";
            }
        }

        private void pb_updown_MouseDown(object sender, MouseEventArgs e)
        {
            if (!ConstOperation.hasTask)
            {
                pb_updown.ImageLocation = @".\image\down\down_updown.png";
            }
        }




        /// <summary>
        /// 标题点击
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void panel_title_Click(object sender, EventArgs e)
        {
            // When hideAllNoRight returns false the click stops here and panel_more keeps its
            // current visibility.
            if (!hideAllNoRight(e))
            {
                return;
            }
            panel_more.Hide();

        }

        private void panel_title_DoubleClick(object sender, EventArgs e)
        {

            if (!hideAllNoRight(e)) {
                return;
            }

            // A double click on the title bar does the same as clicking the maximize button, once
            // hideAllNoRight has returned true.
            pb_max_Click(sender, e);
        }


        private void picBoxCheckTreasure_Click(object sender, EventArgs e)
        {
            SystemConfig.DirectCheckTreasure("0");
        }

        private void picBoxCheckTreasure_MouseHover(object sender, EventArgs e)
        {
            // The offset sent to the page comes from current widths: with tableLayoutPanel1 at
            // 1200, panel3 at 400 and pb_elangs at 30, it is 1200 - 400 + 30 + 40 = 870, sent as
            // the string "870".
            string right = (this.tableLayoutPanel1.Width - this.panel3.Width + this.pb_elangs.Width + 40).ToString();
            this.cw.addCSharpToJsEventHandler("cstojs_ShowTips",new object[]{right});


        }

        private void picBoxCheckTreasure_MouseLeave(object sender, EventArgs e)
        {
            // Hiding sends an empty argument array, while the show call carries the offset.
            this.cw.addCSharpToJsEventHandler("cstojs_HideTips", new object[] { });
        }

        private void pbApp_MouseLeave(object sender, EventArgs e)
        {
            // Leave, move and click all go to the same page handler, cstojs_appDownImage, and are
            // told apart by the first argument "leave", "move" or "click"; only "move" carries a
            // second value.
            this.cw.addCSharpToJsEventHandler("cstojs_appDownImage", new object[] { "leave" });
        }

        private void pbApp_MouseMove(object sender, MouseEventArgs e)
        {
            // Offset example: panel widths of 1200 and 400, 30 for picBoxCheckTreasure and 30 for
            // pb_elangs give 1200 - 400 + 30 + 40 + 30 + 30 = 930.
            string right = (this.tableLayoutPanel1.Width - this.panel3.Width + this.picBoxCheckTreasure.Width + 40 + this.pb_elangs.Width + 30).ToString();
            this.cw.addCSharpToJsEventHandler("cstojs_appDownImage", new object[] { "move", right });
        }

        private void pbApp_Click(object sender, EventArgs e)
        {
            this.cw.addCSharpToJsEventHandler("cstojs_appDownImage", new object[] { "click" });
        }



        private void pb_elangs_MouseDown(object sender, MouseEventArgs e)
        {

        }

        private void pb_elangs_MouseLeave(object sender, EventArgs e)
        {
            // Leave sends "0" alone and move sends "1" with an offset of tableLayoutPanel1.Width -
            // panel3.Width + 10, so widths of 1200 and 400 give "810".
            this.cw.addCSharpToJsEventHandler("cstojs_showOrHide", new object[] { "0" });
        }

        private void pb_elangs_MouseMove(object sender, MouseEventArgs e)
        {
            string right = (this.tableLayoutPanel1.Width - this.panel3.Width + 10).ToString();
            this.cw.addCSharpToJsEventHandler("cstojs_showOrHide", new object[] { "1", right });
        }


        public void DirectElangs()
        {

            try
            {
                // The page's temporary search window is closed before the browser opens. The token
                // fetched for main_userId is appended to ConstOperation.ErlangShenUrl with no
                // separator. Any exception from these steps lands in the catch below, which takes
                // no action.
                this.cw.addCSharpToJsEventHandler("cstojs_CloseTempSearchWin", new object[] { "" });
                string token = SystemConfig.getElangShenLogin(main_userId);
                OnlineBrowser ob = new OnlineBrowser();
                ob.StartBroswerOne(ConstOperation.ErlangShenUrl + token);
            }
            catch (Exception e2)
            {

            }
        }

        //电梯宝
        private void pb_elangs_Click(object sender, EventArgs e)
        {
            // The click runs the same steps as a direct call to DirectElangs.
            DirectElangs();
        }


        private void pbCheck_cilck(object sender, EventArgs e)
        {
            try
            {
                // A new OnlineBrowser is created on each click and opened at a fixed address;
                // exceptions end in a catch that takes no action.
                OnlineBrowser ob = new OnlineBrowser();
                ob.StartBroswerOne("https://check.vendor.example/");
            }
            catch (Exception e2)
            {

            }
        }


        /// <summary>
        /// 重绘当前界面的边框，不重绘的话可能会有白线
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Main_SizeChanged(object sender, EventArgs e)
        {
            // The border is drawn straight onto a Graphics from CreateGraphics on each resize,
            // outside any Paint event, so it is redrawn right when the size changes.
            PaintEventArgs pe = new PaintEventArgs(CreateGraphics(), ClientRectangle);
            BaseDraw.drawBorder(pe, ClientRectangle, ConstOperation.borderColor);

            // The loading picture is placed from the form's centre: for a 1200 × 800 form with a
            // 100 × 100 picture, loc_x = 600 + 50 = 650 and loc_y = 400 - 50 = 350, putting
            // lb_load_info at (592, 460) and lb_load_prompt at (585, 430).
            int loc_x = this.Width / 2 + pb_loading.Width / 2;
            int loc_y = this.Height / 2 - pb_loading.Height / 2;
            pb_loading.Location = new Point(loc_x, loc_y);
            lb_load_info.Location = new Point(loc_x - 58, loc_y + pb_loading.Height + 10);
            lb_load_prompt.Location = new Point(loc_x - 65, loc_y + pb_loading.Height - 20);
            // panel_drop stays at (250, 48). Its width leaves 600 pixels when hasChatBox is true
            // and 250 otherwise, so a 1200 × 800 form gives a width of 600 or 950 and a height of
            // 660.
            panel_drop.Location = new Point(250, 48);
            if (hasChatBox)
            {
                panel_drop.Width = this.Width - 600;
            }
            else
            {
                panel_drop.Width = this.Width - 250;
            }
            panel_drop.Height = this.Height - 140;
            // factorWidth changes only when AutoScaleFactor.Width is above 1; at a scale of 1 or
            // less it keeps its previous value.
            SizeF s = this.AutoScaleFactor;
            if (s.Width <= 1)
            {
                return;
            }
            factorWidth = s.Width;
        }

        /// <summary>
        /// 链接地址的事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void pb_url_Click(object sender, EventArgs e)
        {
            // The handler only calls hideAllNoRight; whether it returns true or false, nothing
            // more happens.
            if (!hideAllNoRight(e))
            {
                return;
            }
        }

        /// <summary>
        /// 审批中心
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void pb_audit_Click(object sender, EventArgs e)
        {
            // The search window close is sent before the hideAllNoRight check, so it happens even
            // when the click is then stopped; cstojs_LoadAudit gets the fixed string argument
            // shown.
            this.cw.addCSharpToJsEventHandler("cstojs_CloseTempSearchWin", new object[] { "" });
            if (!hideAllNoRight(e))
            {
                return;
            }

            this.cw.addCSharpToJsEventHandler("cstojs_LoadAudit", new object[] { "11111" });

        }

        /// <summary>
        /// 传输列表
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void pb_updown_Click(object sender, EventArgs e)
        {
            this.cw.addCSharpToJsEventHandler("cstojs_CloseTempSearchWin", new object[] { "" });
            if (!hideAllNoRight(e))
            {
                return;
            }

            // The transfer form is obtained through FrmNewTransForm.GetInstance_Trans rather than
            // constructed here, then brought to front and shown.
            FrmNewTransForm form1 = FrmNewTransForm.GetInstance_Trans();
            form1.BringToFront();
            form1.Show();
        }

        /// <summary>
        /// 项目-更多窗口
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void pb_more_Click(object sender, EventArgs e)
        {
            this.cw.addCSharpToJsEventHandler("cstojs_CloseTempSearchWin", new object[] { "" });
            if (!hideAllNoRight(e))
            {
                return;
            }

            // panel_more's X becomes panel3's X plus pb_more's X inside it, for example 600 + 120
            // = 720, and its Y is kept; visibility then flips, so a second click hides the panel
            // again.
            int locx = (panel3.Location.X + pb_more.Location.X);
            Point pt = panel_more.Location;
            pt.X = locx;
            panel_more.Location = pt;
            panel_more.Visible = !panel_more.Visible;

            // The page's right-click menu is told to hide, with null in place of an argument
            // array.
            this.cw.addCSharpToJsEventHandler("cstojs_HidePageRightMenu", null);
        }

        /// <summary>
        /// 锁定程序
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void pb_lockwin_Click(object sender, EventArgs e)
        {
            this.cw.addCSharpToJsEventHandler("cstojs_CloseTempSearchWin", new object[] { "" });
            if (!hideAllNoRight(e))
            {
                return;
            }

            try
            {
                // The lock word is read from the System/Config entry of the login config file for
                // ConstOperation.User_Id; when that file does not exist, the click does nothing
                // further.
                string cus_json_path = ToolUtils.getLoginConfigPath(ConstOperation.User_Id);
                bool flag = Doc.existPath(cus_json_path);

                if (flag)
                {
                    string systemConf = SysConfig.ReadValue(cus_json_path, "System", "Config");
                    JObject obj = ToolUtils.getJsonObj(systemConf);

                    // A missing lockword key is read as an empty string, and the length test
                    // repeats the empty check.
                    string lock_word = (obj["lockword"] == null ? "" : obj["lockword"]).ToString();

                    // With no lock word set, FrmSetLock opens modally for main_loginName and the
                    // main form stays visible.
                    if ((lock_word == "" || lock_word.Length == 0))
                    {
                        FrmSetLock f1 = new FrmSetLock();
                        f1.username = this.main_loginName;
                        f1.ShowDialog();


                    }

                    else
                    {
                        
                        // With a lock word, islock is set first, then the transfer form (when
                        // GetInstance_Trans returns one) and this form are hidden.
                        islock = true;
                        FrmNewTransForm f1 = FrmNewTransForm.GetInstance_Trans();
                        if (f1 != null)
                        {
                            f1.Hide();
                        }
                        this.Hide();
                        //在锁屏的时候 关闭下载界面

                    }
                }
            }
            catch (Exception e1)
            {
                // Errors while reading or parsing the config are logged, and the form stays as it
                // was.
                logger.Error(e1);
            }
        }

        /// <summary>
        /// 获取项目下的左边列表
        /// </summary>
        /// <param name="pi_id"></param>
        /// <param name="proj_id"></param>
        public string getLeftDirList(string pi_id, string proj_id, string parent_id, string pageIndex)
        {
            // The list is fetched on a background thread and reaches the page through
            // cstojs_AddFoldListToProj together with proj_id. The string returned is whatever
            // leftfoldlist holds when the method returns, which is empty unless the thread has
            // already assigned it.
            string leftfoldlist = "";
            Thread thread1 = new Thread(() => {
                FileInfo fileinfo = new FileInfo();
                fileinfo.pi_id = pi_id;
                fileinfo.proj_id = proj_id;
                fileinfo.parent_id = parent_id;
                // The FileInfo lookup is called with "0", parent_id and pageIndex, and only the
                // datas part of its answer is passed on.
                leftfoldlist = fileinfo.getDirList("0", parent_id, pageIndex);
                string foldlist = ToolUtils.getJson(leftfoldlist, ConstOperation.KeyOfDatas);
                // A non-empty datas part is re-serialized in ascending order when it holds any
                // items, and backslashes are removed in both cases; an empty or null part is sent
                // unchanged.
                if (foldlist != null && foldlist.Length > 0)
                {
                    List<File_info> fileList = JsonConvert.DeserializeObject<List<File_info>>(foldlist);
                    if (fileList != null && fileList.Count > 0)
                    {
                        FileInfo fi = new FileInfo();
                        foldlist = fi.sortList(fileList, "asc");
                    }
                    foldlist = foldlist.Replace("\\", "");
                }
                this.cw.addCSharpToJsEventHandler("cstojs_AddFoldListToProj", new object[] {foldlist, proj_id});
                
            });
            // IsBackground lets the application exit without waiting for this thread.
            thread1.IsBackground = true;
            thread1.Start();
           
            return leftfoldlist;
        }

        /// <summary>
        /// 获取文件夹列表
        /// </summary>
        public string getDirList(string args, string method)
        {
            string result = "";
            // When CheckNetWork.current_status is false, no thread starts, the page gets
            // cstojs_NetBroken at once and the method returns the empty string.
            if (CheckNetWork.current_status)
            {
                Thread thread1 = new Thread(() => {
                    string parent_id = "";
                    string pi_id = "";
                    string proj_id = "";
                    string manager = "";
                    JObject jsonObj = new JObject();
                    try
                    {
                        // If args does not parse, jsonObj stays the empty JObject made above and
                        // the ids stay empty. If a key is missing, ToString on the null token
                        // throws and the later ids keep their empty defaults. The catch takes no
                        // action in either case.
                        jsonObj = ToolUtils.getJsonObj(args);
                        pi_id = (jsonObj["pi_id"]).ToString();
                        proj_id = (jsonObj["proj_id"]).ToString();
                        parent_id = (jsonObj["parent_id"]).ToString();
                        FilePermsManage fp = new FilePermsManage();
                        // manager becomes "true" when the user manages the pi_id as a whole or,
                        // failing that, the given project; otherwise it stays "" and is sent that
                        // way.
                        if (fp.IsPIManager(pi_id, main_userId))
                        {
                            manager = "true";
                        }
                        else if (fp.IsProjManager(pi_id, proj_id, main_userId))
                        {
                            manager = "true";
                        }
                    }
                    catch (Exception e)
                    {

                    }

                    // project_type is "1" when IsMyDisk holds for these ids and "2" otherwise.
                    // JObject.Add throws when the property already exists, so args must not
                    // already carry ismanager, user_id or project_type.
                    string project_type = IsMyDisk(pi_id, proj_id) ? "1" : "2";
                    jsonObj.Add("ismanager", manager);
                    jsonObj.Add("user_id", main_userId);
                    jsonObj.Add("project_type", project_type);

                    FileInfo fileinfo = new FileInfo();
                    // The enlarged object is flattened by ToolUtils.JsonToArray for
                    // getDirListByArgs; data starts as the raw answer, so an empty list reaches
                    // the page unchanged.
                    result = fileinfo.getDirListByArgs(ToolUtils.JsonToArray(jsonObj), method);
                    string data = result;
                    List<File_info> fileList = JsonConvert.DeserializeObject<List<File_info>>(ToolUtils.getJson(result, ConstOperation.KeyOfDatas));
                    if (fileList != null && fileList.Count > 0)
                    {
                        // These three keys are read outside the try block, so a missing
                        // pageIndex, sortname or sorttype is read as an empty string.
                        string pageIndex = (jsonObj["pageIndex"] == null ? "" : jsonObj["pageIndex"]).ToString();
                        string sortname = (jsonObj["sortname"] == null ? "" : jsonObj["sortname"]).ToString();
                        string sorttype = (jsonObj["sorttype"] == null ? "" : jsonObj["sorttype"]).ToString();
                        // Only a first page ordered by name is re-sorted here. A sorttype of "asc"
                        // sorts ascending, and any other value, including an empty one, sorts
                        // descending; other pages keep the server order.
                        if ("0".Equals(pageIndex) && "name".Equals(sortname))
                        {
                            FileInfo fi = new FileInfo();
                            if ("asc".Equals(sorttype))
                            {
                                data = fi.sortList(fileList, "asc");
                            }
                            else
                            {
                                data = fi.sortList(fileList, "desc");
                            }
                        }
                        // Backslashes are removed from data whether or not it was re-sorted, but
                        // only when the list is non-empty.
                        data = data.Replace("\\", "");
                    }
                    // The folder list goes out first. The lock, connection and URL lists follow
                    // with parent_id, each turned from null or empty into "", and the favorites
                    // answer comes last.
                    this.cw.addCSharpToJsEventHandler("cstojs_GetDirList", new object[] { data, "" });

                    FileConn fconn = new FileConn();
                    FileUrl furl = new FileUrl();
                    FileLock fileLock = new FileLock();
                    string lockList = fileLock.getLockList(pi_id, proj_id);
                    if (lockList == null || lockList.Length == 0)
                    {
                        lockList = "";
                    }
                    string connlist = fconn.getConnListByProjId(pi_id, proj_id);
                    if (connlist == null || connlist.Length == 0)
                    {
                        connlist = "";
                    }
                    string urllist = furl.getFileUrlByProjId(pi_id, proj_id);
                    if (urllist == null || urllist.Length == 0)
                    {
                        urllist = "";
                    }
                    this.cw.addCSharpToJsEventHandler("cstojs_AddFoldListIcon", new object[] { lockList, connlist, urllist, parent_id });

                    // result is reused for the favorites answer fetched with page flag "3", which
                    // is passed on to cstojs_addFoldFavIcon.
                    result = userCenter.GetFiles(pi_id, proj_id, main_userId, "3", "");
                    this.cw.addCSharpToJsEventHandler("cstojs_addFoldFavIcon", new object[] { result });
                });
                thread1.IsBackground = true;
                thread1.Start();
            }
            else
            {
                this.cw.addCSharpToJsEventHandler("cstojs_NetBroken", new object[] { });
            }
            return result;
        }


        /// <summary>
        /// 对比文件
        /// </summary>
        public void contrastFile(List<File_info> PList, string args)
        {
            // Runs as a task, so the caller does not wait. Each file in PList is looked up locally
            // by its pi_id and file_id: a missing one is inserted whole, and a present one is
            // compared field by field as strings.
            Task.Factory.StartNew(() => {
                JObject jsonObj = new JObject();
                jsonObj = ToolUtils.getJsonObj(args);
                string pi_id = (jsonObj["pi_id"]).ToString();
                string proj_id = (jsonObj["proj_id"]).ToString();
                string parent_id = (jsonObj["parent_id"]).ToString();

                string proj = "";
                string parent = "";
                string name = "";
                string size = "";
                string modify_user = "";
                string modify_user_id = "";
                string del_flag = "";
                string version = "";
                string rev = "";

                FileInfo fileinfo = new FileInfo();
                foreach (File_info f in PList)
                {
                    File_info oldfile = fileinfo.queryFileForFileId(f.pi_id.ToString(), f.file_id.ToString());
                    if (oldfile != null)
                    {
                        // All change fields are reset at the start of each file, so values from
                        // the previous file never reach this update.
                        proj = "";
                        parent = "";
                        name = "";
                        size = "";
                        modify_user = "";
                        modify_user_id = "";
                        del_flag = "";
                        version = "";
                        rev = "";
                        // A changed field carries the new value and an unchanged one stays "". For
                        // example, if only the name differs, from "a.txt" to "b.txt", updateFile
                        // gets "b.txt" as name and "" for every other field.
                        if (!f.proj_id.ToString().Equals(oldfile.proj_id.ToString()))
                        {
                            proj = f.proj_id.ToString();
                        }
                        if (!f.parent_id.ToString().Equals(oldfile.parent_id.ToString()))
                        {
                            parent = f.parent_id.ToString();
                        }
                        if (!f.name.ToString().Equals(oldfile.name.ToString()))
                        {
                            name = f.name.ToString();
                        }
                        if (!f.size.ToString().Equals(oldfile.size.ToString()))
                        {
                            size = f.size.ToString();
                        }
                        if (!f.modify_user.ToString().Equals(oldfile.modify_user.ToString()))
                        {
                            modify_user = f.modify_user.ToString();
                        }
                        // del_flag, version and rev may be null on either side. Both records are
                        // set to "" in place before comparing, so null and "" count as equal, and
                        // the objects in PList are changed.
                        f.del_flag = f.del_flag == null ? "" : f.del_flag;
                        oldfile.del_flag = oldfile.del_flag == null ? "" : oldfile.del_flag;
                        if (!f.del_flag.ToString().Equals(oldfile.del_flag.ToString()))
                        {
                            del_flag = f.del_flag.ToString();
                        }
                        f.version = f.version == null ? "" : f.version;
                        oldfile.version = oldfile.version == null ? "" : oldfile.version;
                        if (!f.version.ToString().Equals(oldfile.version.ToString()))
                        {
                            version = f.version.ToString();
                        }
                        f.rev = f.rev == null ? "" : f.rev;
                        oldfile.rev = oldfile.rev == null ? "" : oldfile.rev;
                        if (!f.rev.ToString().Equals(oldfile.rev.ToString()))
                        {
                            rev = f.rev.ToString();
                        }
                        // updateFile runs only when at least one field came out non-empty, so a
                        // file with no differences causes no write.
                        if (!"".Equals(proj) || !"".Equals(parent) || !"".Equals(name) || !"".Equals(size) || !"".Equals(modify_user) || !"".Equals(modify_user_id) || !"".Equals(del_flag) || !"".Equals(version) || !"".Equals(rev))
                        {
                            fileinfo.updateFile(f.file_id, proj, parent, name, size, modify_user, modify_user_id, del_flag, version, rev);
                        }
                    }
                    else
                    {
                        // A file with no local record is inserted as received.
                        fileinfo.insertFile(f);
                    }
                }

            });
            
        }

        public string searchDirList(string args, string search_name, string method)
        {
            // Works on a background thread and reports through callbacks, like getDirList. When
            // offline it starts nothing, sends nothing and returns "".
            string result = "";
            if (CheckNetWork.current_status)
            {
                Thread thread1 = new Thread(() =>
                {
                    string pi_id = "";
                    string proj_id = "";
                    string parent_id = "";
                    string manager = "";
                    // page_from_flag "3" is used both for the search and for the favorites lookup
                    // of each project.
                    string page_from_flag = "3";
                    string projids = "";
                    string pageIndex = "";
                    try
                    {
                        // Each key is read with ToString, so a missing key throws. The catch takes
                        // no action, and the search runs with whichever ids were read before the
                        // throw.
                        var OBJECT = ToolUtils.parseArgsToJson(args);
                        pi_id = (OBJECT["pi_id"]).ToString();
                        proj_id = (OBJECT["proj_id"]).ToString();
                        parent_id = (OBJECT["parent_id"]).ToString();
                        projids = (OBJECT["proj_ids"]).ToString();
                        pageIndex = (OBJECT["pageIndex"]).ToString();
                        FilePermsManage fp = new FilePermsManage();
                        if (fp.IsPIManager(pi_id, main_userId))
                        {
                            manager = "true";
                        }
                        else if (fp.IsProjManager(pi_id, proj_id, main_userId))
                        {
                            manager = "true";
                        }
                    }
                    catch (Exception e)
                    {

                    }

                    FileInfo fileinfo = new FileInfo();
                    result = fileinfo.searchDirList(main_userId, pi_id, proj_id, parent_id, page_from_flag, projids, pageIndex, search_name, method, manager);
                    string status = ToolUtils.getJson(result, ConstOperation.KeyOfStatus);
                    // Only an S200 status leads to the list and icon callbacks; any other status
                    // sends an empty list together with that status.
                    if (ServerResultStatus.S200.Equals(status))
                    {
                        string sortData = result;
                        List<File_info> fileList = JsonConvert.DeserializeObject<List<File_info>>(ToolUtils.getJson(result, ConstOperation.KeyOfDatas));
                        if (fileList != null && fileList.Count > 0)
                        {
                            // Whether to sort is decided by a plain text search of args for
                            // "pageIndex=0", not by the parsed pageIndex, and sortList gets an
                            // empty order string.
                            if (args.IndexOf("pageIndex=0") >= 0)
                            {
                                FileInfo fi = new FileInfo();
                                sortData = fi.sortList(fileList, "");
                            }
                            sortData = sortData.Replace("\\", "");
                        }
                        this.cw.addCSharpToJsEventHandler("cstojs_SearchDirList", new object[] { sortData, status });
                        List<Project_info> p_list = new List<Project_info>();
                        // With a proj_id, icons are fetched for that one project; without one,
                        // GetProject supplies the projects to fetch.
                        if (!string.IsNullOrEmpty(proj_id))
                        {
                            p_list.Add(new Project_info { pi_id = pi_id, proj_id = proj_id });
                        }
                        else
                        {

                            p_list = GetProject(pi_id, proj_id);

                        }
                        // Projects are handled in parallel, so lock, connection, URL and favorites
                        // callbacks for different projects can arrive in any order and interleave.
                        // Each set carries the search's parent_id, and result is written from each
                        // branch.
                        Parallel.ForEach(p_list, p =>
                        {
                            FileConn fconn = new FileConn();
                            FileUrl furl = new FileUrl();
                            FileLock fileLock = new FileLock();
                            string lockList = fileLock.getLockList(p.pi_id, p.proj_id);
                            if (lockList == null || lockList.Length == 0)
                            {
                                lockList = "";
                            }
                            string connlist = fconn.getConnListByProjId(p.pi_id, p.proj_id);
                            if (connlist == null || connlist.Length == 0)
                            {
                                connlist = "";
                            }
                            string urllist = furl.getFileUrlByProjId(p.pi_id, p.proj_id);
                            if (urllist == null || urllist.Length == 0)
                            {
                                urllist = "";
                            }
                            this.cw.addCSharpToJsEventHandler("cstojs_SearchAddFoldListIcon", new object[] { lockList, connlist, urllist, parent_id });

                            result = userCenter.GetFiles(p.pi_id, p.proj_id, main_userId, page_from_flag, "");

                            this.cw.addCSharpToJsEventHandler("cstojs_SearchaddFoldFavIcon", new object[] { result });


                        });

                    }
                    else
                    {
                        this.cw.addCSharpToJsEventHandler("cstojs_SearchDirList", new object[] { "", status });
                    }

                });
                thread1.IsBackground = true;
                thread1.Start();
            }

            // As in getDirList, the value returned is whatever result holds when the method
            // returns.
            return result;
        }

        /// <summary>
        /// 刷新文件夹，插入上传完成数据
        /// </summary>
        public void refreshFiles(string upFinishData)
        {
            // The uploaded file's data is passed to the page unchanged, with no parsing here.
            this.cw.addCSharpToJsEventHandler("cstojs_AddUpLoadFile", new object[] { upFinishData });
        }

        /// <summary>
        /// 刷新选择目录
        /// </summary>
        public void refreshSelTem(string parent_id)
        {
            this.cw.addCSharpToJsEventHandler("cstojs_RefreshSelTem", new object[] { parent_id });
        }

        /// <summary>
        /// 刷新文件夹，插入上传完成数据
        /// </summary>
        public void refreshDirs(string upFinishData)
        {
            // Same as refreshFiles, but sent to the page handler for uploaded folders.
            this.cw.addCSharpToJsEventHandler("cstojs_AddUpLoadDir", new object[] { upFinishData });  
        }
        /// <summary>
        /// 插入多个下载完成的数据（批量文件夹下载完成）
        /// </summary>
        /// <param name="dirsInfo">下载完成的文件夹json</param>
        public void refreshSyncDirs(string dirsInfo)
        {
            this.cw.addCSharpToJsEventHandler("cstojs_RefreshSyncDirs", new object[] { dirsInfo });
        }
        /// <summary>
        /// 文件更新
        /// </summary>
        /// <param name="fileInfo"></param>
        public void upDataFile(string fileInfo)
        {
            // The argument array here is typed string[], unlike the object[] used by most
            // callbacks.
            this.cw.addCSharpToJsEventHandler("cstojs_Updatefile", new string[] { fileInfo });
        }


        /// <summary>
        /// 同步文件夹状态
        /// </summary>
        public void changeSyncfolderCSS(string status, string folder_id)
        {
            this.cw.addCSharpToJsEventHandler("cstojs_ChangeSyncfolderCSS", new string[] { status, folder_id });
        }

        public void refreshCurrentFolder()
        {
            // Sends an empty argument array.
            this.cw.addCSharpToJsEventHandler("cstojs_RefreshCurrentFolder", new string[] { });
        }
        /// <summary>
        /// 搜索
        /// </summary>
        /// <param name="parent_id"></param>
        /// <param name="name"></param>
        public string searchFile(string pi_id, string proj_id, string parent_id, string name,string pageIndex)
        {
            // Runs on the calling thread, unlike searchDirList: the ids are set on FileInfo and
            // the search uses page flag "3".
            FileInfo fileinfo = new FileInfo();
            fileinfo.pi_id = pi_id;
            fileinfo.proj_id = proj_id;
            fileinfo.parent_id = parent_id;
            return fileinfo.searchFile("3", parent_id, name, pageIndex);
        }

        public string getLockList(string pi_id, string proj_id)
        {
            FileLock fileLock = new FileLock();
            // FileLock's answer is returned as is, null included, while the folder-list paths turn
            // null or empty into "".
            return fileLock.getLockList(pi_id, proj_id);
        }

        public string doCopy(string fromfile_ids, string frompi_id, string fromproj_id, string tofile_id, string topi_id, string toproj_id, string user_id, string fileName)
        {
            // Asks for the total size of the selected files, checks the target disk space, then
            // copies through a modal dialog; the method returns "" on every path.
            FileInfo fileinfo = new FileInfo();
            //获取所选的文件大小
            string result = fileinfo.getSelectedfilesSize(fromfile_ids, frompi_id);
            string status = ToolUtils.getJson(result, ConstOperation.KeyOfStatus);

            // An empty answer is rejected before status is compared. Either failure shows an alert
            // and sends cstojs_SetCopyCompleteIsTrue to the page.
            if (result == "" || !status.Equals(ServerResultStatus.S200))
            {
                ExAlert.GetInstance().ShowAlert("服务异常，请稍后再试", null);
                this.cw.addCSharpToJsEventHandler("cstojs_SetCopyCompleteIsTrue", new object[] { });
                return "";
            }
            // long.Parse throws when the answer has no numeric selectSize, and nothing here
            // catches it.
            long selectSize = long.Parse(ToolUtils.getJson(result, "selectSize"));

            //检查空间是否够用
            int hasSpace = fileinfo.CheckPIDiskSpace(topi_id, selectSize);

            // CheckPIDiskSpace returning -1 gives an alert and stops. A result of 1 or 2 opens
            // FrmScale modally with UsedStatus.Space or UsedStatus.Limit, only 0 starts the copy,
            // and any other value ends with no action.
            if (hasSpace == -1)
            {
                ExAlert.GetInstance().ShowAlert("网络异常，请重试！", null);
                this.cw.addCSharpToJsEventHandler("cstojs_SetCopyCompleteIsTrue", new object[] { });
                return "";
            }

            //没有上限
            if (hasSpace == 1)
            {
                FrmScale scaleFrmCd = new FrmScale(UsedStatus.Space, topi_id);
                scaleFrmCd.ShowDialog();
            }
            //有上限
            else if (hasSpace == 2)
            {
                FrmScale f2 = new FrmScale(UsedStatus.Limit, topi_id);
                f2.ShowDialog();
            }

            if (hasSpace == 0)
            {
                // The copy runs inside the modal FrmCopyLoading, so this call returns only after
                // that dialog closes; the final "0" is passed through.
                FrmCopyLoading frmCL = new FrmCopyLoading(fromfile_ids, frompi_id, fromproj_id, tofile_id, topi_id, toproj_id, user_id, fileName, "0");
                frmCL.ShowDialog();
            }
            return "";
        }

        public string SaveToMyDisk(string fromfile_ids, string frompi_id, string fromproj_id, string tofile_id, string topi_id, string toproj_id, string user_id, string fileName)
        {
            // Makes the same size and space checks as doCopy but sends no copy-complete callback
            // on failure. Only a space result of 0 saves, and only then is the raw save answer
            // returned.
            FileInfo fileinfo = new FileInfo();
            //获取所选的文件大小
            string result = fileinfo.getSelectedfilesSize(fromfile_ids, frompi_id);
            string status = ToolUtils.getJson(result, ConstOperation.KeyOfStatus);

            if (result == "" || !status.Equals(ServerResultStatus.S200))
            {
                ExAlert.GetInstance().ShowAlert("服务异常，请稍后再试", null);
                return "";
            }
            long selectSize = long.Parse(ToolUtils.getJson(result, "selectSize"));

            //检查空间是否够用
            int hasSpace = fileinfo.CheckPIDiskSpace(topi_id, selectSize);

            if (hasSpace == -1)
            {
                ExAlert.GetInstance().ShowAlert("网络异常，请重试！", null);
                return "";
            }

            //没有上限
            if (hasSpace == 1)
            {
                FrmScale scaleFrmCd = new FrmScale(UsedStatus.Space, topi_id);
                scaleFrmCd.ShowDialog();
            }
            //有上限
            else if (hasSpace == 2)
            {
                FrmScale f2 = new FrmScale(UsedStatus.Limit, topi_id);
                f2.ShowDialog();
            }

            if (hasSpace == 0)
            {
                // The save runs on the calling thread with a final argument of "0", and its answer
                // is returned after the alert.
                string ret = fileinfo.SaveToMyDisk(fromfile_ids, frompi_id, fromproj_id, tofile_id, topi_id, toproj_id, user_id, "0");
                // The message is chosen from the status of the save answer in ret.
                status = ToolUtils.getJson(ret, ConstOperation.KeyOfStatus);
                string msg = ServerResultStatus.S200.Equals(status) ? "保存成功,可前往个人网盘查看！" : "网速较慢，请稍后再试";

                ExAlert.GetInstance().ShowAlert(msg, null);
                return ret;
            }

            return "";
        }

        public string cutFile(string pi_id, string proj_id, string parent_id, string file_id, string user_id, string fromproj_id)
        {
            // The target pi_id and proj_id are set on the FileInfo object, while fromproj_id goes
            // with the call, so source and target project are carried separately.
            FileInfo fileinfo = new FileInfo();
            fileinfo.pi_id = pi_id;
            fileinfo.proj_id = proj_id;
            return fileinfo.cutFile(parent_id, file_id, user_id, fromproj_id);
        }

        public bool existDirOrDoc(string files, string pi_id, string parent_id)
        {
            FileInfo fileinfo = new FileInfo();
            bool res = fileinfo.existDirOrDoc(files, pi_id, parent_id);
            return res;
        }

        public bool makeSureDelete(string hasConn, string pi_id, string proj_id, string folders, string parentids, string delcount, string filename)
        {
            FileInfo fileinfo = new FileInfo();
            //只有客户端使用（弹框用）
            fileinfo.CommonDB = this.CommonDB;
            return fileinfo.makeSureDelete(hasConn, pi_id, proj_id, folders, parentids, delcount, filename);
        }

        public void deleteFile(string pi_id, string proj_id, string parent_id, string file_ids, string types, string user_id, string filePath, string fileName)
        {
            // The delete is handed to FrmDeleteLoading and shown modally, so this call returns
            // only when that dialog closes.
            FrmDeleteLoading frmLoad = new FrmDeleteLoading(pi_id, proj_id, parent_id, file_ids, types, user_id, filePath, fileName);
            frmLoad.ShowDialog();
        }

        public string getFileParent(string pi_id, string proj_id, string file_id)
        {
            FileInfo fileinfo = new FileInfo();
            fileinfo.pi_id = pi_id;
            fileinfo.proj_id = proj_id;
            // Both parent lookups set pi_id and proj_id on FileInfo and pass only file_id; the
            // next method calls getFileParentOfNoDel instead.
            return fileinfo.getFileParent(file_id);
        }

        public string getFileParentOfNoDel(string pi_id, string proj_id, string file_id)
        {
            FileInfo fileinfo = new FileInfo();
            fileinfo.pi_id = pi_id;
            fileinfo.proj_id = proj_id;
            return fileinfo.getFileParentOfNoDel(file_id);
        }

        public bool reName(string file_id, string pi_id, string proj_id, string newName)
        {
            FileInfo fileinfo = new FileInfo();
            fileinfo.pi_id = pi_id;
            fileinfo.proj_id = proj_id;
            // The rename is recorded under main_userId, not under an id supplied by the caller.
            return fileinfo.reName(file_id, newName, main_userId);
        }

        public string getDirOrDoc(string pi_id, string proj_id, string file_id)
        {
            FileInfo fileinfo = new FileInfo();
            fileinfo.pi_id = pi_id;
            fileinfo.proj_id = proj_id;
            return fileinfo.getDirOrDoc(file_id);
        }

        public void getDocListByIds(string pi_id, string proj_id, string file_ids)
        {
            FileInfo fileinfo = new FileInfo();
            fileinfo.pi_id = pi_id;
            fileinfo.proj_id = proj_id;
            // The answer is parsed as a JSON array and each element is serialized to its own
            // string, so downloadFiles gets one JSON text per document; an empty array gives an
            // empty string[].
            string result = fileinfo.getDocListByIds(file_ids);

            JArray jsonObj = ToolUtils.getJsonArrayObj(result);
            string[] arr = new string[jsonObj.Count];
            for (int i = 0; i < jsonObj.Count; i++)
            {
                arr[i] = jsonObj[i].ToString();
            }
            downloadFiles(arr);
        }
    }
}
