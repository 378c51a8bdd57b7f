/*
 * A borderless prompt shown after a password change. Its OK button closes the prompt, closes the
 * transfer form if one is open, then asks the main form to log in again. The hover, leave and
 * mouse-down handlers do nothing.
 */
using TorreLor.Model;
using TorreLor.Utils;
using System;
using System.Web;
using System.Windows.Forms;

namespace TorreLor.Client.Forms
{
    public partial class FrmToLogin_tip : Form
    {
        public FrmToLogin_tip()
        {
            // Double-buffered painting that also redraws the whole form on resize.
            SetStyle(ControlStyles.ResizeRedraw | ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer, true);
            InitializeComponent();
            Common.FormFontSet.SetFont(this.Controls);
        }
        private static readonly ILogger logger = LoggerFactory.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType.ToString());
        private void label1_MouseHover(object sender, EventArgs e)
        {
        }

        private void label1_MouseLeave(object sender, EventArgs e)
        {
        }

        private void label1_MouseDown(object sender, MouseEventArgs e)
        {
        }

        private void label1_Click(object sender, EventArgs e)
        {
            try
            {
                // The prompt closes first. Each singleton lookup below is null-checked, since it
                // may return null when that window is not open.
                this.Close();
                FrmNewTransForm frmTrans = FrmNewTransForm.GetInstance_Trans();

                if (frmTrans != null)
                    frmTrans.Close();

                FrmMain main = FrmMain.GetInstance();

                if (main != null)
                    main.relogin();
            }
            catch (Exception ee)
            {
                // Any failure in the close or relogin chain is logged and swallowed, so the prompt
                // never throws back to its caller.
                logger.Error(ee);
            }
        }
    }
}
