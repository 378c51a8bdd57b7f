/*
 * Holds the server method names for system templates and reads and writes local records about
 * them. getProjTemplateType turns the stored Sys_template rows into a JSON string.
 * checkSysTemplateHasUpdate asks the server whether templates changed since a remembered check
 * time, and updateCheckTime stamps that time in the ad_tip table. Both check methods share one
 * ad_tip row per project, keyed by "check_systemplate" and proj_id, so the time updateCheckTime
 * writes becomes the check_time a later check sends, limited to at most seven days back.
 * TempNameComparer orders TreeViewTemplate nodes by name the way Windows Explorer does.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TorreLor.Client.Common;
using TorreLor.Client.Util;
using TorreLor.Dapper;
using TorreLor.Dapper.SQL;
using TorreLor.Model;
using Newtonsoft.Json;
using TorreLor.Client.model.project;

namespace TorreLor.Client.model.custemplate
{
    public class SysTemplatePara
    {
        /// <summary>
        /// Method and model names passed as strings to the server; of this group, the methods below
        /// use only querySysTemplateHasUpdate.
        /// </summary>
        public static String SysTemplateModel = "SysTemplateModel";
        public static String getSysFiles = "getSysFiles";
        public static String getSysTemplateInfo = "getSysTemplateInfo";
        public static String getLeftDirList = "getLeftDirList";
        public static String querySysTemplateHasUpdate = "querySysTemplateHasUpdate";
        public static String getSelectedSysSize = "getSelectedSysSize";
        public static String getAllTopCategory = "getAllTopCategory";
        /// <summary>
        /// 获取所有已安装的系统模板分类
        /// </summary>
        /// <param name="PersonalDB"></param>
        /// <returns></returns>
        public static String getProjTemplateType(DbBase PersonalDB)
        {
            // Stays empty when the query yields no rows, so callers get "" rather than "[]" for an
            // empty result.
            String retstr = "";
            List<Sys_template> all = DapperEx.Query<Sys_template>(PersonalDB, null).ToList();
            if (all != null && all.Count > 0)
            {
                retstr = JsonConvert.SerializeObject(all);
            }
            return retstr;
        }


        /// <summary>
        /// 检查包含所有项目类型的所有系统模板是否更新
        /// 
        /// </summary>
        /// <param name="pi_id"></param>
        /// <param name="proj_id"></param>
        /// <param name="PersonalDB"></param> 
        /// <returns></returns>
        public static String checkSysTemplateHasUpdate(String pi_id,String proj_id, DbBase PersonalDB)
        {
            try
            {
                //检查系统模块是否更新
                String key = "check_systemplate";
                String sqlquery = "select * from ad_tip where key = @key and proj_id = @proj_id";
                // SingleOrDefault gives null when no row exists and throws if more than one row
                // matches; that throw is swallowed below and the method answers "false".
                var ti = PersonalDB.DbConnecttion.Query<Ad_tip>(sqlquery, new { key = key, proj_id = proj_id }).SingleOrDefault();
                String[,] para;
                // Two layouts: with no stored time only pi_id and proj_id are sent, otherwise
                // check_time is added as a third pair.
                if (ti == null)
                {
                    para = new string[,]
                    {
                        {"pi_id",pi_id},
                        {"proj_id",proj_id}
                    };
                }
                else
                {
                    String tip_time = ti.tip_time;

                    DateTime today = DateTime.Now;
                    today = today.AddDays(-7);
                    String today_str = today.ToString("yyyy-MM-dd HH:mm:ss");
                    // Both strings use the fixed-width "yyyy-MM-dd HH:mm:ss" layout, in which a
                    // later time also compares greater as text, provided tip_time was written in
                    // that layout as updateCheckTime does.
                    int data = tip_time.CompareTo(today_str);
                    String time = "";
                    // Picks the later of the two times, so the server never gets a check_time more
                    // than seven days old: a tip_time from three days ago is sent as is, while one
                    // from ten days ago is replaced by now minus seven days.
                    if (data < 0)
                    {
                        time = today_str;
                    }
                    else
                    {
                        time = tip_time;
                    }

                    para = new string[,]
                    {
                        {"pi_id",pi_id},
                        {"proj_id",proj_id},
                        {"check_time",time},
                    };
                }
                // The request goes to ProjectParameter.ProjectModel with this class's
                // querySysTemplateHasUpdate name; only status S200 means an update exists, and any
                // other status or any exception yields "false".
                var reg_re = ServerOperation.doingMethod(ProjectParameter.ProjectModel,  querySysTemplateHasUpdate, para);
                String status = ToolUtils.getJson(reg_re, "status");
                if (status.Equals(ServerResultStatus.S200))
                {
                    return "true";
                }
            }
            catch (System.Exception)
            {
               
            }
            return "false";
        }

        /// <summary>
        /// 添加或者更新检查系统模板时间字段
        /// </summary>
        /// <param name="PersonalDB"></param>
        public static void updateCheckTime(DbBase PersonalDB, String proj_id)
        {
            // Any database failure is swallowed, so the previous tip_time, if any, stays and the
            // next check uses it.
            try
            {
                String check_time = "check_systemplate";
                String sys_time= DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
                String sqlStr = "select * from ad_tip where key = @key and proj_id = @proj_id";
                // The record is built before the lookup but is used only when no row exists yet
                // for this key and project.
                Ad_tip tip = new Ad_tip();
                tip.key = check_time;
                tip.proj_id = proj_id;
                tip.tip_time = sys_time;
                var checkModel = PersonalDB.DbConnecttion.Query<Ad_tip>(sqlStr, new { key = check_time, proj_id = proj_id }).SingleOrDefault();
                // Insert-or-update keyed on key and proj_id keeps a single row per project, which
                // the SingleOrDefault lookup in checkSysTemplateHasUpdate relies on.
                if (checkModel == null)
                {
                    DapperEx.Insert<Ad_tip>(PersonalDB, tip);
                }
                else
                {
                    String sql = "update ad_tip set tip_time = @tip_time where key = @key and proj_id = @proj_id";
                    SqlMapper.Execute(PersonalDB.DbConnecttion, sql, new { tip_time = sys_time, key = check_time, proj_id = proj_id });
                }
            }
            catch (System.Exception)
            {

            }
        }
    }

    /// <summary>
    /// Windows排序算法，用于排序目录下的文件
    /// </summary>
    public class TempNameComparer : IComparer<TreeViewTemplate>
    {
        /// <summary>
        /// StrCmpLogicalW from Shlwapi compares runs of digits as numbers and ignores case, so
        /// "file2" sorts before "file10"; it exists only on Windows.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("Shlwapi.dll", CharSet = System.Runtime.InteropServices.CharSet.Unicode)]
        private static extern int StrCmpLogicalW(String psz1, String psz2);
        public int Compare(TreeViewTemplate tempx, TreeViewTemplate tempy)
        {
            return StrCmpLogicalW(tempx.Name, tempy.Name);
        }
    }
}
