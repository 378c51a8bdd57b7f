/*
 * Turns an HTML fragment into plain text in three regex passes, then decodes entities.
 */
using System.Text.RegularExpressions;
using System.Web;

namespace TorreLor.Utils
{
    public static class HtmlUtil
    {
        /// <summary>The text of an HTML fragment: tags removed, entities decoded.</summary>
        public static string removeHTML(string html)
        {
            if (string.IsNullOrEmpty(html)) return html;
            // Script and style blocks are dropped with their content; \1 requires the matching
            // close tag, and Singleline lets .*? span lines.
            string text = Regex.Replace(html, @"<(script|style)[^>]*>.*?</\1>", "", RegexOptions.IgnoreCase | RegexOptions.Singleline);
            // br becomes a space, so words on either side of a line break stay apart.
            text = Regex.Replace(text, @"<br\s*/?>", " ", RegexOptions.IgnoreCase);
            // Decoding comes last, so encoded text such as &lt;b&gt; survives as visible text
            // instead of being stripped as a tag.
            return HttpUtility.HtmlDecode(Regex.Replace(text, "<[^>]*>", ""));
        }
    }
}
