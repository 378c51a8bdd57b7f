/*
 * Applies server-pushed notifications to the current user's local data. dealOtherOperateMsg reads
 * other_msg_type from the JSON payload and updates matching rows in the personal database, through
 * Dapper or ProjectMemberDAL. For several types it also raises a named event on the main form's
 * script bridge so the page can refresh. The type checks form several separate if-chains, not one
 * switch, so every chain is tested for each message. FrmMain's singleton supplies both the
 * database and the bridge, so it must exist before a message is handled.
 */
namespace TorreLor.Client.model.msginfo
{
    using Newtonsoft.Json;
    using TorreLor.Client.Common;
    using TorreLor.Client.model.project;
    using TorreLor.Client.Module.project;
    using TorreLor.Client.Module.projectitem;
    using TorreLor.Client.Util;
    using TorreLor.Dapper;
    using TorreLor.Model;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using TorreLor.Client.Module.Popup;

    internal class OtherOperateMsgService
    {
        public static void dealOtherOperateMsg(string datas)
        {

            string operate_type = ToolUtils.getJson(datas, "other_msg_type");
            FrmMain frm = FrmMain.GetInstance();
            DbBase personalDB = frm.PersonalDB;

            string user_id = ToolUtils.getJson(datas, "user_id");
            // Project item edits overwrite name, logo and info for the row with this pi_id, then
            // the raw payload is forwarded to the page unchanged.
            if (operate_type.Equals(MsgParameter.OTHER_PROJITEM_MODIFY))
            {
                string pi_id = ToolUtils.getJson(datas, "pi_id");
                string pi_name = ToolUtils.getJson(datas, "pi_name");
                string logo = ToolUtils.getJson(datas, "logo");
                string pi_info = ToolUtils.getJson(datas, "pi_info");
                string sql = "update ExProjItemInfo set pi_name = @pi_name, logo = @logo, pi_info = @pi_info where pi_id = @pi_id";
                int rt = personalDB.DbConnecttion.Execute(sql, new { pi_name = pi_name, logo = logo, pi_info = pi_info, pi_id = pi_id });
                frm.cw.addCSharpToJsEventHandler("cstojs_UpdateProjItemFromMq", new object[] { datas });
            }
            // Only remark_name is rewritten here; the page receives the same raw payload to update
            // its own copy.
            if (operate_type.Equals(MsgParameter.OTHER_UPDATE_REMARK_NAME))
            {
                string pi_id = ToolUtils.getJson(datas, "pi_id");
                string remark_name = ToolUtils.getJson(datas, "remark_name");
                string sql = "update ExProjItemInfo set remark_name = @remark_name where pi_id = @pi_id";
                int rt = personalDB.DbConnecttion.Execute(sql, new { remark_name = remark_name, pi_id = pi_id });

                frm.cw.addCSharpToJsEventHandler("cstojs_UpdateProjItemRemarkNameFromMq", new object[] { datas });

            }
            // Starts an if/else-if chain in which at most one branch runs: a project edit, a
            // payment result or a payment tip. The update matches both pi_id and proj_id, so a
            // project with the same proj_id under another item is left alone.
            if (operate_type.Equals(MsgParameter.OTHER_PROJECT_MODIFY))
            {
                string pi_id = ToolUtils.getJson(datas, "pi_id");
                string proj_id = ToolUtils.getJson(datas, "proj_id");
                string proj_info = ToolUtils.getJson(datas, "proj_info");
                string proj_name = ToolUtils.getJson(datas, "proj_name");
                string logo = ToolUtils.getJson(datas, "logo");
                string sql = "update Project_info set proj_name = @proj_name, logo = @logo, proj_info = @proj_info where pi_id = @pi_id and proj_id = @proj_id";
                int rt = personalDB.DbConnecttion.Execute(sql, new { proj_name = proj_name, logo = logo, proj_info = proj_info, pi_id = pi_id, proj_id = proj_id });
                frm.cw.addCSharpToJsEventHandler("cstojs_UpdateProjectFromMq", new object[] { datas });
            }
            else if (operate_type.Equals(MsgParameter.OTHER_PAY_SUCCESS_BUYPACKAGES) || operate_type.Equals(MsgParameter.OTHER_PAY_SUCCESS_RENEW)
                || operate_type.Equals(MsgParameter.OTHER_PAY_SUCCESS_ADDSPACE))
            {
                // The home message is pushed before AfterPay runs, and AfterPay receives the local
                // user id from ConstOperation rather than the user_id carried in the payload.
                frm.cw.addCSharpToJsEventHandler("cstojs_AddNewHomeMessage", new object[] { datas, "new" });
                string pi_id = ToolUtils.getJson(datas, "pi_id");
                frm.AfterPay(pi_id, ConstOperation.User_Id, operate_type);
            }
            else if (operate_type.Equals(MsgParameter.OTHER_TIPRENEW) || operate_type.Equals(MsgParameter.OTHER_TIPADDSPACE))
            {
                //消息提示信息
                string pi_id = ToolUtils.getJson(datas, "pi_id");
                frm.TipPay(pi_id);
            }
            // Deserialized for every message, whatever its type, so the member branches below read
            // their fields from the top level of the payload.
            Project_Member memberInfo = JsonConvert.DeserializeObject<Project_Member>(datas);
            if (operate_type.Equals(MsgParameter.OTHER_PROJECT_MEMBERINVITE))
            {
                //邀请：添加
                ProjectMemberDAL.Insert(memberInfo, personalDB);
            }
            else if (operate_type.Equals(MsgParameter.OTHER_PROJECT_MEMBERJOIN))
            {
                //加入：更新（审核状态）、添加
                ProjectMemberDAL.Update(memberInfo, personalDB);
            }
            else if (operate_type.Equals(MsgParameter.OTHER_PROJECT_MEMBERQUIT) || operate_type.Equals("6"))
            {
                //退出：删除、封存
                ProjectMemberDAL.Delete(memberInfo, personalDB);
            }
            //邮箱手机发生变化
            if (operate_type.Equals(MsgParameter.OTHER_PHONE_VALIDATE) || operate_type.Equals(MsgParameter.OTHER_PHONE_MODIFY) || operate_type.Equals(MsgParameter.OTHER_EMAIL_VALIDATE) || operate_type.Equals(MsgParameter.OTHER_EMAIL_MODIFY))
            {
                // Phone and email changes carry their values in a nested datas string; if it is
                // missing or empty the method returns at once and nothing is stored.
                string datas2 = ToolUtils.getJson(datas, "datas");
                if (string.IsNullOrEmpty(datas2))
                {
                    return;
                }
                //存储值
                Personal.UpdateInfo(operate_type, datas2);
            }
            if (operate_type.Equals(MsgParameter.OTHER_PROJECT_INVITE_MEMBERJOIN))
            {
                // The invite acceptance payload nests msg, piInfo, projInfo and operateType under
                // the key held in ConstOperation.KeyOfDatas; only operateType "agree" has any
                // effect here.
                string datas3 = ToolUtils.getJson(datas, ConstOperation.KeyOfDatas);
                string msg = ToolUtils.getJson(datas3, "msg");
                string piInfo = ToolUtils.getJson(datas3, "piInfo");
                string projInfo = ToolUtils.getJson(datas3, "projInfo");
                string operateType = ToolUtils.getJson(datas3, "operateType");
                if (operateType.Equals("agree"))
                {
                    //1 同意加入
                    string resPi_id = ToolUtils.getJson(projInfo, "pi_id");
                    string resProj_id = ToolUtils.getJson(projInfo, "proj_id");
                    // 添加负责人专属项目状态
                    string addPiMbIsStatus = ToolUtils.getJson(datas3, "addPiMbIsStatus");
                    // The static ProjectParameter.PersonalDB field is set here, before the insert
                    // calls below, so at that point it refers to this personal database.
                    ProjectParameter.PersonalDB = personalDB;
                    // When addPiMbIsStatus is "ok", the project item itself is inserted first with
                    // an empty proj_id, the current user and piInfo. The next call then inserts
                    // the project under that item.
                    if ("ok".Equals(addPiMbIsStatus))
                    {
                        //此判断是项目负责人自己添加的项目情况
                        ProjectParameter.insertLocalProjItemOrProj(resPi_id, "", ConstOperation.User_Id, piInfo);
                    }

                    ProjectParameter.insertLocalProjItemOrProj(resPi_id, resProj_id, projInfo);
                    string responseData = ToolUtils.getJson(datas3, "projectMember");

                    // The member list is optional; when present it is parsed as a JSON array and
                    // passed to Agree as one batch.
                    if (!string.IsNullOrEmpty(responseData))
                    {
                        List<Project_Member> pm = JsonConvert.DeserializeObject<List<TorreLor.Model.Project_Member>>(responseData);
                        ProjectMemberDAL.Agree(pm, personalDB);
                    }
                }
            }
            // Pinning applies only when the payload's top-level user_id is the current user, and
            // the page is told only if a row was actually updated.
            if (operate_type.Equals(MsgParameter.OTHER_PROJITEM_SETTOP) && ConstOperation.User_Id.Equals(user_id))
            {
                //置顶
                string topdatetime = ToolUtils.getJson(datas, "topdatetime");
                string pi_id = ToolUtils.getJson(datas, "pi_id");
                string sql = "update exprojiteminfo set topdatetime = @topdatetime where pi_id = @pi_id";
                int rt = personalDB.DbConnecttion.Execute(sql, new { topdatetime = topdatetime, pi_id = pi_id });
                if (rt > 0)
                {
                    FrmMain.GetInstance().cw.addCSharpToJsEventHandler("cstojs_StickProjItem", new object[] { pi_id });
                }
            }
            if (operate_type.Equals(MsgParameter.OTHER_PROJITEM_DELTOP))
            {
                string datass = ToolUtils.getJson(datas, "datas");
                // Unpinning reads user_id and pi_id from the nested datas object instead of from
                // the top level.
                string user_ids = ToolUtils.getJson(datass, "user_id");
                if (ConstOperation.User_Id.Equals(user_ids))
                {
                    string pi_id = ToolUtils.getJson(datass, "pi_id");
                    string command = "update exprojiteminfo set topdatetime = @topdatetime where pi_id = @pi_id";
                    int rt = personalDB.DbConnecttion.Execute(command, new { topdatetime = "", pi_id = pi_id });
                    if (rt > 0)
                    {
                        //获取未置顶项目,用于显示下一项目
                        command = "select * from exprojiteminfo where topdatetime = ''";
                        // The row just cleared now matches this filter. After sorting with
                        // ProjItemComparer, its position shows which item follows it. Example:
                        // with sorted ids A, B, C, unpinning B gives index 1 and next C, while
                        // unpinning C gives "undefined".
                        List<ExProjItemInfo> noTopList = personalDB.DbConnecttion.Query<ExProjItemInfo>(command).ToList();
                        noTopList.Sort(new ProjItemComparer());
                        int index = 0;
                        string next_pi_id = "";
                        for (int i = 0; i < noTopList.Count(); i++)
                        {
                            if (pi_id.Equals(noTopList[i].pi_id))
                            {
                                index = i;
                                break;
                            }
                        }
                        // The last item in the list has no successor, so the page receives the
                        // literal string "undefined" as the next id.
                        if (index == noTopList.Count() - 1)
                        {
                            next_pi_id = "undefined";
                        }
                        else
                        {
                            next_pi_id = noTopList[index + 1].pi_id;
                        }

                        FrmMain.GetInstance().cw.addCSharpToJsEventHandler("cstojs_RemoveStick", new object[] { pi_id, next_pi_id });
                    }
                }
            }
        }
    }
}
