// 替身: Revit 程序本身 (Revit.exe, 启动平台所启动的). 读 <Common AppData>\Autodesk\Revit\Addins\2019\*.addin,
// 启动其中的 Application 插件 (OnStartup, 打印结果与功能区), 新建项目文档, 然后按标准输入逐行工作:
//   pick x y z | pick <id> | box x1 y1 x2 y2 | answer N      放进拾取/对话框答案队列 (毫米), 写在用它的命令之前
//   dlg <控件> [值|@x,y]                                      对话框输入: 设值 (焦点进控件, 输入, 再移到下一个), 无值则单击, @x,y 点控件内一点; 已开着的对话框
//                                                             当即按顺序收到, 否则写在命令之前, 依次交给弹出的对话框; 带空格的控件名加引号
//   click <按钮文字> | run <dll> <命名空间.类>                  运行外部命令
//   key <文字> (Enter, Esc 等按名称)                           触发代码注册的键盘钩子
//   list | quit                                                列出图元 | OnShutdown 后退出
// 主线程跑 WinForms 消息循环 (无模式对话框要它), 标准输入在后台线程读, 命令经 BeginInvoke 回主线程执行.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using System.Xml;
using Autodesk.Revit;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Microsoft.Win32;
using RevitApp = Autodesk.Revit.ApplicationServices.Application;

namespace RevitHost
{
    static class Program
    {
        [DllImport("tgwin32")] static extern int TgFireKey(int vk);
        [DllImport("tgwin32")] static extern int TgHookCount(int kind);

        const string Year = "2019";
        static RevitApp s_app;
        static UIApplication s_uiapp;
        static UIControlledApplication s_ctrl;
        static readonly List<KeyValuePair<string, IExternalApplication>> s_started = new List<KeyValuePair<string, IExternalApplication>>();
        static Control s_ui;
        static int s_pending;           // 已交给主线程而未做完的行数
        static int s_hookBase;          // 命令开始时的键盘钩子数
        static Thread s_main;

        [STAThread]
        static void Main()
        {
            Console.OutputEncoding = new UTF8Encoding(false);
            s_main = Thread.CurrentThread;
            s_ui = new Control();
            IntPtr h = s_ui.Handle;
            // 视图窗口: 拾取后键盘焦点回到它 (RevitStandIn.ViewWindow)
            Form view = new Form { Text = "Revit " + Year, ShowInTaskbar = false };
            view.Show();
            RevitStandIn.ViewWindow = view;
            s_app = new RevitApp();
            s_uiapp = new UIApplication(s_app);
            RevitStandIn.UIApplication = s_uiapp;
            s_ctrl = new UIControlledApplication(s_app);
            // 插件弹出的消息框 (模态): 打印其文字, 如用户按下默认按钮那样关掉; 用自己的计时器, 对话框输入按下的按钮弹出的消息框也关得掉
            System.Windows.Forms.Timer boxes = new System.Windows.Forms.Timer { Interval = 100 };
            boxes.Tick += (o, e) => CloseMessageBoxes();
            boxes.Start();
            System.Windows.Forms.Timer dialogs = new System.Windows.Forms.Timer { Interval = 100 };
            dialogs.Tick += (o, e) => RevitStandIn.FillDialogs();
            dialogs.Start();
            LoadAddins();
            PrintRibbon();
            // Revit itself opens no document at startup; a new project is made here so that
            // commands have an active document.
            UIDocument uidoc = RevitStandIn.NewProjectDocument(s_app);
            Console.WriteLine("新建项目: " + uidoc.Document.Title + ", 活动视图 " + uidoc.ActiveView.Name + " 1:" + uidoc.ActiveView.Scale);
            new Thread(ReadInput) { IsBackground = true }.Start();
            System.Windows.Forms.Application.Run();
        }

        // 注册表 HKLM ...\Shell Folders 的 "Common AppData" (Mono 的注册表, MONO_REGISTRY_PATH), 否则环境变量 TG_COMMON_APPDATA
        static string CommonAppData()
        {
            string s = null;
            try
            {
                s = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Microsoft\Windows\CurrentVersion\Explorer\Shell Folders")?.GetValue("Common AppData") as string;
            }
            catch (Exception) { }
            return string.IsNullOrEmpty(s) ? Environment.GetEnvironmentVariable("TG_COMMON_APPDATA") : s;
        }

        static void LoadAddins()
        {
            string common = CommonAppData();
            string dir = common == null ? null : Path.Combine(RevitStandIn.LocalPath(common), "Autodesk", "Revit", "Addins", Year);
            if (dir == null || !Directory.Exists(dir))
            {
                Console.WriteLine("没有插件目录: " + (dir ?? "(Common AppData 未设置)"));
                return;
            }
            foreach (string file in Directory.GetFiles(dir, "*.addin").OrderBy(f => f))
            {
                XmlDocument x = new XmlDocument();
                x.Load(file);
                // Only Application entries are started; Command entries, which Revit lists under
                // External Tools, are ignored, and the per-user Addins folder that Revit also
                // reads is not searched.
                foreach (XmlElement a in x.SelectNodes("//AddIn[@Type='Application']"))
                {
                    string cls = a["FullClassName"]?.InnerText.Trim();
                    string path = RevitStandIn.LocalPath(a["Assembly"]?.InnerText.Trim() ?? "");
                    try
                    {
                        path = Path.Combine(Path.GetDirectoryName(file), path);
                        IExternalApplication ea = (IExternalApplication)Activator.CreateInstance(Assembly.LoadFrom(path).GetType(cls, true));
                        Result r = ea.OnStartup(s_ctrl);
                        Console.WriteLine(cls + " OnStartup: " + r);
                        if (r == Result.Succeeded) { s_started.Add(new KeyValuePair<string, IExternalApplication>(cls, ea)); }
                    }
                    catch (Exception e)
                    {
                        Console.WriteLine(cls + " OnStartup: 异常 " + Describe(e));
                    }
                }
            }
        }

        static void CloseMessageBoxes()
        {
            foreach (Form f in System.Windows.Forms.Application.OpenForms.Cast<Form>().ToList())
            {
                FieldInfo text = f.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance);
                if (text != null && f.Visible)
                {
                    Console.WriteLine("消息框 " + f.Text + ": " + text.GetValue(f));
                    f.Close();
                }
            }
        }

        static void PrintRibbon()
        {
            Console.WriteLine("功能区: " + string.Join(" | ", Autodesk.Windows.ComponentManager.Ribbon.Tabs.Select(t => t.Title)));
            Buttons(true);
        }

        // 功能区上全部按钮; print 时按 页签/面板/按钮 打印
        static List<PushButton> Buttons(bool print)
        {
            List<PushButton> all = new List<PushButton>();
            foreach (Autodesk.Windows.RibbonTab tab in Autodesk.Windows.ComponentManager.Ribbon.Tabs)
            {
                List<RibbonPanel> panels = s_ctrl.GetRibbonPanels(tab.Title);
                if (print && panels.Count > 0) { Console.WriteLine("页签 " + tab.Title); }
                foreach (RibbonPanel p in panels)
                {
                    if (print) { Console.WriteLine("  面板 " + p.Name); }
                    foreach (PushButton b in p.GetItems().OfType<PushButton>())
                    {
                        if (print) { Console.WriteLine("    按钮 " + b.Name + " \"" + b.ItemText.Replace("\n", " ") + "\" -> " + b.ClassName + " (" + b.AssemblyName + ")"); }
                        all.Add(b);
                    }
                }
            }
            return all;
        }

        static string Describe(Exception e)
        {
            while (e is TargetInvocationException && e.InnerException != null) { e = e.InnerException; }
            return e.GetType().FullName + ": " + e.Message;
        }

        static double[] Numbers(string[] w) => w.Skip(1).Select(s => double.Parse(s, System.Globalization.CultureInfo.InvariantCulture)).ToArray();

        static void ReadInput()
        {
            StreamReader reader = new StreamReader(Console.OpenStandardInput(), new UTF8Encoding(false));
            string line;
            while ((line = reader.ReadLine()) != null)
            {
                line = line.Trim();
                if (line.Length == 0 || line[0] == '#') { continue; }
                string[] w = line.Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
                string rest = line.Substring(w[0].Length).Trim();
                try
                {
                    switch (w[0].ToLowerInvariant())
                    {
                        case "pick":
                            WaitIdle();
                            double[] n = Numbers(w);
                            if (n.Length == 1) { RevitStandIn.QueueElement(new ElementId((int)n[0])); }
                            else { RevitStandIn.QueuePoint(new XYZ(n[0] / 304.8, n[1] / 304.8, n.Length > 2 ? n[2] / 304.8 : 0)); }
                            break;
                        case "box":
                            WaitIdle();
                            double[] b = Numbers(w);
                            RevitStandIn.QueueBox(new XYZ(b[0] / 304.8, b[1] / 304.8, 0), new XYZ(b[2] / 304.8, b[3] / 304.8, 0));
                            break;
                        case "dlg":
                            WaitIdle();
                            int q = rest.StartsWith("\"") ? rest.IndexOf('"', 1) : -1;
                            string[] dv = q > 0 ? (rest.Substring(q + 1).Trim().Length > 0 ? new[] { rest.Substring(1, q - 1), rest.Substring(q + 1) } : new[] { rest.Substring(1, q - 1) }) : rest.Split(new[] { ' ', '\t' }, 2, StringSplitOptions.RemoveEmptyEntries);
                            RevitStandIn.QueueDialog(dv[0], dv.Length > 1 ? dv[1].Trim() : null);
                            // 已开着的对话框当即按顺序收到; 否则留给命令弹出的下一个对话框
                            Post(RevitStandIn.FillDialogs);
                            break;
                        case "answer":
                            WaitIdle();
                            RevitStandIn.QueueAnswer(int.Parse(w[1]));
                            break;
                        case "key":
                            // 命令在跑 (可能阻塞在 WaitInput 里) 时直接从本线程触发钩子
                            if (Volatile.Read(ref s_pending) > 0) { FireKeys(rest, true); }
                            else { Post(() => FireKeys(rest, false)); }
                            break;
                        case "click":
                            WaitIdle();
                            Post(() => Click(rest));
                            break;
                        case "run":
                            WaitIdle();
                            Post(() => Run(rest));
                            break;
                        case "list":
                            WaitIdle();
                            Post(List);
                            break;
                        case "quit":
                            WaitIdle();
                            Post(Quit);
                            return;
                        default:
                            Console.WriteLine("未知的输入: " + line);
                            break;
                    }
                }
                catch (Exception e)
                {
                    Console.WriteLine("输入有误: " + line + " (" + e.Message + ")");
                }
            }
            WaitIdle();
            Post(Quit);
        }

        // 按输入的顺序: 除 key 外每行都等上一条命令做完, 所以命令要的拾取和答案写在它的 run/click 之前;
        // 命令在跑时读到的 key 直接给它
        static void Post(Action a)
        {
            Interlocked.Increment(ref s_pending);
            s_ui.BeginInvoke((Action)(() => { try { a(); } finally { Interlocked.Decrement(ref s_pending); } }));
        }

        // 上一条命令 30 秒还没结束 (在等输入而输入里没有) 就强制退出
        static void WaitIdle()
        {
            for (int i = 0; Volatile.Read(ref s_pending) > 0; i++)
            {
                if (i == 3000)
                {
                    Console.WriteLine("宿主: 命令仍在等待输入, 强制退出");
                    Environment.Exit(3);
                }
                Thread.Sleep(10);
            }
        }

        static readonly Dictionary<string, int> s_keyNames = new Dictionary<string, int>(StringComparer.OrdinalIgnoreCase)
        {
            { "Enter", 0x0D }, { "Esc", 0x1B }, { "Escape", 0x1B }, { "Space", 0x20 }, { "Back", 0x08 }, { "Backspace", 0x08 }, { "Tab", 0x09 },
        };

        // 字符换成 VK 码: 字母取大写, 数字照旧, 标点取 OEM 键
        static int VkOf(char c)
        {
            int i = ";=,-./`".IndexOf(c);
            return char.IsLetter(c) ? char.ToUpperInvariant(c) : i >= 0 ? 0xBA + i : c;
        }

        static void FireKeys(string text, bool direct)
        {
            // 等命令挂上钩子, 再等主线程停下来等输入 (WaitInput 的 WaitOne)
            if (direct)
            {
                for (int i = 0; i < 150 && TgHookCount(0) <= Volatile.Read(ref s_hookBase); i++) { Thread.Sleep(20); }
                for (int i = 0; i < 50 && (s_main.ThreadState & ThreadState.WaitSleepJoin) == 0; i++) { Thread.Sleep(20); }
            }
            List<int> vks = new List<int>();
            foreach (string t in text.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries))
            {
                if (s_keyNames.TryGetValue(t, out int vk)) { vks.Add(vk); }
                else { vks.AddRange(t.Select(VkOf)); }
            }
            int hooks = 0;
            foreach (int vk in vks) { hooks = TgFireKey(vk); }
            Console.WriteLine("key " + text + " -> " + hooks + " 个键盘钩子");
        }

        static void Click(string text)
        {
            Func<string, string> norm = s => new string((s ?? "").Where(c => !char.IsWhiteSpace(c)).ToArray());
            PushButton b = Buttons(false).FirstOrDefault(x => norm(x.ItemText) == norm(text) || x.Name == text);
            if (b == null)
            {
                Console.WriteLine("click " + text + ": 功能区上没有这个按钮");
                return;
            }
            RunCommand(b.AssemblyName, b.ClassName);
        }

        static void Run(string rest)
        {
            int i = rest.LastIndexOf(' ');
            RunCommand(rest.Substring(0, Math.Max(0, i)).Trim().Trim('"'), rest.Substring(i + 1));
        }

        // 如 Revit: Automatic 模式的命令在事务里运行; 命令结束时仍开着的事务被回滚
        static void RunCommand(string dll, string cls)
        {
            s_hookBase = TgHookCount(0);
            try
            {
                Assembly asm = Assembly.LoadFrom(Path.GetFullPath(RevitStandIn.LocalPath(dll)));
                IExternalCommand c = (IExternalCommand)Activator.CreateInstance(asm.GetType(cls, true));
                string msg = "";
                Transaction auto = RevitStandIn.StartAutomatic(c, s_uiapp.ActiveUIDocument.Document);
                Result r = c.Execute(new ExternalCommandData(s_uiapp), ref msg, new ElementSet());
                // The message is only printed rather than shown in an error dialog, and the
                // element set passed in is never read afterwards, while Revit highlights those
                // elements when the command fails.
                if (auto != null && r == Result.Succeeded) { auto.Commit(); }
                Console.WriteLine(cls + " Execute: " + r + (string.IsNullOrEmpty(msg) ? "" : " 消息: " + msg));
            }
            catch (Exception e)
            {
                Console.WriteLine(cls + " Execute: 异常 " + Describe(e));
            }
            finally
            {
                Document doc = s_uiapp.ActiveUIDocument?.Document;
                if (doc != null && RevitStandIn.RollBackOpenTransaction(doc)) { Console.WriteLine("命令留下未结束的事务, 已回滚"); }
            }
        }

        static string Mm(XYZ p) => string.Format("({0:0.#}, {1:0.#}, {2:0.#})", p.X * 304.8, p.Y * 304.8, p.Z * 304.8);

        // 一行一个图元: id, 类, 类别, 名称, 类型, 位置 (毫米), 参数
        static void List()
        {
            Document doc = s_uiapp.ActiveUIDocument.Document;
            foreach (Element e in new FilteredElementCollector(doc))
            {
                string type = e is ElementType et ? "族:" + et.FamilyName : doc.GetElement(e.GetTypeId())?.Name ?? "-";
                string loc = "-";
                if (e.Location is LocationPoint lp) { loc = Mm(lp.Point) + (Math.Abs(lp.Rotation) > 1e-9 ? " 转角" + Math.Round(lp.Rotation * 180 / Math.PI, 2) + "°" : ""); }
                else if (e.Location is LocationCurve lc && lc.Curve is Arc a) { loc = Mm(a.GetEndPoint(0)) + "-" + Mm(a.GetEndPoint(1)) + " 圆心" + Mm(a.Center) + " R" + Math.Round(a.Radius * 304.8, 1); }
                else if (e.Location is LocationCurve lc2 && lc2.Curve.IsBound) { loc = Mm(lc2.Curve.GetEndPoint(0)) + "-" + Mm(lc2.Curve.GetEndPoint(1)); }
                else if (e is Dimension dim) { loc = Mm(dim.Curve.GetEndPoint(0)) + "-" + Mm(dim.Curve.GetEndPoint(1)) + " 引用 " + string.Join(",", dim.References.Cast<Reference>().Select(r => r.ElementId)); }
                string pars = string.Join("; ", e.Parameters.Cast<Parameter>()
                    .Where(p => p.HasValue && p.Definition.Name != "类型名称" && p.Definition.Name != "名称" && p.Definition.Name != "视图名称")
                    .Select(p => p.Definition.Name + "=" + p.AsValueString()));
                Console.WriteLine(string.Join("\t", e.Id, e.GetType().Name, e.Category?.Name ?? "-", e.Name, type, loc, pars));
            }
        }

        static void Quit()
        {
            Document doc = s_uiapp.ActiveUIDocument?.Document;
            if (doc != null) { RevitStandIn.CloseDocument(doc); }
            foreach (KeyValuePair<string, IExternalApplication> a in s_started)
            {
                try { Console.WriteLine(a.Key + " OnShutdown: " + a.Value.OnShutdown(s_ctrl)); }
                catch (Exception e) { Console.WriteLine(a.Key + " OnShutdown: 异常 " + Describe(e)); }
            }
            System.Windows.Forms.Application.ExitThread();
        }
    }
}
