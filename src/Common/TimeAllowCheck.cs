/*
 * Checks the clock every 10 seconds on a timer and shows a warning in the UI when the check fails.
 * While failures continue, the warning repeats about once a minute. RunCheck creates one shared
 * instance the first time it is called and starts its timer. Timer_Elapsed tracks the previous
 * result and how long failures have lasted, and Alert hands the message to the main form's thread.
 */
using TorreLor.Utils;
using System;
using System.ComponentModel;
using System.Net.Sockets;
using System.Threading;
using System.Timers;

namespace TorreLor.Client.Common
{
    /// <summary>
    /// 时间间隔检测
    /// </summary>
    [Description("TimeAllowCheck:时间间隔检测")]
    public class TimeAllowCheck
    {
        private System.Timers.Timer timer = new System.Timers.Timer();
        private bool lastStatus = true;
        private int lastTime = 0;

        //每次检测的间隔10秒
        const int checkInterval = 10000;
        //连续错误,间隔1分钟提示一次
        const int tipsTime = 60 * 1000;
        static TimeAllowCheck _instance;
        public static void RunCheck()
        {
            if (_instance == null)
                _instance = new TimeAllowCheck();
            _instance.Run();
        }

        public TimeAllowCheck()
        {
            timer.Interval = checkInterval;
            timer.Elapsed += new System.Timers.ElapsedEventHandler(Timer_Elapsed);
        }

        public void Run()
        {
            timer.Enabled = true;
            timer.Start();
        }

        void Timer_Elapsed(object sender, ElapsedEventArgs e)
        {
            bool success = Util.ToolUtils.TimeAllow(15);
            if (!success)
            {
                if (lastStatus)
                {
                    Alert();
                }
                else
                {
                    // With steady failure, tick 1 alerts and ticks 2 to 6 raise lastTime to 60000.
                    // Tick 7 alerts and resets it to 0, so after that an alert comes every seventh
                    // tick.
                    if (lastTime >= tipsTime)
                    {
                        Alert();
                        lastTime = 0;
                        lastStatus = success;
                        return;
                    }
                }
                lastTime += checkInterval;
                lastStatus = success;
            }
            else
            {
                lastStatus = success;
                lastTime = 0;
            }
        }
        public void Alert()
        {
           
            // Elapsed runs on a thread-pool thread, so the alert is marshalled onto the main
            // form's UI thread.
            FrmMain.GetInstance().BeginInvoke(new Action(() =>
            {
                UC.ExAlert.GetInstance().ShowAlert("您计算机的日期/时间与准确时间误差较大，会造成云协作上传、下载、头像、聊天图片等功能不可用，请及时修改！", null);
            }));
        }
    }
}
