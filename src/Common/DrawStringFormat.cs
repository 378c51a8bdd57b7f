namespace TorreLor.Client.Common
{
    /// <summary>
    /// Values are implicit, starting at 0 for DrawTextNone, so reordering or inserting members
    /// changes stored or compared numbers.
    /// </summary>
    public enum DrawStringFormat
    {
        /// <summary>
        /// 不处理
        /// </summary>
        DrawTextNone,
        /// <summary>
        /// left
        /// </summary>
        DrawTextLeft,
        /// <summary>
        /// right
        /// </summary>
        DrawTextRight,
        /// <summary>
        /// top
        /// </summary>
        DrawTextTop,
        /// <summary>
        /// bottom
        /// </summary>
        DrawTextBottom,
        /// <summary>
        /// left-top
        /// </summary>
        DrawTextLeftTop,
        /// <summary>
        ///left-bottom 
        /// </summary>
        DrawTextLeftBottom,
        /// <summary>
        /// right-top
        /// </summary>
        DrawTextRightTop,
        /// <summary>
        /// right-bottom
        /// </summary>
        DrawTextRightBottom
    }
}
