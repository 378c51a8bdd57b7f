namespace TorreLor.Client.Module.msginfo
{
    /// <summary>
    /// Wraps a message list with its send status for the page: {"datas": …, "sendStatus": …}.
    /// </summary>
    public class aa<T1, T2>
    {
        public T1 Datas { get; set; }
        public T2 SendStatus { get; set; }

        public aa(T1 datas, T2 sendStatus)
        {
            Datas = datas;
            SendStatus = sendStatus;
        }
    }
}
