namespace TorreLor.Client.Forms
{
    /// <summary>The login window's state that the main window sets (sign-in itself is done by the start).</summary>
    public class FrmLogin
    {
        /// <summary>Set once the page asks for its first tips, i.e. the page has loaded.</summary>
        public static bool LoadChormFlag { get; set; }
    }
}
