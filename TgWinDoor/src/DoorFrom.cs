/*
 * Modal door dialog laid out with WinFrom's static helpers. The constructor copies DoorDlgData
 * into the controls and restores the saved position. The OK handler parses the six numeric boxes
 * and, only if none throws FormatException, copies every control back and sets DialogResult to OK,
 * which closes the dialog for DrawDoor's ShowDialog call. Cancel writes nothing back.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Point = System.Drawing.Point;

namespace TgWinDoor
{
    /// <summary>
    /// 插入门对话框: 打开时取 DoorDlgData, 确定时写回; 主门宽与窗高只对子母门/门连窗有用
    /// </summary>
    public class DoorFrom : Form
    {
        public TgSpinBtnGroup m_SpinWidth;
        public TgSpinBtnGroup m_SpinHeight;
        public TgSpinBtnGroup m_SpinStage;
        /// <summary>
        /// Passed to WinDoorCmd.Insert as dPrincipalWidth and dWinStage; for a plain door they only
        /// take part in the type name.
        /// </summary>
        public TgSpinBtnGroup m_SpinPrincipalWidth;
        public TgSpinBtnGroup m_SpinWinStage;
        /// <summary>
        /// Distance used by the fixed-width insertion mode, passed to Insert as dFixWidth.
        /// </summary>
        public TgSpinBtnGroup m_SpinFixWidth;
        public CheckBox m_ChkAutoID;
        public TextBox m_EdtID;
        public ComboBox m_ComboType;
        public ComboBox m_ComboMater;
        public TextBox m_EdtFamily;
        public CheckBox m_ChkFlipFace;
        public CheckBox m_ChkFlipHead;
        public ComboBox m_ComboDrawType;
        public Button m_BtnOK;
        public Button m_BtnCancel;
        private DoorDlgData m_DlgData;

        public DoorFrom(DoorDlgData dlgData)
        {
            m_DlgData = dlgData;
            InitializeComponent();
            m_SpinWidth.Text = Convert.ToString(m_DlgData.m_dDoorWidth);
            m_SpinHeight.Text = Convert.ToString(m_DlgData.m_dDoorHeight);
            m_SpinStage.Text = Convert.ToString(m_DlgData.m_dDoorStage);
            m_SpinPrincipalWidth.Text = Convert.ToString(m_DlgData.m_dPrincipalDoorWidth);
            m_SpinWinStage.Text = Convert.ToString(m_DlgData.m_dWinStage);
            m_SpinFixWidth.Text = Convert.ToString(m_DlgData.m_dDoorFixWidth);
            m_ChkAutoID.Checked = m_DlgData.m_bIsAutoID;
            m_EdtID.Text = m_DlgData.m_strID;
            // These two combos keep the editable default style, so a saved text is shown even if
            // it is not one of the listed items.
            m_ComboType.Text = m_DlgData.m_strType;
            m_ComboMater.Text = m_DlgData.m_strMater;
            m_EdtFamily.Text = m_DlgData.m_CurFamilyFilepath;
            m_ChkFlipFace.Checked = m_DlgData.m_bFlipFace;
            m_ChkFlipHead.Checked = m_DlgData.m_bFlipHead;
            // IndexOf returns -1 when the saved DrawType is not in s_DrawTypes, and Math.Max turns
            // that into index 0, the first mode.
            m_ComboDrawType.SelectedIndex = Math.Max(0, Array.IndexOf(WinDoorCmd.s_DrawTypes, m_DlgData.DrawType));
            // Takes effect because StartPosition is Manual; the position is the one stored by the
            // last OK.
            this.Location = m_DlgData.m_DlgLocation;
        }

        private void m_BtnOK_Click(object sender, EventArgs e)
        {
            try
            {
                // Empty or non-numeric text throws FormatException; the message is shown and,
                // because DialogResult stays unset, the dialog stays open.
                m_DlgData.m_dDoorWidth = Convert.ToDouble(m_SpinWidth.Text);
                m_DlgData.m_dDoorHeight = Convert.ToDouble(m_SpinHeight.Text);
                m_DlgData.m_dDoorStage = Convert.ToDouble(m_SpinStage.Text);
                m_DlgData.m_dPrincipalDoorWidth = Convert.ToDouble(m_SpinPrincipalWidth.Text);
                m_DlgData.m_dWinStage = Convert.ToDouble(m_SpinWinStage.Text);
                m_DlgData.m_dDoorFixWidth = Convert.ToDouble(m_SpinFixWidth.Text);
            }
            catch (FormatException)
            {
                MessageBox.Show("请输入数字", "插入门");
                return;
            }
            m_DlgData.m_bIsAutoID = m_ChkAutoID.Checked;
            m_DlgData.m_strID = m_EdtID.Text;
            m_DlgData.m_strType = m_ComboType.Text;
            m_DlgData.m_strMater = m_ComboMater.Text;
            m_DlgData.m_CurFamilyFilepath = m_EdtFamily.Text;
            m_DlgData.m_bFlipFace = m_ChkFlipFace.Checked;
            m_DlgData.m_bFlipHead = m_ChkFlipHead.Checked;
            // The list index maps straight into s_DrawTypes because the list was filled from
            // s_DrawNames in the same order.
            m_DlgData.DrawType = WinDoorCmd.s_DrawTypes[m_ComboDrawType.SelectedIndex];
            m_DlgData.m_DlgLocation = this.Location;
            this.DialogResult = DialogResult.OK;
        }

        private void InitializeComponent()
        {
            this.SuspendLayout();
            this.m_SpinWidth = WinFrom.AddSpin(this, "m_SpinWidth", "门宽", 8);
            this.m_SpinHeight = WinFrom.AddSpin(this, "m_SpinHeight", "门高", 32);
            this.m_SpinStage = WinFrom.AddSpin(this, "m_SpinStage", "门槛高", 56);
            this.m_SpinPrincipalWidth = WinFrom.AddSpin(this, "m_SpinPrincipalWidth", "主门宽", 80);
            this.m_SpinWinStage = WinFrom.AddSpin(this, "m_SpinWinStage", "窗高", 104);
            this.m_SpinFixWidth = WinFrom.AddSpin(this, "m_SpinFixWidth", "距离", 128);
            this.m_ComboType = WinFrom.AddCombo(this, "m_ComboType", "类型", 152, new[] { "普通门", "子母门", "门连窗" });
            this.m_ComboMater = WinFrom.AddCombo(this, "m_ComboMater", "材料", 176, new[] { "木复合", "钢", "铝合金" });
            this.m_ChkAutoID = WinFrom.AddCheck(this, "m_ChkAutoID", "自动编号", 8, 200);
            this.m_EdtID = new TextBox { Name = "m_EdtID", Location = new Point(100, 200), Size = new Size(130, 21) };
            this.m_EdtFamily = new TextBox { Name = "m_EdtFamily", Location = new Point(8, 226), Size = new Size(222, 21) };
            this.m_ChkFlipFace = WinFrom.AddCheck(this, "m_ChkFlipFace", "翻面", 8, 252);
            this.m_ChkFlipHead = WinFrom.AddCheck(this, "m_ChkFlipHead", "翻转开启方向", 100, 252);
            this.m_ComboDrawType = WinFrom.AddCombo(this, "m_ComboDrawType", "插入方式", 278, WinDoorCmd.s_DrawNames);
            this.m_ComboDrawType.DropDownStyle = ComboBoxStyle.DropDownList;
            WinFrom.AddButtons(this, out this.m_BtnOK, out this.m_BtnCancel, 308);
            this.m_BtnOK.Click += new System.EventHandler(this.m_BtnOK_Click);
            this.Controls.Add(this.m_EdtID);
            this.Controls.Add(this.m_EdtFamily);
            this.ClientSize = new Size(240, 340);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.StartPosition = FormStartPosition.Manual;
            this.Name = "DoorFrom";
            this.Text = "插入门";
            this.ResumeLayout(false);
        }
    }
}
