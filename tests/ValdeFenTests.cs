using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows.Forms;
using Autodesk.Revit;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using ValdeFen;
using Xunit;
using Form = System.Windows.Forms.Form;

namespace Tg.Tests
{
    /// <summary>宿主替身与 ValdeFen 的公共对话框、钩子、拖拽与类型构建</summary>
    public class ValdeFenTests
    {
        /// <summary>
        /// Native test helpers: TgFireKey injects a virtual key, and the two counters let tests
        /// check that hooks and window subclassing were undone.
        /// </summary>
        [DllImport("tgwin32")] static extern int TgFireKey(int vk);
        [DllImport("tgwin32")] static extern int TgHookCount(int kind);
        [DllImport("tgwin32")] static extern int TgSubclassCount();

        // 像用户那样: 对话框出现后过一会儿做 action
        static void After(int ms, Action action)
        {
            // A WinForms timer ticks on the UI thread's message loop, so the action runs inside
            // the modal loop that ShowDialog starts after After returns; stopping first keeps it
            // from firing twice.
            System.Windows.Forms.Timer t = new System.Windows.Forms.Timer { Interval = ms };
            t.Tick += (s, e) => { t.Stop(); action(); };
            t.Start();
        }

        static void Pump(int ms)
        {
            // Handles pending messages in 20 ms slices; Pump(200) runs ten rounds so windows can
            // finish showing.
            for (int t = 0; t < ms; t += 20) { Application.DoEvents(); Thread.Sleep(20); }
        }

        /// <summary>宿主进程: 按 .addin 启动插件并打印结果, 新建项目, 按输入的行列出图元</summary>
        public static string RunHost(string input)
        {
            // Runs the host executable under mono from the output folder, quoted because the
            // folder name contains a space.
            ProcessStartInfo psi = new ProcessStartInfo("mono", "\"" + Path.Combine(TgTestEnv.OutDir, "Revit 2019", "Revit.exe") + "\"")
            {
                UseShellExecute = false, RedirectStandardInput = true, RedirectStandardOutput = true,
                StandardOutputEncoding = System.Text.Encoding.UTF8,
            };
            using (Process p = Process.Start(psi))
            {
                p.StandardInput.Write(input);
                // Closing stdin marks the end of the command script; reading all output before
                // WaitForExit keeps a full pipe buffer from blocking the child.
                p.StandardInput.Close();
                string output = p.StandardOutput.ReadToEnd();
                p.WaitForExit();
                return output;
            }
        }

        [Fact]
        public void Host_StartsManifestApplication_AndListsNewProject()
        {
            TgTestEnv.Reset();
            File.WriteAllText(Path.Combine(TgTestEnv.AddinDir, "TgUIApp.addin"),
                "<RevitAddIns><AddIn Type=\"Application\"><Assembly>" + TgTestEnv.OutDir + "\\2019\\TgUIApp.dll</Assembly>" +
                "<FullClassName>TgUIApp.TgInsApp</FullClassName></AddIn></RevitAddIns>");
            string output = RunHost("list\nquit\n");
            // The test expects startup to be reported as failed, yet the host still creates the
            // project and handles the "list" line.
            Assert.Contains("TgUIApp.TgInsApp OnStartup: Failed", output);
            Assert.Contains("新建项目: 项目1, 活动视图 标高 1 1:100", output);
            // Output lines are tab-separated; the level row must carry both the name and its
            // elevation in millimetres.
            Assert.Contains(output.Split('\n'), l => l.Contains("\tLevel\t") && l.Contains("标高 2") && l.Contains("3000 mm"));
        }

        [Fact]
        public void ViewDlg_ListsPlans_OkActivatesChosen_EvenWithOnePlan()
        {
            UIApplication uiapp = TgRevit.NewProject();
            UIDocument uidoc = uiapp.ActiveUIDocument;
            TgViewDlg dlg = new TgViewDlg(uidoc, uidoc.Document);
            // Reads the private list box by field name, so renaming the dialog's fields breaks
            // this test.
            ListBox lst = TgTestEnv.Field<ListBox>(dlg, "lstbox");
            Assert.Equal(new[] { "楼层平面：标高 1", "楼层平面：标高 2" }, lst.Items.Cast<string>());
            // Index 1 picks the second plan, so OK must move the active view off the first one.
            After(300, () => { lst.SelectedIndex = 1; TgTestEnv.Field<Button>(dlg, "btnOK").PerformClick(); });
            dlg.ShowDialog(new TgRevitWindowHandle(IntPtr.Zero));
            Assert.Equal(DialogResult.OK, dlg.DialogResult);
            Assert.Equal("标高 2", uidoc.ActiveView.Name);

            // 只有一个平面时不预选, 确定仍然激活它
            Document doc = uidoc.Document;
            using (Transaction t = new Transaction(doc, "删除"))
            {
                t.Start();
                // After this deletion only one plan remains; OK must still activate it even though
                // nothing is preselected.
                doc.Delete(TgRevit.All<ViewPlan>(doc).First(v => v.Name == "标高 1").Id);
                t.Commit();
            }
            TgViewDlg one = new TgViewDlg(uidoc, doc);
            After(300, () => TgTestEnv.Field<Button>(one, "btnOK").PerformClick());
            one.ShowDialog(new TgRevitWindowHandle(IntPtr.Zero));
            Assert.Equal(DialogResult.OK, one.DialogResult);
            Assert.Equal("标高 2", uidoc.ActiveView.Name);
        }

        [Fact]
        public void ViewDlg_NoPlans_OkDoesNotReportOk()
        {
            // 没有楼层平面时按确定: 不出错, 也不报 OK
            UIApplication uiapp = TgRevit.NewProject();
            UIDocument uidoc = uiapp.ActiveUIDocument;
            Document doc = uidoc.Document;
            using (Transaction t = new Transaction(doc, "删除"))
            {
                t.Start();
                foreach (ViewPlan v in TgRevit.All<ViewPlan>(doc)) { doc.Delete(v.Id); }
                t.Commit();
            }
            TgViewDlg dlg = new TgViewDlg(uidoc, doc);
            After(300, () => TgTestEnv.Field<Button>(dlg, "btnOK").PerformClick());
            dlg.ShowDialog(new TgRevitWindowHandle(IntPtr.Zero));
            // With an empty list, pressing OK must leave the result at something other than OK.
            Assert.NotEqual(DialogResult.OK, dlg.DialogResult);
        }

        // 造不出构件的引导 (如尺寸不合)
        class FailingJig : TgJig { public override bool CreateJig() => false; }

        [Fact]
        public void Jig_BuildFails_CleanupKeepsLibraryFamilies()
        {
            // 像命令那样: 建引导族失败后照常卸载并删除引导族文件, 族库里的族一个不少
            string lib = RevitStandIn.LocalPath(TgUtility.GetTgFamilyPath());
            string[] before = Directory.GetFiles(lib, "*.rfa");
            Assert.NotEmpty(before);
            FailingJig jig = new FailingJig { GbvUIapp = TgRevit.NewProject() };
            // Building fails because CreateJig returns false; cleanup must then remove only the
            // jig file, so the library listing matches before and after, order included.
            Assert.False(jig.CreatJigFile(100));
            jig.UnloadJigFamilyAndDeleteFile();
            Assert.Equal(before, Directory.GetFiles(lib, "*.rfa"));
        }

        [Fact]
        public void Hooks_EscClosesDialog_PromptTakesTypedKeys_JigFollowsPicks()
        {
            UIApplication uiapp = TgRevit.NewProject();
            UIDocument uidoc = uiapp.ActiveUIDocument;
            TgViewDlg dlg = new TgViewDlg(uidoc, uidoc.Document);
            After(300, () => TgFireKey(0x1B));
            dlg.ShowDialog(new TgRevitWindowHandle(IntPtr.Zero));
            Assert.NotEqual(DialogResult.OK, dlg.DialogResult);
            // After Escape closes the dialog, no hook of kind 0 may remain.
            Assert.Equal(0, TgHookCount(0));

            // 浮动提示: 视图窗口保持焦点, 键从另一线程来 (宿主的 key 行); 关闭时还原视图窗口过程
            GC.Collect();
            GC.WaitForPendingFinalizers();
            int subclassed = TgSubclassCount();
            Form revit = new Form { Text = "Revit" };
            revit.Show();
            TgFloatPromptDlg prompt = new TgFloatPromptDlg(IntPtr.Zero);
            prompt.SetFloatState("起始轴号:", true, "", true);
            Pump(200);
            // Focus goes back to the other form, so the prompt must take keys without holding
            // focus.
            revit.Focus();
            // Sends keys 1, 2, period, 5 and Enter from another thread while WaitInput blocks, so
            // the entered value reads 12.5.
            new Thread(() => { Thread.Sleep(300); foreach (int vk in new[] { 0x31, 0x32, 0xBE, 0x35, 0x0D }) TgFireKey(vk); }).Start();
            prompt.WaitInput();
            Assert.False(prompt.IsCanceled());
            Assert.Equal(12.5, prompt.GetInputValueAsDouble());
            new Thread(() => { Thread.Sleep(300); TgFireKey(0x1B); }).Start();
            prompt.WaitInput();
            Assert.True(prompt.IsCanceled());
            prompt.Close();
            // Closing the prompt must restore the window procedure it replaced, bringing the count
            // back to the baseline.
            Assert.Equal(subclassed, TgSubclassCount());
            revit.Close();

            // 拖拽: 每次拾取前宿主把鼠标移到该点, UpData 收到的屏幕点换回模型点即拾取点
            TgCurveJig jig = new TgCurveJig(uidoc);
            XYZ seen = null;
            // The handler turns the screen location from the mouse event back into a model point.
            jig.UpData = (j, e) => seen = j.ScreenPtToRevitPt(e.Location);
            TgRevit.Pick(3000, 1500);
            XYZ picked = uidoc.Selection.PickPoint("请选择点");
            // The model works in feet, so 60 / 304.8 is a tolerance of 60 mm.
            Assert.True(seen.DistanceTo(picked) < 60 / 304.8, "jig saw " + seen);
            // Keeps the jig reachable until after the pick, so its handler stays live throughout.
            GC.KeepAlive(jig);
        }

        [Fact]
        public void Builders_CreateTheTypesCallersLookUp()
        {
            Document doc = TgRevit.NewProject().ActiveUIDocument.Document;
            using (Transaction t = new Transaction(doc, "创建族"))
            {
                // The builders add elements, so they run inside an open transaction.
                t.Start();
                Assert.True(TgUtility.CreateTgGridFamily(doc));
                Assert.True(TgUtility.CreateTgGridDimFamily(doc));
                Assert.True(TgUtility.CreateTgTextType(doc));
                t.Commit();
            }
            string[] grids = TgRevit.All<GridType>(doc).Select(g => g.Name).ToArray();
            Assert.Contains("Tg直线显示轴号_4.5_1.0", grids);
            Assert.Contains("Tg弧线隐藏轴号", grids);
            GridType shown = TgRevit.All<GridType>(doc).First(g => g.Name == "Tg直线显示轴号_3_0.5");
            // The bubble symbol parameter holds the id of the head family type, which is looked up
            // to check its name.
            Element head = doc.GetElement(shown.get_Parameter(BuiltInParameter.GRID_BUBBLE_SYMBOL).AsElementId());
            Assert.Equal("TG字宽 0.5", head.Name);
            Assert.Equal(2, shown.get_Parameter(BuiltInParameter.GRID_BUBBLE).AsInteger());
            Assert.Contains(TgRevit.All<DimensionType>(doc), d => d.Name == ValdeFen.Properties.Resources.TG_LINER_GRID_DIM_3MM);
            TextNoteType text = TgRevit.All<TextNoteType>(doc).First(d => d.Name == "Tg文字 5mm");
            // TEXT_SIZE is stored in feet: multiplying by 304.8 gives millimetres, and rounding to
            // three places absorbs float error, so 5 / 304.8 ft reads 5.0.
            Assert.Equal(5.0, Math.Round(text.get_Parameter(BuiltInParameter.TEXT_SIZE).AsDouble() * 304.8, 3));
        }
    }
}
