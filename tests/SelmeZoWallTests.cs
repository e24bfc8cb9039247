/*
 * Tests SelmeZo's wall commands on a TgRevit project: the wall settings dialog that builds a
 * layered wall type, grid-to-wall on grids and on model lines, and the wall corner chamfer and
 * fillet. DlgUser subclasses act as the user: they find an open dialog by its runtime type name,
 * then set or click its controls by field name through reflection. As IExternalCommand they can
 * replay the same steps inside the host, where GridsInput draws the matching grid. A command opens
 * its dialog first, picks are queued with RevitStandIn, and then the DlgUser acts; grid-to-wall
 * settings are entered first instead, because the form keeps them for the session. Results are
 * compared as endpoint strings in millimetres rounded to 0.1.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Autodesk.Revit;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using SelmeZo;
using Xunit;

namespace Tg.Tests
{
    /// <summary>
    /// 用户在打开的对话框里的操作, 也可在宿主里运行 (run out/tests/Tg.Tests.dll Tg.Tests.WallDlgUser):
    /// 按类型名找到打开的对话框, 按控件名填写、点击 (只用 WinForms 与反射, 宿主里的程序集不必相同)
    /// </summary>
    public abstract class DlgUser : IExternalCommand
    {
        /// <summary>
        /// Searches every open form depth first for a control whose runtime type name equals
        /// typeName, and returns the first hit, or null when no such dialog is open.
        /// </summary>
        public static Control FindOpen(string typeName) => Application.OpenForms.Cast<Form>().Select(f => Find(f, typeName)).FirstOrDefault(c => c != null);
        protected static Control Find(string typeName) => FindOpen(typeName);
        /// <summary>
        /// Matches by type name only, so the control's class may come from a different copy of the
        /// assembly.
        /// </summary>
        static Control Find(Control c, string typeName) => c.GetType().Name == typeName ? c : c.Controls.Cast<Control>().Select(x => Find(x, typeName)).FirstOrDefault(x => x != null);
        protected static T Get<T>(object o, string name) => TgTestEnv.Field<T>(o, name);
        /// <summary>
        /// Setting Text raises TextChanged as typing would, but without key events.
        /// </summary>
        protected static void Type(object o, string name, string text) => Get<Control>(o, name).Text = text;
        // 鼠标左键单击
        protected static void Click(object o, string name) => ClickOn(o, name);
        /// <summary>
        /// Calls the protected OnClick and then OnMouseClick by reflection, as a left single click
        /// at (1, 1), so handlers on either Click or MouseClick run.
        /// </summary>
        public static void ClickOn(object o, string name)
        {
            Control c = Get<Control>(o, name);
            c.GetType().GetMethod("OnClick", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(c, new object[] { EventArgs.Empty });
            c.GetType().GetMethod("OnMouseClick", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(c, new object[] { new MouseEventArgs(MouseButtons.Left, 1, 1, 1, 0) });
        }
        /// <summary>
        /// Ignores its arguments and reports Succeeded after the dialog steps have run.
        /// </summary>
        public Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements) { Do(); return Result.Succeeded; }
        public void Run() => Do();
        protected abstract void Do();
    }

    /// <summary>墙宽 240, 左右保温层 50 与 30, 新类型名 "Tg墙 240", 绘制</summary>
    public class WallDlgUser : DlgUser
    {
        protected override void Do()
        {
            // The width and insulation fields sit on the wallPage object; the type name and the
            // Draw button are on the dialog itself.
            Control dlg = Find("TgWallDlg");
            object page = Get<object>(dlg, "wallPage");
            Type(page, "textBoxWidth", "240");
            Click(page, "btnLeftControlUse");
            Click(page, "btnRightControlUse");
            Type(page, "textBoxLeftHeat", "50");
            Type(page, "textBoxRightHeat", "30");
            Type(dlg, "textBoxName", "Tg墙 240");
            Click(dlg, "btnDraw");
        }
    }

    /// <summary>墙阴角: 两个距离 600, 直角</summary>
    public class CornerDlgUser : DlgUser
    {
        /// <summary>
        /// CornerArcDlgUser overrides this to press the arc button with the same two 600 distances.
        /// </summary>
        protected virtual string Button => "btnStraight";
        protected override void Do()
        {
            Control dlg = Find("TgWallCornerDlg");
            Type(dlg, "textBoxDistance1", "600");
            Type(dlg, "textBoxDistance2", "600");
            Click(dlg, Button);
        }
    }

    /// <summary>墙阴角: 半径 600, 圆角</summary>
    public class CornerArcDlgUser : CornerDlgUser { protected override string Button => "btnArc"; }

    /// <summary>轴网生墙窗体 (设置在会话中保留): 外墙 300, 内墙 200, 高 2800, 合并墙体; ModelLines 为模型线生墙并删除模型线</summary>
    public class GridFormUser : DlgUser
    {
        protected virtual bool ModelLines => false;
        protected override void Do()
        {
            // The form type is looked up by name in every loaded assembly and a fresh instance is
            // made; First throws if no loaded assembly has SelmeZo.GridToWallForm.
            Form form = (Form)Activator.CreateInstance(AppDomain.CurrentDomain.GetAssemblies().Select(a => a.GetType("SelmeZo.GridToWallForm")).First(t => t != null));
            Get<RadioButton>(form, ModelLines ? "radioLine" : "radioGrid").Checked = true;
            Type(form, "textOuter", "300");
            Type(form, "textInner", "200");
            Type(form, "textHeight", "2800");
            // Merging is turned on for grids and line deletion is turned on for model lines, never
            // both.
            Get<CheckBox>(form, "checkMerge").Checked = !ModelLines;
            Get<CheckBox>(form, "checkDelete").Checked = ModelLines;
            // Closing the form without showing it is enough, because its settings are kept for the
            // session.
            form.Close();
        }
    }

    public class GridFormLinesUser : GridFormUser { protected override bool ModelLines => true; }

    /// <summary>宿主运行用的图纸: 3 x 3 轴网 (0, 4000, 8000)</summary>
    public class GridsInput : IExternalCommand
    {
        public Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements)
        {
            Document doc = commandData.Application.ActiveUIDocument.Document;
            Transaction t = new Transaction(doc, "轴网");
            t.Start();
            // Draws three horizontal and three vertical grids at 0, 4000 and 8000 mm, each running
            // from -1000 to 9000.
            foreach (double v in new[] { 0.0, 4000, 8000 })
            {
                doc.Create.NewGrid(Line.CreateBound(new XYZ(-1000 / 304.8, v / 304.8, 0), new XYZ(9000 / 304.8, v / 304.8, 0)));
                doc.Create.NewGrid(Line.CreateBound(new XYZ(v / 304.8, -1000 / 304.8, 0), new XYZ(v / 304.8, 9000 / 304.8, 0)));
            }
            t.Commit();
            return Result.Succeeded;
        }
    }

    /// <summary>SelmeZo2 的墙命令: 墙设置与绘制, 墙阴角, 轴网生墙</summary>
    public class SelmeZoWallTests
    {
        /// <summary>
        /// Converts feet to millimetres rounded to 0.1: 0.787402 ft gives 240.
        /// </summary>
        static double Mm(double ft) => Math.Round(ft * 304.8, 1);
        static string Mm(XYZ p) => Mm(p.X) + "," + Mm(p.Y);
        /// <summary>
        /// Formats a wall as "x1,y1-x2,y2"; negative values give strings such as
        /// "-50,8050--50,-50".
        /// </summary>
        static string Ends(Wall w) => Mm(((LocationCurve)w.Location).Curve.GetEndPoint(0)) + "-" + Mm(((LocationCurve)w.Location).Curve.GetEndPoint(1));
        static XYZ P(double x, double y) => new XYZ(x / 304.8, y / 304.8, 0);

        /// <summary>
        /// Unlike the tools tests, this NewWall opens and commits its own transaction.
        /// </summary>
        static Wall NewWall(Document doc, double x1, double y1, double x2, double y2)
        {
            Transaction t = new Transaction(doc, "墙");
            t.Start();
            Wall w = Wall.Create(doc, Line.CreateBound(P(x1, y1), P(x2, y2)), doc.ActiveView.GenLevel.Id, false);
            t.Commit();
            return w;
        }

        [Fact]
        public void WallSettings_NewTypeWithInsulationLayers_AndPlacementRequest()
        {
            UIApplication uiapp = TgRevit.NewProject();
            Document doc = uiapp.ActiveUIDocument.Document;
            // The settings dialog is kept in TgWallGlobleVar.GbvWallDlg and is still visible after
            // the command returns, so WallDlgUser fills it afterwards; it is closed at the end so
            // later tests do not find it open.
            Assert.Equal(Result.Succeeded, TgRevit.Run(new OpenWallSettingDlg(), uiapp));
            Assert.True(TgWallGlobleVar.GbvWallDlg.Visible);
            new WallDlgUser().Run();
            WallType wt = TgRevit.All<WallType>(doc).Single(t => t.Name == "Tg墙 240");
            IList<CompoundStructureLayer> layers = wt.GetCompoundStructure().GetLayers();
            // The layers run left insulation 50, structure 240, right insulation 30, which is
            // where the 320 mm total width comes from.
            Assert.Equal(new[] { "Insulation 50", "Structure 240", "Insulation 30" }, layers.Select(l => l.Function + " " + Mm(l.Width)));
            Assert.Equal("砌体-普通砖", doc.GetElement(layers[1].MaterialId).Name);
            Assert.Equal(320, Mm(wt.Width));
            // The existing 200 mm type keeps its width, so making the new type left it unchanged.
            Assert.Equal(200, Mm(TgRevit.All<WallType>(doc).Single(t => t.Name == "常规 - 200mm").Width));
            Assert.Contains(RevitStandIn.Posted, p => p.StartsWith("PostRequestForElementTypePlacement " + wt.Id) && p.EndsWith("Tg墙 240"));
            TgWallGlobleVar.GbvWallDlg.Close();
        }


        /// <summary>
        /// Ordinal sorting makes the list independent of the order in which the walls were created.
        /// </summary>
        static List<string> WallsOf(Document doc, string type) => TgRevit.All<Wall>(doc).Where(w => w.Name == type).Select(Ends).OrderBy(x => x, StringComparer.Ordinal).ToList();

        [Fact]
        public void GridToWalls_OuterAndInnerWalls_ModelLinesToInnerWalls()
        {
            UIApplication uiapp = TgRevit.NewProject();
            Document doc = uiapp.ActiveUIDocument.Document;
            Transaction t = new Transaction(doc, "轴网");
            t.Start();
            foreach (double v in new[] { 0.0, 4000, 8000 })
            {
                doc.Create.NewGrid(Line.CreateBound(P(-1000, v), P(9000, v)));
                doc.Create.NewGrid(Line.CreateBound(P(v, -1000), P(v, 9000)));
            }
            t.Commit();
            // The settings go in before the command runs, because the command uses the ones kept
            // from the form.
            new GridFormUser().Run();
            // The box from -2000 to 10000 encloses every grid.
            RevitStandIn.QueueBox(P(-2000, -2000), P(10000, 10000));
            Assert.Equal(Result.Succeeded, TgRevit.Run(new OpenGridToWallDlg(), uiapp));
            // 外墙沿轮廓外移 (300-200)/2, 合并为 4 段; 内墙沿中间的轴线伸到外墙中线, 合并为 2 段
            Assert.Equal(new[] { "-50,-50-8050,-50", "-50,8050--50,-50", "8050,-50-8050,8050", "8050,8050--50,8050" }, WallsOf(doc, "常规 - 300mm"));
            Assert.Equal(new[] { "-50,4000-8050,4000", "4000,-50-4000,8050" }, WallsOf(doc, "常规 - 200mm"));
            // Every wall, outer and inner, takes the 2800 mm height.
            Assert.All(TgRevit.All<Wall>(doc), w => Assert.Equal(2800, Mm(w.get_Parameter(BuiltInParameter.WALL_USER_HEIGHT_PARAM).AsDouble())));

            // 模型线生墙: 拾取的线各成一段内墙, 线被删除
            uiapp = TgRevit.NewProject();
            doc = uiapp.ActiveUIDocument.Document;
            t = new Transaction(doc, "模型线");
            t.Start();
            doc.Create.NewModelCurve(Line.CreateBound(P(0, 0), P(6000, 0)), doc.ActiveView.SketchPlane);
            doc.Create.NewModelCurve(Line.CreateBound(P(6000, 0), P(6000, 3000)), doc.ActiveView.SketchPlane);
            t.Commit();
            new GridFormLinesUser().Run();
            // This box picks both lines; each becomes one 200 mm wall, and the lines are deleted.
            RevitStandIn.QueueBox(P(-100, -100), P(6100, 3100));
            Assert.Equal(Result.Succeeded, TgRevit.Run(new OpenGridToWallDlg(), uiapp));
            Assert.Equal(new[] { "0,0-6000,0", "6000,0-6000,3000" }, WallsOf(doc, "常规 - 200mm"));
            Assert.Empty(TgRevit.All<ModelCurve>(doc));
        }

        [Fact]
        public void GridToWalls_AwayFromOrigin_OuterWallsFaceOut()
        {
            // 3 x 3 轴网 (20000, 24000, 28000): 全在原点的右上方
            UIApplication uiapp = TgRevit.NewProject();
            Document doc = uiapp.ActiveUIDocument.Document;
            Transaction t = new Transaction(doc, "轴网");
            t.Start();
            foreach (double v in new[] { 20000.0, 24000, 28000 })
            {
                doc.Create.NewGrid(Line.CreateBound(P(19000, v), P(29000, v)));
                doc.Create.NewGrid(Line.CreateBound(P(v, 19000), P(v, 29000)));
            }
            t.Commit();
            new GridFormUser().Run();
            RevitStandIn.QueueBox(P(18000, 18000), P(30000, 30000));
            Assert.Equal(Result.Succeeded, TgRevit.Run(new OpenGridToWallDlg(), uiapp));
            // 四段外墙的外侧都背向轮廓中心 (24000, 24000)
            List<Wall> outer = TgRevit.All<Wall>(doc).Where(w => w.Name == "常规 - 300mm").ToList();
            Assert.Equal(4, outer.Count);
            // Orientation points to a wall's exterior, so a positive dot product with the vector
            // from the centre to the wall's midpoint means the wall faces out; the message names
            // the wall that fails.
            Assert.All(outer, w => Assert.True(w.Orientation.DotProduct(((LocationCurve)w.Location).Curve.Evaluate(0.5, true) - P(24000, 24000)) > 0, Ends(w) + " 朝内"));
        }

        [Fact]
        public void WallCorner_StraightChamfer_ArcFillet_DoorRecreatedWithTag()
        {
            UIApplication uiapp = TgRevit.NewProject();
            Document doc = uiapp.ActiveUIDocument.Document;
            string rfa = Path.Combine(Path.GetTempPath(), "Tg门.rfa");
            File.WriteAllText(rfa, "category=门\ntype=M1\n");
            string win = Path.Combine(Path.GetTempPath(), "Tg窗.rfa");
            File.WriteAllText(win, "category=窗\ntype=1500 x 1600mm\n");
            // w1 runs from (5000, 0) to the origin and w2 runs from the origin to (0, 4000), so
            // they meet at a right angle.
            Wall w1 = NewWall(doc, 5000, 0, 0, 0), w2 = NewWall(doc, 0, 0, 0, 4000);
            Transaction t = new Transaction(doc, "门");
            t.Start();
            doc.LoadFamily(rfa, out Family fam);
            FamilySymbol sym = (FamilySymbol)doc.GetElement(fam.GetFamilySymbolIds().First());
            sym.Activate();
            FamilyInstance door = doc.Create.NewFamilyInstance(P(3000, 0), sym, w1, Autodesk.Revit.DB.Structure.StructuralType.NonStructural);
            // 窗台高 800 的窗
            doc.LoadFamily(win, out fam);
            sym = (FamilySymbol)doc.GetElement(fam.GetFamilySymbolIds().First());
            sym.Activate();
            // The window is placed at z = 800 mm on w2, which sets its sill height to 800.
            doc.Create.NewFamilyInstance(new XYZ(0, 2500 / 304.8, 800 / 304.8), sym, w2, Autodesk.Revit.DB.Structure.StructuralType.NonStructural);
            door.get_Parameter(BuiltInParameter.ALL_MODEL_MARK).Set("M1");
            // The door gets mark M1 and a category tag, so the test can check that the tag is
            // rebuilt with the door.
            doc.Create.NewTag(doc.ActiveView, door, false, TagMode.TM_ADDBY_CATEGORY, TagOrientation.Horizontal, P(3000, -500));
            t.Commit();
            Assert.Equal(Result.Succeeded, TgRevit.Run(new OpenWallCornerDlg(), uiapp));
            // Both walls are queued after the dialog opens and before CornerDlgUser clicks, and
            // that click consumes the picks.
            RevitStandIn.QueueElement(w1.Id);
            RevitStandIn.QueueElement(w2.Id);
            new CornerDlgUser().Run();
            // Chamfer 600: w1 now ends at (600, 0), w2 starts at (0, 600), and a new wall joins
            // those two points.
            Assert.Equal(new[] { "0,600-0,4000", "5000,0-600,0", "600,0-0,600" }, WallsOf(doc, "常规 - 200mm"));
            FamilyInstance newDoor = TgRevit.All<FamilyInstance>(doc).Single(f => f.Category.Name == "门");
            // The door is rehosted on the trimmed w1 at its old point (3000, 0), the window keeps
            // its 800 sill on the trimmed w2, and the one tag still reads M1.
            Assert.Equal("5000,0-600,0", Ends((Wall)newDoor.Host));
            FamilyInstance newWin = TgRevit.All<FamilyInstance>(doc).Single(f => f.Category.Name == "窗");
            Assert.Equal("0,600-0,4000 800", Ends((Wall)newWin.Host) + " " + Mm(newWin.get_Parameter(BuiltInParameter.INSTANCE_SILL_HEIGHT_PARAM).AsDouble()));
            Assert.Equal("3000,0", Mm(((LocationPoint)newDoor.Location).Point));
            Assert.Equal("M1", TgRevit.All<IndependentTag>(doc).Single().TagText);

            // 圆角: 半径 600 的圆弧墙与两墙相切
            uiapp = TgRevit.NewProject();
            doc = uiapp.ActiveUIDocument.Document;
            w1 = NewWall(doc, 5000, 0, 0, 0); w2 = NewWall(doc, 0, 0, 0, 4000);
            Assert.Equal(Result.Succeeded, TgRevit.Run(new OpenWallCornerDlg(), uiapp));
            RevitStandIn.QueueElement(w1.Id);
            RevitStandIn.QueueElement(w2.Id);
            new CornerArcDlgUser().Run();
            Arc arc = (Arc)TgRevit.All<Wall>(doc).Select(w => ((LocationCurve)w.Location).Curve).Single(c => c is Arc);
            // Fillet 600: the arc centre (600, 600) lies 600 from both walls and touches them at
            // (600, 0) and (0, 600), where the straight walls are trimmed as for the chamfer.
            Assert.Equal("600,600 R600", Mm(arc.Center) + " R" + Mm(arc.Radius));
            Assert.Equal(new[] { "0,600-0,4000", "5000,0-600,0" }, TgRevit.All<Wall>(doc).Where(w => ((LocationCurve)w.Location).Curve is Line).Select(Ends).OrderBy(x => x, StringComparer.Ordinal));
        }
    }
}
