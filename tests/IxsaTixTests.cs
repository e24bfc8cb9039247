using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows.Forms;
using Autodesk.Revit;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using IxsaTix;
using IxsaTixOperation;
using Xunit;

namespace Tg.Tests
{
    /// <summary>IxsaTix 轴网: 绘制直线/弧线轴网, 多轴标注, 删除轴线, 轴号重排</summary>
    public class IxsaTixTests
    {
        /// <summary>
        /// Native helper that sends one key by Windows virtual-key code; the reorder test types
        /// with it, where 0x31 and 0x32 are the digit keys 1 and 2 and 0x0D is Enter.
        /// </summary>
        [DllImport("tgwin32")] static extern int TgFireKey(int vk);

        // 族文件夹在 ValdeFen.dll 旁 (如安装目录 out/2019/family); 测试输出里没有时照安装目录补上
        public IxsaTixTests()
        {
            // The target is the family folder beside the assembly that holds ValdeFen.TgJig; the
            // source is the 2019 family folder under TgTestEnv.OutDir.
            string dir = System.IO.Path.Combine(System.IO.Path.GetDirectoryName(typeof(ValdeFen.TgJig).Assembly.Location), "family");
            string src = System.IO.Path.Combine(TgTestEnv.OutDir, "2019", "family");
            foreach (string f in System.IO.Directory.GetFiles(src, "*", System.IO.SearchOption.AllDirectories).Where(f => !f.Contains("TgTemporaryJig")))
            {
                // f without the src prefix keeps its leading separator and subfolders, so it can
                // be appended to dir. Existing files are never overwritten, and because xUnit
                // builds a new instance for each test, later runs copy only what is missing.
                string to = dir + f.Substring(src.Length);
                System.IO.Directory.CreateDirectory(System.IO.Path.GetDirectoryName(to));
                if (!System.IO.File.Exists(to)) { System.IO.File.Copy(f, to); }
            }
        }

        // 绘制轴网: 对话框出现后像用户那样填写 (fill), 按确定
        static Result Draw(UIApplication uiapp, Action<AxisForm> fill)
        {
            // A System.Windows.Forms.Timer ticks on its creating thread, and only while that
            // thread pumps messages, as a modal dialog does. Each tick 100 ms apart looks for a
            // visible AxisForm and returns until one exists.
            System.Windows.Forms.Timer t = new System.Windows.Forms.Timer { Interval = 100 };
            t.Tick += (s, e) =>
            {
                AxisForm f = Application.OpenForms.OfType<AxisForm>().FirstOrDefault(x => x.Visible);
                if (f == null) { return; }
                // The timer is stopped before filling, so a tick raised while fill or the OK click
                // is still running cannot fill the form a second time.
                t.Stop();
                fill(f);
                TgTestEnv.Field<Button>(f, "m_BtnOK").PerformClick();
            };
            t.Start();
            // The finally block stops and disposes the timer even when no AxisForm appeared, so no
            // leftover timer can fill a later dialog.
            try { return TgRevit.Run(new DrawAxis(), uiapp); }
            finally { t.Stop(); t.Dispose(); }
        }

        /// <summary>
        /// Setting Text raises the box's TextChanged handlers at once. Tab checks one button of the
        /// m_RadioTab array: here 0 is the rectangular page, 1 the arc page and 3 labelling.
        /// </summary>
        static void Set(AxisForm f, string field, string text) => TgTestEnv.Field<TextBox>(f, field).Text = text;
        static void Tab(AxisForm f, int i) => TgTestEnv.Field<RadioButton[]>(f, "m_RadioTab")[i].Checked = true;
        /// <summary>
        /// Each queued element answers the command's next element pick.
        /// </summary>
        static void Pick(Element e) => RevitStandIn.QueueElement(e.Id);
        /// <summary>
        /// Feet to millimetres rounded to 0.1, so exact values such as 4600.0 can be compared with
        /// Assert.Equal.
        /// </summary>
        static double Mm(double ft) => Math.Round(ft * 304.8, 1);

        static List<Grid> Lines(Document doc) => TgRevit.All<Grid>(doc).Where(g => g.Curve is Line).ToList();
        /// <summary>
        /// A grid counts as vertical when its direction has no X part, whichever way it was drawn,
        /// so the reversed grid added in AxisReorder_TypedStartLabel is included; the lists are
        /// ordered by the start point's X, or by Y for horizontals.
        /// </summary>
        static List<Grid> Vertical(Document doc) => Lines(doc).Where(g => Math.Abs((g.Curve as Line).Direction.X) < 1e-9).OrderBy(g => g.Curve.GetEndPoint(0).X).ToList();
        static List<Grid> Horizontal(Document doc) => Lines(doc).Where(g => Math.Abs((g.Curve as Line).Direction.Y) < 1e-9).OrderBy(g => g.Curve.GetEndPoint(0).Y).ToList();

        // 上开 3*3600, 左进 2*4500, 插入点 (1000, 2000)
        static UIApplication DrawRect()
        {
            UIApplication uiapp = TgRevit.NewProject();
            TgRevit.Pick(1000, 2000);
            Assert.Equal(Result.Succeeded, Draw(uiapp, f =>
            {
                Tab(f, 0);
                // From the insertion point (1000, 2000), three 3600 bays put verticals at X 1000,
                // 4600, 8200 and 11800, and two 4500 depths put horizontals at Y 2000, 6500 and
                // 11000.
                Set(f, "m_EditTop", "3*3600"); Set(f, "m_EditBottom", ""); Set(f, "m_EditLeft", "2*4500"); Set(f, "m_EditRight", ""); Set(f, "m_EditRectAngle", "90");
            }));
            return uiapp;
        }

        [Fact]
        public void DrawRect_GridsAtSpacings()
        {
            Document doc = DrawRect().ActiveUIDocument.Document;
            List<Grid> v = Vertical(doc), h = Horizontal(doc);
            Assert.Equal(new[] { 1000.0, 4600, 8200, 11800 }, v.Select(g => Mm(g.Curve.GetEndPoint(0).X)));
            Assert.Equal(new[] { 2000.0, 6500, 11000 }, h.Select(g => Mm(g.Curve.GetEndPoint(0).Y)));
            // 外伸 5000: 竖线 -3000..16000, 横线 -4000..16800
            Assert.All(v, g => Assert.Equal(new[] { -3000.0, 16000 }, new[] { 0, 1 }.Select(i => Mm(g.Curve.GetEndPoint(i).Y)).OrderBy(y => y)));
            Assert.All(h, g => Assert.Equal(new[] { -4000.0, 16800 }, new[] { 0, 1 }.Select(i => Mm(g.Curve.GetEndPoint(i).X)).OrderBy(x => x)));
            Assert.All(v.Concat(h), g => Assert.Equal("Tg直线隐藏轴号", g.GridType.Name));
            // 预览用的临时族与构件已删除
            Assert.DoesNotContain(TgRevit.All<Family>(doc), x => x.Name.Contains("TgTemporaryJig"));
            Assert.Empty(TgRevit.All<FamilyInstance>(doc));
        }

        /// <summary>
        /// Three 30 degree steps from 0 give four radial angles: 0 to 90 anticlockwise and -90 to 0
        /// clockwise.
        /// </summary>
        [Theory]
        [InlineData(false, new[] { 0.0, 30, 60, 90 })]
        [InlineData(true, new[] { -90.0, -60, -30, 0 })]
        public void DrawArc_RadialGridsAndArcRings(bool bClockwise, double[] dAngles)
        {
            UIApplication uiapp = TgRevit.NewProject();
            TgRevit.Pick(0, 0);
            Assert.Equal(Result.Succeeded, Draw(uiapp, f =>
            {
                Tab(f, 1);
                Set(f, "m_EditArcAngle", "3*30"); Set(f, "m_EditArcDeep", "2*3000"); Set(f, "m_EditArcRadius", "3300"); Set(f, "m_EditArcOrigAngle", "0");
                TgTestEnv.Field<RadioButton>(f, bClockwise ? "m_RadioClockwise" : "m_RadioAntiClockwise").Checked = true;
            }));
            Document doc = uiapp.ActiveUIDocument.Document;
            // Radial grids are those that belong to no multi-segment grid; each ring is a
            // multi-segment grid.
            List<Grid> radial = TgRevit.All<Grid>(doc).Where(g => MultiSegmentGrid.GetMultiSegementGridId(g) == ElementId.InvalidElementId).ToList();
            Assert.Equal(4, radial.Count);
            List<double> angles = radial.Select(g => Math.Round(Math.Atan2((g.Curve as Line).Direction.Y, (g.Curve as Line).Direction.X) * 180 / Math.PI)).OrderBy(a => a).ToList();
            Assert.Equal(dAngles, angles);
            List<MultiSegmentGrid> rings = TgRevit.All<MultiSegmentGrid>(doc);
            // Ring radii are the 3300 inner radius, then 3300 + 3000 = 6300 and 6300 + 3000 = 9300
            // from the two 3000 depths; each ring holds exactly one arc. The arc midpoint from
            // Evaluate(0.5, true) is expected at the average angle, 45 anticlockwise or -45
            // clockwise.
            Assert.Equal(new[] { 3300.0, 6300, 9300 }, rings.Select(m => Mm(m.GetGridIds().Select(id => doc.GetElement(id) as Grid).Select(g => g.Curve).OfType<Arc>().Single().Radius)).OrderBy(r => r));
            Assert.All(rings, m => Assert.Equal(3, m.GetGridIds().Count));
            // 弧线与径向轴线同向: 弧中点在首末径向轴线的正中
            Assert.All(rings.SelectMany(m => m.GetGridIds()).Select(id => (doc.GetElement(id) as Grid).Curve).OfType<Arc>(), a => Assert.Equal(dAngles.Average(), Math.Round(Math.Atan2(a.Evaluate(0.5, true).Y, a.Evaluate(0.5, true).X) * 180 / Math.PI)));
            // 多轴标注内外两环 (拾取其直线段): 各环连同各段得轴号, 两端各一道分跨一道总尺寸
            Pick(doc.GetElement(rings[0].GetGridIds().First(id => doc.GetElement(id) is Grid g && g.Curve is Line)));
            Pick(doc.GetElement(rings[2].GetGridIds().First(id => doc.GetElement(id) is Grid g && g.Curve is Line)));
            Assert.Equal(Result.Succeeded, Draw(uiapp, f => { Tab(f, 3); Set(f, "m_EditNumKJ", "A"); Set(f, "m_EditNumJS", "1"); }));
            // Each string is a ring's name followed by any member name that differs from it, so
            // "1" means the ring and all of its members are named 1.
            Assert.Equal(new[] { "1", "2", "3" }, rings.Select(m => m.Name + string.Concat(m.GetGridIds().Select(id => doc.GetElement(id).Name).Where(n => n != m.Name))));
            Assert.Equal(new[] { 2, 2, 3, 3 }, TgRevit.All<Dimension>(doc).Select(d => d.References.Size).OrderBy(n => n));
        }

        [Fact]
        public void LabelMulti_DimensionsAndLetters()
        {
            UIApplication uiapp = DrawRect();
            Document doc = uiapp.ActiveUIDocument.Document;
            List<Grid> h = Horizontal(doc);
            // The first and last horizontals, Y 2000 and 11000, are picked, and the one between
            // them is labelled too.
            Pick(h[0]); Pick(h[2]);
            Assert.Equal(Result.Succeeded, Draw(uiapp, f => { Tab(f, 3); Set(f, "m_EditNumKJ", "A"); Set(f, "m_EditNumJS", "1"); }));
            Assert.Equal(new[] { "A", "B", "C" }, Horizontal(doc).Select(g => g.Name));
            Assert.All(Horizontal(doc), g => Assert.Equal("Tg直线显示轴号_4.5_1.0", g.GridType.Name));
            // 双侧: 每侧一道分跨 (3 根) 一道总尺寸 (首尾)
            List<Dimension> dims = TgRevit.All<Dimension>(doc);
            Assert.Equal(new[] { 2, 2, 3, 3 }, dims.Select(d => d.References.Size).OrderBy(n => n));
            Assert.All(dims, d => Assert.Equal("Tg轴网标注3mm", d.DimensionType.Name));
        }

        [Fact]
        public void LabelMulti_NameClashRenamesExisting_LettersSkipIO()
        {
            UIApplication uiapp = DrawRect();
            Document doc = uiapp.ActiveUIDocument.Document;
            // 竖向轴网从 5 起编号, 与横向的 5, 6, 7 重名: 询问后原轴网改名为 名称_1
            Pick(Vertical(doc)[0]); Pick(Vertical(doc)[3]);
            // Vertical [0] and [3] are the outer grids at X 1000 and 11800, and labelling starts
            // at 5.
            Draw(uiapp, f => { Tab(f, 3); Set(f, "m_EditNumJS", "5"); });
            Assert.Equal(new[] { "5", "6", "7", "8" }, Vertical(doc).Select(g => g.Name));
            // The horizontals carried the names 5, 6 and 7 from DrawRect, so they clash with the
            // new vertical labels and take the _1 suffix.
            Assert.Equal(new[] { "5_1", "6_1", "7_1" }, Horizontal(doc).Select(g => g.Name));
            // 字母跳过 I, O
            Pick(Horizontal(doc)[0]); Pick(Horizontal(doc)[2]);
            // Starting at H and skipping I, the letters run H, J, K.
            Draw(uiapp, f => { Tab(f, 3); Set(f, "m_EditNumKJ", "H"); });
            Assert.Equal(new[] { "H", "J", "K" }, Horizontal(doc).Select(g => g.Name));
        }

        [Fact]
        public void LabelMulti_SpacingTypoAnsweredAtOnce_LettersRollOverAfterY()
        {
            UIApplication uiapp = DrawRect();
            Document doc = uiapp.ActiveUIDocument.Document;
            Pick(Horizontal(doc)[0]); Pick(Horizontal(doc)[2]);
            long ms = 0;
            Assert.Equal(Result.Succeeded, Draw(uiapp, f =>
            {
                // 开间末尾误打小数点: 校验即刻答复, 对话框不卡住; 改回后标注
                System.Diagnostics.Stopwatch sw = System.Diagnostics.Stopwatch.StartNew();
                // The trailing dot makes the spacing text malformed; the stopwatch brackets only
                // this assignment, whose change handlers run synchronously.
                Set(f, "m_EditTop", "3900 3900 3900 3900 3900 3900.");
                ms = sw.ElapsedMilliseconds;
                // Restoring 3*3600 before OK keeps the rectangular entry valid; labelling then
                // starts at X.
                Set(f, "m_EditTop", "3*3600"); Tab(f, 3); Set(f, "m_EditNumKJ", "X");
            }));
            Assert.True(ms < 2000, "校验用了 " + ms + " ms");
            // Z 与 I, O 一样不用: Y 之后进位为 AA
            Assert.Equal(new[] { "X", "Y", "AA" }, Horizontal(doc).Select(g => g.Name));
        }

        [Fact]
        public void AxisDelete_RenumbersFollowingGrids()
        {
            UIApplication uiapp = DrawRect();
            Document doc = uiapp.ActiveUIDocument.Document;
            // 删 2 (其后的 3, 4 改为 2, 3), 再删一行的末根
            Pick(Vertical(doc)[1]); Pick(Vertical(doc)[3]);
            // Vertical [1] at X 4600 (named 2) and [3] at X 11800 (named 4) are deleted, which
            // leaves X 1000 and 8200, and the grid at 8200 goes from 3 to 2.
            Assert.Equal(Result.Succeeded, TgRevit.Run(new AxisDelete(), uiapp));
            Assert.Equal(new[] { "1", "2" }, Vertical(doc).Select(g => g.Name));
            Assert.Equal(new[] { 1000.0, 8200 }, Vertical(doc).Select(g => Mm(g.Curve.GetEndPoint(0).X)));
        }

        [Fact]
        public void AxisReorder_TypedStartLabel()
        {
            UIApplication uiapp = DrawRect();
            Document doc = uiapp.ActiveUIDocument.Document;
            // x=2000 处一根反向画的轴线, 同样平行, 一起重排
            using (Transaction t = new Transaction(doc, "反向轴线"))
            {
                t.Start();
                // As in Revit, model changes need a started transaction; the millimetre points are
                // divided by 304.8 into feet, drawing from Y 12000 down to 0 at X 2000.
                doc.Create.NewGrid(Line.CreateBound(new XYZ(2000, 12000, 0) / 304.8, new XYZ(2000, 0, 0) / 304.8));
                t.Commit();
            }
            // Revit 的视图窗口: 拾取后键盘焦点在它上面, 浮动提示经键盘钩子收字 (宿主的 key 行)
            Form view = new Form { Text = "Revit" };
            view.Show();
            RevitStandIn.ViewWindow = view;
            try
            {
                // With the extra grid, the verticals are at X 1000, 2000, 4600, 8200 and 11800,
                // and [0] and [4] pick the first and last.
                Pick(Vertical(doc)[0]); Pick(Vertical(doc)[4]);
                // Run blocks this thread until the command ends, so the keys 1, 2 and Enter come
                // from another thread after 500 ms and type the start label 12.
                new Thread(() => { Thread.Sleep(500); foreach (int vk in new[] { 0x31, 0x32, 0x0D }) { TgFireKey(vk); } }).Start();
                Assert.Equal(Result.Succeeded, TgRevit.Run(new AxisReorder(), uiapp));
            }
            finally { RevitStandIn.ViewWindow = null; view.Close(); }
            // The five verticals renumbered from 12 become 12 to 16, while the horizontals, which
            // were not picked, keep 5, 6 and 7.
            Assert.Equal(new[] { "12", "13", "14", "15", "16" }, Vertical(doc).Select(g => g.Name));
            Assert.Equal(new[] { "5", "6", "7" }, Horizontal(doc).Select(g => g.Name));
        }
    }
}
