/*
 * Runs the same wait-window pattern for a delete. The ids go into fileInfo's fields in the
 * constructor, and a background thread calls deleteFile. Its result is not checked here. The
 * thread then closes the window through BeginInvoke.
 */
using System;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;

namespace TorreLor.Client.Forms
{
    /// <summary>Modal wait window of a delete: runs FileInfo.deleteFile (which reports a refusal itself) on a worker thread and closes.</summary>
    public class FrmDeleteLoading : FrmBaseFormEx
    {
        private readonly model.fileinfo.FileInfo fileInfo = new model.fileinfo.FileInfo();
        private readonly string file_ids, types, user_id;

        public FrmDeleteLoading(string pi_id, string proj_id, string parent_id, string file_ids, string types, string user_id, string filePath, string fileName)
        {
            fileInfo.pi_id = pi_id;
            fileInfo.proj_id = proj_id;
            fileInfo.parent_id = parent_id;
            fileInfo.filePath = filePath;
            this.file_ids = file_ids;
            this.types = types;
            this.user_id = user_id;
            lblTitle.Text = "删除";
            pb_close.Visible = false;
            ClientSize = new Size(360, 120);
            splitContainer1.Panel2.Controls.Add(new Label { Dock = DockStyle.Fill, TextAlign = ContentAlignment.MiddleCenter, AutoEllipsis = true,
                Text = "正在删除“" + fileName + "”，请稍候..." });
        }

        protected override void OnShown(EventArgs e)
        {
            base.OnShown(e);
            new Thread(() =>
            {
                fileInfo.deleteFile(file_ids, types, user_id);
                // Close has to run on the UI thread, so the worker queues it rather than calling
                // it directly.
                BeginInvoke(new Action(Close));
            }) { IsBackground = true }.Start();
        }
    }
}
