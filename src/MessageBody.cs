using TorreLor.Message;
using TorreLor.Model;

namespace TorreLor.Client
{
    /// <summary>
    /// 消息类对象
    /// </summary>
    public class MessageBody
    {
        /// <summary>
        /// 消息类型
        /// </summary>
        public MessageType MessageType { get; set; }

        /// <summary>
        /// 私有云首页跳转的时候会用到这个id，具体请关注valueE
        /// </summary>
        public string ID { get; set; }

        /// <summary>
        /// 发送消息的人
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// 消息条数
        /// </summary>
        private int number = 1;
        /// <summary>
        /// 消息条数
        /// </summary>
        public int Number
        {
            // Number starts at 1, so a body created without setting it still counts as one
            // message.
            get { return number; }
            set { number = value; }
        }
        
        /// <summary>
        /// 消息内容
        /// </summary>
        public string ImagePath { get; set; }

        /// <summary>
        /// 私有云跳转精准定位的id
        /// </summary>
        public string PIID { get; set; }

        /// <summary>
        /// 消息发送前所处的项目id
        /// </summary>
        public string PID { get; set; }
    }
}
