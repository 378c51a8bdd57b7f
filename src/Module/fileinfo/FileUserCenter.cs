/*
 * Client-side wrapper for the server's UserCenterModel remote methods. Each public method packs
 * its arguments into a name/value string array and calls ServerOperation.doingMethod with the
 * module name and a method name. It reads the status field from the JSON reply with
 * ToolUtils.getJson and, on S200, deserializes the datas field into File_UserCenter values, then
 * serializes them back to a JSON string or maps the reply to a bool. Methods hold no state between
 * calls, so no call order is required, and each one catches and logs any exception raised inside
 * its request block. GetFiles also reorders its list by query type, using the QueryType codes and
 * the natural-order comparers declared below.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using TorreLor.Client.Common;
using System.Reflection;
using TorreLor.Utils;
using TorreLor.Client.Util;
using TorreLor.Model;
using System.Runtime.InteropServices;

namespace TorreLor.Client.Module.fileinfo
{
    /// <summary>
    /// Holds no instance fields, so any instance can serve any call; the only member shared between
    /// calls is the static logger.
    /// </summary>
    [Description("个人中心")]
    public class FileUserCenter
    {
        /// <summary>
        /// Named after the declaring type's full name, resolved once through reflection when the
        /// class is first used, and shared by every instance.
        /// </summary>
        private static ILogger logger = LoggerFactory.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType.ToString());

        /// <summary>
        /// Module every request in this class is addressed to; the constants that follow are the
        /// server-side method names passed alongside it.
        /// </summary>
        private const string ModuleName = "UserCenterModel";
        private const string MethodName = "getUserCenterDatas";
        /// <summary>
        /// Server method used by GetDatasByFileId; the constant's name differs from the client
        /// method that uses it.
        /// </summary>
        private const string GetUserCenterDatasByFileIdAndUserId = "getUserCenterDatasByFileIdAndUserId";
        private const string AddRecentlyUsedFileMethodName = "addRecentlyUsedFile";
        private const string SetFileTipReadMethodName = "setFileTipRead";
        private const string SetFileTipUnReadMethodName = "setFileTipUnRead";
        private const string RemoveAllTipMethodName = "removeAllTip";
        private const string AddFavoriteFileMethodName = "addFavoriteFile";
        /// <summary>
        /// The client method is UpdateFavFilesInfo, but the string the server receives is this one.
        /// </summary>
        private const string UpdateFavFilesInfoMethodName = "cancelFavFilesInfo";
        private const string GetFavFilesByProjIdMethodName = "getFavFilesByProjId";
        private const string GetAddFilesByProjIdMethodName = "getAddFilesByProjId";
        private const string AddOrUpdateSubUsedFileMethodName = "addOrUpdateSubUsedFile";
        private const string AddFileMethodName = "addFile";
        private const string GetNewFilesMethodName = "getNewFiles";
        private const string HasFixedOrChangeTipMethodName = "hasFixedOrChangeTip";
        private const string GetSimplifyUserCenterDatasMethodName = "getSimplifyUserCenterDatas";
        private const string ClearDeleteFilesMethodName = "clearDeleteFiles";

        /// <summary>
        /// Fetches the user-center list for a project and user, orders it according to query_type,
        /// and returns one JSON object with keys hasFixed, hasChange, data and result. query_type
        /// is compared against the literals "1" to "5" (the QueryType codes); any other value
        /// leaves the list in server order. useType defaults to "monitor" and is sent as use_type.
        /// </summary>
        public string GetFiles(string pi_id, string proj_id, string user_id, string query_type, string useType = "monitor")
        {
            List<File_UserCenter> datas = new List<File_UserCenter>();
            bool hasFixed = false;
            bool hasChange = false;
            // Starts as S200 and is replaced by the reply's status as soon as that is read, so the
            // caller sees the server status even when the list comes back empty.
            string result = ServerResultStatus.S200;
            try
            {
                // Two-column array: column 0 is the argument name the server reads, column 1 is
                // its value.
                string[,] queryArgs = new string[,]{
                    {"pi_id",pi_id},
                    {"proj_id",proj_id},
                    {"user_id",user_id},
                    {"query_type",query_type},
                    {"use_type",useType}
                };
                string respStr = ServerOperation.doingMethod(ModuleName, MethodName, queryArgs);
                string status = ToolUtils.getJson(respStr, ConstOperation.KeyOfStatus);
                result = status;
                // Only an S200 reply fills and sorts the list; the other branches leave datas
                // empty.
                if (status.Equals(ServerResultStatus.S200))
                {
                    string jsonStr = ToolUtils.getJson(respStr, ConstOperation.KeyOfDatas);
                    // If datas is JSON null, DeserializeObject returns null and AddRange throws
                    // ArgumentNullException; the catch logs it, and the caller gets an empty list
                    // with hasFixed and hasChange still false.
                    datas.AddRange(JsonConvert.DeserializeObject<List<File_UserCenter>>(jsonStr));
                    if (datas != null || datas.Count > 0)
                    {
                        // Timer view: ascending natural sort on sub_fixed_time, then Reverse, so
                        // the latest time leads. Example: "9:30" sorts before "10:00" ascending
                        // because 9 < 10 numerically, so after Reverse "10:00" comes first.
                        if (query_type.Equals("1"))
                        {
                            // List.Sort is not stable, so entries with equal times may end up in
                            // any relative order.
                            datas.Sort(new FixedTimeComparer());
                            datas.Reverse();
                        }
                        if (query_type.Equals("2"))
                        {
                            // Change view: ascending by sub_changetip_point, with ties ordered
                            // newest sub_change_settime first. LINQ ordering is stable, so entries
                            // equal on both keys keep their server order.
                            datas = datas.OrderBy(m => m.sub_changetip_point).ThenByDescending(m => m.sub_change_settime).ToList();
                        }
                        if (query_type.Equals("3"))
                        {
                            // Favorite view: entries with type "0" go to secondList and type "1"
                            // to firstList. An entry with any other type lands in neither list and
                            // is dropped from the result.
                            List<File_UserCenter> firstList = new List<File_UserCenter>();
                            List<File_UserCenter> secondList = new List<File_UserCenter>();
                            foreach (File_UserCenter m in datas)
                            {
                                if (m.type.Equals("0"))
                                {//项目工具
                                    secondList.Add(m);
                                }
                                else if (m.type.Equals("1"))
                                {//共享工具
                                    firstList.Add(m);
                                }
                            }
                            // A fresh list is built so the two blocks are appended in a fixed
                            // order. Example: server order [A type "1", B type "0", C type "0"]
                            // becomes B and C (in descending favorite-time order) followed by A.
                            datas = new List<File_UserCenter>();
                            if (secondList != null && secondList.Count > 0)
                            {
                                // Ascending sort followed by Reverse gives newest-favorited first
                                // within the type "0" block.
                                secondList.Sort(new FavTimeComparer());//收藏日期倒序
                                secondList.Reverse();
                                datas.AddRange(secondList);
                            }
                            if (firstList != null && firstList.Count > 0)
                            {
                                // Same descending order for the type "1" block, which always
                                // follows the type "0" block.
                                firstList.Sort(new FavTimeComparer());//收藏日期倒序
                                firstList.Reverse();
                                datas.AddRange(firstList);
                            }
                        }
                        if (query_type.Equals("4"))
                        {
                            // Recent-use view: ascending natural sort on sub_use_time, then
                            // Reverse, so the most recently used file comes first.
                            datas.Sort(new UseTimeComparer());
                            datas.Reverse();
                        }
                        if (query_type.Equals("5"))
                        {
                            // Newest-file view: sorted with CreateTimeComparer, then reversed, so
                            // the comparer's largest entry comes first.
                            datas.Sort(new CreateTimeComparer());
                            datas.Reverse();
                        }
                    }
                }
                else if (status.Equals(ServerResultStatus.S301))
                {
                    // Timeout and other failure statuses only print to the console; result already
                    // carries the status back to the caller.
                    Console.WriteLine("网络请求超时!");
                }
                else
                {
                    Console.WriteLine("请求失败!");
                }
                // Runs after any status, as long as nothing has thrown. A count for which getJson
                // yields null falls back to "0" through ??, and any count above zero sets the
                // flag. A non-numeric count makes int.Parse throw, which skips the remaining flag
                // and is logged.
                hasFixed = (int.Parse(ToolUtils.getJson(respStr, "fixedCount") ?? "0") > 0) ? true : false;
                hasChange = (int.Parse(ToolUtils.getJson(respStr, "changeCount") ?? "0") > 0) ? true : false;

            }
            catch (Exception ex)
            {
                logger.Error(ex);
            }
            string json = JsonConvert.SerializeObject(datas);
            // Anonymous object serialized with property names hasFixed, hasChange, data and
            // result, which the caller reads as JSON keys.
            return JsonConvert.SerializeObject(new { hasFixed = hasFixed, hasChange=hasChange, data = datas, result =result });
        }

        /// <summary>
        /// Same request as GetFiles without use_type, sent to getSimplifyUserCenterDatas. Returns
        /// the list as a bare JSON array in server order, or "[]" when the status is not S200 or an
        /// exception occurs.
        /// </summary>
        public string GetSimplifyUserCenterDatas(string pi_id, string proj_id, string user_id, string query_type)
        {
            List<File_UserCenter> datas = new List<File_UserCenter>();

            try
            {
                string[,] queryArgs = new string[,]{
                    {"pi_id",pi_id},
                    {"proj_id",proj_id},
                    {"user_id",user_id},
                    {"query_type",query_type}
                };
                string respStr = ServerOperation.doingMethod(ModuleName, GetSimplifyUserCenterDatasMethodName, queryArgs);
                string status = ToolUtils.getJson(respStr, ConstOperation.KeyOfStatus);
                if (status.Equals(ServerResultStatus.S200))
                {
                    string jsonStr = ToolUtils.getJson(respStr, ConstOperation.KeyOfDatas);
                    datas.AddRange(JsonConvert.DeserializeObject<List<File_UserCenter>>(jsonStr));
                }
                else if (status.Equals(ServerResultStatus.S301))
                {
                    Console.WriteLine("网络请求超时!");
                }
                else
                {
                    Console.WriteLine("请求失败!");
                }

            }
            catch (Exception ex)
            {
                logger.Error(ex);
            }
            string json = JsonConvert.SerializeObject(datas);
            return json;
        }

        /// <summary>
        /// Fetches one user-center record for a file and user. Unlike the other single-record
        /// methods, it returns an empty string rather than a serialized default object when nothing
        /// was obtained, so callers test for "".
        /// </summary>
        public string GetDatasByFileId(string file_id, string user_id, string useType = "monitor")
        {
            File_UserCenter datas = null;

            try
            {
                string[,] queryArgs = new string[,]{
                    {"file_id",file_id},
                    {"user_id",user_id},
                    {"use_type",useType}
                    
                };
                string respStr = ServerOperation.doingMethod(ModuleName, GetUserCenterDatasByFileIdAndUserId, queryArgs);
                string status = ToolUtils.getJson(respStr, ConstOperation.KeyOfStatus);
                if (status.Equals(ServerResultStatus.S200))
                {
                    string jsonStr = ToolUtils.getJson(respStr, ConstOperation.KeyOfDatas);
                    datas = JsonConvert.DeserializeObject<File_UserCenter>(jsonStr);
                }

            }
            catch (Exception ex)
            {
                logger.Error(ex);
            }
            // datas is still null after a non-S200 status, after an exception, or when the datas
            // field itself is JSON null.
            if (datas == null) return "";
            string json = JsonConvert.SerializeObject(datas);
            return json;
        }

        /// <summary>
        /// Records a file as recently used and returns the server's resulting record. On failure
        /// the caller instead gets a freshly constructed File_UserCenter serialized with its
        /// default field values.
        /// </summary>
        public string AddRecentlyUsedFile(string pi_id, string proj_id, string user_id, string file_id)
        {
            File_UserCenter model = new File_UserCenter();

            try
            {
                string[,] queryArgs = new string[,]{
                    {"pi_id",pi_id},
                    {"proj_id",proj_id},
                    {"user_id",user_id},
                    {"file_id",file_id}
                };
                string respStr = ServerOperation.doingMethod(ModuleName, AddRecentlyUsedFileMethodName, queryArgs);
                string status = ToolUtils.getJson(respStr, ConstOperation.KeyOfStatus);
                if (status.Equals(ServerResultStatus.S200))
                {
                    string jsonStr = ToolUtils.getJson(respStr, ConstOperation.KeyOfDatas);
                    model = JsonConvert.DeserializeObject<File_UserCenter>(jsonStr);
                }

            }
            catch (Exception ex)
            {
                logger.Error(ex);
            }
            string json = JsonConvert.SerializeObject(model);
            return json;
        }

        /// <summary>
        /// Marks tips as read for file_ids, which is passed through as given. Returns true only on
        /// an S200 reply, and false on any other status or an exception.
        /// </summary>
        public bool SetFileTipRead(string user_id, string file_ids,string opera_type)
        {
            bool result = false;
            try
            {
                string[,] queryArgs = new string[,]{
                    {"user_id",user_id},
                    {"file_ids",file_ids},
                    {"opera_type",opera_type}
                    
                };
                string respStr = ServerOperation.doingMethod(ModuleName, SetFileTipReadMethodName, queryArgs);
                string status = ToolUtils.getJson(respStr, ConstOperation.KeyOfStatus);
                if (status.Equals(ServerResultStatus.S200))
                {
                    result = true;
                }
            }
            catch (Exception ex)
            {
                logger.Error(ex);
            }
            return result;

        }
        /// <summary>
        /// Sends the unread request but returns an empty string on every path, so the outcome
        /// cannot be read from the return value.
        /// </summary>
        public string SetFileTipUnRead(string user_id, string file_ids, string opera_type)
        {
            try
            {
                string[,] queryArgs = new string[,]{
                    {"user_id",user_id},
                    {"file_ids",file_ids},
                    {"opera_type",opera_type}
                };
                string respStr = ServerOperation.doingMethod(ModuleName, SetFileTipUnReadMethodName, queryArgs);
                string status = ToolUtils.getJson(respStr, ConstOperation.KeyOfStatus);
                if (status.Equals(ServerResultStatus.S200))
                {
                    string jsonStr = ToolUtils.getJson(respStr, ConstOperation.KeyOfDatas);
                }

            }
            catch (Exception ex)
            {
                logger.Error(ex);
            }
            return "";
        }

        /// <summary>
        /// No return value: the reply's status is read but never surfaced, and exceptions are only
        /// logged.
        /// </summary>
        public void RemoveAllTip(string user_id, string file_id)
        {
            try
            {
                string[,] queryArgs = new string[,]{
                     {"user_id",user_id},
                     {"file_id",file_id}
                 };
                string respStr = ServerOperation.doingMethod(ModuleName, RemoveAllTipMethodName, queryArgs);
                string status = ToolUtils.getJson(respStr, ConstOperation.KeyOfStatus);
                if (status.Equals(ServerResultStatus.S200))
                {
                    string jsonStr = ToolUtils.getJson(respStr, ConstOperation.KeyOfDatas);
                }

            }
            catch (Exception ex)
            {
                logger.Error(ex);
            }
        }


        /// <summary>
        /// Adds a file to the user's favorites and returns the server's record, or a default
        /// File_UserCenter as JSON if the request fails.
        /// </summary>
        public string AddFavoriteFile(string user_id, string file_id, string pi_id)
        {
            File_UserCenter model = new File_UserCenter();

            try
            {
                string[,] queryArgs = new string[,]{
                    {"user_id",user_id},
                    {"file_id",file_id},
                    {"pi_id",pi_id}
                };
                string respStr = ServerOperation.doingMethod(ModuleName, AddFavoriteFileMethodName, queryArgs);
                string status = ToolUtils.getJson(respStr, ConstOperation.KeyOfStatus);
                if (status.Equals(ServerResultStatus.S200))
                {
                    string jsonStr = ToolUtils.getJson(respStr, ConstOperation.KeyOfDatas);
                    model = JsonConvert.DeserializeObject<File_UserCenter>(jsonStr);
                }

            }
            catch (Exception ex)
            {
                logger.Error(ex);
            }
            string json = JsonConvert.SerializeObject(model);
            return json;
        }

        /// <summary>
        /// Calls cancelFavFilesInfo for file_ids; true means the server answered S200.
        /// </summary>
        public bool UpdateFavFilesInfo(string user_id, string file_ids)
        {
            bool result = false;
            try
            {
                string[,] queryArgs = new string[,]{
                    {"user_id",user_id},
                    {"file_ids",file_ids}
                    
                };
                string respStr = ServerOperation.doingMethod(ModuleName, UpdateFavFilesInfoMethodName, queryArgs);
                string status = ToolUtils.getJson(respStr, ConstOperation.KeyOfStatus);
                if (status.Equals(ServerResultStatus.S200))
                {
                    result = true;
                }

            }
            catch (Exception ex)
            {
                logger.Error(ex);
            }
            return result;
        }

        /// <summary>
        /// Deserializes datas as a single File_UserCenter, not a list. Returns that record as JSON,
        /// or a default object on failure.
        /// </summary>
        public string GetFavFilesByProjId(string pi_id, string proj_id, string user_id)
        {
            File_UserCenter model = new File_UserCenter();

            try
            {
                string[,] queryArgs = new string[,]{
                    {"pi_id",pi_id},
                    {"proj_id",proj_id},
                    {"user_id",user_id}
                    
                };
                string respStr = ServerOperation.doingMethod(ModuleName, GetFavFilesByProjIdMethodName, queryArgs);
                string status = ToolUtils.getJson(respStr, ConstOperation.KeyOfStatus);
                if (status.Equals(ServerResultStatus.S200))
                {
                    string jsonStr = ToolUtils.getJson(respStr, ConstOperation.KeyOfDatas);
                    model = JsonConvert.DeserializeObject<File_UserCenter>(jsonStr);
                }

            }
            catch (Exception ex)
            {
                logger.Error(ex);
            }
            string json = JsonConvert.SerializeObject(model);
            return json;
        }

        /// <summary>
        /// Takes no user_id; otherwise the same single-record pattern, with a default object on
        /// failure.
        /// </summary>
        public string GetAddFilesByProjId(string pi_id, string proj_id)
        {
            File_UserCenter model = new File_UserCenter();

            try
            {
                string[,] queryArgs = new string[,]{
                    {"pi_id",pi_id},
                    {"proj_id",proj_id}
                    
                };
                string respStr = ServerOperation.doingMethod(ModuleName, GetAddFilesByProjIdMethodName, queryArgs);
                string status = ToolUtils.getJson(respStr, ConstOperation.KeyOfStatus);
                if (status.Equals(ServerResultStatus.S200))
                {
                    string jsonStr = ToolUtils.getJson(respStr, ConstOperation.KeyOfDatas);
                    model = JsonConvert.DeserializeObject<File_UserCenter>(jsonStr);
                }

            }
            catch (Exception ex)
            {
                logger.Error(ex);
            }
            string json = JsonConvert.SerializeObject(model);
            return json;
        }

        /// <summary>
        /// Passes opera_type through unchanged and returns the server's record, or a default object
        /// on failure.
        /// </summary>
        public string AddOrUpdateSubUsedFile(string pi_id, string user_id, string file_id, string opera_type)
        {
            File_UserCenter model = new File_UserCenter();

            try
            {
                string[,] queryArgs = new string[,]{
                    {"pi_id",pi_id},
                    {"user_id",user_id},
                    {"file_id",file_id},
                    {"opera_type",opera_type}
                };
                string respStr = ServerOperation.doingMethod(ModuleName, AddOrUpdateSubUsedFileMethodName, queryArgs);
                string status = ToolUtils.getJson(respStr, ConstOperation.KeyOfStatus);
                if (status.Equals(ServerResultStatus.S200))
                {
                    string jsonStr = ToolUtils.getJson(respStr, ConstOperation.KeyOfDatas);
                    model = JsonConvert.DeserializeObject<File_UserCenter>(jsonStr);
                }

            }
            catch (Exception ex)
            {
                logger.Error(ex);
            }
            string json = JsonConvert.SerializeObject(model);
            return json;
        }

        /// <summary>
        /// Same single-record pattern as AddFavoriteFile, sent to addFile.
        /// </summary>
        public string AddFile(string pi_id, string user_id, string file_id)
        {
            File_UserCenter model = new File_UserCenter();

            try
            {
                string[,] queryArgs = new string[,]{
                    {"pi_id",pi_id},
                    {"user_id",user_id},
                    {"file_id",file_id}
                    
                };
                string respStr = ServerOperation.doingMethod(ModuleName, AddFileMethodName, queryArgs);
                string status = ToolUtils.getJson(respStr, ConstOperation.KeyOfStatus);
                if (status.Equals(ServerResultStatus.S200))
                {
                    string jsonStr = ToolUtils.getJson(respStr, ConstOperation.KeyOfDatas);
                    model = JsonConvert.DeserializeObject<File_UserCenter>(jsonStr);
                }

            }
            catch (Exception ex)
            {
                logger.Error(ex);
            }
            string json = JsonConvert.SerializeObject(model);
            return json;
        }

        /// <summary>
        /// Returns only each record's file_id, as a JSON array of ids in server order; the result
        /// is "[]" when the request fails.
        /// </summary>
        public string GetNewFiles(string pi_id, string proj_id, string user_id)
        {
            List<File_UserCenter> datas = new List<File_UserCenter>();

            try
            {
                string[,] queryArgs = new string[,]{
                    {"pi_id",pi_id},
                    {"proj_id",proj_id},
                    {"user_id",user_id}
                };
                string respStr = ServerOperation.doingMethod(ModuleName, GetNewFilesMethodName, queryArgs);
                string status = ToolUtils.getJson(respStr, ConstOperation.KeyOfStatus);
                if (status.Equals(ServerResultStatus.S200))
                {
                    string jsonStr = ToolUtils.getJson(respStr, ConstOperation.KeyOfDatas);
                    datas.AddRange(JsonConvert.DeserializeObject<List<File_UserCenter>>(jsonStr));
                }

            }
            catch (Exception ex)
            {
                logger.Error(ex);
            }
            // Projection runs after the catch, so a failed request still yields a valid empty
            // array.
            var fileIdList = datas.Select(m => m.file_id).ToList();
            string json = JsonConvert.SerializeObject(fileIdList);
            return json;
        }

        //查询新提示文件
        public bool HasFixedOrChangeTip(string fileids, string user_id)
        {
            // Returns true as soon as an S200 reply's tipsCount parses above zero. A tipsCount for
            // which getJson yields null counts as 0, and every other path, including exceptions,
            // ends in false.
            bool result = false;
            try
            {
                string[,] queryArgs = new string[,]{
                     {"file_ids",fileids},
                     {"user_id",user_id}
                };
                string respStr = ServerOperation.doingMethod(ModuleName, HasFixedOrChangeTipMethodName, queryArgs);
                string status = ToolUtils.getJson(respStr, ConstOperation.KeyOfStatus);
                if (status.Equals(ServerResultStatus.S200))
                {
                    var obj = ToolUtils.getJson(respStr, "tipsCount");
                    int tipCount = int.Parse(obj ?? "0");
                    if (tipCount > 0) return true;
                }
            }
            catch (Exception ex)
            {
                logger.Error(ex);
            }
            return result;
        }

        /// <summary>
        /// Takes no arguments: it acts on whichever user ConstOperation.User_Id holds at call time.
        /// Returns true on an S200 reply.
        /// </summary>
        public bool ClearDeleteFiles()
        {
            bool result = false;
            try
            {
                string[,] queryArgs = new string[,]{
                    {"user_id",ConstOperation.User_Id}
                };
                string respStr = ServerOperation.doingMethod(ModuleName, ClearDeleteFilesMethodName, queryArgs);
                string status = ToolUtils.getJson(respStr, ConstOperation.KeyOfStatus);
                if (status.Equals(ServerResultStatus.S200))
                {
                    result = true;
                }

            }
            catch (Exception ex)
            {
                logger.Error(ex);
            }
            return result;
        }


        /// <summary>
        /// Sends all tip settings for the given ids in one request, each value as a string exactly
        /// as received. The server method name is written inline here rather than as a constant.
        /// Returns the resulting list as a JSON array, or "[]" on failure.
        /// </summary>
        public string AddOrUpdateFileTip(string pi_ids, string user_id, string file_ids, string sub_fixed, string sub_fixed_type, string sub_fixed_time,
            string sub_changetip, string sub_fixed_weekday)
        {
            List<File_UserCenter> datas = new List<File_UserCenter>();

            
            try
            {
                string[,] queryArgs = new string[,]{
                    {"pi_ids",pi_ids},
                    {"user_id",user_id},
                    {"file_ids",file_ids},
                    {"sub_fixed",sub_fixed},
                    {"sub_fixed_type",sub_fixed_type},
                    {"sub_fixed_time",sub_fixed_time},
                    {"sub_changetip",sub_changetip},
                    {"sub_fixed_weekday",sub_fixed_weekday}
                    
                };
                string respStr = ServerOperation.doingMethod(ModuleName, "addOrUpdateFileTip", queryArgs);
                string status = ToolUtils.getJson(respStr, ConstOperation.KeyOfStatus);
                if (status.Equals(ServerResultStatus.S200))
                {
                    string jsonStr = ToolUtils.getJson(respStr, ConstOperation.KeyOfDatas);
                    datas.AddRange(JsonConvert.DeserializeObject<List<File_UserCenter>>(jsonStr));
                }

            }
            catch (Exception ex)
            {
                logger.Error(ex);
            }
            string json = JsonConvert.SerializeObject(datas);
            return json;
        }
    }

    //请求时数据列表可作用类型
    public class QueryType
    {
        /// <summary>
        /// GetFiles compares query_type against these values as literals, so changing a code here
        /// also requires changing the matching literal there.
        /// </summary>
        public const string Timer = "1";//定时提示时
        public const string Change = "2";//变更提示时
        public const string Favorite = "3";//收藏时
        public const string NewUse = "4";//最新使用时
        public const string NewFile = "5";//最新创建时

    }

    //定时器时间排序
    public class FixedTimeComparer : IComparer<File_UserCenter>
    {
        /// <summary>
        /// Windows natural-order string comparison from Shlwapi, in which digit runs compare by
        /// numeric value: "2" sorts before "10". It returns a negative, zero or positive value as
        /// IComparer expects, and it requires Windows.
        /// </summary>
        [DllImport("Shlwapi.dll", CharSet = CharSet.Unicode)]
        private static extern int StrCmpLogicalW(String psz1, String psz2);
        /// <summary>
        /// Ascending by sub_fixed_time; GetFiles reverses the sorted list to put the latest time
        /// first.
        /// </summary>
        public int Compare(File_UserCenter filex, File_UserCenter filey)
        {
            return StrCmpLogicalW(filex.sub_fixed_time, filey.sub_fixed_time);
        }
    }
    //最近使用排序
    public class UseTimeComparer : IComparer<File_UserCenter>
    {
        /// <summary>
        /// Separate declaration of the same Shlwapi natural-order comparison for this comparer.
        /// </summary>
        [DllImport("Shlwapi.dll", CharSet = CharSet.Unicode)]
        private static extern int StrCmpLogicalW(String psz1, String psz2);
        /// <summary>
        /// Ascending natural order on sub_use_time; GetFiles reverses the sorted list for query
        /// type "4".
        /// </summary>
        public int Compare(File_UserCenter filex, File_UserCenter filey)
        {
            return StrCmpLogicalW(filex.sub_use_time, filey.sub_use_time);
        }
    }
}
