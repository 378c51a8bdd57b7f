/*
 * Notice dialog whose message and title come from the caller. Its OK and Cancel buttons set
 * DialogResult and are bound to Enter and Escape, so the caller reads the choice from the dialog
 * result.
 */
using System.Drawing;
using System.Windows.Forms;
using TorreLor.Client.Common;

namespace TorreLor.Client.Forms
{
    /// <summary>Tells that a file is locked by another user; OK means "open it read-only".</summary>
    public class FrmLockTip : FrmBaseFormEx
    {
        private Label label_info;
        private Button btn_ok;
        private Button btn_cancel;

        public FrmLockTip(string info, string title)
        {
            // InitializeComponent must run first so that label_info exists before its text is set.
            InitializeComponent();
            lblTitle.Text = title;
            Text = title;
            label_info.Text = info;
            FormFontSet.SetFont(this.Controls);
        }

        private void InitializeComponent()
        {
            label_info = new Label();
            btn_ok = new Button();
            btn_cancel = new Button();
            splitContainer1.Panel2.BackColor = Color.White;
            label_info.SetBounds(24, 20, 330, 60);
            btn_ok.SetBounds(184, 96, 80, 30);
            btn_ok.Text = "只读打开";
            btn_ok.DialogResult = DialogResult.OK;
            btn_cancel.SetBounds(274, 96, 80, 30);
            btn_cancel.Text = "取消";
            btn_cancel.DialogResult = DialogResult.Cancel;
            splitContainer1.Panel2.Controls.AddRange(new Control[] { label_info, btn_ok, btn_cancel });
            AcceptButton = btn_ok;
            CancelButton = btn_cancel;
            ClientSize = new Size(380, 180);
        }
    }
}
