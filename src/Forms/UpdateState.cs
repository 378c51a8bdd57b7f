namespace TorreLor.Client.Forms
{
	public enum UpdateState
	{
		/// <summary>
		/// None is 0, so an unset field reads as the default state.
		/// </summary>
		None = 0,//默认状态
		Show,//显示
		Hide,//隐藏
		NextRemind,//下次提示
	}
}
