namespace TorreLor.Client.Util
{
    /// <summary>
    /// Held by the main window for the tray icon's pointer state; nothing reads it yet.
    /// </summary>
    public class NotifyIconMouseHelper
    {
    }
}
