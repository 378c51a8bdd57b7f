namespace TorreLor.Client.Forms
{
    /// <summary>What FrmSendInvite's send button does (kept in its Tag).</summary>
    public enum SendType
    {
        SendInvite,
        SendEmail
    }
}
