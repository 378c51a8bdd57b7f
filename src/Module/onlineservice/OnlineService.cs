/*
 * Wraps two requests to the server's OnlineServeModel module for online-service orders: one
 * returns only the status of the first-payment check, and the other passes the raw order reply on
 * to the page.
 */
using Newtonsoft.Json;
using TorreLor.Client.Module.onlineservice;
using TorreLor.Utils;
using System;
using TorreLor.Client.Common;
using TorreLor.Client.Util;
using TorreLor.Model;

namespace TorreLor.Client.Module.onlineservice
{
    public class OnlineService
    {
        //提醒初始支付
        public String FirstComIsFinish(  String service_id ){
            // login_user is always the signed-in account, whatever the caller passes.
            string[,] param = {
                { "service_id", service_id }, { "login_user", ConstOperation.User_Id }//login_user是当前登录账户
                 };
            //外网
            string result = ServerOperation.doingMethod("OnlineServeModel", "firstComIsFinish", param);
            string status = ToolUtils.getJson(result, ConstOperation.KeyOfStatus);   //状态
            // Only the status string is returned; all other reply fields are dropped, so callers
            // compare it with the status codes.
            return status;

        }

        /// <summary>
        /// 手动刷新按钮，服务器返回结果
        /// </summary>
        /// <param name="order_id"></param>
        /// <param name="msg_id"></param>
        /// <param name="send_id"></param>
        public void QueryOrderStatus(String order_id, string msg_id, string send_id  ) {
            string[,] param = {
                { "order_id", order_id }
                 };
            //外网
            string result = ServerOperation.doingMethod("OnlineServeModel", "getOrder", param);
            // The reply is forwarded unparsed, even when the request failed, followed by the
            // signed-in user id, msg_id and send_id in that order; the page unpacks them by
            // position.
            FrmMain.GetInstance().cw.addCSharpToJsEventHandler("cstojs_ToOrderPay", new object[]{
                result,ConstOperation.User_Id,msg_id,send_id
                 });
        }
    }
}
