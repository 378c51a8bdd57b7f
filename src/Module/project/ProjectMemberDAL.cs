/*
 * Reads and writes project-member rows in the personal database, which the caller passes in as a
 * DbBase on every call; the class keeps no state. Insert, Update, Delete and Agree each look up
 * one row by the pi_id, proj_id and user_id triple. Insert refuses an existing triple, Update and
 * Delete need one, and Agree inserts or overwrites. DeleteItem removes every row for a pi_id and
 * user. queryProjectMember searches project_info rows instead and sends the matches to the page as
 * JSON.
 */
using System.Linq;
using System.Collections.Generic;
using TorreLor.Dapper;
using TorreLor.Dapper.SQL;
using TorreLor.Model;
using TorreLor.Client.Common;

namespace TorreLor.Client.Module.project
{
    /// <summary>
    /// 项目成员数据层访问类
    /// </summary>
    public class ProjectMemberDAL
    {
        /// <summary>
        /// 插入
        /// </summary>
        /// <param name="mb"></param>
        /// <param name="PersonalDB"></param>
        /// <returns></returns>
        public static bool Insert(Project_Member mb, DbBase PersonalDB)
        {
            // SingleOrDefault throws if more than one row has the same triple, so every lookup
            // here relies on the triple being unique. An existing row makes Insert return false.
            Project_Member member = PersonalDB.Query<Project_Member>().SingleOrDefault(m => m.pi_id == mb.pi_id && m.proj_id == mb.proj_id && m.user_id == mb.user_id);
            if (member != null) return false;
            return PersonalDB.Insert<Project_Member>(mb);
        }

        /// <summary>
        /// 更新
        /// </summary>
        /// <param name="mb"></param>
        /// <param name="PersonalDB"></param>
        /// <returns></returns>
        public static bool Update(Project_Member mb, DbBase PersonalDB)
        {
            // Only role_id, status, join_time and call_time are copied onto the stored row; other
            // fields of mb are ignored. Returns false if no row matches.
            Project_Member member = PersonalDB.Query<Project_Member>().SingleOrDefault(m => m.pi_id == mb.pi_id && m.proj_id == mb.proj_id && m.user_id == mb.user_id);
            if (member == null) return false;
            member.role_id = mb.role_id;
            member.status = mb.status;
            member.join_time = mb.join_time;
            member.call_time = mb.call_time;
          return  PersonalDB.Update(member);

          
        }

        /// <summary>
        /// 删除
        /// </summary>
        /// <param name="mb"></param>
        /// <param name="PersonalDB"></param>
        /// <returns></returns>
        public static bool Delete(Project_Member mb, DbBase PersonalDB)
        {

            Project_Member member = PersonalDB.Query<Project_Member>().SingleOrDefault(m => m.pi_id == mb.pi_id && m.proj_id == mb.proj_id && m.user_id == mb.user_id);
            if (member == null) return false;
            // The found row's id is formatted straight into the delete statement. The method
            // returns true only if at least one row was deleted.
            var sql = string.Format(" delete from  Project_Member  where id in ({0}) ", member.id);
            var res = PersonalDB.DbConnecttion.Execute(sql);
            return res > 0 ? true : false;


        }

        /// <summary>
        /// 接受邀请
        /// </summary>
        /// <param name="mb"></param>
        /// <param name="PersonalDB"></param>
        public static bool Agree(Project_Member mb, DbBase PersonalDB)
        {
            // Inserts or overwrites. When the row exists, mb takes its id and every field of mb is
            // written, unlike Update, which copies only four fields.
            Project_Member member = PersonalDB.Query<Project_Member>().SingleOrDefault(m => m.pi_id == mb.pi_id && m.proj_id == mb.proj_id && m.user_id == mb.user_id);
            if (member != null)
            {
                mb.id = member.id;
                return PersonalDB.Update<Project_Member>(mb);
            }
            return PersonalDB.Insert<Project_Member>(mb);
        }

        /// <summary>
        /// 批量接受项目邀请
        /// </summary>
        /// <param name="list"></param>
        /// <param name="PersonalDB"></param>
        public static void Agree(List<Project_Member> list, DbBase PersonalDB)
        {

            // Each result is ignored, so a member that fails to save does not stop the rest,
            // unless it throws.
            foreach (Project_Member mb in list)
            {
                Agree(mb, PersonalDB);
            }
        }

        //----------------------------移除个人项目空间下的关于该项目的项目组成员
        public static bool DeleteItem(Project_Member mb, DbBase PersonalDB)
        {
            // Matches on pi_id and user_id only, so rows for every proj_id under that pi_id are
            // removed.
            List<Project_Member> lstmbid = PersonalDB.Query<Project_Member>().Where(m => m.pi_id == mb.pi_id && m.user_id == mb.user_id).ToList();

            if (lstmbid != null && lstmbid.Count > 0)
            {
                var ids = string.Empty;

                for (int i = 0; i < lstmbid.Count; i++)
                {
                    // Builds a comma list. For ids 3 and 7 this gives "3,7,", and the trailing
                    // comma is cut off below to give "3,7".
                    ids = ids + lstmbid[i].id.ToString() + ",";
                }

                ids = ids.Substring(0, ids.Length - 1);
                var sql = string.Format(" delete from  Project_Member  where id in ({0}) ", ids);
                var res = PersonalDB.DbConnecttion.Execute(sql);
                return res > 0 ? true : false;
            }
            // Returns false when no row matched, as well as when the delete affected no rows.
            return false;
        }

        //搜索本地个人工作空间项目列表
        public void queryProjectMember(DbBase PersonalDB, string pi_ids, string mate_text, string types, string opera_type)
        {
            // pi_ids is split on commas, and the array is bound to @ids for the in clause.
            string[] ids = pi_ids.Split(',');
            // Wrapping the text in % makes a contains match: "abc" becomes "%abc%".
            string mate = "%" + mate_text + "%";

            System.Text.StringBuilder sql = new System.Text.StringBuilder("select * from project_info where pi_id in @ids ");
            // Empty text adds no filter. A types value other than the three labels also adds none,
            // so every project in the id list is returned.
            if (!"".Equals(mate_text))
            {
                if (types.Equals("全部"))
                {
                    sql.Append(" and (proj_name like @mate or proj_number like @mate)");
                }
                else if (types.Equals("项目名称"))
                {
                    sql.Append(" and proj_name like @mate ");
                }
                else if (types.Equals("项目ID"))
                {
                    sql.Append(" and proj_number like @mate ");
                }
            }

            List<Project_info> projInfos = PersonalDB.DbConnecttion.Query<Project_info>(sql.ToString(), new { ids = ids, mate = mate }).ToList();

            // The second event argument is "proj_search" only for that opera_type and ""
            // otherwise; the JSON list is the same in both cases.
            if ("proj_search".Equals(opera_type))
            {
                FrmMain.GetInstance().cw.addCSharpToJsEventHandler("cstojs_GetLoaclprojResult", new object[] { Newtonsoft.Json.JsonConvert.SerializeObject(projInfos), "proj_search" });
            }
            else
            {
                FrmMain.GetInstance().cw.addCSharpToJsEventHandler("cstojs_GetLoaclprojResult", new object[] { Newtonsoft.Json.JsonConvert.SerializeObject(projInfos), "" });
            }

            
        }
    }
}
