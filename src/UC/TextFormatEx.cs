namespace TorreLor.Client.UC
{
    /// <summary>Where ExWatermarkTextBox draws its watermark: top-left (Default) or vertically centred.</summary>
    public enum TextFormatEx
    {
        Default,
        VerticalCenter
    }
}
