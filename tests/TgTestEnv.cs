/*
 * Prepares the process-wide state the tests rely on: LocalMachine registry keys, the add-in and
 * font directories, and environment variables, all rooted in the build output directory. Reset
 * clears what earlier tests registered, and RegisterHost and SetLicence then add host and licence
 * values. The reflection and message-pump helpers let tests reach non-public members and answer
 * modal message boxes. Parallel test execution is disabled for the assembly, since the tests share
 * this registry, file and static state.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Microsoft.Win32;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace Tg.Tests
{
    /// <summary>
    /// 测试运行环境: 安装目录 out/, 运行目录 TG_RUN_DIR (默认 out/run/; Mono 注册表在 MONO_REGISTRY_PATH),
    /// Windows 根目录即 "/" (WINDIR=/Windows)
    /// </summary>
    public static class TgTestEnv
    {
        public const string LicenseKey = @"SOFTWARE\Tangent\TRArch\1.0\License";
        public const string HostKey = @"SOFTWARE\Autodesk\Revit\Autodesk Revit 2019\REVIT-05:0804";
        /// <summary>
        /// Two directory levels up from the test assembly, so for .../out/tests/Tg.Tests.dll it is
        /// .../out.
        /// </summary>
        public static readonly string OutDir = Path.GetDirectoryName(Path.GetDirectoryName(typeof(TgTestEnv).Assembly.Location));
        public static readonly string RunDir = Environment.GetEnvironmentVariable("TG_RUN_DIR") ?? Path.Combine(OutDir, "run");
        public static readonly string CommonAppData = Path.Combine(RunDir, "ProgramData");
        public static readonly string AddinDir = Path.Combine(CommonAppData, "Autodesk", "Revit", "Addins", "2019");

        /// <summary>没有注册宿主、没有授权值的机器; 公共数据目录与 SystemRoot 已设</summary>
        public static void Reset()
        {
            // DeleteSubKeyTree with false does not throw for an absent key, and File.Delete does
            // not throw for a missing file, so Reset also works when nothing is registered yet.
            Registry.LocalMachine.DeleteSubKeyTree(@"SOFTWARE\Autodesk", false);
            Registry.LocalMachine.DeleteSubKeyTree(@"SOFTWARE\Tangent", false);
            Directory.CreateDirectory(AddinDir);
            Directory.CreateDirectory("/Windows/Fonts");
            File.Delete("/Windows/Fonts/TG_Simplex.ttf");
            File.Delete(Path.Combine(AddinDir, "TgUIApp.addin"));
            SetValue(@"SOFTWARE\Microsoft\Windows\CurrentVersion\Explorer\Shell Folders", "Common AppData", CommonAppData);
            SetValue(@"SOFTWARE\Microsoft\Windows NT\CurrentVersion", "SystemRoot", "/Windows");
            Environment.SetEnvironmentVariable("WINDIR", "/Windows");
            // Prepends OutDir with ':' as the separator (the Unix path-list form), so processes
            // started later search OutDir first.
            Environment.SetEnvironmentVariable("PATH", OutDir + ":" + Environment.GetEnvironmentVariable("PATH"));
        }

        /// <summary>像 Revit 安装程序那样登记宿主, 安装在 installDir</summary>
        public static void RegisterHost(string installDir)
        {
            SetValue(HostKey, "ProductName", "Autodesk Revit 2019");
            // Normalises to exactly one trailing '/', so "/opt/r" and "/opt/r/" both store
            // "/opt/r/".
            SetValue(HostKey, "InstallationLocation", installDir.TrimEnd('/') + "/");
        }

        public static void SetValue(string key, string name, object value)
        {
            // CreateSubKey opens the key or creates it along with missing parents, and Flush
            // writes the value out before the key is disposed.
            using (RegistryKey k = Registry.LocalMachine.CreateSubKey(key))
            {
                k.SetValue(name, value);
                k.Flush();
            }
        }

        /// <summary>
        /// 授权值: 启动平台以 "License", HaspFactory 与 TgInsApp 以 "License\\" 打开; Mono 在进程内按写法缓存键
        /// (删掉的键也留在缓存里), 所以两种写法都写, 并补回目录
        /// </summary>
        public static void SetLicence(string name, object value)
        {
            // Path.Combine throws ArgumentNullException when MONO_REGISTRY_PATH is unset, so that
            // variable is a precondition.
            Directory.CreateDirectory(Path.Combine(Environment.GetEnvironmentVariable("MONO_REGISTRY_PATH"), "LocalMachine", "software", "tangent", "trarch", "1.0", "license"));
            SetValue(LicenseKey, name, value);
            SetValue(LicenseKey + "\\", name, value);
        }

        public static object GetValue(string key, string name)
        {
            // Returns null when the key is missing, as well as when the value is.
            using (RegistryKey k = Registry.LocalMachine.OpenSubKey(key))
                return k?.GetValue(name);
        }

        public static bool WaitFor(Func<bool> cond, int ms = 10000)
        {
            // Polls every 50 ms and pumps Windows Forms messages between checks. With the default
            // 10000 ms, that is 200 checks plus one final check after time runs out.
            for (int t = 0; t < ms; t += 50)
            {
                if (cond())
                    return true;
                Application.DoEvents();
                Thread.Sleep(50);
            }
            return cond();
        }

        public static T Field<T>(object obj, string name)
        {
            // Looks up public or non-public instance fields on the runtime type. An unknown name
            // makes GetField return null, and the call then throws NullReferenceException.
            return (T)obj.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Public).GetValue(obj);
        }

        public static object Call(object obj, string name, params object[] args)
        {
            // GetMethod looks up by name only, so an overloaded name throws
            // AmbiguousMatchException.
            return obj.GetType().GetMethod(name, BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Public).Invoke(obj, args);
        }

        /// <summary>
        /// 运行 action, 其间弹出的消息框 (模态) 记下文字后由用户关掉
        /// </summary>
        public static List<string> CloseMessageBoxes(Action action)
        {
            List<string> texts = new List<string>();
            System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer { Interval = 100 };
            timer.Tick += (s, e) =>
            {
                // Open forms are copied to a list first, because closing a form changes
                // Application.OpenForms during the loop. Only forms with a non-public msgbox_text
                // field are recorded, as "title: text", and closed.
                foreach (Form f in Application.OpenForms.Cast<Form>().ToList())
                {
                    FieldInfo fi = f.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance);
                    if (fi != null)
                    {
                        texts.Add(f.Text + ": " + fi.GetValue(f));
                        f.Close();
                    }
                }
            };
            timer.Start();
            try { action(); }
            finally { timer.Stop(); timer.Dispose(); }
            return texts;
        }
    }
}
