/*
 * Modeless settings form for generating walls from grids or model lines. Callers read the choices
 * through its properties and ask it for the wall type that matches the outer or inner width. The
 * static fields hold the last settings for as long as the assembly stays loaded, so each new form
 * starts with them. The constructor copies them into the controls, and Settings_Changed copies
 * every control back whenever a watched control changes. OverCmd turns true once the form closes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Autodesk.Revit.DB;
using ValdeFen;

namespace SelmeZo
{
    /// <summary>
    /// 轴网生墙窗体 (非模态)：轴网或模型线生墙、外墙与内墙宽、墙高与底高 (显示单位)、合并墙体、删除拾取的线。
    /// 设置在本次 Revit 会话中保留，下次打开时沿用
    /// </summary>
    public class GridToWallForm : Form
    {
        private static bool s_bGridToWall = true, s_bMerge = false, s_bDelete = false;
        private static string s_sOuter = "240", s_sInner = "200", s_sHeight = "3000", s_sBottom = "0";

        public Document CurrentDocument { get; set; }
        public bool GirdToWall { get { return radioGrid.Checked; } }
        public bool IsMergeWall { get { return checkMerge.Checked; } }
        public bool DeleteGrid { get { return checkDelete.Checked; } }
        //用户已关闭窗体
        public bool OverCmd { get; private set; }
        public double OuterWidth { get { return Convert.ToDouble(textOuter.Text); } }
        public double InnerWidth { get { return Convert.ToDouble(textInner.Text); } }
        public double WallHeight { get { return Convert.ToDouble(textHeight.Text); } }
        public double WallBottomHeight { get { return Convert.ToDouble(textBottom.Text); } }

        public GridToWallForm()
        {
            InitializeComponent();
            radioGrid.Checked = s_bGridToWall;
            radioLine.Checked = !s_bGridToWall;
            checkMerge.Checked = s_bMerge;
            checkDelete.Checked = s_bDelete;
            textOuter.Text = s_sOuter;
            textInner.Text = s_sInner;
            textHeight.Text = s_sHeight;
            textBottom.Text = s_sBottom;
            this.FormClosed += (s, e) => OverCmd = true;
            // Set last so the change events fired while loading are ignored; otherwise the first
            // assignment above would copy the still-empty text boxes into the static fields and
            // lose the saved widths.
            m_bLoaded = true;
        }

        //外墙或内墙的墙类型：取宽度相同的基本墙，没有则复制一个基本墙类型并设为该宽度
        public WallType GetWallType(bool outer)
        {
            // The display width is converted to API units before comparing with WallType.Width
            // within a 1e-6 tolerance.
            double dWidth = outer ? OuterWidth : InnerWidth;
            double dApiWidth = TgUnit.CovertToAPI(dWidth, CurrentDocument);
            List<WallType> types = new FilteredElementCollector(CurrentDocument).OfClass(typeof(WallType)).Cast<WallType>().Where(t => t.Kind == WallKind.Basic).ToList();
            WallType wallType = types.FirstOrDefault(t => Math.Abs(t.Width - dApiWidth) < 1e-6);
            // Returns the matching type, or null when the document has no basic wall type to copy.
            if (wallType != null || types.Count == 0)
            {
                return wallType;
            }
            Transaction trans = new Transaction(CurrentDocument, "创建墙类型");
            trans.Start();
            // The first basic type is the template; with a width of 240 the new type is named 常规 -
            // 240mm.
            wallType = types[0].Duplicate("常规 - " + dWidth + "mm") as WallType;
            CompoundStructure cs = wallType.GetCompoundStructure();
            CompoundStructureLayer layer = new CompoundStructureLayer();
            layer.Function = MaterialFunctionAssignment.Structure;
            layer.Width = dApiWidth;
            // The copied structure is replaced by a single structural layer of the requested
            // width, so the type's width equals dApiWidth.
            cs.SetLayers(new List<CompoundStructureLayer> { layer });
            wallType.SetCompoundStructure(cs);
            trans.Commit();
            return wallType;
        }

        //记下设置
        private void Settings_Changed(object sender, EventArgs e)
        {
            if (!m_bLoaded)
            {
                return;
            }
            // radioLine is not watched, but checking it unchecks radioGrid, whose CheckedChanged
            // then records the change.
            s_bGridToWall = radioGrid.Checked;
            s_bMerge = checkMerge.Checked;
            s_bDelete = checkDelete.Checked;
            s_sOuter = textOuter.Text;
            s_sInner = textInner.Text;
            s_sHeight = textHeight.Text;
            s_sBottom = textBottom.Text;
        }

        /// <summary>
        /// The four labelled boxes sit in a two-by-two grid where i % 2 picks the column and i / 2
        /// the row; for example, the bottom-height box (i = 3) lands at 242, 70.
        /// </summary>
        private void InitializeComponent()
        {
            this.radioGrid = new RadioButton();
            this.radioLine = new RadioButton();
            this.textOuter = new TgTextBoxNumOverZero();
            this.textInner = new TgTextBoxNumOverZero();
            this.textHeight = new TgTextBoxNumOverZero();
            this.textBottom = new TgTextBoxNum();
            this.checkMerge = new CheckBox();
            this.checkDelete = new CheckBox();
            this.radioGrid.Location = new System.Drawing.Point(12, 10);
            this.radioGrid.Size = new System.Drawing.Size(100, 20);
            this.radioGrid.Text = "轴网生墙";
            this.radioLine.Location = new System.Drawing.Point(120, 10);
            this.radioLine.Size = new System.Drawing.Size(100, 20);
            this.radioLine.Text = "模型线生墙";
            string[] labels = { "外墙宽", "内墙宽", "墙高", "底高" };
            TextBox[] boxes = { this.textOuter, this.textInner, this.textHeight, this.textBottom };
            for (int i = 0; i < 4; i++)
            {
                Label label = new Label { Text = labels[i], Location = new System.Drawing.Point(12 + i % 2 * 166, 42 + i / 2 * 30), Size = new System.Drawing.Size(60, 20) };
                boxes[i].Location = new System.Drawing.Point(76 + i % 2 * 166, 40 + i / 2 * 30);
                boxes[i].Size = new System.Drawing.Size(90, 20);
                boxes[i].TextChanged += new EventHandler(this.Settings_Changed);
                this.Controls.Add(label);
                this.Controls.Add(boxes[i]);
            }
            this.checkMerge.Location = new System.Drawing.Point(12, 104);
            this.checkMerge.Size = new System.Drawing.Size(100, 20);
            this.checkMerge.Text = "合并墙体";
            this.checkDelete.Location = new System.Drawing.Point(120, 104);
            this.checkDelete.Size = new System.Drawing.Size(120, 20);
            this.checkDelete.Text = "删除模型线";
            this.radioGrid.CheckedChanged += new EventHandler(this.Settings_Changed);
            this.checkMerge.CheckedChanged += new EventHandler(this.Settings_Changed);
            this.checkDelete.CheckedChanged += new EventHandler(this.Settings_Changed);
            this.Controls.Add(this.radioGrid);
            this.Controls.Add(this.radioLine);
            this.Controls.Add(this.checkMerge);
            this.Controls.Add(this.checkDelete);
            this.FormBorderStyle = FormBorderStyle.FixedToolWindow;
            this.Name = "GridToWallForm";
            this.Text = "轴网生墙";
        }

        /// <summary>
        /// False until the constructor has loaded the saved settings.
        /// </summary>
        private bool m_bLoaded;
        private RadioButton radioGrid;
        private RadioButton radioLine;
        private TextBox textOuter;
        private TextBox textInner;
        private TextBox textHeight;
        private TextBox textBottom;
        private CheckBox checkMerge;
        private CheckBox checkDelete;
    }
}
