/*
 * A modeless tool window for drawing-name annotation settings, bound to the shared
 * GLOBAL_DRAWINGNAME.m_DlgData. The constructor lists the active document's TextNoteType names in
 * both type combos, fills empty type names with defaults, and loads the remembered names, scales
 * and flags into the controls. Only after that does it set m_bInited. From then on, any control
 * change copies every field back. Closing adds new name and scale text to the remembered lists and
 * saves the window position.
 */
using System;
using System.Windows.Forms;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

namespace TgSymbol
{
    /// <summary>
    /// 图名标注对话框 (非模态): 改动即写入 GLOBAL_DRAWINGNAME.m_DlgData
    /// </summary>
    public class DrawingNameDlg : Form
    {
        private DrawingNameData m_DlgData = GLOBAL_DRAWINGNAME.m_DlgData;
        private bool m_bInited = false;

        public DrawingNameDlg(UIApplication uiApp)
        {
            InitializeComponent();
            //文字类型
            FilteredElementIterator fei = new FilteredElementCollector(uiApp.ActiveUIDocument.Document).OfClass(typeof(TextNoteType)).GetElementIterator();
            while (fei.MoveNext())
            {
                cmbNameType.Items.Add(fei.Current.Name);
                cmbScaleType.Items.Add(fei.Current.Name);
            }
            // An empty type name falls back to a default resource name. A non-empty name stays in
            // the data even if this document lacks it.
            if (m_DlgData.m_strNameType == "")
            {
                m_DlgData.m_strNameType = ValdeFen.Properties.Resources.TG_TEXT_Tg_Sample_5d0;
            }
            if (m_DlgData.m_strScaleType == "")
            {
                m_DlgData.m_strScaleType = ValdeFen.Properties.Resources.TG_TEXT_Tg_Sample_3d0;
            }
            cmbName.Items.AddRange(m_DlgData.m_listTextName.ToArray());
            cmbScale.Items.AddRange(m_DlgData.m_listTextScale.ToArray());
            cmbName.Text = m_DlgData.m_strName;
            cmbScale.Text = m_DlgData.m_strScale;
            cmbNameType.Text = m_DlgData.m_strNameType;
            cmbScaleType.Text = m_DlgData.m_strScaleType;
            chkNoScale.Checked = m_DlgData.m_bNoScale;
            chkGB.Checked = m_DlgData.m_bIsGB;
            m_bInited = true;
        }

        private void Data_Changed(object sender, EventArgs e)
        {
            // Loading the controls raises these events. Without this guard, setting cmbName.Text
            // would copy the still-empty cmbScale.Text into m_strScale before it is read.
            if (!m_bInited)
            {
                return;
            }
            // All six fields are copied together, whichever control raised the event.
            m_DlgData.m_strName = cmbName.Text;
            m_DlgData.m_strScale = cmbScale.Text;
            m_DlgData.m_strNameType = cmbNameType.Text;
            m_DlgData.m_strScaleType = cmbScaleType.Text;
            m_DlgData.m_bNoScale = chkNoScale.Checked;
            m_DlgData.m_bIsGB = chkGB.Checked;
        }

        private void DrawingNameDlg_FormClosing(object sender, FormClosingEventArgs e)
        {
            //记住条目与位置
            if (m_DlgData.m_strName != "" && !m_DlgData.m_listTextName.Contains(m_DlgData.m_strName))
            {
                m_DlgData.m_listTextName.Add(m_DlgData.m_strName);
            }
            if (m_DlgData.m_strScale != "" && !m_DlgData.m_listTextScale.Contains(m_DlgData.m_strScale))
            {
                m_DlgData.m_listTextScale.Add(m_DlgData.m_strScale);
            }
            m_DlgData.m_DlgLocation = Location;
        }

        private void InitializeComponent()
        {
            this.lblName = new Label();
            this.cmbName = new ComboBox();
            this.lblScale = new Label();
            this.cmbScale = new ComboBox();
            this.cmbNameType = new ComboBox();
            this.cmbScaleType = new ComboBox();
            this.chkNoScale = new CheckBox();
            this.chkGB = new CheckBox();
            this.lblName.Location = new System.Drawing.Point(12, 15);
            this.lblName.Size = new System.Drawing.Size(40, 20);
            this.lblName.Text = "图名";
            this.cmbName.Location = new System.Drawing.Point(55, 12);
            this.cmbName.Size = new System.Drawing.Size(150, 20);
            this.cmbName.TextChanged += new EventHandler(this.Data_Changed);
            this.cmbNameType.DropDownStyle = ComboBoxStyle.DropDownList;
            this.cmbNameType.Location = new System.Drawing.Point(215, 12);
            this.cmbNameType.Size = new System.Drawing.Size(120, 20);
            this.cmbNameType.SelectedIndexChanged += new EventHandler(this.Data_Changed);
            this.lblScale.Location = new System.Drawing.Point(12, 43);
            this.lblScale.Size = new System.Drawing.Size(40, 20);
            this.lblScale.Text = "比例";
            this.cmbScale.Location = new System.Drawing.Point(55, 40);
            this.cmbScale.Size = new System.Drawing.Size(150, 20);
            this.cmbScale.TextChanged += new EventHandler(this.Data_Changed);
            this.cmbScaleType.DropDownStyle = ComboBoxStyle.DropDownList;
            this.cmbScaleType.Location = new System.Drawing.Point(215, 40);
            this.cmbScaleType.Size = new System.Drawing.Size(120, 20);
            this.cmbScaleType.SelectedIndexChanged += new EventHandler(this.Data_Changed);
            this.chkNoScale.Location = new System.Drawing.Point(55, 70);
            this.chkNoScale.Size = new System.Drawing.Size(90, 20);
            this.chkNoScale.Text = "不显示比例";
            this.chkNoScale.CheckedChanged += new EventHandler(this.Data_Changed);
            this.chkGB.Location = new System.Drawing.Point(155, 70);
            this.chkGB.Size = new System.Drawing.Size(90, 20);
            this.chkGB.Text = "国标方式";
            this.chkGB.CheckedChanged += new EventHandler(this.Data_Changed);
            this.ClientSize = new System.Drawing.Size(350, 100);
            this.Controls.AddRange(new Control[] { this.lblName, this.cmbName, this.cmbNameType, this.lblScale, this.cmbScale, this.cmbScaleType, this.chkNoScale, this.chkGB });
            this.FormBorderStyle = FormBorderStyle.FixedToolWindow;
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.Manual;
            this.Text = "图名标注";
            this.FormClosing += new FormClosingEventHandler(this.DrawingNameDlg_FormClosing);
        }

        private Label lblName;
        private ComboBox cmbName;
        private Label lblScale;
        private ComboBox cmbScale;
        private ComboBox cmbNameType;
        private ComboBox cmbScaleType;
        private CheckBox chkNoScale;
        private CheckBox chkGB;
    }
}
