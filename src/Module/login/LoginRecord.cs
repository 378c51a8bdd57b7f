/*
 * Keeps one login date per user in the personal database and sets ConstOperation.FULL_CACHE when a
 * full-text index download is due: on a user's first recorded login, or when the stored date is
 * more than LOGIN_INTERVAL days old. The flag is only ever set here, never cleared. Each
 * successful call overwrites the stored date with today's date.
 */
using Alphaleonis.Win32.Filesystem;
using Alphaleonis.Win32.Security;
using Newtonsoft.Json.Linq;
using TorreLor.Client.Common;
using TorreLor.Client.model.fileinfo;
using TorreLor.Client.Util;
using TorreLor.Dapper;
using TorreLor.Dapper.SQL;
using TorreLor.Model;
using TorreLor.Utils;
using System;
using System.Linq;
using System.Windows.Forms;

namespace TorreLor.Client.Module.login
{
    /**
     * 记录登录信息
     */
    class LoginRecord
    {
        private static readonly ILogger logger = LoggerFactory.GetLogger(System.Reflection.MethodInfo.GetCurrentMethod().DeclaringType.ToString());
        /**
         * 保存登录记录，控制全文索引下载的
         */
        public static void saveLoginRecord(string user_id)
        {
            try
            {
                // 从数据库查询登录记录
                Login_record login = null;
                // Dates are stored as current-culture short date strings with no time part, so the
                // interval check counts whole calendar days.
                string now = DateTime.Now.ToShortDateString();
                string queryLoginRecord = "select * from login_record where user_id = @user_id";
                // SingleOrDefault throws if more than one row exists for the user; that exception
                // is caught and logged below.
                login = FrmMain.GetInstance().PersonalDB.DbConnecttion.Query<Login_record>(queryLoginRecord, new { user_id = user_id }).SingleOrDefault();
                if (login == null)
                {
                    // 没有登录记录
                    login = new Login_record();
                    login.user_id = user_id;
                    login.login_time = now;
                    // 保存登录记录
                    FrmMain.GetInstance().PersonalDB.Insert(login);
                    // 没有登录记录，下载全文索引
                    ConstOperation.FULL_CACHE = true;
                }
                else
                {
                    // 有登录记录，比较时间
                    string login_db_time = login.login_time;//数据库的记录
                    DateTime login_db_date = Convert.ToDateTime(login_db_time);
                    // With LOGIN_INTERVAL 7, a stored date of day 1 checked on day 9 gives 8 days,
                    // which is more than 7, so the index is downloaded. Checked on day 8 it gives
                    // exactly 7, so no download.
                    if (Convert.ToDateTime(now).Subtract(login_db_date).Days > ConstOperation.LOGIN_INTERVAL)
                    {
                        // 登录日期离现在间隔已经超过设定天数了，需要下载全文索引
                        ConstOperation.FULL_CACHE = true;
                    }
                    // 无论是否超过设定天数，均更新登录记录
                    login.login_time = now;
                    FrmMain.GetInstance().PersonalDB.Update(login);
                }
            }
            catch (Exception e)
            {
                // A failed Update is logged here, but FULL_CACHE may already have been set above.
                logger.Error("新增或修改登录记录失败：" + e);
            }
        }
    }
}
