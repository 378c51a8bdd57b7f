/*
 * Fetches message lists from the server's MsgInfoModel and keeps their paging state.
 * getAllMesgInfo sends left-panel, right-panel and count queries in one call and returns the three
 * parts. It uses the static searchTime to drop replies older than the last one accepted.
 * updateHomeMsgConfig and getRightMsg take a raw server reply and advance or roll back the paging
 * fields on a Msg_InfoEx passed by ref, returning the reply unchanged on success and "" on
 * failure. Those two log errors through the shared logger; getAllMesgInfo instead reports a
 * failure as an empty array.
 */
using System;
using System.Reflection;
using TorreLor.Utils;
using TorreLor.Client.Util;
using System.Windows.Forms;
using TorreLor.Client.Common;
using TorreLor.Client.Module.msginfo;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;
using TorreLor.Client.model.project;
namespace TorreLor.Client.model.msginfo
{
    class MsgManage
    {
        public readonly static ILogger logger = LoggerFactory.GetLogger(MethodBase.GetCurrentMethod().DeclaringType.ToString());

        /// <summary>
        /// Newest searchTime accepted so far, shared by all callers; empty until the first reply
        /// that carries one.
        /// </summary>
        public static string searchTime="";
        //获取所有消息，消息的类型不限

        public static String[] getAllMesgInfo(String op_type, ref MessageInfo messageInfo)
        {
            try
            {

                JObject joLeft = new JObject();
                JObject joRight = new JObject();
                // For "up_msg" the left and right queries stay as empty JSON objects, so only the
                // count query carries real criteria.
                if (!("up_msg").Equals(op_type))
                {
                    joLeft = messageInfo.GetLeftParameter();
                    joRight = messageInfo.GetRightParameter();
                }
                JObject joCount = new JObject();
                
                // The count query is limited to the logged-in user through ConstOperation.User_Id.
                joCount["user_id"] =ConstOperation.User_Id;
                String[,] para = new string[,]
                    {
                        {"left",joLeft.ToString()},
                        {"right",joRight.ToString()},
                        {"count",joCount.ToString()},
                    };

                String result = ServerOperation.doingMethod(MsgParameter.MsgInfoModel, MsgParameter.getAllMesgInfo, para);
                // The parts are read from the reply's datas field, and the extend object inside it
                // carries searchTime.
                String reData = ToolUtils.getJson(result, ConstOperation.KeyOfDatas);
                String right = ToolUtils.getJson(reData, "right");
                String left = ToolUtils.getJson(reData, "left");
                //左侧消息内容
                String count = ToolUtils.getJson(reData, "count");//消息数量
                String extend = ToolUtils.getJson(reData, "extend");
                String st = ToolUtils.getJson(extend, "searchTime");
                // Replies without a searchTime skip the staleness check and are always returned.
                if (!string.IsNullOrEmpty(st))
                {
                    // Starts at 1 so that, while no searchTime is stored yet, the first timed
                    // reply is accepted.
                    int comp = 1;
                    
                    if (!string.IsNullOrEmpty(searchTime))
                    {
                         comp = DateTime.Parse(st).CompareTo(DateTime.Parse(searchTime));
                    }
                    // A reply stamped earlier than the stored time is stale: with 10:05 stored, a
                    // reply stamped 10:03 yields three empty strings and searchTime stays 10:05,
                    // while an equal or later stamp replaces it.
                    if (comp < 0)
                    {                        
                        return new String[] { "", "", "" };
                    }
                    else
                    {
                        searchTime = st;                       
                    }                   
                }
               
                // The order is right, left, count, which differs from the order the parts were
                // read.
                return new String[] { right, left, count };
            }
            catch (System.Exception)
            {
                // Any failure, including an unparseable searchTime, gives a zero-length array, so
                // callers must check Length before indexing.
                return new String[] { };
            }
            finally
            {

            }
        }

        public static String updateHomeMsgConfig(String result, bool flag, ref Module.msginfo.Msg_InfoEx info)
        {
            #region 计算下次查询消息位置
            try
            {
                String status = ToolUtils.getJson(result, ConstOperation.KeyOfStatus);
                String data = "";
                if (status.Equals(ServerResultStatus.S200))
                {
                    data = ToolUtils.getJson(result, ConstOperation.KeyOfDatas);
                    String extend = ToolUtils.getJson(result, ConstOperation.KeyOfExtend);
                    String paraMethod = ToolUtils.getJson(extend, ConstOperation.KEY_SERVER_METHOD);
                    String queryComStatus = ToolUtils.getJson(extend, ConstOperation.KEY_COMMONDB_QUERYSTATUS);
                    // Runs when the server reports the common-store query ran or the method was
                    // getComHomeMsgList; the next common page is the server's page index plus one,
                    // so "2" becomes "3".
                    if ("true".Equals(queryComStatus.ToLower()) || MsgParameter.getComHomeMsgList.Equals(paraMethod))
                    {
                        info.ComPageIndex = ToolUtils.getJson(extend, ConstOperation.KEY_COMMONDB_PAGEINDEX);
                        info.ComPageIndex = (Int32.Parse(info.ComPageIndex) + 1).ToString();
                    }

                    #region 项目消息业务处理
                    String queryPiStatus = ToolUtils.getJson(extend, ConstOperation.KEY_PIDB_QUERYSTATUS);
                    // Same rule for the project store, moving PageIndex independently of
                    // ComPageIndex.
                    if ("true".Equals(queryPiStatus.ToLower()) || MsgParameter.getPiHomeMsgList.Equals(paraMethod))
                    {
                        info.PageIndex = ToolUtils.getJson(extend, ConstOperation.KEY_PIDB_PAGEINDEX);
                        info.PageIndex = (Int32.Parse(info.PageIndex) + 1).ToString();
                    }
                    #endregion
                }

                // Non-200 replies pass through untouched and leave both page indexes as they were.
                return result;
            }
            catch (Exception msg)
            {
                logger.Error(msg);
                // A non-numeric page index makes Int32.Parse throw into this catch, and
                // ComPageIndex or PageIndex may then still hold the raw server value.
                return "";
            }
            #endregion
        }
        public static String getRightMsg(String result, ref Module.msginfo.Msg_InfoEx info)
        {
            try
            {
                String status = ToolUtils.getJson(result, ConstOperation.KeyOfStatus);
                String data = "";
                String extend = "";
                if (status.Equals(ServerResultStatus.S200))
                {
                    data = ToolUtils.getJson(result, ConstOperation.KeyOfDatas);
                    extend = ToolUtils.getJson(result, "extend");
                    // Empty datas clears MsgRightData but keeps the page ids from the previous
                    // reply.
                    if (data == null || data.Length == 0)
                    {
                        info.MsgRightData = "";
                    }
                    else
                    {
                        JArray data_array = ToolUtils.getJsonArrayObj(data);
                        // MsgRightData keeps the whole reply, not just datas, and RightPageID and
                        // FreshRightID both receive the same extend string.
                        info.MsgRightData = result;
                        info.RightPageID = extend;
                        info.FreshRightID = extend;
                    }
                }
                else
                {
                    info.MsgRightData = "";
                    // On a non-200 status RightPageIndex steps back by one, for example "3" to
                    // "2"; a non-numeric index throws and falls into the catch.
                    info.RightPageIndex = (Int32.Parse(info.RightPageIndex) - 1).ToString();
                }

                return result;
            }
            catch (Exception msg)
            {
                logger.Error(msg);
                info.MsgRightData = "";
                return "";
            }
        }
    }
}
