/*
 * Declares shared static state for the main form and some small helper types. ProjectMember turns
 * the role name it is given into a numeric roleWeight. UserInfoComparer makes User_info values
 * compare by User_id alone. OperateLog and OperateLogContext hold dated operation-log entries.
 */
using Alphaleonis.Win32.Filesystem;
using TorreLor.Client.Common;
using TorreLor.Client.Util;
using TorreLor.Dapper;
using TorreLor.Dapper.SQL;
using TorreLor.Message;
using TorreLor.Model;
using TorreLor.Utils;
using System.Collections;
using System.Collections.Generic;
using System.Drawing.Imaging;
using System.Timers;
using System.Windows.Forms;

namespace TorreLor.Client
{
    public partial class FrmMain : Form
    {
        #region 变量

        public static MessageCore MessageCore;

        /// <summary>
        /// Created once, when FrmMain's static fields are initialized, and shared by every FrmMain
        /// instance.
        /// </summary>
        private static System.Timers.Timer timerChanged = new System.Timers.Timer();
        /// <summary>
        /// 上一次时间戳
        /// </summary>
        public static long new_public_texttime = -1;
        /// <summary>
        /// 当前时间戳
        /// </summary>
        public static long old_public_texttime = -1;

        /// <summary>
        /// 匹配字符串
        /// </summary>
        public static string mateText = "";
        #endregion

        #region ProjectMember

        /// <summary>
        /// 项目成员
        /// </summary>
        public class ProjectMember
        {
            public string user_id { get; set; }

            public string sex { get; set; }

            public string name { get; set; }

            private string _roleName;

            /// <summary>
            /// Assigning roleName also sets roleWeight: 项目管理员 gives 0, 编辑者 gives 1, 查看者 gives 2,
            /// and any other name, including null, gives 3. The weight is recomputed only on this
            /// assignment, so a roleWeight set afterwards stays until roleName is assigned again.
            /// </summary>
            public string roleName {
                get { return _roleName; }
                set
                {
                    _roleName = value;
                    if(_roleName== "项目管理员")
                    {
                        roleWeight = 0;
                    }
                    else if(_roleName == "编辑者")
                    {
                        roleWeight = 1;
                    }
                    else if (_roleName == "查看者")
                    {
                        roleWeight = 2;
                    }
                    else
                    {
                        roleWeight = 3;
                    }
                }
            }

            /// <summary>
            /// Derived from roleName by its setter but also publicly settable. For example,
            /// roleName = "编辑者" leaves this at 1.
            /// </summary>
            public int roleWeight { get; set; }

            public bool isJoined { get; set; }

            public string status { get; set; }

            public bool canEdit { get; set; }

            public bool canDel { get; set; }

            public int userType { get; set; }

            public bool permIsOk { get; set; }

            public string role_id { get; set; }
        }
        #endregion

        #region UserInfoComparer

        /// <summary>
        /// Equality for User_info based only on User_id, so two records with the same id but
        /// different other fields count as one. Passing this comparer to LINQ Distinct or a HashSet
        /// collapses such duplicates.
        /// </summary>
        public class UserInfoComparer : IEqualityComparer<User_info>
        {
            /// <summary>
            /// 判断是否相等
            /// </summary>
            /// <param name="x"></param>
            /// <param name="y"></param>
            /// <returns></returns>
            public bool Equals(User_info x, User_info y)
            {
                // Two nulls are equal, and a null x never equals a non-null y.
                if (x == null)
                    return y == null;

                return x.User_id == y.User_id;
            }

            /// <summary>
            /// 获取对象的哈希值，只是用用户名对应的主键
            /// </summary>
            /// <param name="obj"></param>
            /// <returns></returns>
            public int GetHashCode(User_info obj)
            {
                if (null == obj)
                {
                    return 0;
                }

                // Hashing the same User_id that Equals compares keeps equal users in the same hash
                // bucket, which Distinct and HashSet rely on.
                return obj.User_id.GetHashCode();
            }
        }
        #endregion

        enum FileType
        {
            JPG = 0xD8FF,
            GIF = 0x4947,
            BMP = 0x4D42,
            PNG = 0x5089,
        }

    }

    /// <summary>
    /// 页面操作记录
    /// </summary>
    public class OperateLog
    {
        /// <summary>
        /// 日期
        /// </summary>
        public string Date { set; get; }
        /// <summary>
        /// 具体日志信息
        /// </summary>
        private List<OperateLogContext> Contents { get; set; }
    }

    /// <summary>
    /// 页面操作记录上下文
    /// </summary>
    public class OperateLogContext
    {
        /// <summary>
        /// 日期
        /// </summary>
        public string Date { set; get; }
        /// <summary>
        /// 时间
        /// </summary>
        public string Time { set; get; }
        /// <summary>
        /// 操作人名称
        /// </summary>
        public string Name { set; get; }
        /// <summary>
        /// 日志内容
        /// </summary>
        public string Content { set; get; }
    }
}
