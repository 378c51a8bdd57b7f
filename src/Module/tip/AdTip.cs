/*
 * Reads and writes rows of the local ad_tip table, each identified by a key such as ALL_SEARCH_TIP
 * or CONTENT_SEARCH_ICON. The status column holds IS_READ "1" or NO_READ "0". addAdTip stamps the
 * current date, and updateAdTip takes every field, tip_time included, from its caller.
 */
using TorreLor.Dapper;
using TorreLor.Model;
using System;
using System.Linq;
namespace TorreLor.Client.Module.tip
{
    class AdTip
    {
        public static String IS_READ = "1";
        public static String NO_READ = "0";

        //全文搜索提示
        public static string ALL_SEARCH_TIP = "all_search_tip";
        //close 图标显示
        public static String CONTENT_SEARCH_ICON = "content_search_icon";
        public static Ad_tip getAdTip(string key, DbBase PersonalDB)
        {
           
            String sql = "select * from ad_tip where key = @key";
            // Returns null when no row has the key, and throws if more than one does.
            Ad_tip ts = PersonalDB.DbConnecttion.Query<Ad_tip>(sql, new { key = key }).SingleOrDefault();
            return ts;
        }
        public static bool addAdTip(string key, String pi_id, String proj_id, String status, DbBase PersonalDB) {

            // ToShortDateString follows the current culture, so the stored format varies by
            // machine settings.
            string date = DateTime.Now.ToShortDateString();
            Ad_tip ts = new Ad_tip();
            ts.key = key;
            ts.pi_id = pi_id;
            ts.proj_id = proj_id;
           
            ts.status = status;
            ts.tip_time = date;

            bool state = PersonalDB.Insert(ts);
            return state;
        
        }
        public static bool updateAdTip(string key, String pi_id, String proj_id, String status, String tip_time, DbBase PersonalDB) {

            // A fresh object is built, so every field is overwritten with the arguments, even ones
            // the caller may not mean to change.
            Ad_tip ts = new Ad_tip();
            ts.key = key;
            ts.pi_id = pi_id;
            ts.proj_id = proj_id;

            ts.status = status;
            ts.tip_time = tip_time;

            bool state = PersonalDB.Update(ts);
            return state;
        }
    }
}
