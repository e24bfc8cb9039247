using System;
using System.Collections.Generic;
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
        static string Addin => Path.Combine(TgTestEnv.AddinDir, "TgUIApp.addin");

        static Result StartUp(TgInsApp app, UIControlledApplication ctrl, out string printed)
        {
            StringWriter sw = new StringWriter();
            TextWriter old = Console.Out;
            Console.SetOut(sw);
            Result r = Result.Succeeded;
            try { TgTestEnv.CloseMessageBoxes(() => r = app.OnStartup(ctrl)); }
            finally { Console.SetOut(old); }
            printed = sw.ToString();
            return r;
        }

        [Fact]
        public void Launcher_StartsHost_WhereTrialEndedLicenceRefuses()
        {
            // 启动平台 (试用版) -> 宿主替身 -> TgInsApp.OnStartup: 试用已过期, 清单被删
            TgTestEnv.Reset();
            TgTestEnv.RegisterHost(Path.Combine(TgTestEnv.OutDir, "Revit 2019"));
            TgStartDlg dlg = new TgStartDlg();
            TgTestEnv.Call(dlg, "KillbtnProcess");
            dlg.Show();
            Assert.True(TgTestEnv.WaitFor(() => TgTestEnv.GetValue(TgTestEnv.LicenseKey, "Mode") != null));
            TgTestEnv.Field<RadioButton>(dlg, "rbTry").Checked = true;
            TgTestEnv.Field<Button>(dlg, "btnOK").PerformClick();
            Assert.True(File.Exists(Addin));
            Assert.True(TgTestEnv.WaitFor(() => !File.Exists(Addin), 30000), "the host's TgInsApp did not delete its manifest");
        }

        [Fact]
        public void Licence_TrialEnded_AndHaspRefused_StayInForce()
        {
            TgTestEnv.Reset();
            Autodesk.Revit.ApplicationServices.Application revit = new Autodesk.Revit.ApplicationServices.Application();
            UIControlledApplication ctrl = new UIControlledApplication(revit);
            File.WriteAllText(Addin, "<RevitAddIns/>");
            Assert.Equal(Result.Failed, StartUp(new TgInsApp(), ctrl, out string printed));
            TgAskSerialDlg ask = Application.OpenForms.OfType<TgAskSerialDlg>().Single();
            Assert.Contains("试用期已结束", TgTestEnv.Field<TgLabel>(ask, "label").Text);
            ask.Close();
            Assert.False(File.Exists(Addin));
            Assert.Empty(ctrl.GetRibbonPanels("天正建筑"));

            TgTestEnv.SetValue(TgTestEnv.LicenseKey, "Mode", 2);
            TgTestEnv.SetValue(TgTestEnv.LicenseKey, "Server", "127.0.0.1");
            Assert.Equal(Result.Failed, StartUp(new TgInsApp(), ctrl, out printed));
            Assert.Contains("网络锁未找到. 错误码：7", printed);
            Assert.Empty(ctrl.GetRibbonPanels("天正建筑"));
        }

        [Fact]
        public void BehindTheCheck_RibbonFromTchXml_DialogPositions_DocumentEvents()
        {
            TgTestEnv.Reset();
            Autodesk.Revit.ApplicationServices.Application revit = new Autodesk.Revit.ApplicationServices.Application();
            UIControlledApplication ctrl = new UIControlledApplication(revit);
            TgInsApp app = new TgInsApp();
            typeof(TgInsApp).GetField("m_app", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(app, ctrl);
            ctrl.CreateRibbonTab("天正建筑");
            TgTestEnv.Call(app, "AddMenu");

            // 功能区与 Tch.xml 一一对应, 每个按钮的命令类在其程序集里
            XmlDocument tch = new XmlDocument();
            tch.Load(Path.Combine(TgTestEnv.OutDir, "Tch.xml"));
            List<RibbonPanel> panels = ctrl.GetRibbonPanels("天正建筑");
            Assert.Equal(tch.SelectNodes("//Project").Cast<XmlNode>().Select(p => p.Attributes[1].Value), panels.Select(p => p.Name));
            List<PushButton> buttons = panels.SelectMany(p => p.GetItems()).OfType<PushButton>().ToList();
            Assert.Equal(tch.SelectNodes("//ButnCmdName").Cast<XmlNode>().Select(n => n.InnerText), buttons.Select(b => b.ClassName));
            foreach (PushButton b in buttons)
            {
                Type t = Assembly.LoadFrom(b.AssemblyName).GetType(b.ClassName, false);
                Assert.True(t != null && typeof(IExternalCommand).IsAssignableFrom(t), b.ClassName + " in " + b.AssemblyName);
            }

            // 关闭文档时写下打开过的对话框位置
            string ini = Path.Combine(TgTestEnv.OutDir, "TgDlgPos.ini");
            File.Delete(ini);
            TgDlg.list["TgTestDlg"] = new System.Drawing.Point(321, 123);
            TgTestEnv.Call(app, "SaveDlgPos", null, EventArgs.Empty);
            Assert.Contains("x=321", File.ReadAllLines(ini).SkipWhile(l => l != "[TgTestDlg]").Take(3));
            TgDlg.list.Remove("TgTestDlg");

            TgTestEnv.Call(app, "SetColor", null, EventArgs.Empty);
            Assert.True(TgUtility.IsFirstReadIni);
            TgTestEnv.Call(app, "CloseColor", null, EventArgs.Empty);
            Assert.False(TgUtility.IsFirstReadIni);
        }
    }
}
