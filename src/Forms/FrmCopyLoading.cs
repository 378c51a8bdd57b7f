/*
 * Shows a modal wait window while a copy runs. The constructor stores the ids and hides the close
 * box so the user cannot dismiss it mid-copy. OnShown starts a background thread that calls
 * doCopy, then hands the result back to the UI thread with BeginInvoke. A failure is shown with
 * the server's msg or a default text. The page is notified in either case, and the window closes.
 */
using System;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;
using TorreLor.Client.Common;
using TorreLor.Client.UC;
using TorreLor.Client.Util;

namespace TorreLor.Client.Forms
{
    /// <summary>Modal wait window of a copy: runs FileInfo.doCopy on a worker thread, reports a failure, tells the page the copy is over and closes.</summary>
    public class FrmCopyLoading : FrmBaseFormEx
    {
        private readonly string fromfile_ids, frompi_id, fromproj_id, tofile_id, topi_id, toproj_id, user_id, flag;

        public FrmCopyLoading(string fromfile_ids, string frompi_id, string fromproj_id, string tofile_id, string topi_id, string toproj_id, string user_id, string fileName, string flag)
        {
            this.fromfile_ids = fromfile_ids;
            this.frompi_id = frompi_id;
            this.fromproj_id = fromproj_id;
            this.tofile_id = tofile_id;
            this.topi_id = topi_id;
            this.toproj_id = toproj_id;
            this.user_id = user_id;
            this.flag = flag;
            lblTitle.Text = "复制";
            pb_close.Visible = false;
            ClientSize = new Size(360, 120);
            splitContainer1.Panel2.Controls.Add(new Label { Dock = DockStyle.Fill, TextAlign = ContentAlignment.MiddleCenter, AutoEllipsis = true,
                Text = "正在复制“" + fileName + "”，请稍候..." });
        }

        protected override void OnShown(EventArgs e)
        {
            base.OnShown(e);
            // Starting in OnShown ensures the window handle exists before BeginInvoke is called.
            // As a background thread it does not keep the process alive.
            new Thread(() =>
            {
                string result = new model.fileinfo.FileInfo().doCopy(fromfile_ids, frompi_id, fromproj_id, tofile_id, topi_id, toproj_id, user_id, flag);
                BeginInvoke(new Action(() =>
                {
                    if (!ServerResultStatus.S200.Equals(ToolUtils.getJson(result, ConstOperation.KeyOfStatus)))
                    {
                        string msg = ToolUtils.getJson(result, ConstOperation.KeyOfMsg);
                        // An empty msg falls back to the generic failure text.
                        ExAlert.GetInstance().ShowAlert(msg != "" ? msg : "复制失败，请稍后再试", FrmMain.GetInstance());
                    }
                    // This is sent on failure too, so the page always learns that the copy has
                    // ended.
                    FrmMain.GetInstance().cw.addCSharpToJsEventHandler("cstojs_SetCopyCompleteIsTrue", new object[] { });
                    Close();
                }));
            }) { IsBackground = true }.Start();
        }
    }
}
