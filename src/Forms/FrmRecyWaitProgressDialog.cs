/*
 * The constructor writes pi, project and user into FileRecycled's static fields, and doShowDialog
 * resets successCount and isRecyDone before opening the form modally. OnShown starts a 300 ms
 * timer and a background thread that runs the chosen call. The timer shows successCount out of
 * count, or a full bar once isRecyDone is set or count is not positive. The thread posts Close to
 * the UI thread, so ShowDialog returns and doShowDialog hands back result.
 */
using System;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;
using TorreLor.Client.model.filerecycled;
using TorreLor.Utils;

namespace TorreLor.Client.Forms
{
    /// <summary>
    /// Modal progress of a recycle-bin batch run (delete, restore or clear, chosen by action): the
    /// FileRecycled call runs on a worker thread, reports through count/successCount/isRecyDone,
    /// and its return is handed back by doShowDialog.
    /// </summary>
    public class FrmRecyWaitProgressDialog : FrmBaseFormEx
    {
        private static readonly ILogger logger = LoggerFactory.GetLogger("TorreLor.Client.Forms.FrmRecyWaitProgressDialog");
        public static int count { get; set; }
        public static int successCount { get; set; }
        public static bool isRecyDone { get; set; }

        private readonly string types, action, parentId;
        private readonly ProgressBar bar = new ProgressBar { Dock = DockStyle.Fill };
        private readonly System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer { Interval = 300 };
        private string recycled_ids, file_ids;
        private object result;

        public FrmRecyWaitProgressDialog(string pi_id, string proj_id, string recycled_ids, string file_ids, string types, string userId, string action, string parentId)
        {
            FileRecycled.Pi_id = pi_id;
            FileRecycled.Proj_id = proj_id;
            FileRecycled.UserId = userId;
            this.recycled_ids = recycled_ids;
            this.file_ids = file_ids;
            this.types = types;
            this.action = action;
            this.parentId = parentId;
            lblTitle.Text = "正在处理，请稍候...";
            pb_close.Visible = false;
            ClientSize = new Size(360, 90);
            splitContainer1.Panel2.Padding = new Padding(20, 15, 20, 15);
            splitContainer1.Panel2.Controls.Add(bar);
            // Integer division: successCount 3 of count 8 shows 37.
            timer.Tick += (s, e) => bar.Value = isRecyDone || count <= 0 ? 100 : Math.Min(100, successCount * 100 / count);
        }

        /// <summary>Runs the batch modally; returns deleteRecord's/clearRecycled's bool or rebackRecord's object[].</summary>
        public object doShowDialog(string recycled_ids, string file_ids)
        {
            this.recycled_ids = recycled_ids;
            this.file_ids = file_ids;
            successCount = 0;
            isRecyDone = false;
            ShowDialog();
            return result;
        }

        protected override void OnShown(EventArgs e)
        {
            base.OnShown(e);
            timer.Start();
            new Thread(() =>
            {
                FileRecycled fr = new FileRecycled();
                try
                {
                    // Any action other than the two named ones runs deleteRecord.
                    if (action == "recyRebackRecord") result = fr.rebackRecord(recycled_ids, file_ids, types, parentId);
                    else if (action == "recyClearRecycled") result = fr.clearRecycled(recycled_ids, file_ids);
                    else result = fr.deleteRecord(recycled_ids, file_ids);
                }
                catch (Exception ex)
                {
                    logger.Error("[FrmRecyWaitProgressDialog]_" + action, ex);
                    // After an exception, delete and clear return false; a restore leaves result
                    // null.
                    if (action != "recyRebackRecord") result = false;
                }
                // Close is posted back because the form belongs to the UI thread, not this worker.
                BeginInvoke(new Action(() =>
                {
                    timer.Stop();
                    Close();
                }));
            }) { IsBackground = true }.Start();
        }
    }
}
