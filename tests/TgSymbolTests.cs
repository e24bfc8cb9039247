/*
 * Exercises the TgSymbol drawing commands end to end. Each test builds a new project with the Tg
 * text styles, then creates a command's dialog, fills its controls and closes it. It queues the
 * picks the command will request, runs the command, and checks the resulting text notes, curves,
 * groups and dimensions by position in millimetres. Queued picks and selections are consumed in
 * the order they were queued.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using Autodesk.Revit;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using TgSymbol;
using ValdeFen;
using Xunit;

namespace Tg.Tests
{
    /// <summary>TgSymbol 符号: 图名、索引符号、做法标注、合并标注</summary>
    public class TgSymbolTests
    {
        /// <summary>
        /// Converts millimetres to feet: multiplying a millimetre value by it gives Revit's
        /// internal length, and Near uses it as a 1 mm tolerance.
        /// </summary>
        const double Mm = 1 / 304.8;

        // 新项目, 带 Tg 文字样式 (对话框列出它们)
        static Document Project(out UIApplication app)
        {
            // The Tg text types are created in a transaction that is committed before returning,
            // so dialogs built afterwards can list them.
            app = TgRevit.NewProject();
            Document doc = app.ActiveUIDocument.Document;
            Transaction t = new Transaction(doc, "样式");
            t.Start();
            TgUtility.CreateTgTextType(doc);
            t.Commit();
            return doc;
        }

        // 用户在对话框上填的值
        static void Fill(Form dlg, string control, object value)
        {
            // Dispatches on control type. CheckBox and RadioButton take a bool, ComboBox takes an
            // int as SelectedIndex, and TextBox takes a string[] as Lines. Anything else,
            // including a ComboBox given a string such as "1:100", gets its Text set, and a value
            // of the wrong type throws InvalidCastException.
            Control c = TgTestEnv.Field<Control>(dlg, control);
            if (c is CheckBox chk) { chk.Checked = (bool)value; }
            else if (c is RadioButton rdo) { rdo.Checked = (bool)value; }
            else if (c is ComboBox cmb && value is int i) { cmb.SelectedIndex = i; }
            else if (c is TextBox txt && value is string[] lines) { txt.Lines = lines; }
            else { c.Text = (string)value; }
        }

        /// <summary>
        /// Passes when p lies within 1 mm of (xMm, yMm, 0); the failure message prints p converted
        /// back to millimetres.
        /// </summary>
        static void Near(double xMm, double yMm, XYZ p) =>
            Assert.True(p.DistanceTo(new XYZ(xMm * Mm, yMm * Mm, 0)) < 1 * Mm, "(" + xMm + "," + yMm + ") != " + p * 304.8);

        // 命令结束后其拖拽 (TgCurveJig) 即成垃圾: 先让它的终结器交还窗口过程, 下一个命令的拖拽才不会接到已回收的过程上
        static Result Run(IExternalCommand cmd, UIApplication app)
        {
            Result r = TgRevit.Run(cmd, app);
            GC.Collect();
            GC.WaitForPendingFinalizers();
            return r;
        }

        /// <summary>
        /// Returns the only element of type T matching pred; Single throws if there are none or
        /// several.
        /// </summary>
        static T One<T>(Document doc, Func<T, bool> pred) where T : Element => TgRevit.All<T>(doc).Single(pred);

        /// <summary>
        /// Fills the drawing-name dialog (name, scale 1:100, and the two check boxes) and closes
        /// it. It then queues the insertion point (1000, 2000) mm and runs DrawDrawingName, which
        /// must succeed.
        /// </summary>
        static Document DrawTitle(bool bGB, bool bNoScale)
        {
            Document doc = Project(out UIApplication app);
            DrawingNameDlg dlg = new DrawingNameDlg(app);
            Fill(dlg, "cmbName", "一层平面图");
            Fill(dlg, "cmbScale", "1:100");
            Fill(dlg, "chkGB", bGB);
            Fill(dlg, "chkNoScale", bNoScale);
            dlg.Close();
            TgRevit.Pick(1000, 2000);
            Assert.Equal(Result.Succeeded, Run(new DrawDrawingName(), app));
            return doc;
        }

        [Fact]
        public void DrawingTitle()
        {
            Document doc = DrawTitle(true, false);
            // 图名 5mm 字, 宽 0.7: 10 个 GBK 字节 × 350 / 1.7 + 一个字高 350
            double len = 10 * 350 / 1.7;
            TextNote name = One<TextNote>(doc, n => n.Text == "一层平面图");
            Assert.Equal("Tg文字 5mm", name.TextNoteType.Name);
            Near(1000, 2000 + 365.76, name.Coord);
            TextNote scale = One<TextNote>(doc, n => n.Text == "1:100");
            Assert.Equal("Tg文字 3mm", scale.TextNoteType.Name);
            // The scale note starts one character height (350) past the name, at 1000 + 2058.82 +
            // 350 = 3408.82 mm, which is also where the single underline ends.
            Near(1000 + len + 350, 2000 + 365.76 + 100, scale.Coord);
            ModelCurve line = TgRevit.All<ModelCurve>(doc).Single();
            Assert.Equal("宽线", line.LineStyle.Name);
            Near(1000, 2000 - 60.96, line.GeometryCurve.GetEndPoint(0));
            Near(1000 + len + 350, 2000 - 60.96, line.GeometryCurve.GetEndPoint(1));
        }

        [Fact]
        public void DrawingTitleStyles()
        {
            // 非国标: 宽线 + 细线, 都伸到比例之下 (比例 5 字节 × 210 / 1.7)
            Document doc = DrawTitle(false, false);
            // Worked out: 10 × 350 / 1.7 ≈ 2058.82 and 5 × 210 / 1.7 ≈ 617.65; adding 350 gives ≈
            // 3026.47, so both lines end at x ≈ 4026.47 mm.
            double len = 10 * 350 / 1.7 + 5 * 210 / 1.7 + 350;
            // Sorting by the start point's Y puts the upper line first, so the style order check
            // pairs the first style with the higher line.
            ModelCurve[] lines = TgRevit.All<ModelCurve>(doc).OrderByDescending(c => c.GeometryCurve.GetEndPoint(0).Y).ToArray();
            Assert.Equal(new[] { "宽线", "细线" }, lines.Select(c => c.LineStyle.Name));
            Near(1000 + len, 2000 - 60.96, lines[0].GeometryCurve.GetEndPoint(1));
            Near(1000 + len, 2000 - 121.92, lines[1].GeometryCurve.GetEndPoint(1));
            // 无比例
            doc = DrawTitle(true, true);
            // With the no-scale box checked, only the name text is created.
            Assert.Equal(new[] { "一层平面图" }, TgRevit.All<TextNote>(doc).Select(n => n.Text));
        }

        /// <summary>
        /// The global dialog data receives the active UI document before the dialog is constructed.
        /// RecordDlgData is called before Close, so the values are recorded from the filled
        /// controls.
        /// </summary>
        static UIApplication IndexSymbol(Action<IndexSymbolDlg> fill)
        {
            Project(out UIApplication app);
            GLOBAL_INDEXSYMBOL.m_DlgData = new IndexSymbolData { m_UiDoc = app.ActiveUIDocument };
            IndexSymbolDlg dlg = new IndexSymbolDlg();
            fill(dlg);
            dlg.RecordDlgData();
            dlg.Close();
            return app;
        }

        [Fact]
        public void IndexSymbolDissect()
        {
            UIApplication app = IndexSymbol(dlg =>
            {
                Fill(dlg, "txtTextTop", "详图");
                Fill(dlg, "txtTextBottom", "A");
                Fill(dlg, "txtIndexTop", "3");
                Fill(dlg, "txtIndexBottom", "5");
                Fill(dlg, "rdoDissect", true);
            });
            Document doc = app.ActiveUIDocument.Document;
            // Picks in order: leader start (0,0), elbow (2000,2000), text point (5000,2100), and
            // the section-view direction (1000,-500).
            TgRevit.Pick(0, 0);
            TgRevit.Pick(2000, 2000);
            TgRevit.Pick(5000, 2100);
            TgRevit.Pick(1000, -500);
            Assert.Equal(Result.Succeeded, Run(new DrawIndexSymbol(), app));

            // 引线: 文字点投到转折点的水平线上, 过圆 (直径 1000) 之后
            TextNote leader = One<TextNote>(doc, n => n.Text == ".");
            Assert.Equal("Tg引线无", leader.TextNoteType.Name);
            // The text point's Y of 2100 is dropped onto the elbow's horizontal at 2000. The
            // circle of radius 500 is centred at 5000 + 500 = 5500, and the leader text sits past
            // it at 6000.
            Near(6000, 2000, leader.Coord);
            Near(0, 0, TgTestEnv.Field<XYZ>(leader, "m_leaderEnd"));
            Near(2000, 2000, TgTestEnv.Field<XYZ>(leader, "m_leaderElbow"));
            DetailCurve circle = One<DetailCurve>(doc, c => c.GeometryCurve is Arc);
            Arc arc = (Arc)circle.GeometryCurve;
            Near(5500, 2000, arc.Center);
            Assert.Equal(500 * Mm, arc.Radius, 9);
            Assert.Equal("Tg符号线", circle.LineStyle.Name);
            // 索引号在圆内上下
            Near(5500, 2000 + 457.2, One<TextNote>(doc, n => n.Text == "3").Coord);
            Near(5500, 2000 - 6.096, One<TextNote>(doc, n => n.Text == "5").Coord);
            Group g = TgRevit.All<Group>(doc).Single();
            Assert.Equal("引出标注", g.Name);
            // Six members, with the top text among them; the cut line checked below is kept out of
            // the group.
            Assert.Equal(6, g.GetMemberIds().Count);
            Assert.Contains(One<TextNote>(doc, n => n.Text == "详图").Id, g.GetMemberIds());
            // 剖切线: 沿引线 6mm×100, 偏离光标一侧 1mm×100, 不入组
            DetailCurve cut = One<DetailCurve>(doc, c => c.LineStyle?.Name == "Tg剖切线");
            // The leader runs at 45°, so 600 mm along it is (e, e) with e ≈ 424.26, and the 100 mm
            // offset is (±d, ∓d) with d ≈ 70.71. Here the offset goes to the upper left, away from
            // the direction pick (1000,-500), giving ends (-70.71, 70.71) and (353.55, 494.97).
            double d = 100 / Math.Sqrt(2), e = 600 / Math.Sqrt(2);
            Near(-d, d, cut.GeometryCurve.GetEndPoint(0));
            Near(e - d, e + d, cut.GeometryCurve.GetEndPoint(1));
            Assert.DoesNotContain(cut.Id, g.GetMemberIds());
        }

        [Fact]
        public void IndexSymbolDissect_DirectionCancelled_CutLineOffsetToRight()
        {
            // Only three picks are queued, so the request for the view direction finds the queue
            // empty and is cancelled; the command must still succeed.
            UIApplication app = IndexSymbol(dlg => { Fill(dlg, "txtTextTop", "详图"); Fill(dlg, "rdoDissect", true); });
            Document doc = app.ActiveUIDocument.Document;
            TgRevit.Pick(0, 0);
            TgRevit.Pick(2000, 2000);
            TgRevit.Pick(5000, 2100);
            Assert.Equal(Result.Succeeded, Run(new DrawIndexSymbol(), app));
            // 剖视方向没点 (取消): 剖切线仍沿引线 6mm×100, 偏在引线右侧 1mm×100
            DetailCurve cut = One<DetailCurve>(doc, c => c.LineStyle?.Name == "Tg剖切线");
            double d = 100 / Math.Sqrt(2), e = 600 / Math.Sqrt(2);
            // The offset flips to (d, -d), which is the right-hand side when walking from (0,0)
            // toward the elbow.
            Near(d, -d, cut.GeometryCurve.GetEndPoint(0));
            Near(e + d, e - d, cut.GeometryCurve.GetEndPoint(1));
        }

        [Fact]
        public void IndexSymbolFixedAngleLeft()
        {
            // 固定 45°: 转折点在右上, 引线取 225° 方向; 文字点在左, 圆向左, 自动对齐即齐转折点而右对齐
            UIApplication app = IndexSymbol(dlg =>
            {
                Fill(dlg, "txtTextTop", "详图");
                Fill(dlg, "chkFixAngle", true);
                Fill(dlg, "txtFixAngle", "45");
                Fill(dlg, "txtIndexBottom", "");
                Fill(dlg, "cmbAlign", 3);
            });
            Document doc = app.ActiveUIDocument.Document;
            TgRevit.Pick(0, 0);
            // At a fixed 45°, the elbow is the projection of (2000,1000) onto the 45° line through
            // (0,0): (3000/2, 3000/2) = (1500,1500). The text point (-1000,1700) lies to the left,
            // so the circle of radius 500 is centred at -1000 - 500 = -1500, at the elbow's
            // height.
            TgRevit.Pick(2000, 1000);
            TgRevit.Pick(-1000, 1700);
            Assert.Equal(Result.Succeeded, Run(new DrawIndexSymbol(), app));
            Near(1500, 1500, TgTestEnv.Field<XYZ>(One<TextNote>(doc, n => n.Text == "."), "m_leaderElbow"));
            Near(-1500, 1500, ((Arc)One<DetailCurve>(doc, c => c.GeometryCurve is Arc).GeometryCurve).Center);
            TextNote top = One<TextNote>(doc, n => n.Text == "详图");
            // The top text is anchored at the elbow's X and right-aligned, so it ends at the
            // elbow.
            Near(1500, 1500 + 457.2, top.Coord);
            Assert.Equal(TextAlignFlags.TEF_ALIGN_RIGHT, TgTestEnv.Field<TextAlignFlags>(top, "m_align"));
            // 无图号: 编号在圆心上半个半径
            Near(-1500, 1750, One<TextNote>(doc, n => n.Text == "1").Coord);
        }

        /// <summary>
        /// Fills the note with four lines, one of them empty, and sets the rdoOnPort choice. It
        /// then picks the start (0,0), the elbow (1000,3000) and an end point whose X sets both the
        /// text side and the row length.
        /// </summary>
        static Document Composing(bool bOnPort, double xDir)
        {
            Document doc = Project(out UIApplication app);
            GLOBAL_COMPOSING.m_DlgData.m_UiDoc = app.ActiveUIDocument;
            ComposingDlg dlg = new ComposingDlg();
            Fill(dlg, "txtMainText", new[] { "20厚水泥砂浆", "", "素水泥浆一道", "钢筋混凝土楼板" });
            Fill(dlg, "rdoOnPort", bOnPort);
            dlg.RecordDlgData();
            dlg.Close();
            TgRevit.Pick(0, 0);
            TgRevit.Pick(1000, 3000);
            TgRevit.Pick(xDir, 3000);
            Assert.Equal(Result.Succeeded, Run(new DrawComposing(), app));
            return doc;
        }

        [Fact]
        public void ConstructionNote()
        {
            Document doc = Composing(false, 4000);
            // 行距 3mm × 1.8 × 100; 向上排, 第一条在最上
            string[] texts = { "钢筋混凝土楼板", "素水泥浆一道", "20厚水泥砂浆" };
            for (int i = 0; i < 3; i++)
            {
                double y = 3000 + 540 * i;
                // Each row has its own detail curve, running from the elbow's X of 1000 to the end
                // X of 4000 at that row's height.
                DetailCurve line = One<DetailCurve>(doc, c => c.GeometryCurve.GetEndPoint(1).DistanceTo(new XYZ(4000 * Mm, y * Mm, 0)) < Mm);
                Near(1000, y, line.GeometryCurve.GetEndPoint(0));
                TextNote note = One<TextNote>(doc, n => n.Text == texts[i]);
                Near(4000, y, note.Coord);
                Assert.Equal(TextAlignFlags.TEF_ALIGN_RIGHT | TextAlignFlags.TEF_ALIGN_BOTTOM, TgTestEnv.Field<TextAlignFlags>(note, "m_align"));
            }
            // Exactly one curve starts at the leader start (0,0), and the vertical spine runs from
            // (1000,3000) up to the top row at 4080.
            One<DetailCurve>(doc, c => c.GeometryCurve.GetEndPoint(0).IsAlmostEqualTo(XYZ.Zero));
            DetailCurve spine = One<DetailCurve>(doc, c => c.GeometryCurve.GetEndPoint(1).DistanceTo(new XYZ(1000 * Mm, 4080 * Mm, 0)) < Mm);
            Near(1000, 3000, spine.GeometryCurve.GetEndPoint(0));
            Group g = TgRevit.All<Group>(doc).Single();
            Assert.Equal("引出标注", g.Name);
            // Eight members: five detail curves (leader, spine and three rows) and three text
            // notes.
            Assert.Equal(8, g.GetMemberIds().Count);
            Assert.All(TgRevit.All<DetailCurve>(doc), c => Assert.Equal("Tg符号线", c.LineStyle.Name));
        }

        [Fact]
        public void ConstructionNoteLeftOnPort()
        {
            // 向左拖: 线伸向 -X, 文字在端部右对齐居中
            Document doc = Composing(true, -2000);
            // Dragged to X -2000, the text anchors at the row's far end and is middle-aligned
            // vertically instead of bottom-aligned.
            TextNote note = One<TextNote>(doc, n => n.Text == "钢筋混凝土楼板");
            Near(-2000, 3000, note.Coord);
            Assert.Equal(TextAlignFlags.TEF_ALIGN_RIGHT | TextAlignFlags.TEF_ALIGN_MIDDLE, TgTestEnv.Field<TextAlignFlags>(note, "m_align"));
        }

        [Fact]
        public void MergeDimensions()
        {
            UIApplication app = TgRevit.NewProject();
            Document doc = app.ActiveUIDocument.Document;
            Autodesk.Revit.DB.View v = doc.ActiveView;
            Transaction t = new Transaction(doc, "标注");
            t.Start();
            // Builds detail curves from millimetre coordinates: three verticals at X 0, 3000 and
            // 6000, and two horizontals at Y 0 and 5000.
            Func<double, double, double, double, DetailCurve> line = (x0, y0, x1, y1) =>
                doc.Create.NewDetailCurve(v, Line.CreateBound(new XYZ(x0 * Mm, y0 * Mm, 0), new XYZ(x1 * Mm, y1 * Mm, 0)));
            DetailCurve[] vert = { line(0, 0, 0, 5000), line(3000, 0, 3000, 5000), line(6000, 0, 6000, 5000) };
            DetailCurve[] hor = { line(0, 0, 6000, 0), line(0, 5000, 6000, 5000) };
            Func<Line, DetailCurve[], Dimension> dim = (l, refs) =>
            {
                ReferenceArray ra = new ReferenceArray();
                foreach (DetailCurve c in refs) { ra.Append(new Reference(c)); }
                return doc.Create.NewDimension(v, l, ra);
            };
            // d1 runs along +X at Y -1000, d2 along -X at Y -800, and d3 along Y at X -1000. d1
            // and d2 are parallel despite their opposite directions, while d3 is perpendicular to
            // both.
            Line along = Line.CreateBound(new XYZ(0, -1000 * Mm, 0), new XYZ(1, -1000 * Mm, 0));
            Dimension d1 = dim(along, new[] { vert[0], vert[1] });
            Dimension d2 = dim(Line.CreateBound(new XYZ(1, -800 * Mm, 0), new XYZ(0, -800 * Mm, 0)), new[] { vert[1], vert[2] });
            Dimension d3 = dim(Line.CreateBound(new XYZ(-1000 * Mm, 0, 0), new XYZ(-1000 * Mm, 1, 0)), hor);
            t.Commit();
            // Read before the merge deletes d1, so the merged dimension can be checked for keeping
            // the first selection's type.
            ElementId type1 = d1.DimensionType.Id;

            // 不平行的拒绝, 原样留下
            RevitStandIn.QueueElement(d1.Id);
            RevitStandIn.QueueElement(d3.Id);
            Assert.Equal(Result.Failed, Run(new DimCombin(), app));
            Assert.Equal(3, TgRevit.All<Dimension>(doc).Count);

            RevitStandIn.QueueElement(d1.Id);
            RevitStandIn.QueueElement(d2.Id);
            Assert.Equal(Result.Succeeded, Run(new DimCombin(), app));
            // The merged dimension replaces d1 and d2, references the three verticals in X order,
            // and lies on d1's line at Y -1000.
            Dimension m = TgRevit.All<Dimension>(doc).Single(d => d.Id != d3.Id);
            Assert.Null(doc.GetElement(d1.Id));
            Assert.Null(doc.GetElement(d2.Id));
            Assert.Equal(vert.Select(c => c.Id), m.References.Cast<Reference>().Select(r => r.ElementId));
            Near(0, -1000, ((Line)m.Curve).Origin);
            Assert.Equal(type1, m.DimensionType.Id);
        }
    }
}
