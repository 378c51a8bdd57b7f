/*
 * Handles the current user's profile actions for the embedded page. It saves profile fields into
 * the local cache and opens encrypted user-center links for changing or binding an email address
 * or phone number. It also creates, uploads and records a new avatar, and calls the server to
 * check or change customer-service and production-staff status. Results reach the page as cstojs_*
 * events raised on FrmMain's cw. The avatar chain runs OpenImageFile, then uploadUserImgToLenovo,
 * then updateImg, then LoadImage, and each step runs only if the one before it succeeded. The
 * static methods use only their arguments, not the instance's userId.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using TorreLor.Client.Common;
using TorreLor.Client.Common.store;
using TorreLor.Client.Util;
using TorreLor.Model;
using TorreLor.Utils;
using System.Reflection;
using Alphaleonis.Win32.Filesystem;

namespace TorreLor.Client.Module.Popup
{
    public class Personal
    {
        private static readonly ILogger Logger =
     LoggerFactory.GetLogger(MethodBase.GetCurrentMethod().DeclaringType.ToString());

        /// <summary>
        /// Read once when the instance is created. An instance made before main_userId is set, or
        /// kept after it changes, keeps using the old id.
        /// </summary>
        private string userId = FrmMain.GetInstance().main_userId;

        /// <summary>
        /// 个人信息保存
        /// </summary>
        public void Update(string email, string name, string phone, string company, string dept, string job, string sex , string img)
        {
            try
            {
                // A null or empty img becomes "", so the page always receives a string for the
                // image.
                string imghtml = "";
                if (!string.IsNullOrEmpty(img))
                {
                    imghtml = img;
                }
                // The page is told before the cache is updated. Its fourth argument is
                // ConstOperation.User_Id, not the userId field.
                FrmMain.GetInstance().cw.addCSharpToJsEventHandler("cstojs_refreshUserName", new object[] { name,sex,imghtml,ConstOperation.User_Id });

                // The cached object is changed in place. Email and image are not written into it;
                // email only goes to updateUserInfo as its first argument.
                User_info user_info = Cache.getUser(userId);
                user_info.User_id = userId;
                user_info.Name = name;
                user_info.Phone = phone;
                user_info.Company = company;
                user_info.Dept = dept;
                user_info.Job = job;
                user_info.Sex = sex;

                Cache.updateUserInfo(email, user_info);
                FrmMain.GetInstance().ChangeTipUserName();
            }
            catch (Exception ex)
            {
                // Any failure is logged by message only and not shown to the page, including a
                // null user from the cache. The page may already show the new name at that point.
                Logger.Error(ex.Message);
            }
        }

        /// <summary>
        /// Passes the fields in Update's parameter order, with User_img as img. A null user throws
        /// here, because this call is outside any try.
        /// </summary>
        public void Update(User_info user)
        {
            Update(user.Email, user.Name, user.Phone, user.Company, user.Dept, user.Job, user.Sex, user.User_img);
        }

        #region 绑定邮箱

        /// <summary>
        /// 跳转crm邮箱链接
        /// </summary>
        /// <param name="email"></param>
        /// <param name="phone"></param>
        /// <param name="type">邮箱修改 modify/绑定邮箱 bind</param>
        public void EmailLink(string email, string phone, string type)
        {
            // For "modify", trade code "ue" carries both phone and email. For "bind", "be" carries
            // only the phone. Any other type leaves trade_code unset but still opens the link, and
            // a null type throws at Equals.
            CRMLink link = new CRMLink();
            link.channel = "yxz";
            string crmurl = string.Empty;
            /// <summary>
            /// 邮箱修改用户中心
            /// </summary>
            if (type.Equals("modify"))
            {
                link.trade_code = "ue";
                // A phone shown as "-" is sent as an empty string.
                link.userPhone = phone.Equals("-") ? "" : phone;
                link.userEmail = email;
            }
            /// <summary>
            /// 绑定邮箱用户中心
            /// </summary>
            else if (type.Equals("bind"))
            {
                link.trade_code = "be";
                link.userPhone = phone;
            }
            // The link object is encrypted and sent as the p query parameter of the configured
            // user-center page, then opened through GoLink.
            crmurl = string.Format("{0}?p={1}", SystemConfig.CRM_UserCenterPage, CRMEncrypt.Encrypt(link));
            GoLink(crmurl);
        } 
        #endregion

        #region 绑定手机号

        /// <summary>
        /// 跳转crm手机号链接
        /// </summary>
        /// <param name="email"></param>
        /// <param name="phone"></param>
        /// <param name="type">手机号修改 modify/绑定手机号 bind</param>
        public void  PhoneLink(string email, string phone, string type)
        {
            // Mirrors EmailLink with the roles swapped. "modify" uses "up" and blanks an email
            // shown as "-"; "bind" uses "bp" and sends only the email.
            CRMLink link = new CRMLink();
            link.channel = "yxz";
            string crmurl = string.Empty;
            /// <summary>
            /// 手机号修改用户中心
            /// </summary>
            if (type.Equals("modify"))
            {
                link.trade_code = "up";
                link.userPhone = phone;
                link.userEmail = email.Equals("-") ? "" : email;
            }
            /// <summary>
            /// 绑定手机号用户中心
            /// </summary>
            else if (type.Equals("bind"))
            {
                link.trade_code = "bp";
                link.userEmail = email;
            }
            crmurl = string.Format("{0}?p={1}", SystemConfig.CRM_UserCenterPage, CRMEncrypt.Encrypt(link));
            GoLink(crmurl);
        }
        #endregion

        #region 修改图片
        /// <summary>
        /// Resolves the stored image name to its display form through Global.initUserProjItemImage,
        /// then passes it to the page with the raw name and the flag unchanged.
        /// </summary>
        private void LoadImage(string user_img, string imagename, bool isworman)
        {
            user_img = Global.initUserProjItemImage(user_img);
            FrmMain.GetInstance().cw.addCSharpToJsEventHandler("cstojs_loadUserImage", new object[] { user_img, imagename, isworman });
        }

        public void OpenImageFile()
        {
            OpenFileDialog dlg = new OpenFileDialog();
            dlg.Filter = "jpg文件 |*.jpg|jpeg 文件 |*.jpeg|gif文件 |*.gif|png文件 |*.png|bmp 文件 |*.bmp";
            if (dlg.ShowDialog() == DialogResult.OK)
            {

                // If TimeAllowTips(15) returns false, the method stops silently and the selected
                // file is ignored.
                if(!FrmMain.GetInstance().TimeAllowTips(15))
                {
                    return;
                }

                string path = dlg.FileName;

                Alphaleonis.Win32.Filesystem.FileInfo f = new Alphaleonis.Win32.Filesystem.FileInfo(dlg.FileName);
                // The limit is 3 * 1024 * 1024 = 3,145,728 bytes. A file of exactly that size is
                // accepted; one byte more shows the alert and stops.
                if (f.Length > 3 * 1024 * 1024)
                {
                    ShowAlert("请上传3M以下图片!");
                    return;
                }

                if (string.IsNullOrEmpty(path))
                {
                    return;
                }

                try
                {
                    string workspace_path = Global.getPath(ConstOperation.userimg);
                    string fileuuid = ToolUtils.getRandomId();
                    // Both thumbnails share one random id. For a .png source this gives id.png at
                    // 60x60 and id42.png at 42x42, both in the userimg workspace folder.
                    string filename = fileuuid + "." + Doc.getDocType(path);
                    string filepath = workspace_path + "\\" + filename;
                    ImageOpera.MakeThumbnail(path, filepath, 60, 60);

                    string filename42 = fileuuid + "42." + Doc.getDocType(path);
                    string filepath42 = workspace_path + "\\" + filename42;
                    ImageOpera.MakeThumbnail(path, filepath42, 42, 42);


                    // The originally selected file is uploaded, named after the 60x60 thumbnail;
                    // both thumbnails stay on local disk.
                    uploadUserImgToLenovo(path, filename);


                }
                catch (Exception e)
                {
                    Logger.Error(e.Message);
                }
            }
        }

        private void uploadUserImgToLenovo(string localpath, string filename)
        {
            try
            {
                Store st = new Store();
                Dictionary<string, object> Params = new Dictionary<string, object>();
                Params.Add("localpath", localpath);
                Params.Add("filename", filename);




                // Upload uses an empty first argument and the Store.UserImage kind, and the source
                // path and target name go in the parameter dictionary.
                string retStr = st.UploadFile("", Store.UserImage, Params);
                string result = ToolUtils.getJson(retStr, "result");
                // Only a result of exactly "success" continues to updateImg. Any other value shows
                // an alert, and a missing result throws at Equals, which is logged.
                if (!result.Equals("success"))
                {
                    ShowAlert("上传图片出错!");
                    return;
                }
                else 
                {
                    updateImg(filename);
                }
            }
            catch (Exception e)
            {
                Logger.Error(e.Message);
            }

        }

        private void updateImg(string imgname)
        {
            try
            {
                // The resolved form is used only for the refresh event below; LoadImage receives
                // the raw name and resolves it itself.
                string user_img = Global.initUserProjItemImage(imgname);
                // The page shows the new image before the server confirms it. If setUserImg fails,
                // the page keeps showing it, but the cache is not changed.
                LoadImage(imgname, imgname, false);
                string[,] conditions = new string[,] { { "imgName", imgname }, { "userId", userId } };

                string datas = ServerOperation.doingMethod("UserModel", "setUserImg", conditions);
                string msStatus = ToolUtils.getJson(datas, ConstOperation.KeyOfStatus);
                // Only an S200 status updates the cached user's User_img and tells the page to
                // refresh this user's image.
                if (ServerResultStatus.S200.Equals(msStatus))
                {
                    User_info user_info = Cache.getUser(userId);
                    user_info.User_img = imgname;
                    Cache.updateUserInfo(userId, user_info);
                    FrmMain.GetInstance().cw.addCSharpToJsEventHandler("cstojs_refreshUserImage", new object[] { userId,user_img });
                }
            }
            catch (Exception e)
            {
                Logger.Error(e.Message);
            }
        }

        #endregion

        #region 跳转链接
        /// <summary>
        /// 跳转链接
        /// </summary>
        /// <param name="url"></param>
        private void GoLink(string url)
        {
            try
            {
                // A null or empty url does nothing.
                if (string.IsNullOrEmpty(url))
                    return;

                // Process.Start given a URL opens it through the shell's default handler.
                System.Diagnostics.Process.Start(url);
            }
            catch (Exception ex)
            {
                // The log text includes the exception, not the url.
                Logger.Error(string.Format("跳转{0}出现异常。", ex));
            }
        }
        #endregion

        #region 图片提示
        private void ShowAlert(string title)
        {
            FrmMain.GetInstance().cw.addCSharpToJsEventHandler("cstojs_personalAlert", new object[] { title });
        }

        #endregion

        /// <summary>
        /// 将用户更新的信息通知页面
        /// </summary>
        /// <param name="type"></param>
        /// <param name="data"></param>
        public static void UpdateInfo(string type,string data)
        {
            // Passes type and data to the page unchanged, with no check of either value.
            FrmMain.GetInstance().cw.addCSharpToJsEventHandler("cstojs_updateInfoFromMQ", new object[] { type, data });
        }

        #region 检查用户为客服状态
        /// <summary>
        /// 检查用户是否是客服
        /// </summary>
        /// <param name="user_id"></param>
        /// <param name="pi_id"></param>
        public static string CheckUserIsCustom(string user_id, string pi_id)
        {
            // Returns the reply's datas part only for S200. S301 and every other status return "".
            string[,] checkparam = new string[,] { { "user_id", user_id }, { "pi_id", pi_id } };
            string checkret = ServerOperation.doingMethod("UserModel", "checkUserIsCustom", checkparam);
            string checkStatus = ToolUtils.getJson(checkret, ConstOperation.KeyOfStatus);
            if (ServerResultStatus.S200.Equals(checkStatus))
            {
                return ToolUtils.getJson(checkret, ConstOperation.KeyOfDatas);
            }
            else if (ServerResultStatus.S301.Equals(checkStatus))
            {

            }
            else
            {

            }
            return "";
        }
        #endregion
        #region 修改生产人员状态
        /// <summary>
        /// 修改生产人员状态
        /// </summary>
        /// <param name="user_id"></param>
        /// <param name="status">0、禁用 1、启用</param>
        /// <returns>是否成功</returns>
        public static bool changeProdStaffStatus(string user_id, string status,string flag)
        {
            //修改数据库
            string[,] param = new string[,] { { "user_id", user_id }, { "status", status }, { "flag", flag } };
            // Returns true only when the status is S200 and datas equals "true" ignoring case.
            // Every other result returns false, and flag is passed through without being checked.
            string ret = ServerOperation.doingMethod("UserModel", "changeProdStaffStatus", param);

            if (ServerResultStatus.S200.Equals(ToolUtils.getJson(ret, ConstOperation.KeyOfStatus)))
            {
                string StatusData = ToolUtils.getJson(ret, ConstOperation.KeyOfDatas);
                if (StatusData.ToLower().Equals("true"))
                {
                    return true;
                    
                }
            }
            else if (ServerResultStatus.S301.Equals(ToolUtils.getJson(ret, ConstOperation.KeyOfStatus)))
            {
            }

            return false;
        } 
        #endregion

        #region 修改客服状态
        /// <summary>
        /// 修改客服状态
        /// </summary>
        /// <param name="user_id"></param>
        /// <param name="status">0、禁用 1、启用</param>
        /// <returns>是否成功</returns>
        public static bool changeCustomStatus(string user_id, string status)
        {
            //修改数据库
            string[,] param = new string[,] { { "user_id", user_id }, { "status", status } };
            // Same rule as changeProdStaffStatus, minus the flag: true only for S200 with datas
            // equal to "true" ignoring case.
            string ret = ServerOperation.doingMethod("UserModel", "changeCustomStatus", param);

            if (ServerResultStatus.S200.Equals(ToolUtils.getJson(ret, ConstOperation.KeyOfStatus)))
            {
                string StatusData = ToolUtils.getJson(ret, ConstOperation.KeyOfDatas);
                if (StatusData.ToLower().Equals("true"))
                {
                    return true;

                }
            }
            else if (ServerResultStatus.S301.Equals(ToolUtils.getJson(ret, ConstOperation.KeyOfStatus)))
            {
            }

            return false;
        } 
        #endregion
    }
}
