/*
 * Runs the main window's startup, its background loading and progress tips, full refresh, and the
 * search box. Main_Load does UI setup on the UI thread, then starts bw_initSystem (system config,
 * message queue, cache, then a reload loop for the page). It also starts bw_memory_clear, a
 * network check and a task that recreates OnlineBrowser every 5 seconds. bw_chrome_load_DoWork
 * steps through five stages in the shared prompt_value field, which a 3-second timer reports
 * together with a random tip through the shared bw worker. Search typing is debounced through
 * timerChanged, mateText and two millisecond timestamps before the query goes to the page through
 * cw.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data.SqlClient;
using System.Drawing;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Web;
using System.Windows.Forms;
using System.Diagnostics;
using Aliyun.OSS;
using TorreLor.Client.Common;
using TorreLor.Client.Module.fileinfo;
using TorreLor.Client.Module.onlinebrowser;
using TorreLor.Client.Module.Popup;
using TorreLor.Client.Util;
using TorreLor.Dapper;
using TorreLor.Utils;
using ToolUtils = TorreLor.Client.Util.ToolUtils;
using System.Reflection;
using Newtonsoft.Json.Linq;
using TorreLor.Message;
using TorreLor.Client.Module.login;
using TorreLor.Client.Module.msginfo;
using TorreLor.Client.UC;

namespace TorreLor.Client
{
    public partial class FrmMain : Form
    {
        /// <summary>
        /// InitDataBase runs before CommonDB and PersonalDB are handed to MQMessageService, and the
        /// user id is stored globally before the login record and user info calls.
        /// </summary>
        private void Main_Load(object sender, EventArgs e)
        {
            //窗口加载事件方法
            timerChanged.Enabled = true;
            // An exception in any setup step is logged and skips the rest of this block, but the
            // workers, network check and tasks below still start.
            try
            {

                _load_initControls();

                ShowtheWait();

                InitDataBase();//初始化本地数据库c:/dms/db/
                TorreLor.Client.Common.ConstOperation.User_Id = main_userId;

                LoginRecord.saveLoginRecord(main_userId);//把账号记录到本地
                msgInfo = new MessageInfo();
                messageService = new MQMessageService(CommonDB, PersonalDB, msgInfo);
                //加载系统配置内容
                loadSelfConfig();
                //获取并设置用户信息
                getAndShowUserInfo();

                normalAuditPng = ".\\image\\normal\\normal_audit.png";
                pb_audit.ImageLocation = normalAuditPng;

                initTuoPanMsgPop();
                panel_more.BringToFront();
                icon_tuopan.Visible = true;
                LoadChrome();//2.加载室间

            }
            catch (Exception bex)
            {
                logger.Error("[Main_Load] error", bex);
            }

            // The IsBusy checks matter because RunWorkerAsync throws InvalidOperationException
            // when the worker is already running.
            if (!bw_initSystem.IsBusy)
                bw_initSystem.RunWorkerAsync();

            if (!bw_memory_clear.IsBusy)
                bw_memory_clear.RunWorkerAsync();
            
            runCheckNetWork(); //启动之前检测下网络

            //执行管理员提醒服务
            ServerInviteTip.GetInstance().Run();

            // This task loops forever on a pool thread, building a new OnlineBrowser and calling
            // initBrowser every 5 seconds; exceptions are swallowed so the loop keeps going.
            Task.Factory.StartNew(() =>
            {
                while (true)
                {
                    try
                    {
                        OnlineBrowser ob = new OnlineBrowser();
                        ob.initBrowser();
                    }
                    catch (Exception)
                    {

                    }
                    Thread.Sleep(5000);
                }
            });


        }

        /// <summary>
        /// Runs on a worker thread; initSystemConfig is called before MessageCore is built from the
        /// failover URLs in ConstOperation.
        /// </summary>
        private void bw_initSystem_DoWork(object sender, DoWorkEventArgs e)
        {

            Console.WriteLine("我开始加载系统配置了......................................");

            //先获取下系统配置
            SystemConfig.initSystemConfig();//初始化系统配置信息
            Console.WriteLine(TorreLor.Client.Common.ConstOperation.MsgMq_FailoverUrl + " " + TorreLor.Client.Common.ConstOperation.FileMq_FailoverUrl);
            //初始化 MQ服务
            MessageCore = new MessageCore(TorreLor.Client.Common.ConstOperation.MsgMq_FailoverUrl, TorreLor.Client.Common.ConstOperation.FileMq_FailoverUrl);
            // The service time is read once, so every message received later is handled against
            // this same login value.
            string loginDate = TorreLor.Client.Common.ConstOperation.ServiceTime;
            Console.WriteLine("登录时间 " + loginDate);
            // Each message gets its own task, so the receive callback returns without waiting for
            // RecMessage.
            MessageCore.onReceive += (message) =>
            {
                Task.Factory.StartNew(() =>
                {
                    RecMessage(message, loginDate);
                });

            };

            // Cache, local config update and online status start only when createDefaultPiProj
            // returns true; otherwise the worker ends here.
            if (createDefaultPiProj())
            {
                Common.Cache.initCacheThread();//初始化缓存把所有基础的数据放到缓存中
                UpdateLocalConfig.uplocalConfig(CommonDB, PersonalDB);
                UserOnLine onLine = new UserOnLine();
                onLine.Start(main_userId);
                // The loop never exits, so this worker stays busy for the life of the form;
                // BeginInvoke makes LoadChrome run on the UI thread, as in Main_Load.
                while (true)
                {
                    if (ToolUtils.canReloadChrome())
                    {
                        this.BeginInvoke(new Action(() =>
                        {
                            LoadChrome();//2.加载室间
                        }));
                    }
                    Thread.Sleep(5000);  //5秒循环周期
                }
            }

        }
        /// <summary>
        /// Reads every skills_prompt row from PersonalDB on each call and picks one at random; with
        /// 5 rows, Next(5) gives an index from 0 to 4. An empty table gives "".
        /// </summary>
        public string getRandomSkillsPrompt()
        {
            string sql = "select * from skills_prompt";
            List<TorreLor.Model.Skills_Prompt> list_skill_prompt = SqlMapper.Query<TorreLor.Model.Skills_Prompt>(PersonalDB.DbConnecttion, sql, null, null, true, null, null).ToList();
            if (list_skill_prompt != null && list_skill_prompt.Count > 0)
            {
                Random random = new Random();
                int index = random.Next(list_skill_prompt.Count);
                return ("tips:" + list_skill_prompt[index].skills_content);
            }
            else
                return "";



        }

        /// <summary>
        /// Timer callback on a pool thread; it reports progress 10 with a two-element array of the
        /// current stage text and a tip, and only when a tip exists and bw is set.
        /// </summary>
        public void theout(object source, System.Timers.ElapsedEventArgs e)
        {
            if (getRandomSkillsPrompt() != "" && bw != null)
            {
                bw.ReportProgress(10, new String[] { prompt_value, getRandomSkillsPrompt() });
            }

        }
        /// <summary>
        /// prompt_value is written here at each stage and read by theout every 3 seconds, so the
        /// progress text follows the loading stages.
        /// </summary>
        private void bw_chrome_load_DoWork(object sender, DoWorkEventArgs e)
        {

            try
            {
                //用 System.Timers.Timer 对象声明一个时间对象 a  并设置时间为 3000 毫秒（3秒）
                System.Timers.Timer aTimer = new System.Timers.Timer(3000);

                // Kept in a field so theout can call ReportProgress from the timer thread.
                bw = sender as BackgroundWorker;
                //添加触发事件
                aTimer.Elapsed += new System.Timers.ElapsedEventHandler(theout);
                // 设置为自动循环触发
                aTimer.AutoReset = true;
                // 设置该 Timer 是否引发 System.Timers.Timer.Elapsed 事件
                aTimer.Enabled = true;

                prompt_value = "(1/5) 正在加载缓存数据...";
                // Polls every 200 ms until Cache.isLoadingSqlLite turns true, with no timeout.
                while (true)
                {
                    if (TorreLor.Client.Common.Cache.isLoadingSqlLite)
                    {
                        break;
                    }
                    Thread.Sleep(200);
                }

                prompt_value = "(2/5) 正在加载用户信息...";
                // The user list is pushed to the page only when AllUserInfoStr is non-empty.
                if (TorreLor.Client.Common.Cache.AllUserInfoStr != null && TorreLor.Client.Common.Cache.AllUserInfoStr.Length > 0)
                {
                    initAllUserToHtml();

                }
                //初始化文件和文件夹的方法
                initBasicInfoToHtml();

                prompt_value = "(3/5) 正在加载项目组项目信息...";
                // 加载项目组以及项目中的人数信息
                addProjItem();

                // Stage 4 is reported directly as a plain string, not as the array that theout
                // sends.
                bw.ReportProgress(10, "(4/5) 正在加载消息...");
                prompt_value = "(4/5) 正在加载消息...";
                cw.addCSharpToJsEventHandler("cstojs_initDefaultPage");

                prompt_value = "(5/5) 加载完成";
                // Disabling the timer here stops further tip reports once stage 5 is set.
                aTimer.Enabled = false;


                //1.初始化云盘的基本信息
                GetInstance().cw.addCSharpToJsEventHandler("cstojs_InitCloudHomeProperties", new string[] { TorreLor.Client.Common.ConstOperation.PUB_PI_NUMBER, TorreLor.Client.Common.ConstOperation.PUB_PROJ_NUMBER, TorreLor.Client.Common.ConstOperation.PUB_PROJ_ID });

                // The failed-update check starts 3 seconds later on its own task, so the rest of
                // this method does not wait for it.
                Task.Factory.StartNew(() =>
                {
                    System.Threading.Thread.Sleep(3000);
                    FileCheckUpdateFail fileCheckUpdateFail = new FileCheckUpdateFail();
                    fileCheckUpdateFail.checkFileFailUpdate();
                });

                // An empty firstlg means the guide has not been shown yet. Writing "1" afterwards
                // makes later loads show the ad instead.
                string firstlg = Module.Advertisement.ReadValueByKey("", "ad", "firstlg");
                if ("".Equals(firstlg))
                {
                    GetInstance().cw.addCSharpToJsEventHandler("cstojs_ShowMainGuide", new string[] { "" });
                    Module.Advertisement.WriteValueByKey("", "1", "ad", "firstlg");
                }
                else
                {
                    GetInstance().cw.addCSharpToJsEventHandler("cstojs_InitAD", new string[] { "" });
                }

                Common.TimeAllowCheck.RunCheck();
            }
            catch (Exception e1)
            {
                logger.Error("[bw_chrome_load_DoWork]", e1);
                logger.Error(e1.StackTrace, null);
            }
        }
        /// <summary>
        /// The three mouse handlers swap the refresh icon between its pressed, hover and normal
        /// images.
        /// </summary>
        private void pb_refresh_MouseDown(object sender, MouseEventArgs e)
        {
            pb_refresh.ImageLocation = ".\\image\\down\\down_refresh.png";
        }

        private void pb_refresh_MouseMove(object sender, MouseEventArgs e)
        {
            pb_refresh.ImageLocation = ".\\image\\hover\\hover_refresh.png";
        }

        private void pb_refresh_MouseLeave(object sender, EventArgs e)
        {
            pb_refresh.ImageLocation = ".\\image\\normal\\normal_refresh.png";
        }

        /// <summary>
        /// The temporary search window is closed before the full refresh starts.
        /// </summary>
        private void pb_refresh_Click(object sender, EventArgs e)
        {
            cw.addCSharpToJsEventHandler("cstojs_CloseTempSearchWin", new string[] { "" });
            refreshAllContent();
        }

        /// <summary>
        /// Sets the global IS_REFRESH flag, clears the search box and shows the wait display before
        /// asking the page to refresh everything.
        /// </summary>
        public void refreshAllContent()
        {
            TorreLor.Client.Common.ConstOperation.IS_REFRESH = true;
            exLoginTextBox1.Text = "";
            ShowtheWait();
            cw.addCSharpToJsEventHandler("cstojs_globleRefresh");
        }

        /// <summary>
        /// Draws a white border inside each cell; subtracting 1 from width and height keeps the
        /// right and bottom edges within the cell bounds.
        /// </summary>
        private void tableLayoutPanel2_CellPaint(object sender, TableLayoutCellPaintEventArgs e)
        {
            //这是用来通过边框显示tablelayoutpanel的各个部分。
            Pen borderPen = new Pen(Color.White);
            e.Graphics.DrawRectangle(borderPen, e.CellBounds.X, e.CellBounds.Y,
                        e.CellBounds.Width - 1,
                        e.CellBounds.Height - 1);
        }

        /// <summary>
        /// Each keystroke stamps the time and text. Removing the handler before adding it keeps a
        /// single Elapsed subscription however many keys are typed.
        /// </summary>
        private void exLoginTextBox1_TextChanged(object sender, EventArgs e)
        {
            new_public_texttime = ToolUtils.getCurrentTimeMillis();
            mateText = exLoginTextBox1.Text;
            timerChanged.Interval = 100;//每100毫秒触发一次
            timerChanged.Elapsed -= new System.Timers.ElapsedEventHandler(Timer_Elapsed);
            timerChanged.Elapsed += new System.Timers.ElapsedEventHandler(Timer_Elapsed);
            timerChanged.Start();//如果不开启定时器则定时器不会工作
        }

        /// <summary>
        /// Runs every 100 ms on a pool thread. With the last keystroke at 10,000 ms, a tick at
        /// 10,400 gives 400 and does nothing; a tick at 10,600 gives 600, which is over 500. The
        /// timer then stops and the query is sent with mateText, so each pause sends one query.
        /// </summary>
        private void Timer_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
        {
            if (timerChanged.Enabled == true)
            {
               old_public_texttime = ToolUtils.getCurrentTimeMillis();
               long diff = old_public_texttime - new_public_texttime;
               if(diff>500)
                {
                    timerChanged.Enabled = false;
                    timerChanged.Stop();
                   cw.addCSharpToJsEventHandler("cstojs_FastMateTextChange", new string[] {mateText });
                    
                }
              //如果输入停顿超过500毫秒就触发查询服务
            }
        }

        /// <summary>
        /// Clicking the box turns the input method on and opens the temporary search window.
        /// </summary>
        private void exLoginTextBox1_MouseClick(object sender, MouseEventArgs e)
        {
            exLoginTextBox1.ImeMode = ImeMode.On;
            cw.addCSharpToJsEventHandler("cstojs_OpenTempSearchWin", new string[] { "" });
        }

        /// <summary>
        /// Enter asks the page for more results; no text is passed with the call.
        /// </summary>
        private void exLoginTextBox1_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode.Equals(Keys.Enter))
            {
                cw.addCSharpToJsEventHandler("cstojs_SearchMoreDatas", new string[] { "" });
            }
        }

        /// <summary>
        /// Puts text into the search box from outside the form, then asks the page to record the
        /// search.
        /// </summary>
        public void add_exLoginTextBox1Value(string text)
        {
            exLoginTextBox1.Text = text;
            cw.addCSharpToJsEventHandler("cstojs_SearchRecord", new string[] { "" });

        }


        /// <summary>
        /// Clicks on the surrounding panels, images and labels each close the temporary search
        /// window.
        /// </summary>
        private void tableLayoutPanel1_click(object sender, MouseEventArgs e)
        {
            cw.addCSharpToJsEventHandler("cstojs_CloseTempSearchWin", new string[] { "" });
        }

        private void pb_img_click(object sender, EventArgs e)
        {
            cw.addCSharpToJsEventHandler("cstojs_CloseTempSearchWin", new string[] { "" });
        }

        private void panel1_click(object sender, MouseEventArgs e)
        {
            cw.addCSharpToJsEventHandler("cstojs_CloseTempSearchWin", new string[] { "" });
        }

        private void lb_name_click(object sender, MouseEventArgs e)
        {
            cw.addCSharpToJsEventHandler("cstojs_CloseTempSearchWin", new string[] { "" });
        }

        private void panel3_click(object sender, MouseEventArgs e)
        {
            cw.addCSharpToJsEventHandler("cstojs_CloseTempSearchWin", new string[] { "" });
        }

        private void pbApp_click(object sender, MouseEventArgs e)
        {
            cw.addCSharpToJsEventHandler("cstojs_CloseTempSearchWin", new string[] { "" });
        }

        private void pb_network_click(object sender, MouseEventArgs e)
        {
            cw.addCSharpToJsEventHandler("cstojs_CloseTempSearchWin", new string[] { "" });
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            // Designer components are released only on an explicit dispose, not during
            // finalization.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

    }
}
