/*
 * On Load, LoadMembers runs on a task and fetches the project's members and the workspace's
 * members in one call. It offers the workspace members not yet in the project, and hands the list
 * and any error text to the controls through BeginInvoke. btn_ok_Click sends the checked ids with
 * an invitation message. It closes with OK on S200 and opens FrmScale when the server reports the
 * member limit; in any other case it alerts and stays open.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;
using Newtonsoft.Json.Linq;
using TorreLor.Client.Common;
using TorreLor.Client.model.project;
using TorreLor.Client.UC;
using TorreLor.Client.Util;
using TorreLor.Model;
using TorreLor.Utils;

namespace TorreLor.Client.Forms
{
    /// <summary>邀请组内成员: invites workspace members who are not yet in the project; DialogResult.OK once the server accepted the invitations.</summary>
    public class FrmProjectMemberInner : FrmBaseFormEx
    {
        private static readonly ILogger logger = LoggerFactory.GetLogger(typeof(FrmProjectMemberInner).ToString());
        /// <summary>
        /// projMenberId is treated as already in the project, so that user is never offered.
        /// </summary>
        private readonly string pi_id, proj_id, projMenberId;
        private Label label_tip;
        private CheckedListBox clb_members;
        private Button btn_ok;
        private Button btn_cancel;

        private class Member
        {
            public string Id, Name;
            /// <summary>
            /// ToString supplies the text the CheckedListBox shows.
            /// </summary>
            public override string ToString() { return Name; }
        }

        public FrmProjectMemberInner(string pi_id, string proj_id, string projMenberId)
        {
            this.pi_id = pi_id;
            this.proj_id = proj_id;
            this.projMenberId = projMenberId;
            InitializeComponent();
            FormFontSet.SetFont(this.Controls);
            // The fetch starts only after Load, so the window appears before the server answers.
            Load += (o, e) => Task.Factory.StartNew(LoadMembers);
        }

        private void LoadMembers()
        {
            List<Member> members = new List<Member>();
            string tip = "";
            try
            {
                string res = ServerOperation.doingMethod(ProjectParameter.ProjectModel, ProjectParameter.getProMberAndGetPiAllMber, new string[,] { { "pi_id", pi_id }, { "proj_id", proj_id } });
                string status = ToolUtils.getJson(res, ConstOperation.KeyOfStatus);
                if (ServerResultStatus.S200.Equals(status))
                {
                    string datas = ToolUtils.getJson(res, ConstOperation.KeyOfDatas);
                    HashSet<string> inProj = new HashSet<string>(ToolUtils.getJsonArrayObj(ToolUtils.getJson(datas, "proj_memberList")).Select(t => (string)t["user_id"]));
                    inProj.Add(projMenberId);
                    foreach (JToken t in ToolUtils.getJsonArrayObj(ToolUtils.getJson(datas, "pi_memberList")))
                    {
                        string id = (string)t["user_id"];
                        // HashSet.Add returns false for ids already present, which skips project
                        // members and repeated entries alike; entries without user_id are skipped.
                        if (id != null && inProj.Add(id)) members.Add(new Member { Id = id, Name = (string)t["name"] });
                    }
                    if (members.Count == 0) tip = "项目组内没有可邀请的成员";
                }
                else
                {
                    // S301 carries a server message that is shown as is; any other status gets a
                    // generic text.
                    tip = ServerResultStatus.S301.Equals(status) ? ToolUtils.getJson(res, ConstOperation.KeyOfMsg) : "获取成员失败";
                }
            }
            catch (Exception ex)
            {
                logger.Error("FrmProjectMemberInner.LoadMembers", ex);
                tip = "获取成员失败";
            }
            // If the form was closed while loading, the controls are left alone.
            if (IsDisposed) return;
            BeginInvoke(new Action(() =>
            {
                clb_members.Items.AddRange(members.ToArray());
                label_tip.Text = tip;
            }));
        }

        private void btn_ok_Click(object sender, EventArgs e)
        {
            // The ids are joined with commas into user_ids, e.g. u1,u2.
            List<string> ids = clb_members.CheckedItems.Cast<Member>().Select(m => m.Id).ToList();
            if (ids.Count == 0)
            {
                label_tip.Text = "请选择要邀请的成员";
                return;
            }
            try
            {
                User_info u = Cache.getUser(ConstOperation.User_Id);
                Project_info p = Cache.getProject(pi_id, proj_id);
                // Missing cache entries leave blank parts in the message instead of failing.
                string content = (u == null ? "" : u.Name) + "邀请你加入" + (p == null ? "" : p.proj_name) + "项目";
                string[,] par = { { "pi_id", pi_id }, { "proj_id", proj_id }, { "user_ids", string.Join(",", ids) }, { "content", content }, { "send_id", ConstOperation.User_Id }, { "type", "inv_jion" }, { "is_pub", "0" }, { "file_name", "" }, { "opera_id", proj_id } };
                string res = ServerOperation.doingMethod(ProjectParameter.ProjectModel, ProjectParameter.addProjMembersAndSendMsg, par);
                string status = ToolUtils.getJson(res, ConstOperation.KeyOfStatus);
                if (ServerResultStatus.S200.Equals(status))
                {
                    // Setting DialogResult closes the modal form and hands OK to the caller.
                    DialogResult = DialogResult.OK;
                }
                else if (ServerResultStatus.S201.Equals(status) && ProjectParameter.MEMBERFULL.Equals(ToolUtils.getJson(res, ConstOperation.KeyOfExtend)))
                {
                    // At the member limit FrmScale opens, and this dialog stays open afterwards.
                    new FrmScale(UsedStatus.Staff, pi_id).ShowDialog();
                }
                else
                {
                    ExAlert.GetInstance().ShowAlert(ServerResultStatus.S301.Equals(status) ? ToolUtils.getJson(res, ConstOperation.KeyOfMsg) : "邀请失败，请重试", this);
                }
            }
            catch (Exception ex)
            {
                // Errors are only logged; the dialog stays open without a message.
                logger.Error("FrmProjectMemberInner.invite", ex);
            }
        }

        private void InitializeComponent()
        {
            label_tip = new Label();
            clb_members = new CheckedListBox();
            btn_ok = new Button();
            btn_cancel = new Button();
            lblTitle.Text = "邀请组内成员";
            Text = "邀请组内成员";
            splitContainer1.Panel2.BackColor = Color.White;
            clb_members.SetBounds(24, 14, 330, 200);
            clb_members.CheckOnClick = true;
            label_tip.SetBounds(24, 222, 330, 22);
            label_tip.ForeColor = Color.Red;
            btn_ok.SetBounds(184, 252, 80, 30);
            btn_ok.Text = "邀请";
            btn_ok.Click += btn_ok_Click;
            btn_cancel.SetBounds(274, 252, 80, 30);
            btn_cancel.Text = "取消";
            btn_cancel.DialogResult = DialogResult.Cancel;
            splitContainer1.Panel2.Controls.AddRange(new Control[] { clb_members, label_tip, btn_ok, btn_cancel });
            CancelButton = btn_cancel;
            ClientSize = new Size(380, 336);
        }
    }
}
