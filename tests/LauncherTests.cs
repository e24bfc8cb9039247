/*
 * Tests drive the launcher dialog TgStartDlg through its private controls, reached by name with
 * TgTestEnv.Field and TgTestEnv.Call, and check what pressing OK leaves behind in the licence
 * registry key, in hasplm.ini, in the add-in manifest and in a host directory. FakeHost builds
 * that host: a folder named "Revit 2019" whose Revit.exe is a shell script that writes a "started"
 * marker, so a test can poll for the launch. OpenLauncher stops the countdown, shows the dialog
 * and waits until the TR.reg import has written Mode, which later asserts rely on. Every test
 * starts from TgTestEnv.Reset(), and the last test checks how HaspFactory picks the lock server
 * from Mode.
 */
using System.IO;
using System.Linq;
using System.Windows.Forms;
using DorveVik;
using HaspLockDll;
using Xunit;

namespace Tg.Tests
{
    public class LauncherTests
    {
        [Fact]
        public void NoHostRegistered_OkIsDisabled()
        {
            TgTestEnv.Reset();
            using (TgStartDlg dlg = new TgStartDlg())
            {
                // With no host registered the list stays empty and OK cannot be pressed.
                Assert.False(TgTestEnv.Field<Button>(dlg, "btnOK").Enabled);
                Assert.Empty(TgTestEnv.Field<ListBox>(dlg, "listBox").Items);
            }
        }

        // 宿主 "安装" 在 "Revit 2019" 目录 (启动平台按年份找安装路径): 它的 Revit.exe 只记下自己被启动
        static string FakeHost()
        {
            string dir = Path.Combine(TgTestEnv.RunDir, "Revit 2019");
            Directory.CreateDirectory(dir);
            // Removing the old marker keeps a run from an earlier test from satisfying the wait.
            File.Delete(Path.Combine(dir, "started"));
            File.WriteAllText(Path.Combine(dir, "Revit.exe"), "#!/bin/sh\necho started > \"$(dirname \"$0\")/started\"\n");
            // The script needs the execute bit to be launched as a program, and WaitForExit makes
            // sure chmod is done before the host is registered.
            System.Diagnostics.Process.Start("chmod", "+x \"" + Path.Combine(dir, "Revit.exe") + "\"").WaitForExit();
            TgTestEnv.RegisterHost(dir);
            return dir;
        }

        static TgStartDlg OpenLauncher()
        {
            TgStartDlg dlg = new TgStartDlg();
            // 用户左键单击, 停止倒计时
            TgTestEnv.Call(dlg, "KillbtnProcess");
            dlg.Show();
            // TR.reg 由 regedit 异步导入
            Assert.True(TgTestEnv.WaitFor(() => TgTestEnv.GetValue(TgTestEnv.LicenseKey, "Mode") != null));
            return dlg;
        }

        [Fact]
        public void NetworkMode_Ok_WritesLicenceHasplmAddinAndStartsHost()
        {
            TgTestEnv.Reset();
            string host = FakeHost();
            string hasplm = "/Program Files/Common Files/Aladdin Shared/HASP/hasplm.ini";
            // The file is deleted up front so that the serveraddr line asserted below can only
            // come from this OK click.
            File.Delete(hasplm);
            TgStartDlg dlg = OpenLauncher();
            // The registered host is listed as "Autodesk Revit 2019" and is already selected, so
            // OK needs no click on the list.
            Assert.Equal("Autodesk Revit 2019", TgTestEnv.Field<ListBox>(dlg, "listBox").SelectedItem);

            TgTestEnv.Field<RadioButton>(dlg, "rbNet").Checked = true;
            TgIPBox ip = TgTestEnv.Field<TgIPBox>(dlg, "ipbox");
            ip.text1 = "127"; ip.text2 = "0"; ip.text3 = "0"; ip.text4 = "1";
            TgTestEnv.Field<Button>(dlg, "btnOK").PerformClick();

            // The test waits on the marker file rather than assuming the host has started when
            // PerformClick returns; the registry and file checks come after it.
            Assert.True(TgTestEnv.WaitFor(() => File.Exists(Path.Combine(host, "started"))));
            // Network mode stores Mode 2, pMode 0, the server address, and the year of the
            // selected host as Product.
            Assert.Equal(2, TgTestEnv.GetValue(TgTestEnv.LicenseKey, "Mode"));
            Assert.Equal(0, TgTestEnv.GetValue(TgTestEnv.LicenseKey, "pMode"));
            Assert.Equal("127.0.0.1", TgTestEnv.GetValue(TgTestEnv.LicenseKey, "Server"));
            Assert.Equal("2019", TgTestEnv.GetValue(TgTestEnv.LicenseKey, "Product"));
            Assert.Contains("serveraddr = 127.0.0.1", File.ReadAllLines(hasplm));
            string addin = File.ReadAllText(Path.Combine(TgTestEnv.AddinDir, "TgUIApp.addin"));
            Assert.Contains("<FullClassName>TgUIApp.TgInsApp</FullClassName>", addin);
            Assert.Contains("2019\\TgUIApp.dll</Assembly>", addin);
            Assert.True(File.Exists(Path.Combine(host, "RSADLL.dll")));
        }

        // 下次不再提示: 启动在构造函数里运行, 关闭要等 Application.Run 显示窗体之后
        [Fact]
        public void NoStartDialog_StartsHostAndCloses()
        {
            TgTestEnv.Reset();
            string host = FakeHost();
            TgTestEnv.SetLicence("pMode", 1);
            TgStartDlg dlg = new TgStartDlg();
            // The host starts before Show, so with pMode 1 the launch happens in the constructor;
            // the dialog then disposes itself once it is shown.
            Assert.True(TgTestEnv.WaitFor(() => File.Exists(Path.Combine(host, "started"))));
            dlg.Show();
            Assert.True(TgTestEnv.WaitFor(() => dlg.IsDisposed));
        }

        [Fact]
        public void NetworkMode_EmptyAddressPart_IsRefused()
        {
            TgTestEnv.Reset();
            FakeHost();
            TgStartDlg dlg = OpenLauncher();
            TgTestEnv.Field<RadioButton>(dlg, "rbNet").Checked = true;
            TgTestEnv.Field<TgIPBox>(dlg, "ipbox").text3 = "";
            // shown collects the texts of the message boxes raised during the click.
            var shown = TgTestEnv.CloseMessageBoxes(() => TgTestEnv.Field<Button>(dlg, "btnOK").PerformClick());

            Assert.Contains(shown, s => s.Contains("ip不能出现空值！"));
            // Mode still holds the 1 from the TR.reg import and no manifest exists, so the refused
            // click wrote nothing.
            Assert.Equal(1, TgTestEnv.GetValue(TgTestEnv.LicenseKey, "Mode"));
            Assert.False(File.Exists(Path.Combine(TgTestEnv.AddinDir, "TgUIApp.addin")));
            dlg.Close();
        }

        [Fact]
        public void ServerLockIp_FollowsLicenceMode_AndLoginIsRefused()
        {
            TgTestEnv.Reset();
            TgTestEnv.SetLicence("Server", "127.0.0.2");
            TgTestEnv.SetLicence("Mode", 1);
            // Mode 1 gives localhost, Mode 2 gives the stored Server value, and Mode 0 gives an
            // empty string.
            Assert.Equal("localhost", HaspFactory.GetServerLockIp());
            TgTestEnv.SetLicence("Mode", 2);
            Assert.Equal("127.0.0.2", HaspFactory.GetServerLockIp());
            TgTestEnv.SetLicence("Mode", 0);
            Assert.Equal("", HaspFactory.GetServerLockIp());

            int status = 0;
            // With no key present, login returns HaspNotFound and raises two message boxes.
            var shown = TgTestEnv.CloseMessageBoxes(() => status = new HaspObject("localhost", "1700", 1701).Login());
            Assert.Equal((int)Aladdin.HASP.HaspStatus.HaspNotFound, status);
            Assert.Equal(2, shown.Count);
        }
    }
}
