/*
 * Runs Revit commands in tests the way the host would. NewProject puts a fresh session on the
 * shared RevitStandIn state, clears its queues and opens a new project. Pick and RunFilled queue
 * points and dialog input on that same state, and Run executes a command against the active
 * document and settles its transaction. Queued input must be added after NewProject and before
 * Run, because NewProject clears the queues.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

namespace Tg.Tests
{
    /// <summary>
    /// 测试里的 Revit: 与宿主替身一样新建项目文档, 排好拾取, 像宿主那样运行外部命令
    /// </summary>
    public static class TgRevit
    {
        /// <summary>新的 Revit 会话与项目文档 (标高 1/标高 2, 活动视图为标高 1 楼层平面 1:100)</summary>
        public static UIApplication NewProject()
        {
            Autodesk.Revit.ApplicationServices.Application app = new Autodesk.Revit.ApplicationServices.Application();
            UIApplication uiapp = new UIApplication(app);
            // Stored on RevitStandIn so that every later queue and run in the test uses this
            // session.
            RevitStandIn.UIApplication = uiapp;
            RevitStandIn.ClearQueues();
            RevitStandIn.Posted.Clear();
            RevitStandIn.NewProjectDocument(app);
            return uiapp;
        }

        /// <summary>像宿主那样运行命令: Automatic 模式的命令在事务里运行, 命令结束时仍开着的事务回滚</summary>
        public static Result Run(IExternalCommand cmd, UIApplication uiapp)
        {
            string msg = "";
            // StartAutomatic returns null for commands that get no automatic transaction. A
            // non-null transaction is committed only when the command succeeds. Any transaction
            // still open afterwards, including that one after a failure or cancel, is rolled back
            // on the next step.
            Transaction auto = RevitStandIn.StartAutomatic(cmd, uiapp.ActiveUIDocument.Document);
            Result r = cmd.Execute(new ExternalCommandData(uiapp), ref msg, new ElementSet());
            if (auto != null && r == Result.Succeeded) { auto.Commit(); }
            RevitStandIn.RollBackOpenTransaction(uiapp.ActiveUIDocument.Document);
            // 拖拽的窗口过程在终结器里还原: 在下一个命令前做完, 免得还原成已回收的过程
            GC.Collect();
            GC.WaitForPendingFinalizers();
            return r;
        }

        /// <summary>像宿主的 dlg 行那样: 排好的对话框输入 ("控件=值", 或 "按钮") 在命令运行期间交给弹出的对话框</summary>
        public static Result RunFilled(IExternalCommand cmd, UIApplication uiapp, params string[] dlg)
        {
            foreach (string d in dlg)
            {
                // Splits at the first '=', so "txtName=A=B" queues control "txtName" with value
                // "A=B". An entry without '=', such as "OK", is queued with a null value.
                int i = d.IndexOf('=');
                RevitStandIn.QueueDialog(i < 0 ? d : d.Substring(0, i), i < 0 ? null : d.Substring(i + 1));
            }
            // A Windows Forms timer ticks only while a message loop pumps, so FillDialogs runs
            // every 50 ms during the modal dialogs the command opens. The finally block stops the
            // timer even if the command throws.
            System.Windows.Forms.Timer t = new System.Windows.Forms.Timer { Interval = 50 };
            t.Tick += (s, e) => RevitStandIn.FillDialogs();
            t.Start();
            try { return Run(cmd, uiapp); }
            finally { t.Stop(); t.Dispose(); }
        }

        /// <summary>排一个拾取点 (毫米)</summary>
        public static void Pick(double x, double y)
        {
            // Converts millimetres to Revit's internal feet: Pick(1000, 2000) queues about
            // (3.2808, 6.5617, 0).
            RevitStandIn.QueuePoint(new XYZ(x / 304.8, y / 304.8, 0));
        }

        /// <summary>
        /// Returns every element whose class is T, in collector order. Callers use Single on it to
        /// assert that exactly one exists.
        /// </summary>
        public static List<T> All<T>(Document doc) where T : Element
        {
            return new FilteredElementCollector(doc).OfClass(typeof(T)).Cast<T>().ToList();
        }
    }
}
