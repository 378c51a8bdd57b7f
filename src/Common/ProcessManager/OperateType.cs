namespace TorreLor.Client.Common.ProcessManager
{
    /// <summary>
    /// Values are grouped by tens, downloads from 10 and uploads or updates from 20, so new members
    /// should keep to their band.
    /// </summary>
    public enum OperateType
    {
        /// <summary>
        /// None is 0, the default for an unset field.
        /// </summary>
        None,
        DownLoad = 10,
		/// <summary>
		/// 打开文件
		/// </summary>
		OpenFile = 11,
		/// <summary>
		/// 下载用户模板
		/// </summary>
		CustomerTemplateDownLoad = 12,
		/// <summary>
		/// 下载内置模板
		/// </summary>
		SystemTemplateDownLoad = 13,
		/// <summary>
		/// 下载图纸时需要的配置文件
		/// </summary>
		DownLoadConnFile = 14,
		DownloadSys = 15,
		/// <summary>
		/// 更新模板
		/// </summary>
		Update = 20,
        /// <summary>
        /// 升级客户端
        /// </summary>
        UpVersion = 21,
        /// <summary>
        /// 客户端上传用户模板
        /// </summary>
        UpLoadCustomerTemplate=22,
		/// <summary>
		/// 客户端上传好累略配置文件
		/// </summary>
		UpLoadConnFile = 23
    }

}
