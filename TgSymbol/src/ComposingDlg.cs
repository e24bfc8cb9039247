/*
 * A modeless tool window that edits the shared GLOBAL_COMPOSING.m_DlgData. The constructor lists
 * the document's TextNoteType names and copies the stored values into the controls. RecordDlgData
 * writes text, type and alignment back, and closing saves only the window position.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using Autodesk.Revit.DB;

namespace TgSymbol
{
    /// <summary>
    /// 做法标注对话框 (非模态): 每条标注前 RecordDlgData 读入 GLOBAL_COMPOSING.m_DlgData
    /// </summary>
    public class ComposingDlg : Form
    {
        /// <summary>
        /// The same instance as the global, so anything written here is seen by later dialogs and
        /// callers.
        /// </summary>
        private ComposingData m_DlgData = GLOBAL_COMPOSING.m_DlgData;

        public ComposingDlg()
        {
            InitializeComponent();
            FilteredElementIterator fei = new FilteredElementCollector(m_DlgData.m_UiDoc.Document).OfClass(typeof(TextNoteType)).GetElementIterator();
            while (fei.MoveNext())
            {
                cmbTextType.Items.Add(fei.Current.Name);
            }
            cmbTextType.Text = m_DlgData.m_strTextType;
            txtMainText.Lines = m_DlgData.m_ListMainText.ToArray();
            rdoOnPort.Checked = m_DlgData.m_enumTextAlign == ComposingData.IndexSymbolType.EOnPort;
            rdoOnLine.Checked = !rdoOnPort.Checked;
        }

        /// <summary>
        /// 记住对话框参数: 每个非空行一条文字
        /// </summary>
        public void RecordDlgData()
        {
            m_DlgData.m_strTextType = cmbTextType.Text;
            // Drops blank or whitespace-only lines but keeps the others untrimmed. Lines {"A", "",
            // " B"} store {"A", " B"}, and an all-blank box stores an empty list.
            m_DlgData.m_ListMainText = txtMainText.Lines.Where(s => s.Trim() != "").ToList();
            m_DlgData.m_enumTextAlign = rdoOnPort.Checked ? ComposingData.IndexSymbolType.EOnPort : ComposingData.IndexSymbolType.EOnLine;
        }

        private void ComposingDlg_FormClosing(object sender, FormClosingEventArgs e)
        {
            // Text and alignment reach the shared data only through RecordDlgData, so closing
            // without calling it discards edits to them.
            m_DlgData.m_DlgLocation = Location;
        }

        private void InitializeComponent()
        {
            this.txtMainText = new TextBox();
            this.cmbTextType = new ComboBox();
            this.rdoOnLine = new RadioButton();
            this.rdoOnPort = new RadioButton();
            this.txtMainText.Multiline = true;
            this.txtMainText.ScrollBars = ScrollBars.Vertical;
            this.txtMainText.Location = new System.Drawing.Point(12, 12);
            this.txtMainText.Size = new System.Drawing.Size(300, 100);
            this.cmbTextType.DropDownStyle = ComboBoxStyle.DropDownList;
            this.cmbTextType.Location = new System.Drawing.Point(12, 120);
            this.cmbTextType.Size = new System.Drawing.Size(120, 20);
            this.rdoOnLine.Location = new System.Drawing.Point(140, 120);
            this.rdoOnLine.Size = new System.Drawing.Size(85, 20);
            this.rdoOnLine.Text = "文字在线上";
            this.rdoOnPort.Location = new System.Drawing.Point(227, 120);
            this.rdoOnPort.Size = new System.Drawing.Size(85, 20);
            this.rdoOnPort.Text = "文字在端部";
            this.ClientSize = new System.Drawing.Size(325, 150);
            this.Controls.AddRange(new Control[] { this.txtMainText, this.cmbTextType, this.rdoOnLine, this.rdoOnPort });
            this.FormBorderStyle = FormBorderStyle.FixedToolWindow;
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.Manual;
            this.Text = "做法标注";
            this.FormClosing += new FormClosingEventHandler(this.ComposingDlg_FormClosing);
        }

        private TextBox txtMainText;
        private ComboBox cmbTextType;
        private RadioButton rdoOnLine;
        private RadioButton rdoOnPort;
    }
}
