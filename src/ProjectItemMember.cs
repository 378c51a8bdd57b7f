using TorreLor.Model;
using System.Collections.Generic;

namespace TorreLor.Client
{
    /// <summary>
    /// 项目下的所有成员
    /// </summary>
    public class ProjectItemMember : Project_info
    {
        /// <summary>
        /// 项目成员
        /// </summary>
        public List<User_info> MemberList { get; set; }
    }
}
