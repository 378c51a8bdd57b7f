using System.Text.RegularExpressions;

namespace TorreLor.Utils
{
    /// <summary>Input checks of the forms.</summary>
    public static class RegexHelper
    {
        /// <summary>True when the text holds white space.</summary>
        public static bool CheckBlank(string text)
        {
            return text != null && Regex.IsMatch(text, @"\s");
        }

        /// <summary>True when the text holds a backslash.</summary>
        public static bool CheckSlash(string text)
        {
            return text != null && text.Contains("\\");
        }

        /// <summary>True when the text holds a special character not allowed in names.</summary>
        public static bool CheckStr(string text)
        {
            return text != null && Regex.IsMatch(text, @"[\\/:*?""<>|'%&#$^~`!@=+;{}\[\]]");
        }

        public static bool IsEmail(string text)
        {
            return text != null && Regex.IsMatch(text, @"^[\w.+-]+@[\w-]+(\.[\w-]+)+$");
        }

        /// <summary>A mainland mobile number: 11 digits starting with 1.</summary>
        public static bool IsMobile(string text)
        {
            return text != null && Regex.IsMatch(text, @"^1[3-9]\d{9}$");
        }

        public static bool IsPhone(string text)
        {
            return IsMobile(text);
        }

        /// <summary>6 to 18 letters and digits, holding both.</summary>
        public static bool IsPassword(string text)
        {
            return text != null && Regex.IsMatch(text, @"^(?=.*\d)(?=.*[A-Za-z])[A-Za-z\d]{6,18}$");
        }
    }
}
