/*
 * Shows the version from ConstOperation.LocalVersion in the base form's body, with one OK button
 * that closes the dialog.
 */
using System.Drawing;
using System.Windows.Forms;
using TorreLor.Client.Common;

namespace TorreLor.Client.Forms
{
    /// <summary>关于：shows the client's version (config\sys.ini localversion).</summary>
    public class FrmAbout : FrmBaseFormEx
    {
        private Label label_version;
        private Button btn_ok;

        public FrmAbout()
        {
            InitializeComponent();
            FormFontSet.SetFont(this.Controls);
        }

        private void InitializeComponent()
        {
            label_version = new Label();
            btn_ok = new Button();
            lblTitle.Text = "关于";
            splitContainer1.Panel2.BackColor = Color.White;
            label_version.SetBounds(30, 30, 300, 24);
            label_version.Text = "版本：" + ConstOperation.LocalVersion;
            btn_ok.SetBounds(250, 80, 80, 30);
            btn_ok.Text = "确定";
            btn_ok.DialogResult = DialogResult.OK;
            splitContainer1.Panel2.Controls.AddRange(new Control[] { label_version, btn_ok });
            AcceptButton = btn_ok;
            ClientSize = new Size(360, 170);
            Text = "关于";
        }
    }
}
