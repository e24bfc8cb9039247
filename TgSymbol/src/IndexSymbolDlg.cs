/*
 * Builds the index symbol dialog in code and moves values between its controls and the shared
 * IndexSymbolData. The constructor fills both style combos from the document's text note types and
 * loads the saved values, and RecordDlgData writes the controls back. Lengths stay in model feet
 * but are shown as paper sizes: they are divided by the active view's scale on display and
 * multiplied by it on reading. Closing the form sets m_bExit and saves its position.
 */
using System;
using System.Windows.Forms;
using Autodesk.Revit.DB;
using ValdeFen;

namespace TgSymbol
{
    /// <summary>
    /// 索引符号对话框 (非模态): 每次拾取后 RecordDlgData 读入 GLOBAL_INDEXSYMBOL.m_DlgData
    /// </summary>
    public class IndexSymbolDlg : Form
    {
        private IndexSymbolData m_DlgData = GLOBAL_INDEXSYMBOL.m_DlgData;

        public IndexSymbolDlg()
        {
            InitializeComponent();
            Document doc = m_DlgData.m_UiDoc.Document;
            FilteredElementIterator fei = new FilteredElementCollector(doc).OfClass(typeof(TextNoteType)).GetElementIterator();
            // Each text note type name goes into both combos in collector order, so a document
            // with no such types leaves both lists empty.
            while (fei.MoveNext())
            {
                cmbTextType.Items.Add(fei.Current.Name);
                cmbIndexType.Items.Add(fei.Current.Name);
            }
            txtTextTop.Text = m_DlgData.m_strTextTop;
            txtTextBottom.Text = m_DlgData.m_strTextBottom;
            txtIndexTop.Text = m_DlgData.m_strIndexTop;
            txtIndexBottom.Text = m_DlgData.m_strIndexBottom;
            cmbTextType.Text = m_DlgData.m_strTextType;
            cmbIndexType.Text = m_DlgData.m_strIndexType;
            cmbAlign.SelectedIndex = (int)m_DlgData.m_TextAlign;
            chkFixAngle.Checked = m_DlgData.m_bFixAngle;
            txtFixAngle.Text = m_DlgData.m_dFixAngle.ToString();
            rdoDissect.Checked = m_DlgData.m_IndexKind == IndexSymbolData.IndexKind.EDissect;
            rdoIndex.Checked = !rdoDissect.Checked;
            //纸面尺寸 (mm)
            txtDiameter.Text = PaperLength(m_DlgData.m_dRadius * 2).ToString();
            txtDissecLength.Text = PaperLength(m_DlgData.m_dDissecLength).ToString();
            txtDissecOff.Text = PaperLength(m_DlgData.m_dDissecOff).ToString();
        }

        /// <summary>
        /// Converts a model length with TgUnit.CovertFromAPI, divides it by the view scale and
        /// rounds to two decimals. For example, 1000 in the converted units at scale 100 shows as
        /// 10.
        /// </summary>
        private double PaperLength(double dModel)
        {
            return Math.Round(TgUnit.CovertFromAPI(m_DlgData.m_UiDoc.Document, dModel) / m_DlgData.m_UiDoc.Document.ActiveView.Scale, 2);
        }

        /// <summary>
        /// Reverses PaperLength. Text that does not parse, or is zero or negative, returns dOld, so
        /// the stored value is kept. Otherwise "5" at scale 100 becomes 500 before CovertToAPI,
        /// whose arguments come in the opposite order to CovertFromAPI.
        /// </summary>
        private double ModelLength(TextBox txt, double dOld)
        {
            double d;
            if (!double.TryParse(txt.Text, out d) || d <= 0)
            {
                return dOld;
            }
            return TgUnit.CovertToAPI(d * m_DlgData.m_UiDoc.Document.ActiveView.Scale, m_DlgData.m_UiDoc.Document);
        }

        /// <summary>
        /// 记住对话框参数
        /// </summary>
        public void RecordDlgData()
        {
            m_DlgData.m_strTextTop = txtTextTop.Text;
            m_DlgData.m_strTextBottom = txtTextBottom.Text;
            m_DlgData.m_strIndexTop = txtIndexTop.Text;
            m_DlgData.m_strIndexBottom = txtIndexBottom.Text;
            m_DlgData.m_strTextType = cmbTextType.Text;
            m_DlgData.m_strIndexType = cmbIndexType.Text;
            m_DlgData.m_TextAlign = (SymbolUtil.SymbolTextAlign)cmbAlign.SelectedIndex;
            m_DlgData.m_bFixAngle = chkFixAngle.Checked;
            double dAngle;
            // An angle that does not parse leaves the previous m_dFixAngle in place, and no range
            // is applied to one that does.
            if (double.TryParse(txtFixAngle.Text, out dAngle))
            {
                m_DlgData.m_dFixAngle = dAngle;
            }
            m_DlgData.m_IndexKind = rdoDissect.Checked ? IndexSymbolData.IndexKind.EDissect : IndexSymbolData.IndexKind.EIndex;
            // The box holds a diameter, so the old diameter is the fallback and the result is
            // halved; bad input therefore leaves the radius as it was.
            m_DlgData.m_dRadius = ModelLength(txtDiameter, m_DlgData.m_dRadius * 2) / 2;
            m_DlgData.m_dDissecLength = ModelLength(txtDissecLength, m_DlgData.m_dDissecLength);
            m_DlgData.m_dDissecOff = ModelLength(txtDissecOff, m_DlgData.m_dDissecOff);
        }

        private void IndexSymbolDlg_FormClosing(object sender, FormClosingEventArgs e)
        {
            //关闭对话框即退出命令
            m_DlgData.m_bExit = true;
            m_DlgData.m_DlgLocation = Location;
        }

        private Label NewLabel(string strText, int x, int y)
        {
            Label lbl = new Label();
            // Shifted 3 px down so the label text lines up with the 20 px high control placed at
            // the same y.
            lbl.Location = new System.Drawing.Point(x, y + 3);
            lbl.Size = new System.Drawing.Size(60, 20);
            lbl.Text = strText;
            this.Controls.Add(lbl);
            return lbl;
        }

        /// <summary>
        /// Returns the control it was given, so a field can be created, placed and stored in one
        /// statement.
        /// </summary>
        private T NewControl<T>(T ctrl, int x, int y, int width) where T : Control
        {
            ctrl.Location = new System.Drawing.Point(x, y);
            ctrl.Size = new System.Drawing.Size(width, 20);
            this.Controls.Add(ctrl);
            return ctrl;
        }

        private void InitializeComponent()
        {
            NewLabel("上标文字", 12, 12);
            this.txtTextTop = NewControl(new TextBox(), 75, 12, 120);
            NewLabel("下标文字", 12, 40);
            this.txtTextBottom = NewControl(new TextBox(), 75, 40, 120);
            NewLabel("索引编号", 205, 12);
            this.txtIndexTop = NewControl(new TextBox(), 268, 12, 60);
            NewLabel("索引图号", 205, 40);
            this.txtIndexBottom = NewControl(new TextBox(), 268, 40, 60);
            NewLabel("文字样式", 12, 68);
            this.cmbTextType = NewControl(new ComboBox(), 75, 68, 120);
            this.cmbTextType.DropDownStyle = ComboBoxStyle.DropDownList;
            NewLabel("编号样式", 205, 68);
            this.cmbIndexType = NewControl(new ComboBox(), 268, 68, 120);
            this.cmbIndexType.DropDownStyle = ComboBoxStyle.DropDownList;
            NewLabel("对齐", 12, 96);
            this.cmbAlign = NewControl(new ComboBox(), 75, 96, 120);
            this.cmbAlign.DropDownStyle = ComboBoxStyle.DropDownList;
            this.cmbAlign.Items.AddRange(new object[] { "齐始端", "居中", "齐末端", "自动" });
            NewLabel("圆直径", 205, 96);
            this.txtDiameter = NewControl(new TextBox(), 268, 96, 60);
            this.chkFixAngle = NewControl(new CheckBox(), 12, 124, 80);
            this.chkFixAngle.Text = "固定角度";
            this.txtFixAngle = NewControl(new TextBox(), 95, 124, 50);
            this.rdoIndex = NewControl(new RadioButton(), 12, 152, 80);
            this.rdoIndex.Text = "指向索引";
            this.rdoDissect = NewControl(new RadioButton(), 95, 152, 80);
            this.rdoDissect.Text = "剖切索引";
            NewLabel("剖切长度", 205, 124);
            this.txtDissecLength = NewControl(new TextBox(), 268, 124, 60);
            NewLabel("剖切偏移", 205, 152);
            this.txtDissecOff = NewControl(new TextBox(), 268, 152, 60);
            this.ClientSize = new System.Drawing.Size(400, 185);
            this.FormBorderStyle = FormBorderStyle.FixedToolWindow;
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.Manual;
            this.Text = "索引符号";
            this.FormClosing += new FormClosingEventHandler(this.IndexSymbolDlg_FormClosing);
        }

        private TextBox txtTextTop;
        private TextBox txtTextBottom;
        private TextBox txtIndexTop;
        private TextBox txtIndexBottom;
        private ComboBox cmbTextType;
        private ComboBox cmbIndexType;
        private ComboBox cmbAlign;
        private TextBox txtDiameter;
        private CheckBox chkFixAngle;
        private TextBox txtFixAngle;
        private RadioButton rdoIndex;
        private RadioButton rdoDissect;
        private TextBox txtDissecLength;
        private TextBox txtDissecOff;
    }
}
