using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Autodesk.Revit;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
using Autodesk.Revit.UI;
using BelriZo;
using Xunit;

namespace Tg.Tests
{
    /// <summary>BelriZo: 阳台, 双跑楼梯, 直线单跑楼梯 (对话框如用户填写, 拾取排好)</summary>
    public class BelriZoTests
    {
        /// <summary>
        /// Feet per millimetre, because Revit stores lengths in feet: 1200 mm is 1200 * Mm, about
        /// 3.937 ft.
        /// </summary>
        const double Mm = 1 / 304.8;

        /// <summary>
        /// Converts the feet value back to millimetres and compares to one decimal place, so
        /// 2519.96 rounds to 2520.0 and passes against 2520, but 2519.9 fails.
        /// </summary>
        static void Near(double mm, double ft) => Assert.Equal(mm, ft / Mm, 1);

        [Fact]
        public void Balcony_FromThreePicks_FloorWallsAndGroup()
        {
            UIApplication app = TgRevit.NewProject();
            Document doc = app.ActiveUIDocument.Document;
            // The first two picks give the 3000 mm edge along X, and the third lies at Y -800 on
            // the negative side; the floor is expected to reach 1200 mm that way, from Y 0 to
            // -1200.
            TgRevit.Pick(0, 0); TgRevit.Pick(3000, 0); TgRevit.Pick(1500, -800);
            Assert.Equal(Result.Succeeded, TgRevit.RunFilled(new DrawBalcony(), app, "阳台类型=半边阳台", "挑出长度=1200", "栏板宽度=120", "栏板高度=1000", "阳台板厚=100", "板面标高=-50"));
            Floor floor = TgRevit.All<Floor>(doc).Single();
            Assert.Equal("阳台板-混凝土-100mm", floor.Name);
            BoundingBoxXYZ fb = floor.get_BoundingBox(null);
            Near(0, fb.Min.X); Near(3000, fb.Max.X); Near(-1200, fb.Min.Y); Near(0, fb.Max.Y);
            // The 板面标高 entry of -50 is expected back as the floor's height-above-level offset.
            Near(-50, floor.get_Parameter(BuiltInParameter.FLOOR_HEIGHTABOVELEVEL_PARAM).AsDouble());
            // 半边阳台: 外墙 B 与终点侧墙 C, 中线在栏板宽度一半处
            List<Wall> walls = TgRevit.All<Wall>(doc);
            Assert.Equal(2, walls.Count);
            Assert.All(walls, w => { Assert.Equal("阳台栏板-砌体-普通砖-120mm", w.Name); Near(120, w.Width); Near(1000, w.get_Parameter(BuiltInParameter.WALL_USER_HEIGHT_PARAM).AsDouble()); });
            Line b = (Line)((LocationCurve)walls[0].Location).Curve, c = (Line)((LocationCurve)walls[1].Location).Curve;
            // Wall centres sit half of the 120 mm parapet inside the floor edge: Y = -1200 + 60 =
            // -1140 for the outer wall, and X = 3000 - 60 = 2940 for the end wall, whose length is
            // 1200 - 60 = 1140.
            Near(-1140, b.Origin.Y); Near(3000, b.Length);
            Near(2940, c.Origin.X); Near(1140, c.Length);
            Group g = TgRevit.All<Group>(doc).Single();
            Assert.Equal("阳台", g.GroupType.Name);
            // Three members, matching the one floor and two walls found above.
            Assert.Equal(3, g.GetMemberIds().Count);
        }

        [Fact]
        public void DoubleStair_MeasuredStairwell_RunsLandingRailings()
        {
            UIApplication app = TgRevit.NewProject();
            Document doc = app.ActiveUIDocument.Document;
            // The two picks measure a 2800 mm stairwell. With the 200 mm well, each run is (2800 -
            // 200) / 2 = 1300 wide, and 1300 is also the last number of the stair type name, after
            // riser 150 and tread 280.
            TgRevit.Pick(0, 0); TgRevit.Pick(2800, 0);   // 量梯间宽度
            TgRevit.Pick(1000, 2000);                     // 放置点 (左下角)
            Assert.Equal(Result.Succeeded, TgRevit.RunFilled(new RectStairCommand(), app, "井宽=200", "踏步高度=150", "踏步宽度=280", "平台宽度=1200", "上楼位置=右边", "平台类型=矩形",
                "外侧扶手=1", "内侧扶手=1", "梯间宽度<", "确定"));
            Stairs s = TgRevit.All<Stairs>(doc).Single();
            Assert.Equal("Evdefen-150.0-280.0-1300.0", doc.GetElement(s.GetTypeId()).Name);
            List<StairsRun> runs = TgRevit.All<StairsRun>(doc).OrderBy(r => r.BaseElevation).ToList();
            Assert.Equal(2, runs.Count);
            // Ten risers of 150 mm make each run 1500 mm high, half the 3000 mm top of the stair
            // box; ten risers leave nine treads, so a run is 9 * 280 = 2520 long.
            Assert.All(runs, r => { Near(1300, r.ActualRunWidth); Assert.Equal(10, r.ActualRisersNumber); Near(1500, r.Height); });
            Line l1 = (Line)((LocationCurve)runs[0].Location).Curve, l2 = (Line)((LocationCurve)runs[1].Location).Curve;
            // The first run's centre line is at X = 1000 + 1300 / 2 = 1650. The second is one run
            // width plus the well further on, 1650 + 1300 + 200 = 3150, and starts at the landing
            // height of 1500.
            Near(1650, l1.Origin.X); Near(2000, l1.Origin.Y); Near(2520, l1.Length);
            Near(1650 + 1500, l2.Origin.X); Near(1500, l2.Origin.Z);
            StairsLanding landing = TgRevit.All<StairsLanding>(doc).Single();
            Near(1500, landing.BaseElevation);
            BoundingBoxXYZ box = s.get_BoundingBox(null);
            // In X the box spans the measured 2800 from the placement corner, 1000 to 3800; in Y
            // it spans the run length plus the 1200 landing: 2000 + 2520 + 1200 = 5720.
            Near(1000, box.Min.X); Near(3800, box.Max.X); Near(2000 + 2520 + 1200, box.Max.Y); Near(3000, box.Max.Z);
            // 两侧扶手: 外侧走平台外沿, 内侧跨梯井
            List<Railing> rails = s.GetAssociatedRailings().Select(id => (Railing)doc.GetElement(id)).ToList();
            Assert.Equal(2, rails.Count);
            // Path segment counts of the two railings, in the order GetAssociatedRailings returns
            // them.
            Assert.Equal(new[] { 5, 3 }, rails.Select(r => r.GetPath().Count));
        }

        [Fact]
        public void SingleStair_MeasuredWidthAndLength_Rotated()
        {
            UIApplication app = TgRevit.NewProject();
            Document doc = app.ActiveUIDocument.Document;
            // 放置时按 Esc: 命令报取消
            Assert.Equal(Result.Cancelled, TgRevit.RunFilled(new RectLinearSingleStairCommand(), app, "确定"));
            // Picks are used in dialog order: a width of 1100 from the first pair, a length of
            // 3900 from the second, then the placement point.
            TgRevit.Pick(0, 0); TgRevit.Pick(0, 1100);    // 宽度
            TgRevit.Pick(0, 0); TgRevit.Pick(3900, 0);    // 长度
            TgRevit.Pick(5000, 0);                        // 放置点
            Assert.Equal(Result.Succeeded, TgRevit.RunFilled(new RectLinearSingleStairCommand(), app, "最大踢面高=175", "插入点=左下", "宽度<", "长度<", "角度=90", "确定"));
            StairsRun run = TgRevit.All<StairsRun>(doc).Single();
            Near(1100, run.ActualRunWidth);
            // A maximum riser of 175 over the 3000 mm height needs 3000 / 175 = 17.1, rounded up
            // to 18 risers of about 166.7 mm.
            Assert.Equal(18, run.ActualRisersNumber);
            Near(3000, run.Height);
            Line l = (Line)((LocationCurve)run.Location).Curve;
            // At 90 degrees the run points along +Y, and its centre line is at 5000 - 1100 / 2 =
            // 4450 from the 左下 placement point.
            Near(4450, l.Origin.X); Near(0, l.Origin.Y); Near(3900, l.Length);
            Assert.Equal(1, l.Direction.Y, 6);
            Assert.Equal(2, TgRevit.All<Railing>(doc).Count);
        }

        // 左边上楼, 弧形平台; 只留内侧扶手 (经过插入角点的是外侧扶手), 只留内侧梯梁
        [Fact]
        public void DoubleStair_LeftTurnArcLanding_RailAndBeamOptions()
        {
            UIApplication app = TgRevit.NewProject();
            Document doc = app.ActiveUIDocument.Document;
            // 先取消一次放置 (命令报取消; 替身不撤销, 预览族留在项目里), 再画的楼梯照样建成
            Assert.Equal(Result.Cancelled, TgRevit.RunFilled(new RectStairCommand(), app, "确定"));
            // Only the placement point is queued; run width, well and landing come from the dialog
            // entries and are not measured.
            TgRevit.Pick(0, 0);
            Assert.Equal(Result.Succeeded, TgRevit.RunFilled(new RectStairCommand(), app, "梯段宽度=1200", "井宽=200", "平台宽度=1200",
                "上楼位置=左边", "平台类型=弧形", "外侧扶手=0", "内侧扶手=1", "内侧梯梁=1", "外侧梯梁=0", "确定"));
            Stairs s = TgRevit.All<Stairs>(doc).Single();
            List<StairsRun> runs = TgRevit.All<StairsRun>(doc).OrderBy(r => r.BaseElevation).ToList();
            // The overall width is 1200 + 200 + 1200 = 2600; the first run's centre starts at 2600
            // - 600 = 2000 and the second at 600.
            Near(2000, ((LocationCurve)runs[0].Location).Curve.GetEndPoint(0).X);
            Near(600, ((LocationCurve)runs[1].Location).Curve.GetEndPoint(0).X);
            // The expected top Y adds 1300, half the 2600 overall width, to the run length of 2520
            // and the landing width of 1200.
            Near(2520 + 1200 + 1300, s.get_BoundingBox(null).Max.Y);
            // Each run has one support on its left and none on its right, matching 内侧梯梁=1 and
            // 外侧梯梁=0.
            Assert.All(runs, r => { Assert.Single(r.GetLeftSupports()); Assert.Empty(r.GetRightSupports()); });
            Railing rail = s.GetAssociatedRailings().Select(id => (Railing)doc.GetElement(id)).Single();
            // Every segment of the single remaining railing starts between X 1200 and 1400, the
            // two edges of the 200 mm well, with 1 mm of slack on either side.
            Assert.All(rail.GetPath(), c => Assert.InRange(c.GetEndPoint(0).X / Mm, 1199, 1401));
        }
    }
}
