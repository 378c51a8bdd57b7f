/*
 * Keeps search history in the local personal database. addSearchRecord and addSearchTab insert
 * rows stamped with the local time. querySearchRecord sends the five most recent distinct texts of
 * a type to the page through the main form's "cstojs_GetSearchRecord" event. delSearchRecord
 * removes every record of a type. Errors are logged through the main form's logger and not
 * rethrown.
 */
using Newtonsoft.Json;
using TorreLor.Dapper;
using TorreLor.Model;
using TorreLor.Utils;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
        
namespace TorreLor.Client.Module.serach
{
    class SearchTab
    {
        private static readonly ILogger logger = LoggerFactory.GetLogger(MethodBase.GetCurrentMethod().DeclaringType.ToString());
        public void addSearchRecord(DbBase PersonalDB, string se_text, string se_type)
        {
            try
            {
                Search_Record sr = new Search_Record();
                sr.se_text = se_text;
                sr.se_type = se_type;
                // The time is stored as text in a fixed-width, largest-unit-first format, so
                // string order matches time order. The query's ORDER BY se_time relies on this.
                sr.se_time = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
                PersonalDB.Insert(sr);
            }
            catch (Exception ex)
            {
                FrmMain.GetInstance().logger.Error("[搜索记录插入失败]", ex);
            }
        }

        public void querySearchRecord(DbBase PersonalDB, string se_type) {
            string sql = "";
            try
            {
                // An empty type runs no query and sends nothing to the page.
                if (!"".Equals(se_type))
                {
                    // Grouping by se_text gives one row per text with its latest time, and limit
                    // 0,5 keeps at most five. A text searched three times counts once.
                    sql = @"SELECT se_text ,se_type,MAX(se_time) as se_time
 FROM search_record where se_type = @se_type
 GROUP BY se_text order by se_time desc
 limit 0,5 ";
                    List<Search_Record> list = PersonalDB.DbConnecttion.Query<Search_Record>(sql, new { se_type = se_type }).ToList();
                    // The list is passed to the page as a JSON array; no matches give "[]".
                    FrmMain.GetInstance().cw.addCSharpToJsEventHandler("cstojs_GetSearchRecord", new object[] { JsonConvert.SerializeObject(list) });

                }
            }
            catch (Exception ex)
            {
                FrmMain.GetInstance().logger.Error("[搜索记录查询失败]", ex);
            }


        }

        public void delSearchRecord(DbBase PersonalDB, string se_type) {
            string sql = "";
            try
            {
                if (!"".Equals(se_type))
                {
                    // Removes every record of the type, not just the five shown.
                    sql = "delete  from search_record where se_type = @se_type";
                    PersonalDB.DbConnecttion.Query(sql, new { se_type = se_type });
                }
            }
            catch (Exception ex)
            {
                FrmMain.GetInstance().logger.Error("[删除搜索记录失败]", ex);
            }


        }
        public void addSearchTab(DbBase PersonalDB, string ta_type)
        {
            try
            {
                Search_Tab sr = new Search_Tab();
                sr.ta_type = ta_type;
                // Only the type and the local time are stored for each tab opening.
                sr.ta_time = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
                PersonalDB.Insert(sr);
            }
            catch (Exception ex)
            {
                FrmMain.GetInstance().logger.Error("[搜索弹框记录插入失败]", ex);
            }
        }
    }
}
