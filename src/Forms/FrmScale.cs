/*
 * Tells the user why a workspace operation was refused for lack of space, member seats or
 * over-limit usage, and offers the payment page. The constructor picks the message from the
 * UsedStatus. The pay button asks FrmProjItemInfo for the workspace's pay flag, opens the matching
 * pay page and closes the prompt.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using TorreLor.Client.Common;
using TorreLor.Client.Forms;
using TorreLor.Client.model.projectitem;

namespace TorreLor.Client
{
    /// <summary>
    /// 规模不足: the workspace's space, member seats or over-limit state refused the operation. The refusal stands;
    /// the prompt only offers the workspace's payment page.
    /// </summary>
    public class FrmScale : FrmBaseFormEx
    {
        private readonly string pi_id;
        private Label label_info;
        private Button btn_pay;
        private Button btn_ok;

        public FrmScale(UsedStatus status, string pi_id)
        {
            this.pi_id = pi_id;
            InitializeComponent();
            // Staff and Limit have their own texts; every other status gets the not-enough-space
            // text.
            label_info.Text = status == UsedStatus.Staff ? "当前项目组成员数已达上限，无法继续邀请成员。\n如需更多成员，请升级项目组。"
                : status == UsedStatus.Limit ? "当前项目组已用空间超出上限，上传、新建和复制已受限。\n请扩容空间后再试。"
                : "当前项目组剩余空间不足，无法完成此操作。\n请扩容空间后再试。";
            FormFontSet.SetFont(this.Controls);
        }

        private void btn_pay_Click(object sender, EventArgs e)
        {
            // Same pay types as CS_Main_MesgWinPay: a workspace without membership buys one, a member buys more.
            FrmProjItemInfo info = new FrmProjItemInfo();
            string payFlag = info.getPIPayFlag(pi_id, ConstOperation.User_Id);
            // Flag "0" opens the first-purchase page; any other flag, null included, opens the
            // add-space page.
            info.JumpPayUrl(pi_id, payFlag, "0".Equals(payFlag) ? ProjItemParameters.FIRSTPAY : ProjItemParameters.ADDSPACE);
            Close();
        }

        private void InitializeComponent()
        {
            label_info = new Label();
            btn_pay = new Button();
            btn_ok = new Button();
            lblTitle.Text = "提示";
            Text = "提示";
            splitContainer1.Panel2.BackColor = Color.White;
            label_info.SetBounds(24, 20, 360, 60);
            btn_pay.SetBounds(214, 96, 80, 30);
            btn_pay.Text = "去升级";
            btn_pay.Click += btn_pay_Click;
            btn_ok.SetBounds(304, 96, 80, 30);
            btn_ok.Text = "知道了";
            btn_ok.DialogResult = DialogResult.OK;
            splitContainer1.Panel2.Controls.AddRange(new Control[] { label_info, btn_pay, btn_ok });
            AcceptButton = btn_ok;
            ClientSize = new Size(410, 180);
        }
    }
}
