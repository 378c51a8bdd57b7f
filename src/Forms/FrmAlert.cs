/*
 * Every static Show* method creates a fresh FrmAlert, shows it modally through Ask and disposes
 * it, returning only whether OK was pressed. Ask sets the caption and message and decides whether
 * Cancel appears. ShowOperaConfirm is an instance method, so the caller keeps the form and can
 * read hidewarning afterwards.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace TorreLor.Client.Forms
{
    /// <summary>Modal message box: the static Show* methods show it and the confirms answer whether OK was pressed.</summary>
    public class FrmAlert : Form
    {
        /// <summary>State of the "do not warn again" box after ShowOperaConfirm.</summary>
        public bool hidewarning;

        private readonly Label lblMsg = new Label();
        private readonly Button btnOK = new Button();
        private readonly Button btnCancel = new Button();
        private readonly CheckBox cbHide = new CheckBox();

        public FrmAlert()
        {
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = MinimizeBox = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterScreen;
            Font = new Font("微软雅黑", 9F);
            ClientSize = new Size(360, 150);
            lblMsg.SetBounds(20, 16, 320, 70);
            lblMsg.TextAlign = ContentAlignment.MiddleLeft;
            cbHide.SetBounds(20, 112, 140, 24);
            cbHide.Text = "不再提示";
            cbHide.Visible = false;
            btnOK.SetBounds(176, 110, 75, 28);
            btnOK.Text = "确定";
            btnOK.DialogResult = DialogResult.OK;
            btnCancel.SetBounds(264, 110, 75, 28);
            btnCancel.Text = "取消";
            btnCancel.DialogResult = DialogResult.Cancel;
            Controls.AddRange(new Control[] { lblMsg, cbHide, btnOK, btnCancel });
            AcceptButton = btnOK;
            CancelButton = btnCancel;
        }

        private bool Ask(string msg, string caption, bool confirm)
        {
            Text = caption ?? "提示";
            lblMsg.Text = msg;
            btnCancel.Visible = confirm;
            // With no Cancel, OK takes Cancel's place so the single button sits at the right.
            if (!confirm) btnOK.Left = btnCancel.Left;
            Form owner = Form.ActiveForm;
            // The active form becomes the owner unless it is this alert itself, which ShowDialog
            // would reject as its own owner.
            bool ok = (owner != null && owner != this ? ShowDialog(owner) : ShowDialog()) == DialogResult.OK;
            // This is read after the dialog closes, so it holds the box's final state; in the
            // static calls the box stays hidden and unchecked.
            hidewarning = cbHide.Checked;
            return ok;
        }

        private static bool Open(string msg, string caption, bool confirm, string okText = null)
        {
            // Disposing right after Ask is why the static methods can return only the bool.
            using (FrmAlert f = new FrmAlert())
            {
                // Only ShowConfirm2 passes okText, changing the OK button's text.
                if (okText != null) f.btnOK.Text = okText;
                return f.Ask(msg, caption, confirm);
            }
        }

        public static bool ShowConfirm(string msg) { return Open(msg, "确认", true); }

        /// <summary>Confirm whose OK button offers a retry.</summary>
        public static bool ShowConfirm2(string msg) { return Open(msg, "确认", true, "重试"); }

        public static void ShowWarning(string msg) { Open(msg, "警告", false); }

        public static void ShowWarning(string msg, string caption) { Open(msg, caption, false); }

        public static void ShowError(string msg, string caption) { Open(msg, caption, false); }

        public static void ShowInfo(string msg) { Open(msg, "提示", false); }

        /// <summary>Confirm with a "do not warn again" box whose state is left in hidewarning.</summary>
        public bool ShowOperaConfirm(string msg)
        {
            // Only this call shows the check box.
            cbHide.Visible = true;
            return Ask(msg, "确认", true);
        }
    }
}
