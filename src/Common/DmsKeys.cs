namespace TorreLor.Client.Common
{
    /// <summary>
    /// Keys whose names start the messages the main window receives (queue lines and WM_COPYDATA).
    /// </summary>
    public enum DmsKeys
    {
        ReceiveMessage,
        LoadHomeMessage,
        LoadProjectMessage,
        LoadPersonalMessage,
        LoadGroupMessage,
        MessageCount,
        OpenSendMessage,
        CloseSendMessage,
        OnlineNotice,
        show_shell
    }
}
