/*
 * Shows the signed-in user's role name and the rights it grants in a workspace or a project,
 * loaded off the UI thread once the form loads. LoadRole picks the cached role lookup by type and
 * reads role_name and perm_type from the returned JSON. It keeps only the rights marked "true",
 * under their display names, and posts them back to the UI thread. Set pi_id, proj_id and type
 * before showing the form, since LoadRole reads them only then.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Threading.Tasks;
using System.Windows.Forms;
using Newtonsoft.Json.Linq;
using TorreLor.Client.Common;
using TorreLor.Client.Util;
using TorreLor.Utils;

namespace TorreLor.Client.Forms
{
    /// <summary>我的角色: the signed-in user's role in a workspace (type "1") or project (type "0") and the rights it grants.</summary>
    public class FrmRoleLayer : FrmBaseFormEx
    {
        private static readonly ILogger logger = LoggerFactory.GetLogger(typeof(FrmRoleLayer).ToString());
        /// <summary>
        /// Display names for the known permission keys; a key missing here is listed under its raw
        /// name.
        /// </summary>
        private static readonly Dictionary<string, string> PermNames = new Dictionary<string, string>
        {
            { "piaddpr", "创建项目" }, { "pimember", "管理项目组成员" }, { "prmember", "管理项目成员" },
            { "prupdatepr", "修改项目信息" }, { "prfomanage", "管理文件" }, { "prfoview", "查看文件" }
        };
        public string pi_id { get; set; }
        public string proj_id { get; set; }
        public string type { get; set; }
        private Label label_role;
        private ListBox lb_perms;
        private Button btn_ok;

        public FrmRoleLayer()
        {
            InitializeComponent();
            FormFontSet.SetFont(this.Controls);
            // The lookup runs on a worker thread so the form can show its loading text meanwhile;
            // the controls are only touched inside LoadRole's BeginInvoke.
            Load += (o, e) => Task.Factory.StartNew(LoadRole);
        }

        private void LoadRole()
        {
            string role = null;
            try
            {
                // Any type other than "1" takes the project lookup, which also needs proj_id; an
                // exception leaves role null, and the form then shows the not-found text.
                role = "1".Equals(type) ? Cache.getUserProjItemRolePerms(pi_id, ConstOperation.User_Id)
                    : Cache.getUserProjRolePerms(pi_id, proj_id, ConstOperation.User_Id);
            }
            catch (Exception ex)
            {
                logger.Error("FrmRoleLayer.LoadRole", ex);
            }
            string name = string.IsNullOrEmpty(role) ? "" : ToolUtils.getJson(role, "role_name");
            List<string> perms = new List<string>();
            if (!string.IsNullOrEmpty(role))
            {
                foreach (JProperty p in ToolUtils.getJsonObj(Global.parsePerms(ToolUtils.getJson(role, "perm_type"))).Properties())
                {
                    // Only a value whose text is exactly lowercase "true" counts, so
                    // {"pimember":"true","prfoview":"false"} lists just 管理项目组成员.
                    if ("true".Equals(p.Value.ToString())) perms.Add(PermNames.ContainsKey(p.Name) ? PermNames[p.Name] : p.Name);
                }
            }
            // The worker can finish after the form has closed, and BeginInvoke on a disposed form
            // throws, so it stops here.
            if (IsDisposed) return;
            BeginInvoke(new Action(() =>
            {
                label_role.Text = string.IsNullOrEmpty(name) ? "未获取到角色信息" : "我的角色：" + name;
                lb_perms.Items.AddRange(perms.ToArray());
            }));
        }

        private void InitializeComponent()
        {
            label_role = new Label();
            lb_perms = new ListBox();
            btn_ok = new Button();
            lblTitle.Text = "我的角色";
            Text = "我的角色";
            splitContainer1.Panel2.BackColor = Color.White;
            label_role.SetBounds(24, 16, 330, 24);
            label_role.Text = "正在加载...";
            lb_perms.SetBounds(24, 46, 330, 130);
            lb_perms.SelectionMode = SelectionMode.None;
            btn_ok.SetBounds(274, 188, 80, 30);
            btn_ok.Text = "确定";
            btn_ok.DialogResult = DialogResult.OK;
            splitContainer1.Panel2.Controls.AddRange(new Control[] { label_role, lb_perms, btn_ok });
            AcceptButton = btn_ok;
            ClientSize = new Size(380, 270);
        }
    }
}
