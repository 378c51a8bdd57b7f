namespace TorreLor.Client.Util
{
    /// <summary>
    /// 鼠标状态改变事件通知处理
    /// </summary>
    /// <param name="sender">事件源</param>
    /// <param name="isEnter">是否是鼠标进入</param>
    public delegate void MouseEnterNotifyStatusChangedHandel(object sender,bool isEnter);
}
