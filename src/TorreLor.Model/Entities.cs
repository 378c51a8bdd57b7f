/*
 * Plain data classes: each maps a row to public get/set properties and holds no logic. A property
 * marked [Key] is the class's key, and some int keys also set Auto = true. A subclass adds its own
 * properties to the columns it inherits. Nearly every column is a string, times and flags
 * included, so callers convert values themselves; the exceptions are File_info.size (a long) and a
 * few int ids.
 */
using TorreLor.Dapper;

namespace TorreLor.Model
{
    // One class per table of the local databases; the table is named like the class, its columns are the properties.

    public class User_info
    {
        /// <summary>
        /// User_id is the key. The property names here are capitalised, unlike most classes in this
        /// file.
        /// </summary>
        [Key] public string User_id { get; set; }
        public string Name { get; set; }
        public string Email { get; set; }
        public string Phone { get; set; }
        public string Company { get; set; }
        public string Dept { get; set; }
        public string Job { get; set; }
        public string Sex { get; set; }
        public string User_img { get; set; }
    }

    /// <summary>
    /// pi_id is the key; ExProjItemInfo builds on these three columns.
    /// </summary>
    public class Projitem_info
    {
        [Key] public string pi_id { get; set; }
        public string pi_name { get; set; }
        public string use_flag { get; set; }
    }

    /// <summary>
    /// Inherits pi_id as its key, plus pi_name and use_flag, and adds nine more string columns; its
    /// times, such as create_time and topdatetime, are kept as text.
    /// </summary>
    public class ExProjItemInfo : Projitem_info
    {
        public string pi_info { get; set; }
        public string logo { get; set; }
        public string remark_name { get; set; }
        public string pay_flag { get; set; }
        public string pi_number { get; set; }
        public string create_time { get; set; }
        public string store_type { get; set; }
        public string topdatetime { get; set; }
        public string user_id { get; set; }
    }

    /// <summary>
    /// The key is proj_id, not pi_id; pi_id is an ordinary column here that shares its name with
    /// the key of Projitem_info.
    /// </summary>
    public class Project_info
    {
        public string pi_id { get; set; }
        [Key] public string proj_id { get; set; }
        public string proj_name { get; set; }
        public string proj_info { get; set; }
        public string proj_number { get; set; }
        public string logo { get; set; }
        public string proj_temp_type { get; set; }
        public string project_type { get; set; }
        public string user_id { get; set; }
    }

    /// <summary>
    /// Adds no members: it has the same columns and key as Project_info, but under its own class
    /// name and so its own table.
    /// </summary>
    public class Discard_Project : Project_info
    {
    }

    /// <summary>
    /// No property is marked [Key]; role, item and project ids are all strings.
    /// </summary>
    public class Role_info
    {
        public string role_id { get; set; }
        public string role_name { get; set; }
        public string perm_type { get; set; }
        public string pi_id { get; set; }
        public string proj_id { get; set; }
        public string type { get; set; }
    }

    /// <summary>
    /// No [Key]; the six capitalised string columns follow the naming of User_info.
    /// </summary>
    public class File_perms
    {
        public string Pi_id { get; set; }
        public string Proj_id { get; set; }
        public string File_id { get; set; }
        public string Perms_id { get; set; }
        public string User_id { get; set; }
        public string Perms_type { get; set; }
    }

    /// <summary>
    /// No [Key]; camel-case nodeId and nodeName sit beside snake-case acct_id, and each property
    /// name is taken as the column name.
    /// </summary>
    public class StaffInfo
    {
        public string nodeId { get; set; }
        public string nodeName { get; set; }
        public string acct_id { get; set; }
        public string username { get; set; }
        public string phone { get; set; }
    }

    /// <summary>
    /// Two string columns and no [Key].
    /// </summary>
    public class Sys_template
    {
        public string template_id { get; set; }
        public string name { get; set; }
    }

    /// <summary>
    /// id is an int key with Auto = true; status, call_time and join_time are strings.
    /// </summary>
    public class Project_Member
    {
        [Key(Auto = true)] public int id { get; set; }
        public string pi_id { get; set; }
        public string proj_id { get; set; }
        public string user_id { get; set; }
        public string role_id { get; set; }
        public string status { get; set; }
        public string call_time { get; set; }
        public string join_time { get; set; }
        public string name { get; set; }
    }

    /// <summary>
    /// skills_id is an int but carries no [Key].
    /// </summary>
    public class Skills_Prompt
    {
        public int skills_id { get; set; }
        public string skills_content { get; set; }
    }

    /// <summary>
    /// prob_id is an int but carries no [Key]; del_flag is a string, as in File_info.
    /// </summary>
    public class Help_Problem
    {
        public int prob_id { get; set; }
        public string prob_title { get; set; }
        public string prob_type { get; set; }
        public string del_flag { get; set; }
    }

    /// <summary>
    /// No [Key], although file_id is present. size is the only long column here, whereas
    /// Sync_file_project keeps its size as a string.
    /// </summary>
    public class File_info
    {
        public string file_id { get; set; }
        public string pi_id { get; set; }
        public string proj_id { get; set; }
        public string parent_id { get; set; }
        public string name { get; set; }
        public long size { get; set; }
        public string type { get; set; }
        public string doc_type { get; set; }
        public string path { get; set; }
        public string version { get; set; }
        public string rev { get; set; }
        public string create_time { get; set; }
        public string create_user { get; set; }
        public string modify_time { get; set; }
        public string modify_user { get; set; }
        public string del_flag { get; set; }
        public string remark1 { get; set; }
        public string remark2 { get; set; }
        public string hashcode { get; set; }
        public string newName { get; set; }
    }

    /// <summary>
    /// No [Key]; it holds two content columns, content and scontent, next to the sender and
    /// receiver ids.
    /// </summary>
    public class Msg_cache
    {
        public string msg_id { get; set; }
        public string pi_id { get; set; }
        public string proj_id { get; set; }
        public string send_id { get; set; }
        public string accept_id { get; set; }
        public string send_time { get; set; }
        public string type { get; set; }
        public string content { get; set; }
        public string scontent { get; set; }
        public string opera_id { get; set; }
        public string status { get; set; }
        public string is_multi { get; set; }
        public string is_pub { get; set; }
        public string file_name { get; set; }
        public string remark { get; set; }
        public string data_type { get; set; }
    }

    /// <summary>
    /// Id, an int with Auto = true, is the key. The other columns are a capitalised subset of
    /// Msg_cache's columns, plus Image_data.
    /// </summary>
    public class Msg_info
    {
        [Key(Auto = true)] public int Id { get; set; }
        public string Pi_id { get; set; }
        public string Proj_id { get; set; }
        public string Send_id { get; set; }
        public string Accept_id { get; set; }
        public string Send_time { get; set; }
        public string Type { get; set; }
        public string Content { get; set; }
        public string File_name { get; set; }
        public string Is_pub { get; set; }
        public string Opera_id { get; set; }
        public string Status { get; set; }
        public string Image_data { get; set; }
    }

    /// <summary>
    /// No [Key]; it carries both the ids and the names of the item and the project, and the
    /// sender's name next to send_id.
    /// </summary>
    public class ProjInviteMsgInfo
    {
        public string msg_id { get; set; }
        public string pi_id { get; set; }
        public string pi_name { get; set; }
        public string proj_id { get; set; }
        public string proj_name { get; set; }
        public string send_id { get; set; }
        public string send_name { get; set; }
        public string accept_id { get; set; }
        public string send_time { get; set; }
        public string type { get; set; }
        public string opera_status { get; set; }
    }

    /// <summary>
    /// No [Key]; its eight columns are a subset of File_info's columns under the same names.
    /// </summary>
    public class File_ver_temp
    {
        public string file_id { get; set; }
        public string pi_id { get; set; }
        public string proj_id { get; set; }
        public string parent_id { get; set; }
        public string rev { get; set; }
        public string version { get; set; }
        public string hashcode { get; set; }
        public string modify_time { get; set; }
    }

    /// <summary>
    /// No [Key]; three string columns, one of them hashcode, a name shared with File_info and
    /// File_ver_temp.
    /// </summary>
    public class File_upload
    {
        public string hashcode { get; set; }
        public string objectName { get; set; }
        public string uploadId { get; set; }
    }

    /// <summary>
    /// The string property named key is the key column here.
    /// </summary>
    public class Ad_tip
    {
        [Key] public string key { get; set; }
        public string pi_id { get; set; }
        public string proj_id { get; set; }
        public string status { get; set; }
        public string tip_time { get; set; }
    }

    /// <summary>
    /// user_id is the key; the row holds only a login_time string besides it.
    /// </summary>
    public class Login_record
    {
        [Key] public string user_id { get; set; }
        public string login_time { get; set; }
    }

    /// <summary>
    /// id, an int with Auto = true, is the key; disturb is a string.
    /// </summary>
    public class User_disturb
    {
        [Key(Auto = true)] public int id { get; set; }
        public string user_id { get; set; }
        public string disturb { get; set; }
    }

    /// <summary>
    /// No key; all three columns are strings.
    /// </summary>
    public class Search_Record
    {
        public string se_text { get; set; }
        public string se_type { get; set; }
        public string se_time { get; set; }
    }

    /// <summary>
    /// No key; two string columns.
    /// </summary>
    public class Search_Tab
    {
        public string ta_type { get; set; }
        public string ta_time { get; set; }
    }

    /// <summary>
    /// id, an int with Auto = true, is the key; recent_time is text.
    /// </summary>
    public class Recent_Enter_Proj
    {
        [Key(Auto = true)] public int id { get; set; }
        public string pi_id { get; set; }
        public string proj_id { get; set; }
        public string recent_time { get; set; }
    }

    /// <summary>
    /// No key; both columns are strings.
    /// </summary>
    public class Pers_Statis_Like
    {
        public string user_id { get; set; }
        public string collect_date { get; set; }
    }

    /// <summary>
    /// No [Key], although it has a property named key; size, len_path and len_rev are strings here.
    /// </summary>
    public class Sync_file_project
    {
        public string key { get; set; }
        public string pi_id { get; set; }
        public string proj_id { get; set; }
        public string file_id { get; set; }
        public string parent_id { get; set; }
        public string type { get; set; }
        public string name { get; set; }
        public string len_path { get; set; }
        public string len_rev { get; set; }
        public string size { get; set; }
        public string version { get; set; }
        public string modify_time { get; set; }
        public string hashcode { get; set; }
        public string filePath { get; set; }
        public string parent_Ids { get; set; }
    }

    /// <summary>
    /// Key/value pairs; the property named key is not marked [Key].
    /// </summary>
    public class Sys_config
    {
        public string key { get; set; }
        public string value { get; set; }
    }

    /// <summary>
    /// id is a string and carries no [Key].
    /// </summary>
    public class Sync_config_proj
    {
        public string id { get; set; }
        public string is_syn { get; set; }
        public string proj_name { get; set; }
        public string user_id { get; set; }
        public string pi_id { get; set; }
        public string proj_id { get; set; }
        public string device_id { get; set; }
        public string syn_path { get; set; }
    }
}
