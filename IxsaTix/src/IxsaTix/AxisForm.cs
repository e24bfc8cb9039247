using System;
using System.Collections.Generic;
using System.Drawing;
using Point = System.Drawing.Point;
using System.Windows.Forms;
using Autodesk.Revit.UI;
using Autodesk.Revit.DB;

namespace IxsaTix
{
    /// <summary>
    /// 轴网对话框: 直线轴网, 弧线轴网, 单轴标注, 多轴标注四种方式. 输入随改随写进 GLOBAL_AXIS.m_DlgData 与
    /// m_DlgState 并刷新预览; 打开时取上次的输入.
    /// </summary>
    public class AxisForm : System.Windows.Forms.Form
    {
        // 方式: 直线轴网, 弧线轴网, 单轴标注, 多轴标注 (按 ETabState 的次序)
        private RadioButton[] m_RadioTab;
        // 直线轴网: 上开, 下开, 左进, 右进, 夹角
        private TextBox m_EditTop, m_EditBottom, m_EditLeft, m_EditRight, m_EditRectAngle;
        // 弧线轴网: 圆心角, 进深, 内弧半径, 起始角, 方向
        private TextBox m_EditArcAngle, m_EditArcDeep, m_EditArcRadius, m_EditArcOrigAngle;
        /// <summary>
        /// Only the clockwise button is wired to AxisDataChanged; the pair always flips together,
        /// so its event covers both.
        /// </summary>
        private RadioButton m_RadioClockwise, m_RadioAntiClockwise;
        // 标注: 起始轴号, 标注方式, 标注内容, 后缀递增
        private TextBox m_EditNumKJ, m_EditNumJS;
        private ComboBox m_ComboLabel, m_ComboDimen;
        private CheckBox m_CheckChangeRear;
        private PictureBox m_PicPreview;
        private Button m_BtnMeasure, m_BtnOK, m_BtnCancel;
        /// <summary>
        /// True while LoadDlgData fills the controls. Without it, the first TextChanged would parse
        /// the still-empty boxes and overwrite the saved lists before they are loaded.
        /// </summary>
        private bool m_bLoading;

        public AxisForm(UIApplication application)
        {
            GLOBAL_AXIS.m_DlgData.m_Application = application;
            InitializeComponent();
            LoadDlgData();
        }

        /// <summary>
        /// Tab i stands for ETabState value i. LoadDlgData indexes m_RadioTab by the enum and
        /// RecordDlgData casts the checked index back, so the tab order must follow the enum, as
        /// the combo items follow EAxisLabel and EAxisDimenType.
        /// </summary>
        private void InitializeComponent()
        {
            GroupBox groupRect = new GroupBox { Text = "直线轴网", Location = new Point(8, 40), Size = new Size(300, 156) };
            GroupBox groupArc = new GroupBox { Text = "弧线轴网", Location = new Point(8, 200), Size = new Size(300, 156) };
            GroupBox groupLabel = new GroupBox { Text = "轴网标注", Location = new Point(316, 200), Size = new Size(228, 156) };
            this.SuspendLayout();

            string[] tabs = { "直线轴网", "弧线轴网", "单轴标注", "多轴标注" };
            Bitmap[] images = { AxisRes.直线轴网, AxisRes.弧线轴网, AxisRes.双侧标注, AxisRes.多轴 };
            this.m_RadioTab = new RadioButton[tabs.Length];
            for (int i = 0; i < tabs.Length; i++)
            {
                this.m_RadioTab[i] = new RadioButton { Name = "m_RadioTab" + i, Text = tabs[i], Image = images[i], ImageAlign = ContentAlignment.MiddleLeft, TextAlign = ContentAlignment.MiddleRight, Appearance = Appearance.Button, Location = new Point(8 + i * 96, 8), Size = new Size(92, 26) };
                this.m_RadioTab[i].CheckedChanged += new EventHandler(this.AxisDataChanged);
                this.Controls.Add(this.m_RadioTab[i]);
            }

            this.m_EditTop = AddEdit(groupRect, "m_EditTop", "上开", 20, AxisDlgState.EOpenType.eSK);
            this.m_EditBottom = AddEdit(groupRect, "m_EditBottom", "下开", 46, AxisDlgState.EOpenType.eXK);
            this.m_EditLeft = AddEdit(groupRect, "m_EditLeft", "左进", 72, AxisDlgState.EOpenType.eZJ);
            this.m_EditRight = AddEdit(groupRect, "m_EditRight", "右进", 98, AxisDlgState.EOpenType.eYJ);
            this.m_EditRectAngle = AddEdit(groupRect, "m_EditRectAngle", "夹角", 124, null);
            this.m_EditRectAngle.Width = 120;
            this.m_BtnMeasure = new Button { Name = "m_BtnMeasure", Text = "量取", Location = new Point(210, 122), Size = new Size(60, 23) };
            this.m_BtnMeasure.Click += new EventHandler(this.m_BtnMeasure_Click);
            groupRect.Controls.Add(this.m_BtnMeasure);

            this.m_EditArcAngle = AddEdit(groupArc, "m_EditArcAngle", "圆心角", 20, null);
            this.m_EditArcDeep = AddEdit(groupArc, "m_EditArcDeep", "进深", 46, null);
            this.m_EditArcRadius = AddEdit(groupArc, "m_EditArcRadius", "内弧半径", 72, null);
            this.m_EditArcOrigAngle = AddEdit(groupArc, "m_EditArcOrigAngle", "起始角", 98, null);
            this.m_RadioClockwise = new RadioButton { Name = "m_RadioClockwise", Text = "顺时针", Location = new Point(70, 124), AutoSize = true };
            this.m_RadioAntiClockwise = new RadioButton { Name = "m_RadioAntiClockwise", Text = "逆时针", Location = new Point(180, 124), AutoSize = true };
            this.m_RadioClockwise.CheckedChanged += new EventHandler(this.AxisDataChanged);
            groupArc.Controls.Add(this.m_RadioClockwise);
            groupArc.Controls.Add(this.m_RadioAntiClockwise);

            this.m_EditNumKJ = AddEdit(groupLabel, "m_EditNumKJ", "开间起始", 20, null);
            this.m_EditNumJS = AddEdit(groupLabel, "m_EditNumJS", "进深起始", 46, null);
            this.m_EditNumKJ.Width = this.m_EditNumJS.Width = 140;
            this.m_ComboLabel = AddCombo(groupLabel, "m_ComboLabel", "标注方式", 72, new object[] { "单侧标注", "双侧标注", "对侧标注" });
            this.m_ComboDimen = AddCombo(groupLabel, "m_ComboDimen", "标注内容", 98, new object[] { "只有轴号", "只有尺寸", "轴号和尺寸" });
            this.m_CheckChangeRear = new CheckBox { Name = "m_CheckChangeRear", Text = "后缀递增", Location = new Point(70, 124), AutoSize = true };
            this.m_CheckChangeRear.CheckedChanged += new EventHandler(this.AxisDataChanged);
            groupLabel.Controls.Add(this.m_CheckChangeRear);

            this.m_PicPreview = new PictureBox { Name = "m_PicPreview", Location = new Point(316, 46), Size = new Size(228, 150), BackColor = System.Drawing.Color.Black };
            this.m_PicPreview.Paint += new PaintEventHandler(this.m_PicPreview_Paint);
            this.m_BtnOK = new Button { Name = "m_BtnOK", Text = "确定", Location = new Point(388, 364) };
            this.m_BtnOK.Click += new EventHandler(this.m_BtnOK_Click);
            this.m_BtnCancel = new Button { Name = "m_BtnCancel", Text = "取消", Location = new Point(468, 364), DialogResult = DialogResult.Cancel };

            this.AcceptButton = this.m_BtnOK;
            this.CancelButton = this.m_BtnCancel;
            this.ClientSize = new Size(552, 396);
            this.Controls.Add(groupRect);
            this.Controls.Add(groupArc);
            this.Controls.Add(groupLabel);
            this.Controls.Add(this.m_PicPreview);
            this.Controls.Add(this.m_BtnOK);
            this.Controls.Add(this.m_BtnCancel);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.Manual;
            this.Text = "绘制轴网";
            this.ResumeLayout(false);
        }

        // 一行: 标签与输入框; 直线轴网的四边输入框取得焦点时成为当前的轴跨类型 (量取写入它)
        private TextBox AddEdit(GroupBox group, string strName, string strLabel, int y, AxisDlgState.EOpenType? gapType)
        {
            group.Controls.Add(new Label { Text = strLabel, Location = new Point(8, y + 3), AutoSize = true });
            TextBox edit = new TextBox { Name = strName, Location = new Point(70, y), Size = new Size(200, 21) };
            edit.TextChanged += new EventHandler(this.AxisDataChanged);
            if (gapType != null)
            {
                // The side box entered last is where 量取 appends. Boxes given null, and the 量取
                // button itself, leave the target unchanged.
                edit.Enter += (s, e) => GLOBAL_AXIS.m_DlgState.m_RectCurGapType = gapType.Value;
            }
            group.Controls.Add(edit);
            return edit;
        }

        private ComboBox AddCombo(GroupBox group, string strName, string strLabel, int y, object[] items)
        {
            group.Controls.Add(new Label { Text = strLabel, Location = new Point(8, y + 3), AutoSize = true });
            ComboBox combo = new ComboBox { Name = strName, DropDownStyle = ComboBoxStyle.DropDownList, Location = new Point(70, y), Size = new Size(140, 20) };
            combo.Items.AddRange(items);
            combo.SelectedIndexChanged += new EventHandler(this.AxisDataChanged);
            group.Controls.Add(combo);
            return combo;
        }

        // 上次的输入
        private void LoadDlgData()
        {
            AxisDlgData data = GLOBAL_AXIS.m_DlgData;
            AxisDlgState state = GLOBAL_AXIS.m_DlgState;
            m_bLoading = true;
            m_EditTop.Text = AxisDlgData.TransmitAxisDataList2String(data.RectListTop);
            m_EditBottom.Text = AxisDlgData.TransmitAxisDataList2String(data.RectListBottom);
            m_EditLeft.Text = AxisDlgData.TransmitAxisDataList2String(data.RectListLeft);
            m_EditRight.Text = AxisDlgData.TransmitAxisDataList2String(data.RectListRight);
            m_EditRectAngle.Text = data.dRectAxisAngle.ToString();
            m_EditArcAngle.Text = AxisDlgData.TransmitAxisDataList2String(data.ArcListAngle);
            m_EditArcDeep.Text = AxisDlgData.TransmitAxisDataList2String(data.ArcListDeep);
            m_EditArcRadius.Text = data.dArcRadius.ToString();
            m_EditArcOrigAngle.Text = data.dArcOrigAngle.ToString();
            m_RadioClockwise.Checked = state.m_bArcCurAxisClockwise;
            m_RadioAntiClockwise.Checked = !state.m_bArcCurAxisClockwise;
            m_EditNumKJ.Text = data.strStartAxisNumKJ;
            m_EditNumJS.Text = data.strStartAxisNumJS;
            m_ComboLabel.SelectedIndex = (int)data.m_AxisLabelType;
            m_ComboDimen.SelectedIndex = (int)AxisDlgData.EAxisDimenType.AsixDimension;
            m_CheckChangeRear.Checked = state.m_bChangeRear;
            m_RadioTab[(int)state.m_SubTabState].Checked = true;
            m_bLoading = false;
            RecordDlgData();
        }

        private static double ToDouble(TextBox edit, double dDefault)
        {
            double d;
            // Empty or unparsable text keeps the previous value instead of zero, so a half-typed
            // "-" does not reset the field.
            return double.TryParse(edit.Text, out d) ? d : dDefault;
        }

        /// <summary>
        /// 把输入写进对话框数据并刷新预览; 有轴跨数据不合格式 (如 "4*3900 5000") 时返回 false.
        /// </summary>
        private bool RecordDlgData()
        {
            AxisDlgData data = GLOBAL_AXIS.m_DlgData;
            AxisDlgState state = GLOBAL_AXIS.m_DlgState;
            bool bLegal = true;
            // The non-short-circuit &= still parses every list after a bad one, but a
            // FormatException skips the lists after it.
            try
            {
                bLegal &= AxisDlgData.TransmitAxisDataString2List(m_EditTop.Text, data.RectListTop);
                bLegal &= AxisDlgData.TransmitAxisDataString2List(m_EditBottom.Text, data.RectListBottom);
                bLegal &= AxisDlgData.TransmitAxisDataString2List(m_EditLeft.Text, data.RectListLeft);
                bLegal &= AxisDlgData.TransmitAxisDataString2List(m_EditRight.Text, data.RectListRight);
                bLegal &= AxisDlgData.TransmitAxisDataString2List(m_EditArcAngle.Text, data.ArcListAngle);
                bLegal &= AxisDlgData.TransmitAxisDataString2List(m_EditArcDeep.Text, data.ArcListDeep);
            }
            catch (FormatException)
            {
                bLegal = false;
            }
            data.dRectAxisAngle = ToDouble(m_EditRectAngle, data.dRectAxisAngle);
            data.dArcRadius = ToDouble(m_EditArcRadius, data.dArcRadius);
            data.dArcOrigAngle = ToDouble(m_EditArcOrigAngle, data.dArcOrigAngle);
            state.m_bArcCurAxisClockwise = m_RadioClockwise.Checked;
            data.strStartAxisNumKJ = m_EditNumKJ.Text;
            data.strStartAxisNumJS = m_EditNumJS.Text;
            // Math.Max maps "no selection" (-1) to the first enum value; FindIndex below likewise
            // maps "no tab checked" to the first tab.
            data.m_AxisLabelType = (AxisDlgData.EAxisLabel)Math.Max(0, m_ComboLabel.SelectedIndex);
            data.m_AxisDimensionType = (AxisDlgData.EAxisDimenType)Math.Max(0, m_ComboDimen.SelectedIndex);
            state.m_bChangeRear = m_CheckChangeRear.Checked;
            state.m_SubTabState = (AxisDlgState.ETabState)Math.Max(0, Array.FindIndex(m_RadioTab, r => r.Checked));

            // Only the active tab's curves are rebuilt; the paint handler picks the same set from
            // the same tab state.
            if (state.m_SubTabState == AxisDlgState.ETabState.eDrawArc)
            {
                AxisDlgData.UpdataArcCurversPerviewData(XYZ.Zero);
            }
            else
            {
                AxisDlgData.UpdataRectCurversPerviewData(XYZ.Zero);
            }
            m_PicPreview.Invalidate();
            return bLegal;
        }

        private void AxisDataChanged(object sender, EventArgs e)
        {
            if (!m_bLoading)
            {
                RecordDlgData();
            }
        }

        // 预览: 曲线取样后按比例缩放进预览框, Y 向上
        private void m_PicPreview_Paint(object sender, PaintEventArgs e)
        {
            CurveArray curves = GLOBAL_AXIS.m_DlgState.m_SubTabState == AxisDlgState.ETabState.eDrawArc ? GLOBAL_AXIS.m_DlgData.ArcAxisCurves : GLOBAL_AXIS.m_DlgData.RectAxisCurves;
            List<XYZ[]> listPts = new List<XYZ[]>();
            double dMinX = double.MaxValue, dMinY = double.MaxValue, dMaxX = double.MinValue, dMaxY = double.MinValue;
            foreach (Curve curve in curves)
            {
                // 17 samples at parameters 0, 1/16 … 1 draw each arc as 16 chords.
                XYZ[] pts = new XYZ[17];
                for (int i = 0; i < pts.Length; i++)
                {
                    pts[i] = curve.Evaluate(i / 16.0, true);
                    dMinX = Math.Min(dMinX, pts[i].X); dMaxX = Math.Max(dMaxX, pts[i].X);
                    dMinY = Math.Min(dMinY, pts[i].Y); dMaxY = Math.Max(dMaxY, pts[i].Y);
                }
                listPts.Add(pts);
            }
            if (listPts.Count == 0)
            {
                return;
            }
            // A 5 px margin on every side and one rate for both axes keep the shape, and the 1e-9
            // floor covers a zero extent such as a single vertical line. For example, a 228x150
            // box with a 10000 by 5000 extent gives rate = min(218/10000, 140/5000) = 0.0218.
            double dRate = Math.Min((m_PicPreview.Width - 10) / Math.Max(dMaxX - dMinX, 1e-9), (m_PicPreview.Height - 10) / Math.Max(dMaxY - dMinY, 1e-9));
            foreach (XYZ[] pts in listPts)
            {
                // Y is flipped because screen Y grows downward, so the lowest point lands at
                // Height - 5.
                PointF[] ptfs = Array.ConvertAll(pts, p => new PointF((float)(5 + (p.X - dMinX) * dRate), (float)(m_PicPreview.Height - 5 - (p.Y - dMinY) * dRate)));
                e.Graphics.DrawLines(Pens.Red, ptfs);
            }
        }

        // 量取两点间距离, 加到当前轴跨的输入框后
        private void m_BtnMeasure_Click(object sender, EventArgs e)
        {
            double dDistance = 0;
            if (AxisMain.MeasureLength(ref dDistance) != Result.Succeeded)
            {
                return;
            }
            AxisDlgState.EOpenType type = GLOBAL_AXIS.m_DlgState.m_RectCurGapType;
            TextBox edit = type == AxisDlgState.EOpenType.eSK ? m_EditTop : type == AxisDlgState.EOpenType.eZJ ? m_EditLeft : type == AxisDlgState.EOpenType.eYJ ? m_EditRight : m_EditBottom;
            // The distance is rounded and appended after a space, e.g. "4*3900" and 5000.4 give
            // "4*3900 5000". The outer Trim drops the space when the box was empty, and setting
            // Text records the data again.
            edit.Text = (edit.Text.Trim() + " " + Math.Round(dDistance)).Trim();
        }

        private void m_BtnOK_Click(object sender, EventArgs e)
        {
            // Re-parses all boxes so the dialog never closes on a malformed list; it stays open
            // for correction.
            if (!RecordDlgData())
            {
                MessageBox.Show("轴网数据格式不正确, 应如 \"4*3900 5000\"", "绘制轴网");
                return;
            }
            GLOBAL_AXIS.m_DlgData.m_DlgLocation = Location;
            DialogResult = DialogResult.OK;
            Close();
        }
    }
}
