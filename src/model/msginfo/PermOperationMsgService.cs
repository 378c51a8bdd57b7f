/*
 * Mirrors permission changes pushed from the server into the personal database. dealPermOperateMsg
 * reads every field it might need from the payload up front. Then, depending on perm_msg_type, it
 * replaces role rows or file permission rows by deleting the old ones and inserting one new
 * record. Nothing is sent to the page, and a branch ignores the fields it doesn't use.
 */
namespace TorreLor.Client.model.msginfo
{
    using Newtonsoft.Json;
    using TorreLor.Client.Common;
    using TorreLor.Client.Util;
    using TorreLor.Dapper;
    using TorreLor.Model;
    using System;
    using System.Linq;

    internal class PermOperationMsgService
    {
        public static void dealPermOperateMsg(string datas)
        {
            string perm_msg_type = ToolUtils.getJson(datas, "perm_msg_type");
            FrmMain frm = FrmMain.GetInstance();

            string roleId = ToolUtils.getJson(datas, "role_id");
            string piId = ToolUtils.getJson(datas, "pi_id");
            string projId = ToolUtils.getJson(datas, "proj_id");
            string roleName = ToolUtils.getJson(datas, "roleName");
            string perm_type = ToolUtils.getJson(datas, "perm_type");
            string type = ToolUtils.getJson(datas, "type");
            string perms_id = ToolUtils.getJson(datas, "perms_id");
            string user_id = ToolUtils.getJson(datas, "user_id");

            string perms_type = ToolUtils.getJson(datas, "perms_type");
            string file_id = ToolUtils.getJson(datas, "file_id");
            if (perm_msg_type.Equals(MsgParameter.PERMISSION_ROLE_UPDATE))
            {
                // One role is matched by pi_id, type and role_id. It is inserted again only if the
                // delete removed at least one row, so a role that isn't already stored locally is
                // not added by this message.
                string perm_sql = " delete from  role_info  where  pi_id = @pi_id  and type= @type  and role_id=@role_id  ";
                int returnCode = FrmMain.GetInstance().PersonalDB.DbConnecttion.Execute(perm_sql, new { pi_id = piId, type = type, role_id = roleId });
                if (returnCode > 0)
                {
                    Role_info rinfo = new Role_info();
                    rinfo.role_id = roleId;
                    rinfo.pi_id = piId;
                    rinfo.role_name = roleName;
                    rinfo.perm_type = perm_type;
                    rinfo.type = type;
                    DapperEx.Insert<Role_info>(FrmMain.GetInstance().PersonalDB, rinfo);
                }
            }
            else if (perm_msg_type.Equals(MsgParameter.PERMISSION_PROJITEM_UPDATE) || perm_msg_type.Equals(MsgParameter.PERMISSION_PROJECT_UPDATE))
            {
                // Every role of the item with this type is deleted, whatever its role_id, and one
                // row is inserted however many were removed. Example: three stored roles for this
                // pi_id and type leave a single row afterwards.
                string perm_sql = " delete from  role_info  where  pi_id = @pi_id  and type= @type  ";
                int returnCode = FrmMain.GetInstance().PersonalDB.DbConnecttion.Execute(perm_sql, new { pi_id = piId, type = type });
                    Role_info rinfo = new Role_info();
                    rinfo.role_id = roleId;
                    rinfo.pi_id = piId;
                    rinfo.role_name = roleName;
                    rinfo.perm_type = perm_type;
                    rinfo.type = type;
                    DapperEx.Insert<Role_info>(FrmMain.GetInstance().PersonalDB, rinfo);
            }
            else if (perm_msg_type.Equals(MsgParameter.PERMISSION_FILE_UPDATE))
            {
                //权限变更
                string perm_sql = " delete from  file_perms  where  file_id = @file_id  and perms_id= @perms_id  ";
                // File permissions are keyed by file_id and perms_id; the insert follows even when
                // nothing was deleted, so this message also adds permissions that were not stored
                // before.
                int returnCode=FrmMain.GetInstance().PersonalDB.DbConnecttion.Execute(perm_sql, new { file_id = file_id, perms_id = perms_id });
                File_perms file = new File_perms();
                file.Perms_id = perms_id;
                file.File_id = file_id;
                file.Pi_id = piId;
                file.Proj_id = projId;
                file.User_id = user_id;
                file.Perms_type = perms_type;

                bool rcode = DapperEx.Insert<File_perms>(FrmMain.GetInstance().PersonalDB, file);
            }
        }
    }
}
