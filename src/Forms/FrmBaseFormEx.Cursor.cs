namespace TorreLor.Client.Forms
{
    public partial class FrmBaseFormEx
    {
        private readonly CursorHelper cursorHelper = new CursorHelper();

        /// <summary>Swaps a control's cursor for the scaled system cursor file (see CursorHelper).</summary>
        public CursorHelper CursorHelper { get { return cursorHelper; } }
    }
}
