/*
 * Drives the recycle bin: listing, permanent deletion, restoring and clearing. User, PI, project,
 * sort, field and page live in static members, so every FileRecycled instance shares them, and
 * they are also handed to FrmRecyWaitProgressDialog. Each do-method counts the comma-separated
 * ids. A single id runs the matching worker on the calling thread, while more are handed to the
 * dialog, whose result is cast to that worker's return type. The workers split ids into batches of
 * size batch and check the network before each request. They mark each request "doing" except the
 * last, which is marked "finished", report accepted batches to the web view through main.cw, and
 * set FrmRecyWaitProgressDialog.isRecyDone when they stop.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Windows.Forms;
using System.Collections.Generic;

using TorreLor.Utils;
using Newtonsoft.Json;
using TorreLor.Client.Common;
using TorreLor.Client.Util;
using TorreLor.Client.Forms;
using TorreLor.Client.UC;

namespace TorreLor.Client.model.filerecycled
{
    class FileRecycled
    {
        /// <summary>
        /// 记录错误日志
        /// </summary>
        private static readonly ILogger logger = LoggerFactory.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType.ToString());

        /// <summary>
        /// sort and field go unchanged into getRecycledList and into the list reload after a delete
        /// or clear. Until assigned they are null.
        /// </summary>
        public static string sort { get; set; }

        public static string field { get; set; }
        /// <summary>
        /// Static backing fields are read directly by the workers, while the do-methods pass the
        /// matching properties to the dialog. Both read the same shared values.
        /// </summary>
        private static string userId = "";
        public static string UserId
        {
            get
            {
                return userId;
            }
            set
            {
                userId = value;
            }
        }
        private static string pi_id = "";
        public static string Pi_id
        {
            get
            {
                return pi_id;
            }

            set
            {
                pi_id = value;
            }
        }
        private static string proj_id = "";
        public static string Proj_id
        {
            get
            {
                return proj_id;
            }

            set
            {
                proj_id = value;
            }
        }

        /// <summary>
        /// page is sent as given and, like sort and field, is null until assigned.
        /// </summary>
        public static string page { get; set; }
        /// <summary>
        /// Number of ids per request. With 10, a run of 23 ids goes out as three requests of 10, 10
        /// and 3.
        /// </summary>
        public static int batch = 10;


        /// <summary>
        /// 获取回收站列表
        /// </summary>
        /// <returns></returns>
        public string getRecycledList()
        {
            // Returns the raw server reply without checking its status.
            string[,] paramArray = {
                {"user_id",userId},
                {"pi_id",pi_id},
                {"proj_id",proj_id},
                {"type","1"},//操作类型 1 永久删除
                {"sort",sort},//升序降序
                {"field",field},//排序字段
                {"page",page}
            };

            string json = ServerOperation.doingMethod(RecycledParameter.FileRecycledModel, RecycledParameter.getRecycledList, paramArray);

            return json;

        }

        /// <summary>
        /// 回收站删除Record
        /// </summary>
        /// <param name="recycled_ids"></param>
        /// <param name="file_ids"></param>
        /// <returns></returns>
        public void doDeleteRecord(string recycled_ids, string file_ids)
        {
            bool flag = false;
            // The id count is stored in the dialog's static count before either path runs. One id,
            // meaning no comma, is deleted here without the dialog, and two or more go through the
            // dialog.
            FrmRecyWaitProgressDialog.count = recycled_ids.Split(',').Length;
            if (FrmRecyWaitProgressDialog.count == 1)
            {
                flag = deleteRecord(recycled_ids, file_ids);
            }
            else
            {
                FrmRecyWaitProgressDialog dialog = null;
                dialog = new FrmRecyWaitProgressDialog(Pi_id, Proj_id, recycled_ids, file_ids, "", UserId, "recyDeleteFile", "");
                // The dialog's result is cast to bool, matching deleteRecord's return type.
                flag = (bool)dialog.doShowDialog(recycled_ids, file_ids);
            }
            FrmMain main = FrmMain.GetInstance();
            if (flag)
                ExAlert.GetInstance().ShowAlert("删除成功！", main);
            else
                ExAlert.GetInstance().ShowAlert("删除失败！", main);
        }

        /// <summary>
        /// 回收站删除Record
        /// </summary>
        /// <param name="recycled_ids"></param>
        /// <param name="file_ids"></param>
        /// <returns></returns>
        public bool deleteRecord(string recycled_ids, string file_ids)
        {
            // finishFlag starts as "doing" and switches to "finished" only for the last batch. A
            // run with a single batch is therefore sent as "finished".
            string flag = RecycledParameter.RECYCLE_FILE_OP_START;
            FrmMain main = FrmMain.GetInstance();
            List<string> listPadf = null;
            bool allDone = true;
            try
            {

                // Splitting throws when recycled_ids is null. listPadf then stays null, and the
                // unbatched request below is used instead.
                listPadf = getBatchesOfrecycled_ids(recycled_ids);
            }
            catch (Exception)
            {

            }
            try
            {
                if (listPadf != null)
                {
                    for (int i = 0; i < listPadf.Count; i++)
                    {
                        if (i == listPadf.Count - 1)
                        {
                            flag = RecycledParameter.RECYCLE_FILE_OP_FINISHED;
                        }
                        // Checked before every batch. A lost connection marks the dialog done,
                        // shows an alert and returns false without reloading the list. Batches
                        // already sent are not undone here.
                        if (!CheckNetWork.current_status)
                        {
                            FrmRecyWaitProgressDialog.isRecyDone = true;
                            ExAlert.GetInstance().ShowAlert("服务异常，请稍后再试!", FrmMain.GetInstance());
                            return false;
                        }
                        // file_ids is sent whole with every batch, and only recycled_ids is split.
                        string[,] paramArray = {
                            {"user_id",userId},
                            {"pi_id",pi_id},
                            {"proj_id",proj_id},
                            {"type","1"},//操作类型 1 永久删除
                            {"recycled_ids",listPadf[i]},
                            {"file_ids",file_ids},
                            {"finishFlag",flag},
                            {"opera_user",ConstOperation.User_Id}
                        };

                        string json = ServerOperation.doingMethod(RecycledParameter.FileRecycledModel, RecycledParameter.deleteRecord, paramArray);

                        string status = ToolUtils.getJson(json, ConstOperation.KeyOfStatus);
                        if (status.Equals(ServerResultStatus.S200))
                        {
                            if (i < listPadf.Count)
                            {
                                // successCount becomes the number of ids in the batches before
                                // this one. After the third batch (i = 2) with batch 10 it is 20.
                                FrmRecyWaitProgressDialog.successCount = i * batch;
                            }
                            //返回值成功的话，
                            main.cw.addCSharpToJsEventHandler("cstojs_FeedbackOfRecyDeleteRecord", new string[1] { listPadf[i] });

                        }
                        else
                        {
                            // A rejected batch does not stop the loop. Later batches still go out,
                            // and the result becomes false.
                            allDone = false;
                        }
                    }
                }
                else
                {
                    string[,] paramArray = {
                            {"user_id",userId},
                            {"pi_id",pi_id},
                            {"proj_id",proj_id},
                            {"type","1"},//操作类型 1 永久删除
                            {"recycled_ids",recycled_ids},
                            {"file_ids",file_ids},
                            {"opera_user",ConstOperation.User_Id}
                        };

                    string json = ServerOperation.doingMethod(RecycledParameter.FileRecycledModel, RecycledParameter.clearRecycled, paramArray);

                    string status = ToolUtils.getJson(json, ConstOperation.KeyOfStatus);
                    allDone = status.Equals(ServerResultStatus.S200);
                }
            }
            catch (Exception e)
            {
                logger.Error(e);
                allDone = false;
            }
            // The wait dialog is told the work is over and the list is reloaded on every path
            // except the network break. The return is false when a batch or the fallback was
            // rejected or an exception was logged.
            FrmRecyWaitProgressDialog.isRecyDone = true;
            main.getRecycledList(Pi_id, Proj_id, sort, field, "");
            return allDone;
        }


        /// <summary>
        /// 回收站还原Record
        /// </summary>
        /// <param name="recycled_ids"></param>
        /// <param name="file_ids"></param>
        /// <returns></returns>
        public void doRebackRecord(string recycled_ids, string file_ids, string types, string parentId)
        {
            object[] result = null;
            // As in doDeleteRecord, one id runs here and more go through the dialog, whose result
            // is cast to the object[] that rebackRecord returns.
            FrmRecyWaitProgressDialog.count = recycled_ids.Split(',').Length;
            if (FrmRecyWaitProgressDialog.count == 1)
            {
                result = rebackRecord(recycled_ids, file_ids, types, parentId);
            }
            else
            {
                FrmRecyWaitProgressDialog dialog = null;
                dialog = new FrmRecyWaitProgressDialog(Pi_id, Proj_id, recycled_ids, file_ids, types, UserId, "recyRebackRecord", parentId);
                result = (object[])dialog.doShowDialog(recycled_ids, file_ids);
            }
            FrmMain main = FrmMain.GetInstance();
            // result is null after a network break, and slot 2 holds the failure count. The
            // restored figure is count minus failures, so 25 ids with 3 failures shows 22 restored
            // and 3 failed.
            if (result != null)
            {
                if (result[2] != null)
                {
                    ExAlert.GetInstance().ShowAlert("成功还原文件“" + (FrmRecyWaitProgressDialog.count - int.Parse(result[2].ToString())).ToString() + "”项、 失败“" + int.Parse(result[2].ToString()).ToString() + "”项!", main);
                }
            }
        }

        /// <summary>
        /// 回收站还原Record
        /// </summary>
        /// <param name="recycled_ids"></param>
        /// <param name="file_ids"></param>
        /// <returns></returns>
        public object[] rebackRecord(string recycled_ids, string file_ids, string types, string parentId)
        {
            string flag = RecycledParameter.RECYCLE_FILE_OP_START;
            // Slot 2 holds the failure count, starting at 0. Slot 1 holds the last recycled_id
            // reported by the server, or the input string if no batch succeeded, and slot 0 stays
            // null.
            object[] backResult = new object[3] { null, null, 0 };
            List<string> listPadf = null;
            List<string> listfile_ids = null;
            List<string> listtypes = null;
            List<string> noExistList = new List<string>();
            FrmMain main = FrmMain.GetInstance();
            long failCountC = 0;
            int doneItems = 0;
            try
            {
                // All three lists are split with the same batch size and read with the same index.
                // If file_ids or types yields fewer batches or is null, the indexing below throws,
                // and the catch counts the unhandled items as failed.
                listPadf = getBatchesOfrecycled_ids(recycled_ids);
                listfile_ids = getBatchesOfrecycled_ids(file_ids);
                listtypes = getBatchesOfrecycled_ids(types);

            }
            catch (Exception)
            {

            }
            try
            {
                if (listPadf != null)
                {
                    for (int i = 0; i < listPadf.Count; i++)
                    {

                        // Unlike delete and clear, a break here also notifies the web view and
                        // returns null, which doRebackRecord treats as nothing to report.
                        if (!CheckNetWork.current_status)
                        {
                            FrmRecyWaitProgressDialog.isRecyDone = true;
                            ExAlert.GetInstance().ShowAlert("服务异常，请稍后再试!", FrmMain.GetInstance());
                            main.cw.addCSharpToJsEventHandler("cstoj_NetBrokenRecycle", new string[0] { });
                            return null;
                        }
                        //最后一个操作，告诉web，我是最后一次操作，从而可以关闭弹窗
                        if (i == listPadf.Count - 1)
                        {
                            flag = RecycledParameter.RECYCLE_FILE_OP_FINISHED;
                        }
                        string[,] paramArray = {
                            {"user_id",userId},
                            {"pi_id",pi_id},
                            {"proj_id",proj_id},
                            {"type","1"},
                            {"recycled_ids",listPadf[i]},
                            {"file_ids",listfile_ids[i]},
                            {"types",listtypes[i]},
                            {"finishFlag",flag},
                            {"parent_id",parentId}
                        };

                        string json = ServerOperation.doingMethod(RecycledParameter.FileRecycledModel, RecycledParameter.rebackRecord, paramArray);
                        string status = ToolUtils.getJson(json, ConstOperation.KeyOfStatus);

                        if (status.Equals(ServerResultStatus.S200))
                        {
                            string msg = ToolUtils.getJson(json, ConstOperation.KeyOfMsg);
                            string datas = ToolUtils.getJson(json, ConstOperation.KeyOfDatas);
                            // recycled_ids is overwritten with the server's recycled_id for this
                            // batch. That value is what the web view is told about and what ends
                            // up in slot 1.
                            recycled_ids = ToolUtils.getJson(datas, "recycled_id");
                            string failed = ToolUtils.getJson(datas, "isFaile");
                            // The reply's own isFaile count is added, so a batch the server
                            // accepted can still report partial failures.
                            if (!string.IsNullOrEmpty(failed))
                            {
                                failCountC += long.Parse(failed);
                            }
                            //返回值成功的话，
                            main.cw.addCSharpToJsEventHandler("cstojs_FeedbackOfRebackRecord", new string[1] { recycled_ids });
                        }
                        else
                        {
                            // A rejected batch counts each of its ids as failed, so a 10-id batch
                            // adds 10.
                            failCountC += listPadf[i].Split(',').Length;
                        }
                        // Counts ids whose batch got a reply, accepted or not, so the catch can
                        // work out the untouched remainder.
                        doneItems += listPadf[i].Split(',').Length;
                    }
                }
                // This is skipped if an exception happens first. In that case the catch counts
                // every item not yet handled as failed.
                backResult[2] = failCountC;
                backResult[1] = recycled_ids;

            }
            catch (Exception e)
            {
                logger.Error("[FileRecycled]_rebackRecord" + e);
                // With count 25, two batches done with 1 failure and the third throwing, the total
                // is 1 + (25 - 20) = 6.
                backResult[2] = failCountC + (FrmRecyWaitProgressDialog.count - doneItems);
            }
            // Set on both the success and the exception path. The network-break path sets it
            // itself before returning.
            FrmRecyWaitProgressDialog.isRecyDone = true;
            return backResult;
        }

        /// <summary>
        /// 回收站清空回收站
        /// </summary>
        /// <param name="recycled_ids"></param>
        /// <param name="file_ids"></param>
        /// <returns></returns>
        public void doClearRecycled(string recycled_ids, string file_ids)
        {
            bool flag = false;
            // Same split as doDeleteRecord: one id is cleared here, and more go through the dialog
            // with its result cast to bool.
            FrmRecyWaitProgressDialog.count = recycled_ids.Split(',').Length;
            if (FrmRecyWaitProgressDialog.count == 1)
            {
                flag = clearRecycled(recycled_ids, file_ids);
            }
            else
            {
                FrmRecyWaitProgressDialog dialog = null;
                dialog = new FrmRecyWaitProgressDialog(Pi_id, Proj_id, recycled_ids, file_ids, "", UserId, "recyClearRecycled", "");
                flag = (bool)dialog.doShowDialog(recycled_ids, file_ids);
            }
            FrmMain main = FrmMain.GetInstance();
            if (flag)
                ExAlert.GetInstance().ShowAlert("清空成功！", main);
            else
                ExAlert.GetInstance().ShowAlert("清空失败！", main);
            // Runs after the alert whichever path was taken, including a network break, so the
            // list is always reloaded here.
            FrmRecyWaitProgressDialog.isRecyDone = true;
            main.getRecycledList(Pi_id, Proj_id, sort, field, "");
        }

        /// <summary>
        /// 回收站清空回收站
        /// </summary>
        /// <param name="recycled_ids"></param>
        /// <param name="file_ids"></param>
        /// <returns></returns>
        public bool clearRecycled(string recycled_ids, string file_ids)
        {
            List<string> listPadf = null;
            bool allDone = true;
            try
            {

                listPadf = getBatchesOfrecycled_ids(recycled_ids);
            }
            catch (Exception)
            {

            }
            try
            {
                if (listPadf != null)
                {
                    // Same "doing"/"finished" marking as in deleteRecord, with the last batch
                    // carrying "finished".
                    string flag = RecycledParameter.RECYCLE_FILE_OP_START;
                    for (int i = 0; i < listPadf.Count; i++)
                    {
                        // A break returns false, but doClearRecycled still shows the failure alert
                        // and reloads the list.
                        if (!CheckNetWork.current_status)
                        {
                            FrmRecyWaitProgressDialog.isRecyDone = true;
                            ExAlert.GetInstance().ShowAlert("服务异常，请稍后再试!", FrmMain.GetInstance());
                            return false;
                        }
                        if (i == listPadf.Count - 1)
                        {
                            flag = RecycledParameter.RECYCLE_FILE_OP_FINISHED;
                        }
                        // file_ids is sent whole with every batch, and only recycled_ids is split.
                        string[,] paramArray = {
                            {"user_id",userId},
                            {"pi_id",pi_id},
                            {"proj_id",proj_id},
                            {"type","1"},//恢复类型 1 清空回收站
                            {"recycled_ids",listPadf[i]},
                            {"file_ids",file_ids},
                            {"finishFlag",flag},
                            {"opera_user",ConstOperation.User_Id}
                        };

                        string json = ServerOperation.doingMethod(RecycledParameter.FileRecycledModel, RecycledParameter.clearRecycled, paramArray);

                        string status = ToolUtils.getJson(json, ConstOperation.KeyOfStatus);
                        if (status.Equals(ServerResultStatus.S200))
                        {
                            //返回值成功的话刷新
                            FrmMain main = FrmMain.GetInstance();
                            // Each accepted batch is reported to the web view with its own
                            // comma-joined ids.
                            main.cw.addCSharpToJsEventHandler("cstojs_FeedbackOfClearRecycled", new string[1] { listPadf[i] });
                        }
                        else
                        {
                            // A rejected batch does not stop the loop, and later batches are still
                            // sent.
                            allDone = false;
                        }
                    }
                }
                else
                {
                    // Unbatched fallback used when splitting threw. Only this path can return true
                    // early. The batched path ends at the final return, which is false if any
                    // batch was rejected.
                    string[,] paramArray = {
                            {"user_id",userId},
                            {"pi_id",pi_id},
                            {"proj_id",proj_id},
                            {"type","1"},//恢复类型 1 清空回收站
                            {"recycled_ids",recycled_ids},
                            {"file_ids",file_ids},
                            {"opera_user",ConstOperation.User_Id}
                        };

                    string json = ServerOperation.doingMethod(RecycledParameter.FileRecycledModel, RecycledParameter.clearRecycled, paramArray);

                    string status = ToolUtils.getJson(json, ConstOperation.KeyOfStatus);
                    if (status.Equals(ServerResultStatus.S200))
                    {
                        return true;
                    }
                    allDone = false;
                }
            }
            catch (Exception e)
            {
                logger.Error(e);
                allDone = false;
            }
            FrmRecyWaitProgressDialog.isRecyDone = true;
            // Reached after a batched run or a failed fallback. False means a batch or the
            // fallback was rejected or an exception was logged.
            return allDone;
        }



        /// <summary>
        /// 获取Recycled_id和file_id
        /// </summary>
        /// <param name="recycled_ids"></param>
        /// <returns></returns>
        public List<string> getBatchesOfrecycled_ids(string recycled_ids)
        {
            List<string> result = new List<string>();
            // A null argument throws here. An empty string yields one chunk holding "", so a
            // request is still made.
            string[] arr = recycled_ids.Split(',');
            int count = arr.Length;
            // Ceiling division: 23 ids with batch 10 gives num = 3, covering index ranges 0–9,
            // 10–19 and 20–22.
            int num = (count + batch - 1) / batch;
            for (int i = 0; i < num; i++)
            {
                int end = (i + 1) * batch - 1;
                // The last chunk's end is clamped to count - 1 so it stays inside the array. For
                // 23 ids, (2 + 1) * 10 = 30 > 23, so end = 22.
                if ((i + 1) * batch > count) end = count - 1;
                result.Add(SplitArray(arr, i * batch, end));
            }
            return result;
        }

        /// <summary>
        /// Copies the inclusive range StartIndex..EndIndex and joins it with commas. An
        /// out-of-range index is rethrown as a plain Exception carrying only the message.
        /// </summary>
        public string SplitArray(string[] Source, int StartIndex, int EndIndex)
        {
            try
            {
                string[] arrNew = new string[EndIndex - StartIndex + 1];
                for (int i = 0; i <= EndIndex - StartIndex; i++)
                    arrNew[i] = Source[i + StartIndex];
                return string.Join(",", arrNew);
            }
            catch (IndexOutOfRangeException ex)
            {
                throw new Exception(ex.Message);
            }
        }


    } // end class

    /// <summary>
    ///  服务器端Model操作参数常量
    /// </summary>
    class RecycledParameter
    {

        public RecycledParameter()
        {
        }

        public static string emptyStr = "";


        /// <summary>
        /// 资源文件摸块以及方法参数
        /// </summary>
        public static string FileRecycledModel = "FileRecycledModel";
        public static string clearRecycled = "clearRecycled";//清理回收站
        public static string rebackRecord = "rebackRecord";//回收站点击还原按钮
        public static string deleteRecord = "deleteRecord";//回收站点击删除按钮
        public static string getRecycledList = "getRecycledList";

        /// <summary>
        /// Values sent as finishFlag: "doing" for each batch before the last, and "finished" for
        /// the last one.
        /// </summary>
        public static string RECYCLE_FILE_OP_FINISHED = "finished";
        public static string RECYCLE_FILE_OP_START = "doing";


    } // end class
}
