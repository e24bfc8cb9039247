using System;
using System.Drawing;
using System.Windows.Forms;

namespace BelriZo
{
    /// <summary>
    /// 阳台对话框 (非模态): 绘制时由 RecordDlgData 把界面值写入 GLOBLE_BALCONY.m_data
    /// </summary>
    public class TgBalconyDlg : Form
    {
        private TgBalconyData m_data = GLOBLE_BALCONY.m_data;
        private ComboBox cmbKind;
        private ComboBox cmbMaterial;
        private TextBox txtLevel;
        private TextBox txtExcendLength;
        private TextBox txtFenceWidth;
        private TextBox txtFenceHeight;
        private TextBox txtPlankThick;
        private TextBox txtBeamHeigh;
        private CheckBox chkHasBeam;
        private int m_nRow = 0;

        public TgBalconyDlg()
        {
            InitializeComponent();
            cmbKind.SelectedIndex = (int)m_data.m_EBalKind;
            cmbMaterial.Text = m_data.m_strMaterial;
            txtLevel.Text = m_data.m_dLevel.ToString();
            txtExcendLength.Text = m_data.m_dExcendLength.ToString();
            txtFenceWidth.Text = m_data.m_dFenceWidth.ToString();
            txtFenceHeight.Text = m_data.m_dFenceHeight.ToString();
            txtPlankThick.Text = m_data.m_dBalPlankThick.ToString();
            txtBeamHeigh.Text = m_data.m_dBalBeamHeigh.ToString();
            chkHasBeam.Checked = m_data.m_bBalHasBeam;
        }

        //界面值写入数据, 非数字的保持原值
        public void RecordDlgData()
        {
            m_data.m_EBalKind = (TgBalconyData.BalKind)Math.Max(0, cmbKind.SelectedIndex);
            m_data.m_strMaterial = cmbMaterial.Text;
            m_data.m_dLevel = ReadNum(txtLevel, m_data.m_dLevel);
            m_data.m_dExcendLength = ReadNum(txtExcendLength, m_data.m_dExcendLength);
            m_data.m_dFenceWidth = ReadNum(txtFenceWidth, m_data.m_dFenceWidth);
            m_data.m_dFenceHeight = ReadNum(txtFenceHeight, m_data.m_dFenceHeight);
            m_data.m_dBalPlankThick = ReadNum(txtPlankThick, m_data.m_dBalPlankThick);
            m_data.m_dBalBeamHeigh = ReadNum(txtBeamHeigh, m_data.m_dBalBeamHeigh);
            m_data.m_bBalHasBeam = chkHasBeam.Checked;
            m_data.m_DlgLocation = Location;
        }

        private static double ReadNum(TextBox txt, double dOld)
        {
            double d;
            return double.TryParse(txt.Text, out d) ? d : dOld;
        }

        private void TgBalconyDlg_FormClosing(object sender, FormClosingEventArgs e)
        {
            m_data.m_DlgLocation = Location;
        }

        //一行: 标签与控件
        private T AddRow<T>(string strLabel, string strName, T ctrl) where T : Control
        {
            Label lbl = new Label { Text = strLabel, Location = new Point(8, 11 + m_nRow * 26), Size = new Size(80, 18) };
            ctrl.Name = strName;
            ctrl.Location = new Point(92, 8 + m_nRow * 26);
            ctrl.Size = new Size(100, 20);
            Controls.Add(lbl);
            Controls.Add(ctrl);
            m_nRow++;
            return ctrl;
        }

        private void InitializeComponent()
        {
            SuspendLayout();
            cmbKind = AddRow("阳台类型", "cmbKind", new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList });
            cmbKind.Items.AddRange(new object[] { "三面阳台", "半边阳台", "凹阳台" });
            cmbMaterial = AddRow("栏板材质", "cmbMaterial", new ComboBox());
            cmbMaterial.Items.AddRange(TgBalconyData.arrMaterial);
            txtLevel = AddRow("板面标高", "txtLevel", new TextBox());
            txtExcendLength = AddRow("挑出长度", "txtExcendLength", new TextBox());
            txtFenceWidth = AddRow("栏板宽度", "txtFenceWidth", new TextBox());
            txtFenceHeight = AddRow("栏板高度", "txtFenceHeight", new TextBox());
            txtPlankThick = AddRow("阳台板厚", "txtPlankThick", new TextBox());
            chkHasBeam = AddRow("", "chkHasBeam", new CheckBox { Text = "有梁" });
            txtBeamHeigh = AddRow("梁高", "txtBeamHeigh", new TextBox());
            ClientSize = new Size(200, 14 + m_nRow * 26);
            FormBorderStyle = FormBorderStyle.FixedToolWindow;
            StartPosition = FormStartPosition.Manual;
            ShowInTaskbar = false;
            Name = "TgBalconyDlg";
            Text = "阳台";
            FormClosing += new FormClosingEventHandler(TgBalconyDlg_FormClosing);
            ResumeLayout(false);
        }
    }
}
