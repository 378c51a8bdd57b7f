/*
 * A text editor for a downloaded file that saves locally, uploads the result as a new version and
 * reports back to a waiting listener when it closes. Set fileName and joFileInfo, then call
 * transmitFileOpen; it reads the file, keeps the encoding it detects and registers the path in
 * ConstOperation.openFrmTxtModify. Save writes the text on a worker thread and uploads it through
 * FileListener.updateTxtFile. AfterSave then runs on the UI thread and either keeps the server's
 * result or marks the text as changed again. Closing unregisters the path and sets
 * FileListener.formStatus, handing over the last successful result.
 */
using System;
using System.Drawing;
using System.IO;
using System.Text;
using System.Threading.Tasks;
using System.Windows.Forms;
using Newtonsoft.Json.Linq;
using TorreLor.Client.Common;
using TorreLor.Client.model.fileinfo;
using TorreLor.Utils;

namespace TorreLor.Client.Forms
{
    /// <summary>
    /// Edits a downloaded .txt file. Save writes the file and uploads it as a new version (FileListener.updateTxtFile);
    /// closing releases the FileListener.StartCheckModifyTxt waiting on this path, handing it the last save's result.
    /// </summary>
    public class FrmTxtModify : FrmBaseFormEx
    {
        private static readonly ILogger logger = LoggerFactory.GetLogger(typeof(FrmTxtModify).ToString());
        public string fileName { get; set; }
        public JObject joFileInfo { get; set; }
        private Encoding encoding = Encoding.UTF8;
        private JObject saveResult;
        private bool changed;
        private bool saving;
        private TextBox txt_content;
        private Label label_status;
        private Button btn_save;

        public FrmTxtModify()
        {
            InitializeComponent();
            FormFontSet.SetFont(this.Controls);
        }

        /// <summary>Loads the file and marks it open.</summary>
        public void transmitFileOpen()
        {
            lblTitle.Text = Text = Path.GetFileName(fileName);
            try
            {
                // Encoding.Default applies unless the reader finds a byte-order mark; the encoding
                // found is reused on save, so the file keeps it.
                using (StreamReader sr = new StreamReader(fileName, Encoding.Default, true))
                {
                    txt_content.Text = sr.ReadToEnd();
                    encoding = sr.CurrentEncoding;
                }
            }
            catch (Exception ex)
            {
                logger.Error("FrmTxtModify open " + fileName, ex);
            }
            // Filling the text box raised TextChanged and set changed, so it is cleared here to
            // keep an unedited file from counting as modified.
            changed = false;
            ConstOperation.openFrmTxtModify[fileName] = true;
        }

        private void btn_save_Click(object sender, EventArgs e)
        {
            // Ignores clicks while an upload is still running, so one editor never runs two saves
            // at once.
            if (saving) return;
            if (!changed)
            {
                label_status.Text = "文件未修改";
                return;
            }
            saving = true;
            btn_save.Enabled = false;
            label_status.Text = "正在保存...";
            string text = txt_content.Text;
            // Cleared before the upload so that edits typed during the save mark the text changed
            // again; a failed save sets it back in AfterSave.
            changed = false;
            Task.Factory.StartNew(() =>
            {
                JObject jo = null;
                try
                {
                    // The modification time from before the write goes to the listener as
                    // oldModifyTime.
                    DateTime old = File.GetLastWriteTime(fileName);
                    File.WriteAllText(fileName, text, encoding);
                    FileListener listener = new FileListener { joFileInfo = joFileInfo, filepath = fileName, oldModifyTime = old };
                    jo = listener.updateTxtFile("save");
                }
                catch (Exception ex)
                {
                    logger.Error("FrmTxtModify save " + fileName, ex);
                }
                // This runs even when the write or upload threw (jo is then null), so the button
                // is always re-enabled.
                BeginInvoke(new Action(() => AfterSave(jo)));
            });
        }

        private void AfterSave(JObject jo)
        {
            saving = false;
            btn_save.Enabled = true;
            if (jo != null && jo["isOk"] != null && (bool)jo["isOk"])
            {
                saveResult = jo;
                // The next save is compared with what is now on the server.
                joFileInfo["hashcode"] = jo["hashcode"];
                label_status.Text = "已保存";
            }
            else
            {
                changed = true;
                label_status.Text = "保存失败";
            }
        }

        protected override void OnFormClosing(FormClosingEventArgs e)
        {
            // A running save always blocks closing; unsaved edits block it unless the user
            // confirms.
            if (saving || (changed && !FrmAlert.ShowConfirm("文件已修改，确定不保存直接关闭吗？")))
            {
                e.Cancel = true;
                return;
            }
            base.OnFormClosing(e);
        }

        protected override void OnFormClosed(FormClosedEventArgs e)
        {
            ConstOperation.openFrmTxtModify.Remove(fileName);
            ConstOperation.openFrmTxtModifyNowSize--;
            // Each doubled backslash becomes a single one before the path is matched against the
            // listener's keys.
            string fpath = fileName.Replace("\\\\", "\\");
            // The waiting listener may name the same file with the other separator (the editor gets DirectoryName + "\\" + Name).
            foreach (string k in new System.Collections.Generic.List<string>(FileListener.formStatus.Keys))
                if (k.Replace('\\', '/') == fpath.Replace('\\', '/')) fpath = k;
            // Only a successful save leaves a result; without one, the listener gets no result
            // entry for this path.
            if (saveResult != null) FileListener.txtFileResult[fpath] = saveResult;
            // Set after the result is stored, so the listener released by this flag finds the
            // result already in place.
            FileListener.formStatus[fpath] = true;
            base.OnFormClosed(e);
        }

        private void InitializeComponent()
        {
            txt_content = new TextBox();
            label_status = new Label();
            btn_save = new Button();
            splitContainer1.Panel2.BackColor = Color.White;
            txt_content.SetBounds(10, 10, 620, 360);
            txt_content.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            txt_content.Multiline = true;
            txt_content.ScrollBars = ScrollBars.Both;
            txt_content.WordWrap = false;
            txt_content.MaxLength = 0;
            txt_content.TextChanged += (o, e) => changed = true;
            label_status.SetBounds(10, 384, 400, 22);
            label_status.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
            btn_save.SetBounds(550, 380, 80, 30);
            btn_save.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            btn_save.Text = "保存";
            btn_save.Click += btn_save_Click;
            ClientSize = new Size(642, 460);
            splitContainer1.Panel2.Controls.AddRange(new Control[] { txt_content, label_status, btn_save });
            StartPosition = FormStartPosition.CenterScreen;
        }
    }
}
