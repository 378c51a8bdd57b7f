using System;
using System.Windows.Forms;
using TorreLor.Client.Common;
using TorreLor.Utils;

namespace TorreLor.Client
{
    /// <summary>
    /// The start. The login program that signs the user in is not part of this client; it hands
    /// over the user id, login name and token, which are taken here from the command line.
    /// </summary>
    static class Program
    {
        [STAThread]
        static void Main(string[] args)
        {
            if (args.Length < 3)
            {
                Console.Error.WriteLine("usage: Syverio-Dms-Client.exe <userId> <loginName> <token>");
                return;
            }
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);

            FrmMain main = FrmMain.GetInstance();
            main.main_userId = args[0];
            main.main_loginName = args[1];
            ConstOperation.ParaTokenValue = args[2];
            ConstOperation.ServiceTime = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
            Global.LoginUserId = args[0];

            Global.initAllLocalDirs();
            // The login program leaves the user's settings file (read by the privacy lock and the settings);
            // the start, standing in for it, writes an empty one when there is none.
            string settings = Util.ToolUtils.getLoginConfigPath(args[0]);
            if (!System.IO.File.Exists(settings)) SysConfig.WriteValue(settings, "{}", "System", "Config");
            // Mono's PictureBox throws when a hover picture (ImageLocation) is set while the last one still loads; with no
            // handler Mono calls Application.Exit, whose close the window cancels by hiding to the tray: logged instead.
            Application.ThreadException += (s, e) => LoggerFactory.GetLogger("Program").Error("ThreadException", e.Exception);
            Application.Run(main);
        }
    }
}
