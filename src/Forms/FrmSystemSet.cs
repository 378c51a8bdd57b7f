/*
 * Edits the signed-in user's notification, cache and screenshot-hotkey settings, which are stored
 * together as one JSON string in the login config. Load reads that JSON into four check boxes and
 * a key picker. Save reads the JSON again, overwrites only these keys and writes the whole object
 * back, so other keys in it are kept. A failed save logs, alerts and leaves the form open.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using TorreLor.Client.Common;
using TorreLor.Client.Util;
using TorreLor.Utils;

namespace TorreLor.Client.Forms
{
    /// <summary>系统设置: the per-user switches SystemSetPara and FrmMain.SetHotKey read from the login config (a switch is off only when "false").</summary>
    public class FrmSystemSet : FrmBaseFormEx
    {
        private static readonly ILogger logger = LoggerFactory.GetLogger(typeof(FrmSystemSet).ToString());
        /// <summary>
        /// The order matches the check boxes built in InitializeComponent; index 3 is the
        /// screenshot switch that enables the key picker.
        /// </summary>
        private static readonly string[] SwitchKeys = { "canpop", "canplay", "autocache", "canscreen" };
        public string username { get; set; }
        private Label label_user;
        private CheckBox[] cbx;
        private Label label_key;
        private ComboBox cb_screenshot;
        private Button btn_ok;
        private Button btn_cancel;

        public FrmSystemSet()
        {
            InitializeComponent();
            FormFontSet.SetFont(this.Controls);
            Load += FrmSystemSet_Load;
        }

        private JObject ReadConfig()
        {
            return ToolUtils.getJsonObj(SysConfig.ReadValue(ToolUtils.getLoginConfigPath(ConstOperation.User_Id), "System", "Config"));
        }

        private void FrmSystemSet_Load(object sender, EventArgs e)
        {
            label_user.Text = "当前账号：" + username;
            try
            {
                JObject jo = ReadConfig();
                for (int i = 0; i < SwitchKeys.Length; i++)
                {
                    // A missing key, an empty value or any text other than "false" (in any case)
                    // counts as on, so a fresh "{}" config shows every box checked.
                    cbx[i].Checked = !"false".Equals(((string)jo[SwitchKeys[i]] ?? "").ToLower());
                }
                string key = (string)jo["screenshot"];
                // Only the first character is kept, upper-cased: a stored "abc" selects "A", and
                // nothing stored selects "1".
                cb_screenshot.SelectedItem = string.IsNullOrEmpty(key) ? "1" : key.Substring(0, 1).ToUpper();
                // A character outside 0-9 and A-Z leaves nothing selected, so the picker falls
                // back to "1".
                if (cb_screenshot.SelectedIndex < 0) cb_screenshot.SelectedItem = "1";
                cb_screenshot.Enabled = cbx[3].Checked;
            }
            catch (Exception ex)
            {
                logger.Error("FrmSystemSet load", ex);
            }
        }

        private void btn_ok_Click(object sender, EventArgs e)
        {
            try
            {
                JObject jo = ReadConfig();
                for (int i = 0; i < SwitchKeys.Length; i++)
                {
                    jo[SwitchKeys[i]] = cbx[i].Checked ? "true" : "false";
                }
                // The key is saved even while the switch is off, so turning the switch back on
                // later restores it.
                jo["screenshot"] = (string)cb_screenshot.SelectedItem;
                SysConfig.WriteValue(ToolUtils.getLoginConfigPath(ConstOperation.User_Id), jo.ToString(Formatting.None), "System", "Config");
                DialogResult = DialogResult.OK;
            }
            catch (Exception ex)
            {
                logger.Error("FrmSystemSet save", ex);
                UC.ExAlert.GetInstance().ShowAlert("保存失败，请重试", this);
            }
        }

        private void InitializeComponent()
        {
            label_user = new Label();
            label_key = new Label();
            cb_screenshot = new ComboBox();
            btn_ok = new Button();
            btn_cancel = new Button();
            string[] texts = { "新消息弹出提示", "新消息声音提醒", "自动清理30天前的缓存文件", "启用截图快捷键" };
            cbx = new CheckBox[texts.Length];
            lblTitle.Text = "系统设置";
            Text = "系统设置";
            splitContainer1.Panel2.BackColor = Color.White;
            label_user.SetBounds(24, 14, 330, 22);
            splitContainer1.Panel2.Controls.Add(label_user);
            for (int i = 0; i < texts.Length; i++)
            {
                cbx[i] = new CheckBox();
                cbx[i].SetBounds(24, 44 + i * 30, 330, 24);
                cbx[i].Text = texts[i];
                splitContainer1.Panel2.Controls.Add(cbx[i]);
            }
            label_key.SetBounds(44, 166, 150, 22);
            label_key.Text = "截图快捷键：Ctrl+Shift+";
            cb_screenshot.SetBounds(196, 163, 60, 24);
            cb_screenshot.DropDownStyle = ComboBoxStyle.DropDownList;
            for (char c = '0'; c <= '9'; c++) cb_screenshot.Items.Add(c.ToString());
            for (char c = 'A'; c <= 'Z'; c++) cb_screenshot.Items.Add(c.ToString());
            cbx[3].CheckedChanged += (o, e) => cb_screenshot.Enabled = cbx[3].Checked;
            btn_ok.SetBounds(184, 206, 80, 30);
            btn_ok.Text = "保存";
            btn_ok.Click += btn_ok_Click;
            btn_cancel.SetBounds(274, 206, 80, 30);
            btn_cancel.Text = "取消";
            btn_cancel.DialogResult = DialogResult.Cancel;
            splitContainer1.Panel2.Controls.AddRange(new Control[] { label_key, cb_screenshot, btn_ok, btn_cancel });
            AcceptButton = btn_ok;
            CancelButton = btn_cancel;
            ClientSize = new Size(380, 286);
        }
    }
}
