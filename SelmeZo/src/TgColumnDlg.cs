using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using Autodesk.Revit.DB;
using ValdeFen;
using TgImageRepository;

namespace SelmeZo
{
    /// <summary>
    /// 标准柱对话框（非模态）：标准柱页（矩形/圆形/多边形）与柱族库页（已载入的柱类型树），
    /// 下方为材质、角度、柱高、顶标高与六个操作按键；按键设置请求命令并触发外部事件
    /// </summary>
    public class TgColumnDlg : System.Windows.Forms.Form
    {
        #region Designer generated code

        private System.ComponentModel.IContainer components = null;
        private TabControl tabColumn;
        private TabPage tabPageStd;
        private TabPage tabPageSpl;
        private TgStdTabPage stdPage;
        private TgTreeView treeColumn;
        private TgLabel labelSpl;
        private TgTextBoxNum textBoxSplLeft;
        private TgTextBoxNum textBoxSplUp;
        private TgBtnRadioBox rbArchitecture;
        private TgBtnRadioBox rbConstruction;
        private TgCombox cmbMat;
        private TgCombox cmbAngle;
        private TgColHeightTextBox textBoxColHeight;
        private TgCombox cmblevel;
        private TgCheckBox checkBoxDiv;
        private TgButton btnPointColumn;
        private TgButton btnLineColumn;
        private TgButton btnRegionColumn;
        private TgButton btnReplaceColumn;
        private TgButton btnPickUpColumn;
        private TgButton btnDeleteColumn;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.tabColumn = new TabControl();
            this.tabPageStd = new TabPage("标准柱");
            this.tabPageSpl = new TabPage("柱族库");
            this.stdPage = new TgStdTabPage();
            this.treeColumn = new TgTreeView();
            this.labelSpl = new TgLabel();
            this.textBoxSplLeft = new TgTextBoxNum();
            this.textBoxSplUp = new TgTextBoxNum();
            this.rbArchitecture = new TgBtnRadioBox();
            this.rbConstruction = new TgBtnRadioBox();
            this.cmbMat = new TgCombox();
            this.cmbAngle = new TgCombox();
            this.textBoxColHeight = new TgColHeightTextBox();
            this.cmblevel = new TgCombox();
            this.checkBoxDiv = new TgCheckBox();
            this.btnPointColumn = new TgButton(TgColumn.BiaoZhunZhuDuiHuaKuangZiYouBuSheZhengChang, TgColumn.BiaoZhunZhuDuiHuaKuangZiYouBuSheJingGuo, TgColumn.BiaoZhunZhuDuiHuaKuangZiYouBuSheAnXia);
            this.btnLineColumn = new TgButton(TgColumn.BiaoZhunZhuDuiHuaKuangYanXianBuSheZhengChang, TgColumn.BiaoZhunZhuDuiHuaKuangYanXianBuSheJingGuo, TgColumn.BiaoZhunZhuDuiHuaKuangYanXianBuSheAnXia);
            this.btnRegionColumn = new TgButton(TgColumn.BiaoZhunZhuDuiHuaKuangZhouWangKuangXuanZhengChang, TgColumn.BiaoZhunZhuDuiHuaKuangZhouWangKuangXuanZhengChang, TgColumn.BiaoZhunZhuDuiHuaKuangZhouWangKuangXuanAnXia);
            this.btnReplaceColumn = new TgButton(TgColumn.BiaoZhunZhuDuiHuaKuangTiHuanZhuZiZhengChang, TgColumn.BiaoZhunZhuDuiHuaKuangTiHuanZhuZiJingGuo, TgColumn.BiaoZhunZhuDuiHuaKuangTiHuanZhuZiAnXia);
            this.btnPickUpColumn = new TgButton(TgColumn.BiaoZhunZhuDuiHuaKuangShiQuZhuZiZhengChang, TgColumn.BiaoZhunZhuDuiHuaKuangShiQuZhuZiJingGuo, TgColumn.BiaoZhunZhuDuiHuaKuangShiQuZhuZiAnXia);
            this.btnDeleteColumn = new TgButton(TgColumn.BiaoZhunZhuDuiHuaKuangShanChuZhuZiZhengChang, TgColumn.BiaoZhunZhuDuiHuaKuangShanChuZhuZiJingGuo, TgColumn.BiaoZhunZhuDuiHuaKuangShanChuZhuZiAnXia);

            this.tabColumn.Location = new System.Drawing.Point(0, 0);
            this.tabColumn.Size = new System.Drawing.Size(169, 278);
            this.tabColumn.Controls.Add(this.tabPageStd);
            this.tabColumn.Controls.Add(this.tabPageSpl);
            this.tabColumn.SelectedIndexChanged += new EventHandler(tabColumn_SelectedIndexChanged);
            this.stdPage.Name = "stdPage";
            this.stdPage.Location = new System.Drawing.Point(0, 0);
            this.stdPage.Size = new System.Drawing.Size(161, 250);
            this.tabPageStd.Controls.Add(this.stdPage);
            this.treeColumn.Name = "treeColumn";
            this.treeColumn.Location = new System.Drawing.Point(0, 0);
            this.treeColumn.Size = new System.Drawing.Size(161, 190);
            this.treeColumn.AfterSelect += new TreeViewEventHandler(treeColumn_AfterSelect);
            this.labelSpl.Location = new System.Drawing.Point(2, 194);
            this.labelSpl.Size = new System.Drawing.Size(157, 16);
            this.textBoxSplLeft.Name = "textBoxSplLeft";
            this.textBoxSplLeft.Location = new System.Drawing.Point(20, 216);
            this.textBoxSplLeft.Size = new System.Drawing.Size(50, 18);
            this.textBoxSplLeft.TextChanged += new EventHandler(textBoxSpl_TextChanged);
            this.textBoxSplUp.Name = "textBoxSplUp";
            this.textBoxSplUp.Location = new System.Drawing.Point(100, 216);
            this.textBoxSplUp.Size = new System.Drawing.Size(50, 18);
            this.textBoxSplUp.TextChanged += new EventHandler(textBoxSpl_TextChanged);
            this.tabPageSpl.BackgroundImage = TgColumn.BiaoZhunZhuDuiHuaKuangZhuZuKuJieMianDiTu;
            this.tabPageSpl.Controls.Add(this.treeColumn);
            this.tabPageSpl.Controls.Add(this.labelSpl);
            this.tabPageSpl.Controls.Add(this.textBoxSplLeft);
            this.tabPageSpl.Controls.Add(this.textBoxSplUp);

            this.rbArchitecture.Text = "建筑";
            this.rbArchitecture.Name = "rbArchitecture";
            this.rbArchitecture.Location = new System.Drawing.Point(8, 282);
            this.rbArchitecture.Size = new System.Drawing.Size(60, 18);
            this.rbArchitecture.CheckedChanged += new EventHandler(rbArchitecture_CheckedChanged);
            this.rbConstruction.Text = "结构";
            this.rbConstruction.Name = "rbConstruction";
            this.rbConstruction.Location = new System.Drawing.Point(84, 282);
            this.rbConstruction.Size = new System.Drawing.Size(60, 18);
            this.cmbMat.Name = "cmbMat";
            this.cmbMat.Location = new System.Drawing.Point(8, 304);
            this.cmbMat.Size = new System.Drawing.Size(76, 20);
            this.cmbMat.Items.AddRange(new object[] { "<按类型>", "砖", "石膏板", "空心砖", "耐火砖", "金属", "混凝土" });
            this.cmbAngle.Name = "cmbAngle";
            this.cmbAngle.Location = new System.Drawing.Point(88, 304);
            this.cmbAngle.Size = new System.Drawing.Size(73, 20);
            this.cmbAngle.Items.AddRange(new object[] { "0", "30", "45", "60", "90" });
            this.cmbAngle.TextChanged += new EventHandler(cmbAngle_TextChanged);
            this.textBoxColHeight.Name = "textBoxColHeight";
            this.textBoxColHeight.Location = new System.Drawing.Point(8, 328);
            this.textBoxColHeight.Size = new System.Drawing.Size(76, 20);
            this.cmblevel.DropDownStyle = ComboBoxStyle.DropDownList;
            this.cmblevel.Name = "cmblevel";
            this.cmblevel.Location = new System.Drawing.Point(88, 328);
            this.cmblevel.Size = new System.Drawing.Size(73, 20);
            this.cmblevel.SelectedIndexChanged += new EventHandler(cmblevel_SelectedIndexChanged);
            this.checkBoxDiv.Text = "分层";
            this.checkBoxDiv.Name = "checkBoxDiv";
            this.checkBoxDiv.Location = new System.Drawing.Point(8, 350);
            this.checkBoxDiv.Size = new System.Drawing.Size(76, 18);
            int i = 0;
            foreach (TgButton btn in new TgButton[] { btnPointColumn, btnLineColumn, btnRegionColumn, btnReplaceColumn, btnPickUpColumn, btnDeleteColumn })
            {
                btn.Location = new System.Drawing.Point(4 + (i % 3) * 54, 370 + (i / 3) * 23);
                btn.Size = new System.Drawing.Size(52, 22);
                btn.Click += new EventHandler(btnColumn_Click);
                this.Controls.Add(btn);
                i++;
            }
            this.btnPointColumn.Name = "PointColumn";
            this.btnPointColumn.Text = this.btnPointColumn.Tips = "自由布设";
            this.btnLineColumn.Name = "LineColumn";
            this.btnLineColumn.Text = this.btnLineColumn.Tips = "沿线布设";
            this.btnRegionColumn.Name = "RegionColumn";
            this.btnRegionColumn.Text = this.btnRegionColumn.Tips = "轴网框选";
            this.btnReplaceColumn.Name = "ReplaceColumn";
            this.btnReplaceColumn.Text = this.btnReplaceColumn.Tips = "替换柱子";
            this.btnPickUpColumn.Name = "PickUpColumn";
            this.btnPickUpColumn.Text = this.btnPickUpColumn.Tips = "拾取柱子";
            this.btnDeleteColumn.Name = "DeleteColumn";
            this.btnDeleteColumn.Text = this.btnDeleteColumn.Tips = "删除柱子";

            this.Controls.Add(this.tabColumn);
            this.Controls.Add(this.rbArchitecture);
            this.Controls.Add(this.rbConstruction);
            this.Controls.Add(this.cmbMat);
            this.Controls.Add(this.cmbAngle);
            this.Controls.Add(this.textBoxColHeight);
            this.Controls.Add(this.cmblevel);
            this.Controls.Add(this.checkBoxDiv);
            this.FormBorderStyle = FormBorderStyle.FixedToolWindow;
            this.ShowInTaskbar = false;
            this.Text = "标准柱";
            this.FormClosed += new FormClosedEventHandler(TgColumnDlg_FormClosed);
        }

        #endregion Designer generated code

        private string m_sSplFamily = "";       //柱族库页所选族名
        private string m_sSplCategory = "";     //柱族库页所选族的类别（柱/结构柱）
        private string m_sSplType = "";         //柱族库页所选类型名

        public TgColumnDlg()
        {
            InitializeComponent();
            //软件第一次打开对话框时初始化各界面的默认值，以后沿用上次的值
            if (GlobleVar.GbvFirstInit)
            {
                GlobleVar.GbvRectWidth = "500";
                GlobleVar.GbvRectDepth = "400";
                GlobleVar.GbvRectWidthLeft = GlobleVar.GbvRectWidthRight = "250";
                GlobleVar.GbvRectDepthUp = GlobleVar.GbvRectDepthDown = "200";
                GlobleVar.GbvCircleWidth = "250";
                GlobleVar.GbvCircleDepth = "500";
                GlobleVar.GbvCircleWidthLeft = GlobleVar.GbvCircleWidthRight = GlobleVar.GbvCircleDepthUp = GlobleVar.GbvCircleDepthDown = "250";
                GlobleVar.GbvMultiSides = "6";
                GlobleVar.GbvMultiRadius = "300";
                GlobleVar.GbvMultiWidthLeft = GlobleVar.GbvMultiWidthRight = GlobleVar.GbvMultiDepthUp = GlobleVar.GbvMultiDepthDown = "300";
                GlobleVar.GbvRectRadio = GlobleVar.GbvCircleRadio = GlobleVar.GbvMultiRadio = true;
                GlobleVar.GbvSpeWidthLeft = GlobleVar.GbvSpeWidthRight = "200";
                GlobleVar.GbvSpeDepthUp = GlobleVar.GbvSpeDepthDown = "400";
                GlobleVar.GbvColAngle = "0";
                GlobleVar.GbvCurInterface = 1;
                GlobleVar.GbvArchitectureMatIndex = 1;
                GlobleVar.GbvFirstInit = false;
            }
            cmbMat.SelectedIndex = GlobleVar.GbvArchitectureMatIndex;
            cmbAngle.Text = GlobleVar.GbvColAngle;
            textBoxSplLeft.Text = GlobleVar.GbvSpeWidthLeft;
            textBoxSplUp.Text = GlobleVar.GbvSpeDepthUp;
            int iInterface = GlobleVar.GbvCurInterface;
            stdPage.IndexImg = iInterface == 4 ? 1 : iInterface;
            switchEachPagetoProcess(stdPage.IndexImg);
            if (iInterface == 4)
                tabColumn.SelectedIndex = 1;
            InitLevels();
            GlobleVar.GbvColTreeCol = treeColumn;
            GlobleVar.GbvHandler.InitTreeControl();
            //放置柱子时由引导结构监听新加的实例，处理程序跟踪当前文档
            GlobleVar.GbvUIapp.Application.DocumentChanged += GlobleVar.GbvJig.Tg_DocumentChanged;
            GlobleVar.GbvUIapp.Application.DocumentChanged += GlobleVar.GbvHandler.TgRequest_DocumentChanged;
        }

        private void TgColumnDlg_FormClosed(object sender, FormClosedEventArgs e)
        {
            GlobleVar.GbvArchitectureMatIndex = cmbMat.SelectedIndex;
            GlobleVar.GbvUIapp.Application.DocumentChanged -= GlobleVar.GbvJig.Tg_DocumentChanged;
            GlobleVar.GbvUIapp.Application.DocumentChanged -= GlobleVar.GbvHandler.TgRequest_DocumentChanged;
        }

        /// <summary>
        /// 当前楼层及其上下楼层序列（毫米），顶标高下拉框为上方各层加“自定义”（按柱高）
        /// </summary>
        private void InitLevels()
        {
            Document doc = GlobleVar.GbvDoc;
            GlobleVar.GbvCurLevel = doc.ActiveView.GenLevel;
            GlobleVar.GbvCurLevelHeight = TgUnit.CovertFromAPI(doc, GlobleVar.GbvCurLevel.Elevation);
            GlobleVar.GbvArLevelsUp = new SortedList<KeyValuePair<string, double>, KeyValuePair<Level, KeyValuePair<string, double>>>(new TgLevelAscendComparer());
            GlobleVar.GbvArLevelsDown = new SortedList<KeyValuePair<string, double>, KeyValuePair<Level, KeyValuePair<string, double>>>(new TgLevelDescendComparer());
            foreach (Element e in new FilteredElementCollector(doc).OfClass(typeof(Level)))
            {
                Level level = e as Level;
                double dHeight = TgUnit.CovertFromAPI(doc, level.Elevation);
                if (level.Id == GlobleVar.GbvCurLevel.Id)
                    continue;
                KeyValuePair<string, double> key = new KeyValuePair<string, double>(level.Name, dHeight);
                KeyValuePair<Level, KeyValuePair<string, double>> value = new KeyValuePair<Level, KeyValuePair<string, double>>(level,
                    new KeyValuePair<string, double>((dHeight - GlobleVar.GbvCurLevelHeight).ToString("f0"), dHeight));
                if (dHeight > GlobleVar.GbvCurLevelHeight)
                    GlobleVar.GbvArLevelsUp.Add(key, value);
                else
                    GlobleVar.GbvArLevelsDown.Add(key, value);
            }
            cmblevel.Items.Clear();
            foreach (KeyValuePair<string, double> key in GlobleVar.GbvArLevelsUp.Keys)
            {
                cmblevel.Items.Add(key.Key);
            }
            cmblevel.Items.Add("自定义");
            textBoxColHeight.Text = "3000.0";
            cmblevel.SelectedIndex = 0;
        }

        #region 事件响应
        private void btnColumn_Click(object sender, EventArgs e)
        {
            GlobleVar.GbvHandler.RequestCmd = ((Control)sender).Name;
            GlobleVar.GbvExEvent.Raise();
        }

        private void tabColumn_SelectedIndexChanged(object sender, EventArgs e)
        {
            GlobleVar.GbvCurInterface = tabColumn.SelectedIndex == 1 ? 4 : stdPage.IndexImg;
        }

        private void rbArchitecture_CheckedChanged(object sender, EventArgs e)
        {
            if (!GlobleVar.GbvRadioChange)
                return;
            switch (stdPage.IndexImg)
            {
                case 1: GlobleVar.GbvRectRadio = rbArchitecture.Checked; break;
                case 2: GlobleVar.GbvCircleRadio = rbArchitecture.Checked; break;
                case 3: GlobleVar.GbvMultiRadio = rbArchitecture.Checked; break;
            }
        }

        private void cmbAngle_TextChanged(object sender, EventArgs e)
        {
            double dAngle;
            if (!double.TryParse(cmbAngle.Text, out dAngle))
                return;
            GlobleVar.GbvColAngle = cmbAngle.Text;
            stdPage.TgStdTabPage_PicBoxRefresh();
        }

        private void cmblevel_SelectedIndexChanged(object sender, EventArgs e)
        {
            //选中上方楼层时柱高为到该层的高差
            if (cmblevel.SelectedIndex < GlobleVar.GbvArLevelsUp.Count)
                textBoxColHeight.Text = GlobleVar.GbvArLevelsUp.Values[cmblevel.SelectedIndex].Value.Key + ".0";
        }

        private void textBoxSpl_TextChanged(object sender, EventArgs e)
        {
            GlobleVar.GbvSpeWidthLeft = textBoxSplLeft.Text;
            GlobleVar.GbvSpeDepthUp = textBoxSplUp.Text;
        }

        private void treeColumn_AfterSelect(object sender, TreeViewEventArgs e)
        {
            TreeNode node = e.Node;
            if (node == null || node.Tag == null || (int)node.Tag == 2)
                return;
            m_sSplType = node.Text;
            if ((int)node.Tag == 4)
                node = node.Parent;
            m_sSplFamily = node.Text;
            m_sSplCategory = node.Parent.Text;
            SetSplTabLabelText();
        }
        #endregion

        #region 供请求处理与标准柱页调用
        public string sCmbAngle
        {
            get
            {
                return cmbAngle.Text;
            }
        }

        /// <summary>
        /// 切换矩形/圆形/多边形界面：页面数据与建筑/结构选项取该界面的全局值
        /// </summary>
        public void switchEachPagetoProcess(int iIndex)
        {
            GlobleVar.GbvCurInterface = iIndex;
            GlobleVar.GbvRadioChange = false;
            switch (iIndex)
            {
                case 1:
                    SetStdPageData(GlobleVar.GbvRectWidthLeft, GlobleVar.GbvRectWidthRight, GlobleVar.GbvRectDepthUp, GlobleVar.GbvRectDepthDown, GlobleVar.GbvRectWidth, GlobleVar.GbvRectDepth);
                    rbArchitecture.Checked = GlobleVar.GbvRectRadio;
                    break;
                case 2:
                    SetStdPageData(GlobleVar.GbvCircleWidthLeft, GlobleVar.GbvCircleWidthRight, GlobleVar.GbvCircleDepthUp, GlobleVar.GbvCircleDepthDown, GlobleVar.GbvCircleWidth, GlobleVar.GbvCircleDepth);
                    rbArchitecture.Checked = GlobleVar.GbvCircleRadio;
                    break;
                case 3:
                    SetStdPageData(GlobleVar.GbvMultiWidthLeft, GlobleVar.GbvMultiWidthRight, GlobleVar.GbvMultiDepthUp, GlobleVar.GbvMultiDepthDown, GlobleVar.GbvMultiSides, GlobleVar.GbvMultiRadius);
                    rbArchitecture.Checked = GlobleVar.GbvMultiRadio;
                    break;
            }
            rbConstruction.Checked = !rbArchitecture.Checked;
            GlobleVar.GbvRadioChange = true;
        }

        private void SetStdPageData(string sLeft, string sRight, string sUp, string sDown, string sWidth, string sDepth)
        {
            stdPage.stdWidthLeft = sLeft;
            stdPage.stdWidthRight = sRight;
            stdPage.stdDepthUp = sUp;
            stdPage.stdDepthDown = sDown;
            stdPage.stdWidth = sWidth;
            stdPage.stdDepth = sDepth;
        }

        /// <summary>
        /// 拾取柱子后把其尺寸（柱族库界面为族名与类型名）填入当前界面
        /// </summary>
        public void SetCurInterfaceGetData(string sWidth, string sHeight, bool bRbRectangle)
        {
            int iIndex = GlobleVar.GbvCurInterface;
            if (iIndex == 4)
            {
                m_sSplFamily = sWidth;
                m_sSplType = sHeight;
                m_sSplCategory = bRbRectangle ? "柱" : "结构柱";
                GlobleVar.GbvSetSplLabelText = true;
                tabColumn.SelectedIndex = 1;
                return;
            }
            string sHalf = "";
            switch (iIndex)
            {
                case 1:
                    GlobleVar.GbvRectWidth = TgUtility.GetStrByNumRetainHalf(Convert.ToDouble(sWidth), 1);
                    GlobleVar.GbvRectDepth = TgUtility.GetStrByNumRetainHalf(Convert.ToDouble(sHeight), 1);
                    GlobleVar.GbvRectWidthLeft = GlobleVar.GbvRectWidthRight = TgUtility.GetStrByNumRetainHalf(Convert.ToDouble(sWidth) / 2, 1);
                    GlobleVar.GbvRectDepthUp = GlobleVar.GbvRectDepthDown = TgUtility.GetStrByNumRetainHalf(Convert.ToDouble(sHeight) / 2, 1);
                    GlobleVar.GbvRectRadio = bRbRectangle;
                    break;
                case 2:
                    //圆柱传入的是直径
                    GlobleVar.GbvCircleDepth = TgUtility.GetStrByNumRetainHalf(Convert.ToDouble(sWidth), 1);
                    sHalf = TgUtility.GetStrByNumRetainHalf(Convert.ToDouble(sWidth) / 2, 1);
                    GlobleVar.GbvCircleWidth = GlobleVar.GbvCircleWidthLeft = GlobleVar.GbvCircleWidthRight = GlobleVar.GbvCircleDepthUp = GlobleVar.GbvCircleDepthDown = sHalf;
                    GlobleVar.GbvCircleRadio = bRbRectangle;
                    break;
                case 3:
                    GlobleVar.GbvMultiSides = sWidth;
                    sHalf = TgUtility.GetStrByNumRetainHalf(Convert.ToDouble(sHeight), 1);
                    GlobleVar.GbvMultiRadius = GlobleVar.GbvMultiWidthLeft = GlobleVar.GbvMultiWidthRight = GlobleVar.GbvMultiDepthUp = GlobleVar.GbvMultiDepthDown = sHalf;
                    GlobleVar.GbvMultiRadio = bRbRectangle;
                    break;
            }
            stdPage.IndexImg = iIndex;
            tabColumn.SelectedIndex = 0;
            switchEachPagetoProcess(iIndex);
            stdPage.TgStdTabPage_Refresh();
        }

        public void SetSplTabLabelText()
        {
            labelSpl.Text = m_sSplFamily == m_sSplType ? m_sSplFamily : m_sSplFamily + ": " + m_sSplType;
        }

        public string GetSplPageFamilyText()
        {
            return m_sSplFamily;
        }

        public string GetSplPageFamilycategoryName()
        {
            return m_sSplCategory;
        }

        public string GetcmbMatText()
        {
            return cmbMat.Text;
        }

        public string GetColHeightText()
        {
            return textBoxColHeight.Text;
        }

        public bool GetcheckBoxDivChecked()
        {
            return checkBoxDiv.Checked;
        }

        public int GetcmblevelSelectedIndex()
        {
            return cmblevel.SelectedIndex;
        }

        public int GetcmblevelItemsCount()
        {
            return cmblevel.Items.Count;
        }
        #endregion
    }
}
