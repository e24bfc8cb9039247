/*
 * Drives the column plugin's modeless standard-column dialog and its corner-column command as a
 * user would, then checks the columns left in the document. Private fields and event handlers are
 * reached through the TgTestEnv reflection helpers. Open starts a new project and resets static
 * flags, then runs the command that publishes the dialog in GlobleVar.GbvColDlg. Picks, boxes,
 * selected elements and task-dialog answers are queued on TgRevit and RevitStandIn before the
 * button click that consumes them. The corner-column tests use a WinForms timer to fill in and
 * confirm the dialog while the command is waiting.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using Autodesk.Revit;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Structure;
using Autodesk.Revit.UI;
using SelmeZo;
using Xunit;
using Form = System.Windows.Forms.Form;

namespace Tg.Tests
{
    /// <summary>SelmeZo: 标准柱对话框的六个操作与角柱</summary>
    public class SelmeZoColumnTests
    {
        // 像用户点标准柱按钮: 新会话, 打开无模式对话框
        static TgColumnDlg Open(out UIApplication uiapp)
        {
            uiapp = TgRevit.NewProject();
            // These static flags outlive a test, so they are put back to their starting values
            // before the command runs.
            OpenColumnSettingDlg.bIntiGbv = false;
            GlobleVar.GbvFirstInit = true;
            Assert.Equal(Result.Succeeded, TgRevit.Run(new OpenColumnSettingDlg(), uiapp));
            // The command stores the dialog in a static field, which is where the test picks it
            // up.
            return GlobleVar.GbvColDlg;
        }

        /// <summary>
        /// Reads a non-public field of o by name, for example a control of the dialog.
        /// </summary>
        static T Ctl<T>(object o, string name) => TgTestEnv.Field<T>(o, name);

        // 标准柱页: 点页头切换形状, 在文本框里输入后离开
        static void Shape(TgColumnDlg dlg, int x)
        {
            TgStdTabPage page = Ctl<TgStdTabPage>(dlg, "stdPage");
            // A left click at (x, 15) on the page header picks the shape. These tests use x=30 for
            // rectangle, 80 for circle and 120 for hexagon.
            TgTestEnv.Call(page, "TgStdTabPage_MouseClick", page, new MouseEventArgs(MouseButtons.Left, 1, x, 15, 0));
        }

        static void Enter(TgColumnDlg dlg, string box, string text)
        {
            TgStdTabPage page = Ctl<TgStdTabPage>(dlg, "stdPage");
            Ctl<TextBox>(page, box).Text = text;
            // The Leave handler is called explicitly, since setting Text alone does not run it.
            TgTestEnv.Call(page, box + "_Leave", page, EventArgs.Empty);
        }

        static void Click(TgColumnDlg dlg, string btn) => Ctl<Button>(dlg, btn).PerformClick();

        /// <summary>
        /// Both the architectural and the structural column categories are collected.
        /// </summary>
        static FamilyInstance[] Columns(UIApplication uiapp) => TgRevit.All<FamilyInstance>(uiapp.ActiveUIDocument.Document)
            .Where(f => f.Category.Name == "柱" || f.Category.Name == "结构柱").ToArray();

        /// <summary>
        /// Converts the location point from feet to millimetres.
        /// </summary>
        static XYZ Mm(FamilyInstance f) => (f.Location as LocationPoint).Point * 304.8;

        static Grid NewGrid(Document doc, double x1, double y1, double x2, double y2)
        {
            Transaction t = new Transaction(doc, "轴网");
            t.Start();
            // Each grid is created and committed in its own transaction.
            Grid g = doc.Create.NewGrid(Line.CreateBound(new XYZ(x1 / 304.8, y1 / 304.8, 0), new XYZ(x2 / 304.8, y2 / 304.8, 0)));
            t.Commit();
            return g;
        }

        [Fact]
        public void FreePlacement_RectCircleHexagon_TypeCreatedOnceAndJigRemoved()
        {
            TgColumnDlg dlg = Open(out UIApplication uiapp);
            Document doc = uiapp.ActiveUIDocument.Document;
            Enter(dlg, "textBoxStdWidth", "400");
            Enter(dlg, "textBoxStdDepth", "500");
            // A width of 400 and a depth of 500 give the type name "500 x 400 mm" (depth first).
            // The angle of 30 becomes a 30° rotation.
            Ctl<ComboBox>(dlg, "cmbAngle").Text = "30";
            // 一次自由布设放两根: 每个点放一根, 直到 Esc
            TgRevit.Pick(1000, 1000);
            TgRevit.Pick(3000, 1000);
            // One click consumes both queued points and places two columns of a single type.
            Click(dlg, "btnPointColumn");
            // 圆柱选结构: 结构族, 结构柱 (矩形仍为建筑)
            Shape(dlg, 80);
            // With this radio button checked, the circle becomes a structural column
            // (StructuralType.Column). The next hexagon is NonStructural again.
            Ctl<RadioButton>(dlg, "rbConstruction").Checked = true;
            // Width 300 yields "600mm 直径" for the circle and "300mm 半径" for the hexagon.
            Enter(dlg, "textBoxStdWidth", "300");
            TgRevit.Pick(5000, 1000);
            Click(dlg, "btnPointColumn");
            Shape(dlg, 120);
            TgRevit.Pick(7000, 1000);
            Click(dlg, "btnPointColumn");

            FamilyInstance[] cols = Columns(uiapp);
            Assert.Equal(4, cols.Length);
            Assert.All(cols.Take(2), c => Assert.Equal("Tg建筑_矩形柱:砖-500 x 400 mm", c.Symbol.FamilyName + ":" + c.Name));
            // Only one symbol has this name, although two columns use it.
            Assert.Single(TgRevit.All<FamilySymbol>(doc), s => s.Name == "砖-500 x 400 mm");
            Assert.True(Mm(cols[1]).IsAlmostEqualTo(new XYZ(3000, 1000, 0), 1e-6));
            Assert.Equal(30, (cols[0].Location as LocationPoint).Rotation * 180 / Math.PI, 6);
            Assert.Equal(400, cols[0].Symbol.GetParameters("宽度")[0].AsDouble() * 304.8, 6);
            Assert.Equal("标高 2", doc.GetElement(cols[0].get_Parameter(BuiltInParameter.FAMILY_TOP_LEVEL_PARAM).AsElementId()).Name);
            Assert.Equal("Tg结构_圆柱:砖-600mm 直径", cols[2].Symbol.FamilyName + ":" + cols[2].Name);
            Assert.Equal(StructuralType.Column, cols[2].StructuralType);
            Assert.Equal(StructuralType.NonStructural, cols[3].StructuralType);
            Assert.Equal("Tg建筑_正六边形:砖-300mm 半径", cols[3].Symbol.FamilyName + ":" + cols[3].Name);
            // The temporary jig family used during placement must be gone afterwards.
            Assert.DoesNotContain(TgRevit.All<Family>(doc), f => f.Name == "TgTemporaryJig");
            // 等拾取时在对话框里改宽度: 新类型按改后的尺寸建
            Shape(dlg, 30);
            TgRevit.Pick(9000, 1000);
            // The width change is applied while the pick is pending, and the new type uses 450:
            // "500 x 450 mm".
            RevitStandIn.QueueDialog("textBoxStdWidth", "450");
            Click(dlg, "btnPointColumn");
            FamilyInstance last = Columns(uiapp).Last();
            Assert.Equal("砖-500 x 450 mm", last.Name);
            Assert.Equal(450, last.Symbol.GetParameters("宽度")[0].AsDouble() * 304.8, 6);
            dlg.Close();
        }

        [Fact]
        public void Grids_AlongPickedGrid_AndBox_DuplicateAskedOnce()
        {
            TgColumnDlg dlg = Open(out UIApplication uiapp);
            Document doc = uiapp.ActiveUIDocument.Document;
            Grid v1 = NewGrid(doc, 0, -1000, 0, 9000);
            NewGrid(doc, 6000, -1000, 6000, 9000);
            NewGrid(doc, -1000, 0, 7000, 0);
            // The intersections are (0,0), (6000,0) and (6000,8000). The y=8000 grid starts at
            // x=3000, so it never meets x=0.
            NewGrid(doc, 3000, 8000, 7000, 8000);
            RevitStandIn.QueueElement(v1.Id);
            // The picked grid x=0 meets only the y=0 grid, which gives one column at (0,0).
            Click(dlg, "btnLineColumn");
            Assert.Single(Columns(uiapp));
            RevitStandIn.QueueBox(new XYZ(-2000 / 304.8, -2000 / 304.8, 0), new XYZ(10000 / 304.8, 10000 / 304.8, 0));
            RevitStandIn.QueueAnswer((int)TaskDialogResult.CommandLink2);
            RevitStandIn.QueueAnswer((int)TaskDialogResult.CommandLink2);
            // The box covers all three intersections. Only (0,0) is already occupied, so one
            // answer is used.
            Click(dlg, "btnRegionColumn");
            // 只有 (0,0) 重复: 问一次, 取消插入; 第二个答案没有用掉
            Assert.Equal(new[] { "0,0", "6000,0", "6000,8000" }, Columns(uiapp).Select(c => Math.Round(Mm(c).X) + "," + Math.Round(Mm(c).Y)).OrderBy(s => s).ToArray());
            // The unused second answer is still queued and is returned by the next dialog.
            Assert.Equal((int)TaskDialogResult.CommandLink2, (int)TaskDialog.Show("x", "剩下的答案"));
            dlg.Close();
        }

        [Fact]
        public void ReplacePickUpDelete()
        {
            TgColumnDlg dlg = Open(out UIApplication uiapp);
            Document doc = uiapp.ActiveUIDocument.Document;
            TgRevit.Pick(0, 0);
            Click(dlg, "btnPointColumn");
            TgRevit.Pick(4000, 0);
            Click(dlg, "btnPointColumn");
            Shape(dlg, 120);
            TgRevit.Pick(8000, 0);
            Click(dlg, "btnPointColumn");
            FamilyInstance[] cols = Columns(uiapp);

            Shape(dlg, 30);
            Enter(dlg, "textBoxStdWidth", "600");
            Enter(dlg, "textBoxStdDepth", "600");
            RevitStandIn.QueueElement(cols[0].Id);
            RevitStandIn.QueueElement(cols[1].Id);
            // The two rectangular columns are replaced by 600 x 600 ones at the same points, and
            // cols[0] is deleted.
            Click(dlg, "btnReplaceColumn");
            FamilyInstance[] now = Columns(uiapp);
            Assert.Equal(3, now.Length);
            Assert.False(cols[0].IsValidObject);
            Assert.Equal(new[] { "砖-600 x 600 mm", "砖-600 x 600 mm" }, now.Where(c => c.Symbol.FamilyName == "Tg建筑_矩形柱").Select(c => c.Name).ToArray());
            Assert.Contains(now, c => c.Name == "砖-600 x 600 mm" && Mm(c).IsAlmostEqualTo(new XYZ(4000, 0, 0), 1e-6));
            // 同名类型的宽度在类型属性里改过, 答不新建: 被选的柱留着
            FamilyInstance rect = now.First(c => c.Name == "砖-600 x 600 mm");
            Transaction t = new Transaction(doc, "类型属性");
            t.Start();
            // After this edit the type named "600 x 600" is 700 wide, so its name no longer
            // matches its size.
            rect.Symbol.GetParameters("宽度")[0].Set(700 / 304.8);
            t.Commit();
            RevitStandIn.QueueElement(rect.Id);
            // The No answer to the new-type question leaves the selected column unchanged.
            RevitStandIn.QueueAnswer((int)TaskDialogResult.No);
            Click(dlg, "btnReplaceColumn");
            Assert.True(rect.IsValidObject);
            Assert.Equal(3, Columns(uiapp).Length);

            // 拾取正六边形柱: 切到多边形页, 边数与半径填入
            RevitStandIn.QueueElement(cols[2].Id);
            Click(dlg, "btnPickUpColumn");
            // Picking up the hexagon sets the current interface and the page image to 3 and copies
            // 6 sides and radius 300.
            Assert.Equal(3, GlobleVar.GbvCurInterface);
            Assert.Equal(3, Ctl<TgStdTabPage>(dlg, "stdPage").IndexImg);
            Assert.Equal(new[] { "6", "300" }, new[] { GlobleVar.GbvMultiSides, GlobleVar.GbvMultiRadius });

            RevitStandIn.QueueElement(cols[2].Id);
            // Deleting the hexagon leaves the two rectangular columns.
            Click(dlg, "btnDeleteColumn");
            Assert.Equal(2, Columns(uiapp).Length);
            dlg.Close();
        }

        [Fact]
        public void CornerColumn_LJunction_ArmLengthChanged()
        {
            UIApplication uiapp = TgRevit.NewProject();
            Document doc = uiapp.ActiveUIDocument.Document;
            Transaction t = new Transaction(doc, "墙");
            t.Start();
            // Two walls meet at the origin in an L, one along +x and one along +y.
            Wall.Create(doc, Line.CreateBound(XYZ.Zero, new XYZ(5000 / 304.8, 0, 0)), doc.ActiveView.GenLevel.Id, false);
            Wall.Create(doc, Line.CreateBound(XYZ.Zero, new XYZ(0, 5000 / 304.8, 0)), doc.ActiveView.GenLevel.Id, false);
            t.Commit();
            OpenCornerColumn.bIntiGbv = false;
            GlobleVar.GbvFirstInit = true;
            // The queued box around the origin selects the wall junction.
            RevitStandIn.QueueBox(new XYZ(-500 / 304.8, -500 / 304.8, 0), new XYZ(500 / 304.8, 500 / 304.8, 0));
            Timer timer = new Timer { Interval = 300 };
            // The WinForms timer ticks on the UI message loop, which keeps running while Run waits
            // on the corner dialog. The handler stops once it finds the dialog, sets arm 1 to 1500
            // and presses OK.
            timer.Tick += (s, e) =>
            {
                Form f = Application.OpenForms.OfType<TgCornerColumnDlg>().FirstOrDefault();
                if (f == null) return;
                timer.Stop();
                TextBox box = (TextBox)f.Controls["textBoxLength1"];
                box.Text = "1500";
                ((Button)f.Controls["btnOK"]).PerformClick();
            };
            timer.Start();
            Assert.Equal(Result.Succeeded, TgRevit.Run(new OpenCornerColumn(), uiapp));
            timer.Dispose();
            string[] cols = Columns(uiapp).Select(c => c.Name + " @" + Math.Round(Mm(c).X) + "," + Math.Round(Mm(c).Y) + " " + Math.Round((c.Location as LocationPoint).Rotation * 180 / Math.PI))
                .OrderBy(s => s).ToArray();
            // The corner block is 200 x 200 at the origin. Arm 1 is centred at x = 100 + 1500/2 =
            // 850. Arm 2 keeps 1000 and sits at y = 100 + 1000/2 = 600, rotated 90°.
            Assert.Equal(new[] { "砖-200 x 1000 mm @0,600 90", "砖-200 x 1500 mm @850,0 0", "砖-200 x 200 mm @0,0 0" }, cols);
            GlobleVar.GbvColDlg.Close();
        }

        [Fact]
        public void CornerColumn_StraightJunction_ArmsStartAtJunction()
        {
            // 一字相接的两面墙, 框选接点 (5000,0), 角柱对话框照默认确定
            UIApplication uiapp = TgRevit.NewProject();
            Document doc = uiapp.ActiveUIDocument.Document;
            Transaction t = new Transaction(doc, "墙");
            t.Start();
            Wall.Create(doc, Line.CreateBound(XYZ.Zero, new XYZ(5000 / 304.8, 0, 0)), doc.ActiveView.GenLevel.Id, false);
            Wall.Create(doc, Line.CreateBound(new XYZ(5000 / 304.8, 0, 0), new XYZ(10000 / 304.8, 0, 0)), doc.ActiveView.GenLevel.Id, false);
            t.Commit();
            OpenCornerColumn.bIntiGbv = false;
            GlobleVar.GbvFirstInit = true;
            // The box around (5000,0) selects the joint between the two collinear walls.
            RevitStandIn.QueueBox(new XYZ(4500 / 304.8, -500 / 304.8, 0), new XYZ(5500 / 304.8, 500 / 304.8, 0));
            Timer timer = new Timer { Interval = 300 };
            timer.Tick += (s, e) =>
            {
                Form f = Application.OpenForms.OfType<TgCornerColumnDlg>().FirstOrDefault();
                if (f == null) return;
                timer.Stop();
                ((Button)f.Controls["btnOK"]).PerformClick();
            };
            timer.Start();
            Assert.Equal(Result.Succeeded, TgRevit.Run(new OpenCornerColumn(), uiapp));
            timer.Dispose();
            // 两肢各从接点起沿墙 1000, 满墙厚
            string[] cols = Columns(uiapp).Select(c => c.Name + " @" + Math.Round(Mm(c).X) + "," + Math.Round(Mm(c).Y)).OrderBy(s => s).ToArray();
            // Each 1000 mm arm starts at 5000, so the arm centres fall at 5000 ∓ 500.
            Assert.Contains("砖-200 x 1000 mm @4500,0", cols);
            Assert.Contains("砖-200 x 1000 mm @5500,0", cols);
            // The dialog is closed through the static field, as in the other tests.
            GlobleVar.GbvColDlg.Close();
        }
    }
}
