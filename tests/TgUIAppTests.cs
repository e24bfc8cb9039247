/*
 * Tests the add-in's startup inside the host. Refused licences must end in Failed, remove the
 * addin manifest and add no ribbon panels. With the check bypassed, the ribbon must match Tch.xml
 * and the document event handlers must work. StartUp runs OnStartup with console output captured
 * and message boxes closed, so the printed text and the result can be asserted together. Each test
 * calls TgTestEnv.Reset first.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using System.Xml;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using DorveVik;
using TgUIApp;
using ValdeFen;
using Xunit;

namespace Tg.Tests
{
    /// <summary>TgInsApp: 宿主里的启动, 许可检查, Tch.xml 功能区, 文档事件</summary>
    public class TgUIAppTests
    {
        /// <summary>
        /// The manifest file that a refused startup is expected to delete.
        /// </summary>
        static string Addin => Path.Combine(TgTestEnv.AddinDir, "TgUIApp.addin");
        // TgInsApp 的页签名
        static readonly string Tab = (string)typeof(TgInsApp).GetField("TgUITableName", BindingFlags.NonPublic | BindingFlags.Static).GetRawConstantValue();

        static Result StartUp(TgInsApp app, UIControlledApplication ctrl, out string printed)
        {
            StringWriter sw = new StringWriter();
            TextWriter old = Console.Out;
            // Console output goes to a StringWriter and is restored in finally, so later output is
            // not captured even if startup throws.
            Console.SetOut(sw);
            Result r = Result.Succeeded;
            // r is assigned inside the closure, and message boxes raised during OnStartup are
            // closed so that the call can return.
            try { TgTestEnv.CloseMessageBoxes(() => r = app.OnStartup(ctrl)); }
            finally { Console.SetOut(old); }
            printed = sw.ToString();
            return r;
        }

        [Fact]
        public void Launcher_StartsHost_WhereTrialEndedLicenceRefuses()
        {
            // 用户启动启动平台 (试用版), 倒计时后自动确定 -> 宿主替身 -> TgInsApp.OnStartup: 试用已过期, 清单被删
            TgTestEnv.Reset();
            TgTestEnv.RegisterHost(Path.Combine(TgTestEnv.OutDir, "Revit 2019"));
            // Mode values of 0 with empty Product and Server values describe the ended trial; Mode
            // is checked at the end to still be 0.
            foreach (string v in new[] { "pMode", "Mode" }) TgTestEnv.SetLicence(v, 0);
            foreach (string v in new[] { "Product", "Server" }) TgTestEnv.SetLicence(v, "");
            ProcessStartInfo psi = new ProcessStartInfo("mono", "\"" + Path.Combine(TgTestEnv.OutDir, "DorveVik.exe") + "\"")
            {
                UseShellExecute = false, RedirectStandardInput = true, RedirectStandardOutput = true,
                StandardOutputEncoding = System.Text.Encoding.UTF8,
            };
            string output;
            using (Process launcher = Process.Start(psi))
            {
                // 宿主继承启动平台的标准输入输出
                launcher.StandardInput.Write("list\nquit\n");
                // Closing standard input after "list" and "quit" gives the process end of input.
                // Reading all output before WaitForExit keeps a full output pipe from blocking the
                // child.
                launcher.StandardInput.Close();
                output = launcher.StandardOutput.ReadToEnd();
                Assert.True(launcher.WaitForExit(5000));
            }
            Assert.Contains("TgUIApp.TgInsApp OnStartup: Failed", output);
            Assert.Contains("新建项目: 项目1", output);
            Assert.False(File.Exists(Addin));
            Assert.Equal(0, TgTestEnv.GetValue(TgTestEnv.LicenseKey, "Mode"));
        }

        [Fact]
        public void Licence_TrialEnded_AndHaspRefused_StayInForce()
        {
            TgTestEnv.Reset();
            Autodesk.Revit.ApplicationServices.Application revit = new Autodesk.Revit.ApplicationServices.Application();
            UIControlledApplication ctrl = new UIControlledApplication(revit);
            File.WriteAllText(Addin, "<RevitAddIns/>");
            // Panel count on the tab before startup, used to prove that a refused startup adds
            // none.
            int panels = ctrl.GetRibbonPanels(Tab).Count;
            Assert.Equal(Result.Failed, StartUp(new TgInsApp(), ctrl, out string printed));
            // The serial-number dialog stays open after OnStartup returns. Single requires exactly
            // one, and it is closed before the next startup.
            TgAskSerialDlg ask = Application.OpenForms.OfType<TgAskSerialDlg>().Single();
            Assert.Contains("试用期已结束", TgTestEnv.Field<TgLabel>(ask, "label").Text);
            ask.Close();
            Assert.False(File.Exists(Addin));
            Assert.Equal(panels, ctrl.GetRibbonPanels(Tab).Count);

            // Mode 2 with a server address switches the check to the network lock, which must also
            // refuse and print its error.
            TgTestEnv.SetLicence("Mode", 2);
            TgTestEnv.SetLicence("Server", "127.0.0.1");
            Assert.Equal(Result.Failed, StartUp(new TgInsApp(), ctrl, out printed));
            Assert.Contains("网络锁未找到. 错误码：7", printed);
            Assert.Equal(panels, ctrl.GetRibbonPanels(Tab).Count);
        }

        [Fact]
        public void BehindTheCheck_RibbonFromTchXml_DialogPositions_DocumentEvents()
        {
            TgTestEnv.Reset();
            Autodesk.Revit.ApplicationServices.Application revit = new Autodesk.Revit.ApplicationServices.Application();
            UIControlledApplication ctrl = new UIControlledApplication(revit);
            TgInsApp app = new TgInsApp();
            // Setting the private m_app and calling AddMenu directly builds the ribbon without
            // OnStartup, so no licence check runs; the tab must already exist.
            typeof(TgInsApp).GetField("m_app", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(app, ctrl);
            ctrl.CreateRibbonTab(Tab);
            TgTestEnv.Call(app, "AddMenu");

            // 功能区与 Tch.xml 一一对应, 每个按钮的命令类在其程序集里
            XmlDocument tch = new XmlDocument();
            tch.Load(Path.Combine(TgTestEnv.OutDir, "Tch.xml"));
            List<RibbonPanel> panels = ctrl.GetRibbonPanels(Tab);
            // Panel names must equal the second attribute of each Project node, in document order,
            // and button class names must equal the ButnCmdName texts, in order.
            Assert.Equal(tch.SelectNodes("//Project").Cast<XmlNode>().Select(p => p.Attributes[1].Value), panels.Select(p => p.Name));
            List<PushButton> buttons = panels.SelectMany(p => p.GetItems()).OfType<PushButton>().ToList();
            Assert.Equal(tch.SelectNodes("//ButnCmdName").Cast<XmlNode>().Select(n => n.InnerText), buttons.Select(b => b.ClassName));
            foreach (PushButton b in buttons)
            {
                // Loads each button's assembly from its path, and requires the class to exist and
                // implement IExternalCommand.
                Type t = Assembly.LoadFrom(b.AssemblyName).GetType(b.ClassName, false);
                Assert.True(t != null && typeof(IExternalCommand).IsAssignableFrom(t), b.ClassName + " in " + b.AssemblyName);
            }

            // 关闭文档时写下打开过的对话框位置
            string ini = Path.Combine(TgTestEnv.OutDir, "TgDlgPos.ini");
            File.Delete(ini);
            // TgDlg.list is static and shared between tests, so the test entry is removed after
            // the check.
            TgDlg.list["TgTestDlg"] = new System.Drawing.Point(321, 123);
            TgTestEnv.Call(app, "SaveDlgPos", null, EventArgs.Empty);
            // The value is searched for in the section header and the two lines that follow it.
            Assert.Contains("x=321", File.ReadAllLines(ini).SkipWhile(l => l != "[TgTestDlg]").Take(3));
            TgDlg.list.Remove("TgTestDlg");

            // SetColor sets TgUtility.IsFirstReadIni and CloseColor clears it; both handlers are
            // given a null sender.
            TgTestEnv.Call(app, "SetColor", null, EventArgs.Empty);
            Assert.True(TgUtility.IsFirstReadIni);
            TgTestEnv.Call(app, "CloseColor", null, EventArgs.Empty);
            Assert.False(TgUtility.IsFirstReadIni);
        }
    }
}
