/*
 * Tests for the window and door commands: each builds a project with a T-shaped pair of walls and
 * a grid, runs a command while a timer fills in and confirms its dialog, then checks the inserted
 * instance's type name, id, sill height, host and location. Shared dialog state in
 * GLOBAL_WINDOOR.m_DlgData is reset before each test so values from one run do not carry into the
 * next. Each placement test sets a pick point with TgRevit.Pick before running the command, and
 * the expected locations follow from that point.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Autodesk.Revit;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using TgWinDoor;
using Xunit;
using Form = System.Windows.Forms.Form;

namespace Tg.Tests
{
    /// <summary>
    /// 门窗测试的墙 (也可在宿主里运行: run out/tests/Tg.Tests.dll Tg.Tests.WinDoorWalls): 墙 (0,0)-(9000,0),
    /// 与之 T 形相接的墙 (0,-3000)-(0,3000), 轴线 x = 6000
    /// </summary>
    public class WinDoorWalls : IExternalCommand
    {
        /// <summary>
        /// Revit stores lengths in feet, so multiplying by this converts millimetres to feet: 9000
        /// * mm is about 29.53 ft.
        /// </summary>
        const double mm = 1 / 304.8;

        public Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements)
        {
            Document doc = commandData.Application.ActiveUIDocument.Document;
            // Creating walls and grids changes the model, so it must happen inside a started
            // transaction.
            using (Transaction t = new Transaction(doc, "墙与轴线"))
            {
                t.Start();
                // The last argument is Wall.Create's structural flag, so this is a plain wall
                // along X from 0 to 9000 mm on the active view's level.
                Wall.Create(doc, Line.CreateBound(new XYZ(0, 0, 0), new XYZ(9000 * mm, 0, 0)), doc.ActiveView.GenLevel.Id, false);
                // This wall runs along Y through the origin and meets the first wall's start,
                // forming the T junction that the fix-width test measures from.
                Wall.Create(doc, Line.CreateBound(new XYZ(0, -3000 * mm, 0), new XYZ(0, 3000 * mm, 0)), doc.ActiveView.GenLevel.Id, false);
                // This grid at x = 6000 is the axis that the axis-average test divides against.
                doc.Create.NewGrid(Line.CreateBound(new XYZ(6000 * mm, -5000 * mm, 0), new XYZ(6000 * mm, 5000 * mm, 0)));
                t.Commit();
            }
            return Result.Succeeded;
        }
    }

    /// <summary>门窗: 对话框填好后在点取的墙上插入窗/门</summary>
    public class TgWinDoorTests
    {
        const double mm = 1 / 304.8;

        static UIApplication NewProjectWithWalls()
        {
            UIApplication app = TgRevit.NewProject();
            TgRevit.Run(new WinDoorWalls(), app);
            // Resets the command's dialog data after the walls exist, so every test starts from
            // defaults.
            GLOBAL_WINDOOR.m_DlgData = new WinDoorData();
            return app;
        }

        // 命令的对话框出现后像用户那样填写并按确定
        static Result RunWithDialog<TForm>(IExternalCommand cmd, UIApplication app, Action<TForm> fill) where TForm : Form
        {
            // Polls every 100 ms from the UI message loop, so the callback can still run while the
            // command's dialog is open and Run has not returned.
            Timer timer = new Timer { Interval = 100 };
            timer.Tick += (s, e) =>
            {
                TForm f = Application.OpenForms.OfType<TForm>().FirstOrDefault(x => x.Visible);
                if (f == null) { return; }
                // Stopping before filling makes the fill and OK click happen once; until a visible
                // form of the type exists, each tick just returns and waits.
                timer.Stop();
                fill(f);
                ((Button)f.Controls.Find("m_BtnOK", true)[0]).PerformClick();
            };
            timer.Start();
            // The finally disposes the timer even when the command throws or the dialog never
            // appears.
            try { return TgRevit.Run(cmd, app); }
            finally { timer.Dispose(); }
        }

        /// <summary>
        /// Assert.Single fails when the category has zero instances or more than one.
        /// </summary>
        static FamilyInstance Only(UIApplication app, BuiltInCategory cat) =>
            Assert.Single(TgRevit.All<FamilyInstance>(app.ActiveUIDocument.Document).Where(f => f.Category.Id.IntegerValue == (int)cat));

        /// <summary>
        /// Converts feet back to mm and rounds to 3 decimals, so floating-point noise such as
        /// 1500.0000000001 still equals 1500.
        /// </summary>
        static double Mm(double v) => Math.Round(v / mm, 3);

        [Fact]
        public void Window_1500x1800_InsertedInPickedWall_TypeBySize_IdFromIni()
        {
            UIApplication app = NewProjectWithWalls();
            // The pick is 50 mm off the wall axis, while the window is expected at (3000, 0) on
            // the axis itself.
            TgRevit.Pick(3000, 50);
            Result r = RunWithDialog<WinFrom>(new DrawWin(), app, f => { f.m_SpinWidth.Text = "1500"; f.m_SpinHeight.Text = "1800"; });

            Assert.Equal(Result.Succeeded, r);
            FamilyInstance win = Only(app, BuiltInCategory.OST_Windows);
            Assert.Equal("1500 * 1800 mm", win.Symbol.Name);
            // The id is the prefix C plus the first two digits of 1500 and 1800: C1518.
            Assert.Equal("C1518", win.Symbol.get_Parameter(BuiltInParameter.UNIFORMAT_CODE).AsString());
            Assert.Equal(1500, Mm(win.Symbol.get_Parameter(BuiltInParameter.CASEWORK_WIDTH).AsDouble()));
            // No sill value is set in the dialog, so 900 mm is the expected sill from the default
            // dialog data.
            Assert.Equal(900, Mm(win.get_Parameter(BuiltInParameter.INSTANCE_SILL_HEIGHT_PARAM).AsDouble()));
            Assert.IsType<Wall>(win.Host);
            XYZ p = (win.Location as LocationPoint).Point;
            Assert.Equal(new[] { 3000.0, 0 }, new[] { Mm(p.X), Mm(p.Y) });
            // 放置时标记 (Revit 的 "放置时标记"): WinDoorUtility 找到它的标记
            Document doc = app.ActiveUIDocument.Document;
            using (Transaction t = new Transaction(doc, "标记"))
            {
                t.Start();
                doc.Create.NewTag(doc.ActiveView, win, false, TagMode.TM_ADDBY_CATEGORY, TagOrientation.Horizontal, p);
                t.Commit();
            }
            IndependentTag tag = null;
            // GetWinDoorTag returns whether a tag was found and passes it back through the ref
            // argument.
            Assert.True(WinDoorUtility.GetWinDoorTag(doc, win, ref tag));
            Assert.Equal(win.Id, tag.TaggedElementId.HostElementId);
            // 引导的临时族与文件已删除
            Assert.DoesNotContain(TgRevit.All<Family>(doc), f => f.Name == "TgTemporaryJig");
            Assert.False(File.Exists(Path.Combine(ValdeFen.TgUtility.GetTgFamilyPath().Replace('\\', '/'), "TgTemporaryJig.rfa")));
        }

        [Fact]
        public void Door_900x2100_Flipped()
        {
            UIApplication app = NewProjectWithWalls();
            // The pick lies 80 mm beside the wall at x = 0, and the door is expected on that
            // wall's axis at y = 2000.
            TgRevit.Pick(-80, 2000);
            RunWithDialog<DoorFrom>(new DrawDoor(), app, f => { f.m_ChkFlipFace.Checked = true; f.m_ChkFlipHead.Checked = true; });

            FamilyInstance door = Only(app, BuiltInCategory.OST_Doors);
            Assert.Equal("900 * 2100 mm", door.Symbol.Name);
            // 编号取宽、高数字的前两位: 900 得 90
            Assert.Equal("M9021", door.Symbol.get_Parameter(BuiltInParameter.UNIFORMAT_CODE).AsString());
            Assert.True(door.FacingFlipped);
            Assert.True(door.HandFlipped);
            // The sill height is expected to be 0 mm.
            Assert.Equal(0, Mm(door.get_Parameter(BuiltInParameter.INSTANCE_SILL_HEIGHT_PARAM).AsDouble()));
            Assert.Equal(new[] { 0.0, 2000 }, new[] { Mm((door.Location as LocationPoint).Point.X), Mm((door.Location as LocationPoint).Point.Y) });
        }

        [Fact]
        public void FixWidthFromWallEnd_AndAxisAverageBetweenGridAndWallEnd()
        {
            UIApplication app = NewProjectWithWalls();
            Document doc = app.ActiveUIDocument.Document;
            // 垛宽定距 300: 离交接墙 (200 厚) 边 300 处起一樘 1500 宽的窗, 中心 100 + 300 + 750
            TgRevit.Pick(1000, 0);
            // Draw type index 1 is the fixed-width mode: the 100 mm half-thickness plus the 300 mm
            // fixed width plus a 750 mm half window gives a centre at 1150.
            RunWithDialog<WinFrom>(new DrawWin(), app, f => { f.m_SpinWidth.Text = "1500"; f.m_SpinFixWidth.Text = "300"; f.m_ComboDrawType.SelectedIndex = 1; });
            Assert.Equal(1150, Mm((Only(app, BuiltInCategory.OST_Windows).Location as LocationPoint).Point.X));
            // 轴线等分: 轴线 6000 与墙端 9000 之间的中点
            TgRevit.Pick(7000, 0);
            // Index 2 is the axis-average mode: the pick at 7000 lies between grid 6000 and wall
            // end 9000, so the centre is (6000 + 9000) / 2 = 7500.
            RunWithDialog<WinFrom>(new DrawWin(), app, f => f.m_ComboDrawType.SelectedIndex = 2);
            // Contains is used instead of Only because the first window from this test is still in
            // the model.
            Assert.Contains(TgRevit.All<FamilyInstance>(doc), f => f.Category.Name == "窗" && Mm((f.Location as LocationPoint).Point.X) == 7500);
        }

        [Fact]
        public void TypeNameAndIdRules()
        {
            // This test never calls NewProjectWithWalls, so it resets the dialog data itself.
            GLOBAL_WINDOOR.m_DlgData = new WinDoorData();
            string root = WinDoorUtility.STR_RFA_FILE_PATH();
            // For the 子母门 path the third size, 900, is appended to the name; for 平开门 the 300 is
            // left out.
            Assert.Equal("1500 * 2100 mm 900 mm", WinDoorUtility.GenerateFamilySymbolName(root + @"门\子母门\a.rfa", 1500, 2100, 900));
            Assert.Equal("900 * 2100 mm", WinDoorUtility.GenerateFamilySymbolName(root + @"门\平开门\a.rfa", 900, 2100, 300));
            // 前缀取 OpeningLabel.ini; 凸窗在窗之前, 子母门在门之前; 类型不在 ini 里时取节的缺省 C / M
            Assert.Equal("TC1518", WinDoorUtility.GenerateFamilySymbolID(root + @"窗\凸窗\a.rfa", "普通窗", 1500, 1800));
            Assert.Equal("C1518", WinDoorUtility.GenerateFamilySymbolID(root + @"窗\平开窗\a.rfa", "普通窗", 1500, 1800));
            // Width 1200 gives 12 and height 1500 gives 15, producing C1215.
            Assert.Equal("C1215", WinDoorUtility.GenerateFamilySymbolID(root + @"窗\平开窗\a.rfa", "高窗", 1200, 1500));
            Assert.Equal("ZMM1521", WinDoorUtility.GenerateFamilySymbolID(root + @"门\子母门\a.rfa", "普通门", 1500, 2100));
            // Width 1000 gives 10 and height 2100 gives 21 after the M prefix.
            Assert.Equal("M1021", WinDoorUtility.GenerateFamilySymbolID(root + @"门\平开门\a.rfa", "卷帘门", 1000, 2100));
        }
    }
}
