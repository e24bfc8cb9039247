/*
 * Runs SelmeZo tool commands on a project made by TgRevit.NewProject. RevitStandIn.QueueBox and
 * QueueElement supply the picks a command asks for. Results are read back from the document, from
 * RevitStandIn.Posted, from console output, or from TgPostedKeys for posted keystrokes. Millimetre
 * inputs become feet by dividing by 304.8, and areas return to square metres by multiplying by
 * 0.3048². Picks must be queued before the command that consumes them runs, and posted keys are
 * drained once before a sequence so that each read belongs to one command. The About test answers
 * its dialog from a timer, because the dialog must be handled while the command is still running.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using Autodesk.Revit;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
using Autodesk.Revit.DB.Structure;
using Autodesk.Revit.UI;
using SelmeZo;
using Xunit;

namespace Tg.Tests
{
    /// <summary>SelmeZo2 的工具命令: 批量房间, 隐藏与锁定, 文字, 宿主命令, 快捷键命令, 关于</summary>
    public class SelmeZoToolsTests
    {
        /// <summary>
        /// Copies the ASCII keys posted so far into buf, at most max bytes, and returns their
        /// count; the shortcut test relies on each call returning only the keys posted since the
        /// previous one.
        /// </summary>
        [DllImport("../libtgwin32.so")] static extern int TgPostedKeys(byte[] buf, int max);

        /// <summary>
        /// Converts millimetres to feet at z 0: P(10000, 6000) is about (32.81, 19.69) ft.
        /// </summary>
        static XYZ P(double x, double y) => new XYZ(x / 304.8, y / 304.8, 0);

        /// <summary>
        /// Creates a non-structural wall on the active view's level; the caller must already hold
        /// an open transaction.
        /// </summary>
        static Wall NewWall(Document doc, double x1, double y1, double x2, double y2) =>
            Wall.Create(doc, Line.CreateBound(P(x1, y1), P(x2, y2)), doc.ActiveView.GenLevel.Id, false);

        /// <summary>
        /// Queues a rectangle pick, with corners in millimetres, for the next command that asks for
        /// a box selection.
        /// </summary>
        static void Box(double x1, double y1, double x2, double y2) => RevitStandIn.QueueBox(P(x1, y1), P(x2, y2));

        [Fact]
        public void BatchRoom_TwoTaggedRooms_InBoxAroundSplitRectangle()
        {
            UIApplication uiapp = TgRevit.NewProject();
            Document doc = uiapp.ActiveUIDocument.Document;
            Transaction t = new Transaction(doc, "墙");
            t.Start();
            // A 10000 x 6000 mm rectangle split by a wall at x = 4000 gives rooms of 4000 x 6000 =
            // 24 m² and 6000 x 6000 = 36 m².
            NewWall(doc, 0, 0, 10000, 0); NewWall(doc, 10000, 0, 10000, 6000); NewWall(doc, 10000, 6000, 0, 6000); NewWall(doc, 0, 6000, 0, 0);
            NewWall(doc, 4000, 0, 4000, 6000);
            t.Commit();
            Box(-1000, -1000, 11000, 7000);
            Assert.Equal(Result.Succeeded, TgRevit.Run(new BatchRoomCommand(), uiapp));
            List<Room> rooms = TgRevit.All<Room>(doc);
            // Area comes in square feet; multiplied by 0.3048² it is in square metres, then
            // rounded to three places and sorted to match the expected list.
            Assert.Equal(new[] { 24.0, 36.0 }, rooms.Select(r => Math.Round(r.Area * 0.3048 * 0.3048, 3)).OrderBy(a => a));
            List<IndependentTag> tags = TgRevit.All<IndependentTag>(doc);
            Assert.Equal(2, tags.Count);
            // Each room is tagged with the type "TG标记_房间-有面积".
            Assert.All(tags, g => Assert.Equal("TG标记_房间-有面积", doc.GetElement(g.GetTypeId()).Name));
            // 再次运行不重复
            Box(-1000, -1000, 11000, 7000);
            TgRevit.Run(new BatchRoomCommand(), uiapp);
            Assert.Equal(2, TgRevit.All<Room>(doc).Count);
        }

        static Result Run(IExternalCommand cmd, UIApplication uiapp) => TgRevit.Run(cmd, uiapp);

        [Fact]
        public void HideAndLock_ViewHiddenSetAndLockParameter()
        {
            UIApplication uiapp = TgRevit.NewProject();
            Document doc = uiapp.ActiveUIDocument.Document;
            Autodesk.Revit.DB.View view = doc.ActiveView;
            string rfa = Path.Combine(Path.GetTempPath(), "Tg门.rfa");
            // A two-line text file serves as the door family, giving its category and type.
            File.WriteAllText(rfa, "category=门\ntype=M1\n");
            Transaction t = new Transaction(doc, "墙");
            t.Start();
            // w1 spans 0 to 4000 and w2 spans 6000 to 10000, both on y = 0; w3 lies on y = 5000
            // and hosts the door at x = 5000.
            Wall w1 = NewWall(doc, 0, 0, 4000, 0), w2 = NewWall(doc, 6000, 0, 10000, 0), w3 = NewWall(doc, 0, 5000, 10000, 5000);
            doc.LoadFamily(rfa, out Family fam);
            FamilySymbol sym = (FamilySymbol)doc.GetElement(fam.GetFamilySymbolIds().First());
            sym.Activate();
            FamilyInstance door = doc.Create.NewFamilyInstance(P(5000, 5000), sym, w3, StructuralType.NonStructural);
            t.Commit();
            Element[] all = { w1, w2, w3, door };
            // Gives one digit per element in the order w1, w2, w3, door, so "1000" means only w1
            // is affected.
            Func<string> hidden = () => string.Concat(all.Select(e => e.IsHidden(view) ? "1" : "0"));
            Func<string> locked = () => string.Concat(all.Select(e => e.get_Parameter(BuiltInParameter.INSTANCE_ATTACH_ELEM_LOCKED_PARAM).AsInteger()));

            // This box reaches only w1, so hide gives "1000" and hide-other gives "0111"; ShowAll
            // resets the state to "0000" between cases.
            Box(-500, -500, 4500, 500); Run(new HideObjectCommand(), uiapp); Assert.Equal("1000", hidden());
            Run(new ShowAllObjectCommand(), uiapp); Assert.Equal("0000", hidden());
            Box(-500, -500, 4500, 500); Run(new HideOtherObjectCommand(), uiapp); Assert.Equal("0111", hidden());
            Run(new ShowAllObjectCommand(), uiapp);
            // Picking w1 hides its whole category, all three walls ("1110"); the other-category
            // command hides just the door ("0001").
            RevitStandIn.QueueElement(w1.Id); Run(new HideCategoryCommand(), uiapp); Assert.Equal("1110", hidden());
            Run(new ShowAllObjectCommand(), uiapp);
            RevitStandIn.QueueElement(w1.Id); Run(new HideOtherCategoryCommand(), uiapp); Assert.Equal("0001", hidden());
            Run(new ShowAllObjectCommand(), uiapp); Assert.Equal("0000", hidden());

            // Locks are not undone in between: w1, locked by the box, stays locked when lock-other
            // adds w2, w3 and the door, giving "1111".
            Box(-500, -500, 4500, 500); Run(new LockObjectCommand(), uiapp); Assert.Equal("1000", locked());
            Box(-500, -500, 4500, 500); Run(new LockOtherObjectCommand(), uiapp); Assert.Equal("1111", locked());
            Run(new UnLockAllObjectCommand(), uiapp); Assert.Equal("0000", locked());
            // After unlock-all, picking the door locks only its category ("0001");
            // lock-other-category then locks the walls as well.
            RevitStandIn.QueueElement(door.Id); Run(new LockCategoryCommand(), uiapp); Assert.Equal("0001", locked());
            RevitStandIn.QueueElement(door.Id); Run(new LockOtherCategoryCommand(), uiapp); Assert.Equal("1111", locked());
        }

        [Fact]
        public void Text_TypeTg3mm_HostTools_PostCommands()
        {
            UIApplication uiapp = TgRevit.NewProject();
            Document doc = uiapp.ActiveUIDocument.Document;
            // TextCommand makes the type "Tg文字 3mm", 3 mm high (size in feet times 304.8) in the
            // font TG_Simplex, and posts a placement request for it.
            Assert.Equal(Result.Succeeded, Run(new TextCommand(), uiapp));
            TextNoteType tt = TgRevit.All<TextNoteType>(doc).Single(x => x.Name == "Tg文字 3mm");
            Assert.Equal(3, Math.Round(tt.get_Parameter(BuiltInParameter.TEXT_SIZE).AsDouble() * 304.8, 6));
            Assert.Equal("TG_Simplex", tt.get_Parameter(BuiltInParameter.TEXT_FONT).AsString());
            Assert.Equal("PostRequestForElementTypePlacement " + tt.Id + " 文字: Tg文字 3mm", RevitStandIn.Posted.Last());
            IExternalCommand[] tools = { new AlignedDimensionCommand(), new AngularDimensionCommand(), new ArcLengthDimensionCommand(), new LinearDimensionCommand(),
                new RadialDimensionCommand(), new DetailLineCommand(), new RoomCommand(), new RooftopCommand() };
            foreach (IExternalCommand c in tools) { Assert.Equal(Result.Succeeded, Run(c, uiapp)); }
            // Posted starts with the text placement request, so Skip(1) leaves one PostCommand per
            // tool, in the order the tools ran.
            Assert.Equal(new[] { "AlignedDimension", "AngularDimension", "ArcLengthDimension", "LinearDimension", "RadialDimension", "DetailLine", "Room", "RoofByFace" }
                .Select(n => "PostCommand ID_" + n), RevitStandIn.Posted.Skip(1));
        }

        static string PostedKeys()
        {
            byte[] b = new byte[256];
            // Only the count returned by TgPostedKeys is decoded, so the unused zero bytes of the
            // buffer are dropped.
            return System.Text.Encoding.ASCII.GetString(b, 0, TgPostedKeys(b, b.Length));
        }

        [Fact]
        public void ShortcutTools_PostTheirKeys_MissingShortcutShowsMessage()
        {
            TgTestEnv.Reset();
            // 宿主运行过一次: 有漫游目录, 还没有快捷键文件; 启动平台确定时复制安装的文件
            string dir = "/Users/" + Environment.UserName + "/AppData/Roaming/Autodesk/Revit/Autodesk Revit 2019";
            Directory.CreateDirectory(dir);
            File.Delete(Path.Combine(dir, "KeyboardShortcuts.xml"));
            using (DorveVik.TgStartDlg dlg = new DorveVik.TgStartDlg())
                TgTestEnv.Call(dlg, "CopyTgTemplatesFile", "Autodesk Revit 2019");
            UIApplication uiapp = TgRevit.NewProject();
            // Drains the keys posted earlier so that the first read below holds only
            // FloorslabCommand's keys.
            PostedKeys();
            IExternalCommand[] cmds = { new FloorslabCommand(), new HandholdCommand(), new RampCommand(), new StairsCommand(), new TensileroofCommand(), new TrackRoofCommand() };
            // Each command runs and its keys are read at once, pairing Floorslab with LB, Handhold
            // with LGFS, Ramp with PD, Stairs with LT, Tensileroof with LSWD and TrackRoof with
            // JXWD.
            Assert.Equal(new[] { "LB", "LGFS", "PD", "LT", "LSWD", "JXWD" }, cmds.Select(c => { Run(c, uiapp); return PostedKeys(); }));
            // 没有快捷键文件
            File.Delete(Path.Combine(dir, "KeyboardShortcuts.xml"));
            TextWriter stdout = Console.Out;
            StringWriter sw = new StringWriter();
            // The TaskDialog text is expected on the console, so stdout is captured; finally
            // restores it even if the command throws.
            Console.SetOut(sw);
            try { Run(new TrackRoofCommand(), uiapp); }
            finally { Console.SetOut(stdout); }
            // Without the shortcut file nothing is posted, and a warning is shown instead.
            Assert.Equal("", PostedKeys());
            Assert.Contains("TaskDialog [警告！] 未设置快捷键按键!", sw.ToString());
        }

        [Fact]
        public void About_ShowsModeAndVersion_StartOptionWritesPMode()
        {
            TgTestEnv.Reset();
            TgTestEnv.SetLicence("pMode", 1);
            TgTestEnv.SetLicence("Mode", 1);
            UIApplication uiapp = TgRevit.NewProject();
            string[] shown = null;
            // The WinForms timer ticks on the UI thread while the About dialog is open, polling
            // every 300 ms until FindOpen sees the dialog.
            System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer { Interval = 300 };
            timer.Tick += (o, e) =>
            {
                Control dlg = DlgUser.FindOpen("TgInformationDlg");
                if (dlg == null) { return; }
                // The timer is stopped first so that a later tick cannot answer the dialog twice.
                timer.Stop();
                object page = TgTestEnv.Field<object>(dlg, "page");
                CheckBox check = TgTestEnv.Field<CheckBox>(page, "checkbox");
                // The mode label, the version label and the checkbox state are read before
                // anything is changed.
                shown = new[] { TgTestEnv.Field<Label>(page, "label2").Text, TgTestEnv.Field<Label>(page, "label4").Text, check.Checked.ToString() };
                check.Checked = true;
                DlgUser.ClickOn(dlg, "btnOK");
            };
            timer.Start();
            Assert.Equal(Result.Succeeded, Run(new AboutTgRevitInformation(), uiapp));
            // Mode 1 shows as 单机版; with pMode 1 the box starts unchecked, and checking it and then
            // pressing OK writes pMode 0.
            Assert.Equal(new[] { "单机版", "V1.0", "False" }, shown);
            Assert.Equal(0, TgTestEnv.GetValue(TgTestEnv.LicenseKey, "pMode"));
        }
    }
}
