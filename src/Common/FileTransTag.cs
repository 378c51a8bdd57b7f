namespace TorreLor.Client.Common
{
    /// <summary>File record types the server knows: "0" folder, "1" file.</summary>
    public static class FileTransTag
    {
        public static string Type_file { get { return "1"; } }
    }
}
