namespace TorreLor.Client.Common
{
	/// <summary>
	/// 当文件在本地已经存在时采用的动作
	/// </summary>
	public enum FileExistsAction
	{
		/// <summary>
		/// 重写
		/// </summary>
		Overwrite = 0,
		/// <summary>
		/// 追加
		/// </summary>
		Append = 1,
		/// <summary>
		/// 取消
		/// </summary>
		Cancel = 2
	}
}
