namespace TorreLor.Client.Common
{
    public static class StaticOperation
    {
        /// <summary>A file name shortened for messages: more than 20 characters keep the start and the end around "...".</summary>
        public static string GetShortFileName(string name)
        {
            if (name == null || name.Length <= 20) return name;
            return name.Substring(0, 10) + "..." + name.Substring(name.Length - 8);
        }
    }
}
