namespace TorreLor.Client.Common
{
	/// <summary>
	/// Http请求类型枚举
	/// </summary>
	public enum HttpVerb
	{
		/// <summary>
		/// GET
		/// </summary>
		GET,
		/// <summary>
		/// POST
		/// </summary>
		POST,
		/// <summary>
		/// HEAD
		/// </summary>
		HEAD
	}
}
