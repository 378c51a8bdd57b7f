// Stand-in for the service's server: HelpProblemModel calls (help centre topics).
using System.Linq;
using Newtonsoft.Json.Linq;

namespace TorreLor.Server.Models
{
    public static partial class HelpProblemModel
    {
        /// <summary>datas = the help topics whose prob_id is above maxProbId (all of them when it is not a number).</summary>
        public static JObject getHelpProblem(Call c)
        {
            int max;
            if (!int.TryParse(c["maxProbId"], out max)) max = int.MinValue;
            return Reply.Ok(new JArray(c.State.HelpProblems.Where(p => (int)p["prob_id"] > max)));
        }
    }
}
