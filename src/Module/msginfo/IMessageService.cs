using TorreLor.Model;

namespace TorreLor.Client.Module.msginfo
{
    /// <summary>
    /// Chat message operations. Many take project and pi_id identifiers as plain strings, and some
    /// return strings.
    /// </summary>
    public interface IMessageService
    {
        /// <summary>
        /// 切换首页记录
        /// </summary>
        /// <param name="pi_id"></param>
        void ChangeHome(string pi_id);

        /// <summary>
        /// 切换多组消息记录
        /// </summary>
        /// <param name="proj_id"></param>
        /// <param name="pi_id"></param>
        void ChangeGroup(string proj_id, string pi_id);
        /// <summary>
        /// Searches a group's messages by key_word within the given project and pi_id.
        /// </summary>
        void SearchGroupMsg(string proj_id, string pi_id, string key_word);
        /// <summary>
        /// 切换讨论组
        /// </summary>
        /// <param name="pi_id"></param>
        /// <param name="proj_id"></param>
        void ChangeDiscuss(string pi_id, string proj_id, string msg_id);

        /// <summary>
        /// 本地记录消息未读消息数量,中间人的未读消息
        /// </summary>
        /// <param name="pi_id"></param>
        void UpLeftTreeUnReadNumber(string pi_id);
        /// <summary>
        /// 本地记录消息未读消息数量,接收消息
        /// </summary>
        /// <param name="pi_id"></param>
        void UpComMsgUnReadNumber(string pi_id);


        /// <summary>
        /// 加载首页消息到页面
        /// </summary>
        /// <param name="msgData"></param>
        void LoadHome(string msgData);

        /// <summary>
        /// 加载组消息到页面
        /// </summary>
        /// <param name="msgData"></param>
        void LoadGroup(string msgData);

        /// <summary>
        /// 获取聊天的历史记录
        /// </summary>
        /// <returns></returns>
        string GetHomeHistory();
        /// <summary>
        /// 获取聊天的历史记录
        /// </summary>
        /// <returns></returns>
        string GetGroupHistory(string mesgSearch, string searchKeyWord);
        
        /// <summary>
        /// 添加队列记录
        /// </summary>
        /// <param name="mesgSearch"></param>
        void AddGroupHistory(string mesgSearch, string searchKeyWord);

        /// <summary>
        /// 添加聊天消息历史记录
        /// </summary>
        /// <param name="elementId"></param>
        void AddHomeHistory(string elementId);
		/// <summary>
		/// Both arguments are strings, so the status and page values are parsed by the implementer.
		/// </summary>
		void ChangeUnreadOrAll(string msgStatus, string currMsgPage);
        /// <summary>
        /// 发送聊天记录
        /// </summary>
        /// <param name="info"></param>
        string SendChat(Msg_info info);
    }
}
