/*
 * Enums and plain data classes with no logic and no [Key] markers. File_UserCenter extends
 * File_info with seven sub_ string columns; the other classes are small holders of names or ids.
 */
namespace TorreLor.Model
{
    // Types that are not tables: server data and values passed between the parts of the client.

    public enum MessageType
    {
        /// <summary>
        /// First member, so it is the value 0 and the default of any unset MessageType.
        /// </summary>
        UnKnown,
        System,
        Me,
        PiMe,
        ProjectMe,
        ProjectItem
    }

    public class CommonDto
    {
        public string PiId { get; set; }
        public string ProjId { get; set; }
        public string UserId { get; set; }
    }

    /// <summary>
    /// Carries every File_info column plus the seven sub_ columns below, all of them strings.
    /// </summary>
    public class File_UserCenter : File_info
    {
        public string sub_changetip { get; set; }
        public string sub_changetip_point { get; set; }
        public string sub_change_settime { get; set; }
        public string sub_fav_time { get; set; }
        public string sub_fixed { get; set; }
        public string sub_fixed_time { get; set; }
        public string sub_use_time { get; set; }
    }

    public class File_lock
    {
        public string File_id { get; set; }
        public string User_id { get; set; }
    }

    public class Cus_template
    {
        public string Name { get; set; }
    }

    public class TreeViewTemplate
    {
        public string Name { get; set; }
    }
}
