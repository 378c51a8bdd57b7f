/*
 * Saves an edited quick-reply text on the server and returns JSON of the form {result, model}.
 * Update sends custom_id and content to MsgInfoModel/updateCustomMesgById. Only a status of 200
 * sets result to 1 and fills model from the reply's data. Otherwise, or after a logged exception,
 * result stays 0 and model stays null.
 */
using System;
using System.ComponentModel;
using System.Reflection;
using Newtonsoft.Json;
using TorreLor.Client.Common;
using TorreLor.Client.Util;
using TorreLor.Utils;

namespace TorreLor.Client.Module
{
	[Description("自定义快速回复")]
	public class CustomerFastReplay
	{
        private static ILogger logger = LoggerFactory.GetLogger(MethodBase.GetCurrentMethod().DeclaringType.ToString());

        /// <summary>
		/// 模块名称
		/// </summary>
		private const string ModuleName = "MsgInfoModel";

		#region 修改自定义快速回复
		/// <summary>
		/// 自定义快速回复
		/// </summary>
		private const string MethodUpdate = "updateCustomMesgById";

		public static string Update(CustomerFastReplayModel model)
		{
			int success = 0;
			CustomerFastReplayModel m = null;
			try
			{
				string[,] para = { { "custom_id", model.custom_id }, { "content", model.content } };

				string result = ServerOperation.doingMethod(ModuleName, MethodUpdate, para);
				String status = ToolUtils.getJson(result, ConstOperation.KeyOfStatus);
				// status must be non-null here; otherwise the call throws, and the exception is
				// logged.
				if (status.Equals(ServerResultStatus.S200))
				{
					string data = ToolUtils.getJson(result, ConstOperation.KeyOfDatas);
					m = JsonConvert.DeserializeObject<CustomerFastReplayModel>(data);

					success = 1;
				}
			}
			catch (Exception ex)
			{
				logger.Error(ex);
			}

			// Always returns JSON, even on failure, so callers check result rather than testing
			// for an empty string.
			return JsonConvert.SerializeObject(new { result = success,model = m });
		}
		#endregion
	}

	public class CustomerFastReplayModel
	{
        public string custom_id { get; set; }
        public string user_id { get; set; }
        public string create_time { get; set; }
        public string modify_time { get; set; }
        /// <summary>
        /// 内容
        /// </summary>
        public string content { get; set; }
	}
}
