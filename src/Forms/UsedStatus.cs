namespace TorreLor.Client.Forms
{
    /// <summary>
    /// 空间情况
    /// </summary>
    public enum UsedStatus
    {
        /// <summary>
        /// Values are explicit, so numeric meanings stay fixed if members are reordered.
        /// </summary>
        Space = 0,//存储空间不足
        Staff = 1,//员工数不足
        Limit = 2,//大于24小时
    }
}
