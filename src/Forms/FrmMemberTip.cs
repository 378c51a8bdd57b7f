/*
 * Confirmation dialog for removing a member, with a server lookup of the workspace's creator and
 * admins. The checkbox stays hidden until ShowInfo enables it, and IsDeleteFromPI counts it only
 * then, so a caller that never calls ShowInfo always gets false.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Newtonsoft.Json.Linq;
using TorreLor.Client.Common;
using TorreLor.Client.model.projectitem;
using TorreLor.Client.Util;
using TorreLor.Utils;

namespace TorreLor.Client.Forms
{
    /// <summary>Confirms removing a member (OK); optionally offers removing them from the workspace too.</summary>
    public class FrmMemberTip : FrmBaseFormEx
    {
        private static readonly ILogger logger = LoggerFactory.GetLogger(typeof(FrmMemberTip).ToString());
        private bool canDeleteFromPI;
        private Label label_info;
        private CheckBox cbx_delpi;
        private Button btn_ok;
        private Button btn_cancel;

        public FrmMemberTip()
        {
            InitializeComponent();
            FormFontSet.SetFont(this.Controls);
        }

        /// <summary>Whether user_id created or administers the workspace, as the server answers.</summary>
        public bool IsManager(string pi_id, string user_id)
        {
            try
            {
                // Any status other than S200, or any exception (logged below), yields false, so a
                // failed lookup reads as not a manager.
                string res = ServerOperation.doingMethod(ProjItemParameters.ProjectItemModel, ProjItemParameters.getAdminOrCreatorPi, new string[,] { { "pi_id", pi_id } });
                if (!ServerResultStatus.S200.Equals(ToolUtils.getJson(res, ConstOperation.KeyOfStatus))) return false;
                string datas = ToolUtils.getJson(res, ConstOperation.KeyOfDatas);
                // The creator is matched first, then each entry of adminsId by its user_id field;
                // a null user_id makes Equals throw, which the catch turns into false.
                if (user_id.Equals(ToolUtils.getJson(datas, "creatorId"))) return true;
                foreach (JToken t in ToolUtils.getJsonArrayObj(ToolUtils.getJson(datas, "adminsId")))
                {
                    if (user_id.Equals((string)t["user_id"])) return true;
                }
            }
            catch (Exception ex)
            {
                logger.Error("FrmMemberTip.IsManager", ex);
            }
            return false;
        }

        /// <summary>Shows the "also remove from the workspace" choice when the caller allows it.</summary>
        public void ShowInfo(bool showDeleteFromPI)
        {
            canDeleteFromPI = showDeleteFromPI;
            cbx_delpi.Visible = showDeleteFromPI;
        }

        public bool IsDeleteFromPI()
        {
            return canDeleteFromPI && cbx_delpi.Checked;
        }

        private void InitializeComponent()
        {
            label_info = new Label();
            cbx_delpi = new CheckBox();
            btn_ok = new Button();
            btn_cancel = new Button();
            lblTitle.Text = "删除成员";
            Text = "删除成员";
            splitContainer1.Panel2.BackColor = Color.White;
            label_info.SetBounds(24, 20, 330, 24);
            label_info.Text = "确定要将该成员从项目中删除吗？";
            cbx_delpi.SetBounds(24, 54, 330, 24);
            cbx_delpi.Text = "同时将其从项目组中移除";
            cbx_delpi.Visible = false;
            btn_ok.SetBounds(184, 96, 80, 30);
            btn_ok.Text = "确定";
            btn_ok.DialogResult = DialogResult.OK;
            btn_cancel.SetBounds(274, 96, 80, 30);
            btn_cancel.Text = "取消";
            btn_cancel.DialogResult = DialogResult.Cancel;
            splitContainer1.Panel2.Controls.AddRange(new Control[] { label_info, cbx_delpi, btn_ok, btn_cancel });
            AcceptButton = btn_ok;
            CancelButton = btn_cancel;
            ClientSize = new Size(380, 180);
        }
    }
}
