/*
 * Modal window dialog, plus the layout helpers that DoorFrom also uses. The constructor copies
 * WinDlgData into the controls and restores the saved position. The OK handler parses the four
 * numeric boxes and, only when all succeed, copies everything back and sets DialogResult to OK,
 * which closes the dialog. Each helper adds its control to the form in a fixed row, with labels at
 * x 8 and inputs at x 100.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Point = System.Drawing.Point;

namespace TgWinDoor
{
    /// <summary>
    /// 插入窗对话框: 打开时取 WinDlgData, 确定时写回
    /// </summary>
    public class WinFrom : Form
    {
        public TgSpinBtnGroup m_SpinWidth;
        public TgSpinBtnGroup m_SpinHeight;
        public TgSpinBtnGroup m_SpinStage;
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
        private WinDlgData m_DlgData;

        public WinFrom(WinDlgData dlgData)
        {
            m_DlgData = dlgData;
            InitializeComponent();
            m_SpinWidth.Text = Convert.ToString(m_DlgData.m_dWinWidth);
            m_SpinHeight.Text = Convert.ToString(m_DlgData.m_dWinHeight);
            m_SpinStage.Text = Convert.ToString(m_DlgData.m_dWinStage);
            m_SpinFixWidth.Text = Convert.ToString(m_DlgData.m_dWinFixWidth);
            m_ChkAutoID.Checked = m_DlgData.m_bIsAutoID;
            m_EdtID.Text = m_DlgData.m_strID;
            m_ComboType.Text = m_DlgData.m_strType;
            m_ComboMater.Text = m_DlgData.m_strMater;
            m_EdtFamily.Text = m_DlgData.m_CurFamilyFilepath;
            m_ChkFlipFace.Checked = m_DlgData.m_bFlipFace;
            m_ChkFlipHead.Checked = m_DlgData.m_bFlipHead;
            // A saved mode missing from s_DrawTypes makes IndexOf return -1, which Math.Max raises
            // to the first entry.
            m_ComboDrawType.SelectedIndex = Math.Max(0, Array.IndexOf(WinDoorCmd.s_DrawTypes, m_DlgData.DrawType));
            this.Location = m_DlgData.m_DlgLocation;
        }

        private void m_BtnOK_Click(object sender, EventArgs e)
        {
            try
            {
                // Empty or non-numeric text in any box throws FormatException. The message is
                // shown and, since DialogResult stays unset, the dialog stays open for correction.
                m_DlgData.m_dWinWidth = Convert.ToDouble(m_SpinWidth.Text);
                m_DlgData.m_dWinHeight = Convert.ToDouble(m_SpinHeight.Text);
                m_DlgData.m_dWinStage = Convert.ToDouble(m_SpinStage.Text);
                m_DlgData.m_dWinFixWidth = Convert.ToDouble(m_SpinFixWidth.Text);
            }
            catch (FormatException)
            {
                MessageBox.Show("请输入数字", "插入窗");
                return;
            }
            m_DlgData.m_bIsAutoID = m_ChkAutoID.Checked;
            m_DlgData.m_strID = m_EdtID.Text;
            m_DlgData.m_strType = m_ComboType.Text;
            m_DlgData.m_strMater = m_ComboMater.Text;
            m_DlgData.m_CurFamilyFilepath = m_EdtFamily.Text;
            m_DlgData.m_bFlipFace = m_ChkFlipFace.Checked;
            m_DlgData.m_bFlipHead = m_ChkFlipHead.Checked;
            // The list index maps straight into s_DrawTypes because AddCombo filled the list from
            // s_DrawNames in the same order.
            m_DlgData.DrawType = WinDoorCmd.s_DrawTypes[m_ComboDrawType.SelectedIndex];
            m_DlgData.m_DlgLocation = this.Location;
            this.DialogResult = DialogResult.OK;
        }

        private void InitializeComponent()
        {
            this.SuspendLayout();
            this.m_SpinWidth = AddSpin(this, "m_SpinWidth", "窗宽", 8);
            this.m_SpinHeight = AddSpin(this, "m_SpinHeight", "窗高", 32);
            this.m_SpinStage = AddSpin(this, "m_SpinStage", "窗台高", 56);
            this.m_SpinFixWidth = AddSpin(this, "m_SpinFixWidth", "距离", 80);
            this.m_ComboType = AddCombo(this, "m_ComboType", "类型", 104, new[] { "普通窗", "凸窗" });
            this.m_ComboMater = AddCombo(this, "m_ComboMater", "材料", 128, new[] { "木复合", "铝合金", "塑钢" });
            this.m_ChkAutoID = AddCheck(this, "m_ChkAutoID", "自动编号", 8, 152);
            this.m_EdtID = new TextBox { Name = "m_EdtID", Location = new Point(100, 152), Size = new Size(130, 21) };
            this.m_EdtFamily = new TextBox { Name = "m_EdtFamily", Location = new Point(8, 178), Size = new Size(222, 21) };
            this.m_ChkFlipFace = AddCheck(this, "m_ChkFlipFace", "翻面", 8, 204);
            this.m_ChkFlipHead = AddCheck(this, "m_ChkFlipHead", "翻转开启方向", 100, 204);
            this.m_ComboDrawType = AddCombo(this, "m_ComboDrawType", "插入方式", 230, WinDoorCmd.s_DrawNames);
            this.m_ComboDrawType.DropDownStyle = ComboBoxStyle.DropDownList;
            AddButtons(this, out this.m_BtnOK, out this.m_BtnCancel, 260);
            this.m_BtnOK.Click += new System.EventHandler(this.m_BtnOK_Click);
            this.Controls.Add(this.m_EdtID);
            this.Controls.Add(this.m_EdtFamily);
            this.ClientSize = new Size(240, 292);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.StartPosition = FormStartPosition.Manual;
            this.Name = "WinFrom";
            this.Text = "插入窗";
            this.ResumeLayout(false);
        }

        internal static TgSpinBtnGroup AddSpin(Form form, string name, string text, int y)
        {
            // The label sits 3 px below y so its text lines up with the input beside it, and all
            // helpers share the 90 px label width and the x 100 input column.
            form.Controls.Add(new Label { Text = text, Location = new Point(8, y + 3), Size = new Size(90, 16) });
            // 名称给里面的编辑框, 按名称填写时即填它
            TgSpinBtnGroup spin = new TgSpinBtnGroup { Location = new Point(100, y) };
            spin.m_EdtText.Name = name;
            form.Controls.Add(spin);
            return spin;
        }

        internal static ComboBox AddCombo(Form form, string name, string text, int y, string[] items)
        {
            form.Controls.Add(new Label { Text = text, Location = new Point(8, y + 3), Size = new Size(90, 16) });
            ComboBox combo = new ComboBox { Name = name, Location = new Point(100, y), Size = new Size(130, 20) };
            // This only fills the list; the combo keeps the editable DropDown style unless the
            // caller changes it, as both dialogs do for the mode list.
            combo.Items.AddRange(items);
            form.Controls.Add(combo);
            return combo;
        }

        internal static CheckBox AddCheck(Form form, string name, string text, int x, int y)
        {
            CheckBox check = new CheckBox { Name = name, Text = text, Location = new Point(x, y), Size = new Size(90, 20) };
            form.Controls.Add(check);
            return check;
        }

        internal static void AddButtons(Form form, out Button btnOK, out Button btnCancel, int y)
        {
            btnOK = new Button { Name = "m_BtnOK", Text = "确定", Location = new Point(70, y), Size = new Size(75, 23) };
            // Only Cancel carries a DialogResult, so clicking it closes a modal form at once,
            // while OK closes only after its Click handler sets the result.
            btnCancel = new Button { Name = "m_BtnCancel", Text = "取消", Location = new Point(155, y), Size = new Size(75, 23), DialogResult = DialogResult.Cancel };
            form.Controls.Add(btnOK);
            form.Controls.Add(btnCancel);
            // Through these form properties, Enter triggers OK and Esc triggers Cancel.
            form.AcceptButton = btnOK;
            form.CancelButton = btnCancel;
        }
    }
}
