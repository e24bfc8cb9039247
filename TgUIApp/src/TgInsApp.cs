/*
 * Loads as a Revit external application and gates its startup on a licensing mode read from the
 * registry. In lock modes it logs into a lock object. In the other mode it runs a trial countdown
 * of used hours, stored encrypted under a registry key whose name is itself encrypted. Only when
 * that check passes does it build its ribbon tab from an XML menu file and move the tab to the
 * front. Static fields set in OnStartup (iVersion, StartTime, dRemainderSecond, strPath) are read
 * back by OnShutdown, which either writes the updated hours or logs out of the lock. Document
 * events toggle TgUtility.IsFirstReadIni and save dialog positions from TgDlg.list to an ini file.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows.Media.Imaging;
using System.Windows.Media;
using Autodesk.Revit.UI;
using System.Reflection;
using Autodesk.Revit;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Events;
using System.IO;
using System.Xml;
using System.Runtime.InteropServices;

using ValdeFen;
using Autodesk.Windows;
using HaspLockDll;
using Microsoft.Win32;
using System.Windows.Forms;
using System.Diagnostics;
using System.Drawing;
using RibbonPanel = Autodesk.Revit.UI.RibbonPanel;
using TaskDialog = Autodesk.Revit.UI.TaskDialog;
using Point = System.Drawing.Point;

namespace TgUIApp
{
    [Regeneration(RegenerationOption.Manual)]
    [Transaction(TransactionMode.Manual)]
    public class TgInsApp : IExternalApplication
    {

        /// <summary>
        /// Serves as the ribbon tab title, the panel parent name and the task dialog caption, and
        /// is also matched against ribbon tab titles when reordering, so every use must stay
        /// identical.
        /// </summary>
        private const string TgUITableName = "天正建筑";
        /// <summary>
        /// Assigned only on the successful startup path; AddMenu and AddButton dereference it, so
        /// they must run after the assignment.
        /// </summary>
        private UIControlledApplication m_app = null;

        /// <summary>
        /// Trial allowance in hours; the registry holds hours already used, and remaining seconds =
        /// (iTotHour - used) * 3600, e.g. 250 used gives 750 * 3600 = 2,700,000.
        /// </summary>
        static int iTotHour = 1000;
        /// <summary>
        /// Remaining trial seconds, computed at startup and reduced by the session length at
        /// shutdown.
        /// </summary>
        static double dRemainderSecond = 0.0d;
        /// <summary>
        /// Set when the trial branch begins; OnShutdown subtracts it from the shutdown time to
        /// measure the session.
        /// </summary>
        static DateTime StartTime;

        /// <summary>
        /// Encrypted subkey name under HKEY_CLASSES_ROOT; the trial branch of OnStartup overwrites
        /// it with the decrypted text, and OnShutdown uses whatever value it then holds.
        /// </summary>
        static string strPath = "610dd67e10afcfa342dcc6172057fd251dbe1cc70452ea40697002701dbe1cc78b299e3a8b299e3a77b51ccb4d8663b04d8663b0843e4b8e4d8663b02e6f9d1e635105205fd23bf224f4add95e3ee6282e6f9d1e2b2be87a24f4add95fd23bf24d8663b02e6f9d1e2584140325841403610dd67e5e3ee6282e6f9d1e77b51ccb4e36fbcc4e36fbcc2b2be87a63510520843e4b8e6351052028cc8aff326f37554e36fbcc1dbe1cc7610dd67e2bfb353e0452ea402057fd254835324917e30d3253bc646339afdce54dcf95f042dcc61775fd3c0f53bc64635cbab1ed75fd3c0f53bc64634d8663b028cc8aff";

        /// <summary>
        /// Both RSA helpers follow a two-call pattern: a null buffer with size 0 returns the needed
        /// length, then a buffer of length + 1 receives the text.
        /// </summary>
        [DllImport("RSADll.dll", CharSet = CharSet.Unicode)]
        public static extern int DecryptRSA(string sStrIn, StringBuilder sStrOut, int iSize);
        [DllImport("RSADll.dll", CharSet = CharSet.Unicode)]
        public static extern int EncryptRSA(string sStrIn, StringBuilder sStrOut, int iSize);

        /// <summary>
        /// Win32 ini writer used by SaveDlgPos; each call sets one key in one section of the given
        /// file.
        /// </summary>
        [DllImport("kernel32")]
        private static extern long WritePrivateProfileString(string section, string key,
            string val, string filePath);

        /// <summary>
        /// Besides 0–2, the trial branch also sets -1 (under 60 seconds left) and -2 (past the
        /// cutoff); being static, the value carries into OnShutdown.
        /// </summary>
        static int iVersion = 0;//0:老版本 1:网络版 2:单机版

        /// <summary>
        /// Builds a lock context from the server IP reported by HaspFactory plus a fixed scope and
        /// product number; callers treat a null result as "lock not found".
        /// </summary>
        protected HaspObject GetCurHaspObject()
        {
            string lockIP = HaspFactory.GetServerLockIp();
            string globalScope = "1700";
            int producctNumber = 1701;
            HaspObject haspObj = HaspFactory.GetHaspContext(lockIP, globalScope, producctNumber);
            return haspObj;
        }

        /// <summary>
        /// Picks the mode, validates the licence for it, then either builds the ribbon and hooks
        /// document events or removes the add-in manifests and returns Failed.
        /// </summary>
        public Result OnStartup(UIControlledApplication uiControlledApplication)
        {
            // Constant true, so the registry mode read runs on every startup.
            bool bb = true;
            //判断版本号
            if (bb)
            {
                // A missing key or value, or non-numeric text, throws inside this block and is
                // swallowed, leaving iVersion at its current value (0 on first load), which
                // selects the trial branch.
                try
                {
                    //老版本读取方法
                    string sSubKey = @"SOFTWARE\Tangent\TRArch\1.0\License\";
                    RegistryKey key = Registry.LocalMachine;
                    RegistryKey commandKey = key.OpenSubKey(sSubKey, false);
                    string entryName = "Mode";
                    int iRes = 0;
                    string sValue = commandKey.GetValue(entryName).ToString();
                    // An empty value is treated as mode 1.
                    if (!string.IsNullOrEmpty(sValue))
                    {
                        iRes = Convert.ToInt32(sValue);
                    }
                    else
                    {
                        iRes = 1;
                    }
                    // Maps 1 and 2 to the two lock modes; every other number, including 0, falls
                    // back to the trial mode.
                    if (iRes == 1)
                    {
                        iVersion = 1;//网络版
                    }
                    else if (iRes == 2)
                    {
                        iVersion = 2;//单机版
                    }
                    else
                    {
                        iVersion = 0;//老版本
                    }
                }
                catch (Exception e)
                {
                }
            }
            HaspObject haspObj = null;
            // Lock modes need a lock context here; without one the manifests are removed and
            // startup fails before any ribbon work.
            if (iVersion != 0)
            {
                //如果是网络锁，则进行登录
                haspObj = GetCurHaspObject();
                if (haspObj == null)
                {
                    TaskDialog.Show(TgUITableName, "加密锁未找到！");
                    //删除addin文件
                    DeleteAddinFile();
                    return Result.Failed;
                }
            }
            else if(iVersion == 0)
            {
                #region 读注册表处理
                // Taken first so the whole session, including time spent in the dialog, is counted
                // at shutdown.
                StartTime = DateTime.Now;          //初始化计时器计算当前时间

                DateTime dtEnd = new DateTime(2017, 1, 1);
                //如果超过截止日期，直接判断剩余
                if (((dtEnd - StartTime).TotalDays <= 0.0))
                {
                    iVersion = -2;
                }
                else
                {
                    #region 读取使用时间
                    //先解密路径
                    int iLen = DecryptRSA(strPath, null, 0);
                    StringBuilder sb = new StringBuilder(iLen + 1);
                    DecryptRSA(strPath, sb, iLen + 1);

                    strPath = sb.ToString();
                    //先读取使用时间
                    RegistryKey keyRoot = Registry.ClassesRoot;

                    // Opened read-only; the key's default (unnamed) value holds the encrypted
                    // used-hours text.
                    RegistryKey key = keyRoot.OpenSubKey(strPath, false);

                    if (key != null && key.GetValue(null) != null)
                    {
                        Object obj = key.GetValue(null);
                        String s = obj.ToString();

                        iLen = DecryptRSA(s, null, 0);
                        sb = new StringBuilder(iLen + 1);
                        DecryptRSA(s, sb, iLen + 1);

                        Double iHour;
                        try
                        {
                            // E.g. "250.5" gives (1000 - 250.5) * 3600 = 2,698,200 seconds;
                            // unparseable text resets to the full allowance.
                            iHour = double.Parse(sb.ToString());
                            dRemainderSecond = ((iTotHour - iHour) * 3600);
                        }
                        catch (Exception excep)
                        {
                            dRemainderSecond = iTotHour * 3600;
                        }

                        // Under 60 seconds left, including negative values once used hours exceed
                        // the allowance, marks the trial as expired (-1).
                        if ((dRemainderSecond < 60))
                        {
                            iVersion = -1;
                        }
                    }
                    else
                    {
                        //如果读取不成功，表示时间记录为0
                        dRemainderSecond = ((iTotHour) * 3600);
                    }
                    #endregion
                }

                #region 弹窗
                // Shown in every trial case: modes 0 and -1 pass the remaining seconds, -2 uses
                // the parameterless overload. It is shown non-modally, owned by Revit's main
                // window.
                TgAskSerialDlg dlg = new TgAskSerialDlg();
                if ((iVersion == 0 || iVersion == -1))
                {
                    dlg.SetRemainderTime(dRemainderSecond);
                }
                else if (iVersion == -2)
                {
                    dlg.SetRemainderTime();
                }

                dlg.WindowState = FormWindowState.Normal;

                dlg.TopMost = true;
                dlg.Location = new Point(300, 250);
                dlg.Show(new ValdeFen.TgRevitWindowHandle(System.Diagnostics.Process.GetCurrentProcess().MainWindowHandle));
                #endregion
                #endregion
            }

            // Stays -1 unless Login is reached, so the failure message can show -1 when no lock
            // object exists.
            int Res = -1;
            // Short-circuit: Login runs only when a lock object exists, and 0 means success. Mode
            // 0 passes without a lock, while -1 and -2 fall to the failure branch.
            if ((haspObj != null && (Res = haspObj.Login()) == 0) || iVersion == 0)
            {
                m_app = uiControlledApplication;
                m_app.CreateRibbonTab(TgUITableName);

                AddMenu();

                // After the Revit API creates the tab, the same tab is located in the underlying
                // ribbon by title; index counts the tabs before it.
                var ribbonTabList = ComponentManager.Ribbon.Tabs;
                int index = 0;
                bool bIndex = false;
                foreach (var tab in ribbonTabList)
                {
                    if (tab.Title == TgUITableName)
                    {
                        bIndex = true;
                        break;
                    }
                    index++;
                }
                if (bIndex == true)
                {
                    // Removing and reinserting at position 0 makes this tab the first one shown.
                    var TArchRibbonTab = ComponentManager.Ribbon.Tabs.ElementAt(index);
                    ComponentManager.Ribbon.Tabs.Remove(TArchRibbonTab);
                    ComponentManager.Ribbon.Tabs.Insert(0, TArchRibbonTab);
                }

                //删除addin文件
                DeleteAddinFile();

                // Closing saves dialog positions, creating a document sets
                // TgUtility.IsFirstReadIni to true, and opening one sets it to false.
                m_app.ControlledApplication.DocumentClosing += new EventHandler<DocumentClosingEventArgs>(SaveDlgPos);//关闭文档时保存
                m_app.ControlledApplication.DocumentCreated += new EventHandler<DocumentCreatedEventArgs>(SetColor);
                m_app.ControlledApplication.DocumentOpened += new EventHandler<DocumentOpenedEventArgs>(CloseColor);

                return Result.Succeeded;
            }
            else
            {
                //删除addin文件
                DeleteAddinFile();
                // Only lock modes show a message; expired trial modes (-1, -2) fail silently after
                // their dialog.
                if (iVersion == 1 || iVersion == 2)
                    TaskDialog.Show(TgUITableName, "网络锁未找到. 错误码：" + Convert.ToString(Res));
                return Result.Failed;
            }

        }

        /// <summary>
        /// Mode 0 records usage; every other mode, including -1 and -2, takes the lock logout
        /// branch.
        /// </summary>
        public Result OnShutdown(UIControlledApplication application)
        {
            if (iVersion == 0)
            {
                RegistryKey keyRoot = Registry.ClassesRoot;

                // Opened writable and created if missing; strPath holds the subkey text set during
                // startup.
                RegistryKey key = keyRoot.OpenSubKey(strPath, true);

                if (key == null)
                {
                    key = keyRoot.CreateSubKey(strPath);
                    if (key == null)
                    {
                        MessageBox.Show("注册表写入失败。");
                    }
                }
                if (key != null)
                {
                    DateTime dtNow = DateTime.Now;
                    // Session length in seconds; Abs keeps a clock moved backwards from adding
                    // time.
                    double Totrem = Math.Abs(((dtNow - StartTime)).TotalSeconds);
                    dRemainderSecond = dRemainderSecond - Totrem;

                    // Converts remaining seconds back into hours used. E.g. 2,698,200 left minus a
                    // 3,600-second session leaves 2,694,600, giving 1000 - 748.5 = 251.5. Under 60
                    // seconds left records the full allowance.
                    double fHour = ((dRemainderSecond < 60)) ? iTotHour : iTotHour - dRemainderSecond / 3600;

                    // Rounded to two decimals, then encrypted with the same two-call pattern.
                    string sHour = Convert.ToString(Math.Round(fHour, 2));

                    //写入前 先将时间加密                   
                    int iLen = EncryptRSA(sHour, null, 0);
                    StringBuilder sb = new StringBuilder(iLen + 1);
                    EncryptRSA(sHour, sb, iLen + 1);
                    // Writes the default value, the same one OnStartup reads.
                    key.SetValue(null, sb.ToString());
                }
            }
            else
            {
                HaspObject haspObj = GetCurHaspObject();
                if (haspObj != null)
                {
                    haspObj.LogOut();
                }
            }
            return Result.Succeeded;
        }

        /// <summary>
        /// Finds the common application data folder from the Shell Folders registry key. It then
        /// deletes TgUIApp.addin from each direct subfolder of Autodesk\Revit\Addins, so Revit no
        /// longer finds the manifest there on its next launch.
        /// </summary>
        private void DeleteAddinFile()
        {
            string strPath = "";
            getRegeditData(Registry.LocalMachine, "Common AppData", @"SOFTWARE\Microsoft\Windows\CurrentVersion\Explorer\Shell Folders", out strPath);
            strPath += @"\Autodesk\Revit\Addins";

            DirectoryInfo roolfolder = new DirectoryInfo(strPath);
            string strFilePath = "";
            foreach (DirectoryInfo folders in roolfolder.GetDirectories())
            {
                strFilePath = folders.FullName + "\\TgUIApp.addin";
                if (File.Exists(strFilePath))
                {
                    File.Delete(strFilePath);
                }
            }
        }

        /// <summary>
        /// Returns the named value as a string, or "" when the key or value is missing or any
        /// exception occurs.
        /// </summary>
        private void getRegeditData(RegistryKey Reg, string sValue, string sPath, out string sget)
        {
            sget = "";
            try
            {
                RegistryKey keyRoot = Reg;
                RegistryKey key = keyRoot.OpenSubKey(sPath);
                if (key == null)
                    return;
                try
                {
                    Object Value = key.GetValue(sValue);
                    if (Value != null)
                        sget = Value.ToString();
                }
                catch (Exception ex)
                {
                    ;
                }
            }
            catch (Exception ex)
            {
                ;
            }
        }

        /// <summary>
        /// Reuses the named panel on this tab or creates it, then adds one push button bound to an
        /// assembly in this assembly's folder, with icons taken from the parent folder.
        /// </summary>
        private void AddButton(string spanelname, string sname, string stext, string sdllName, string scmdName, string sicoName = "export.ico", string scmdTips = "天正命令")
        {
            var tcadTabPath = System.Reflection.Assembly.GetExecutingAssembly().Location;

            var dllPath = Path.GetDirectoryName(tcadTabPath);

            var baseLocation = Path.GetDirectoryName(dllPath);

            RibbonPanel ribbonPanel = null;

            // When several panels share the name, the last one found is used.
            List<RibbonPanel> ribbonPanels = new List<RibbonPanel>(m_app.GetRibbonPanels(TgUITableName));
            foreach (RibbonPanel panel in ribbonPanels)
            {
                if (panel.Name == spanelname)
                {
                    ribbonPanel = panel;
                }
            }

            if (ribbonPanel == null)
                ribbonPanel = m_app.CreateRibbonPanel(TgUITableName, spanelname);

            PushButton pushBtn = ribbonPanel.AddItem(new PushButtonData(sname, stext, Path.Combine(dllPath, sdllName), scmdName)) as PushButton;

            pushBtn.LargeImage = new BitmapImage(new Uri(Path.Combine(baseLocation, sicoName)));
            pushBtn.Image = new BitmapImage(new Uri(Path.Combine(baseLocation, "InsertColumn16.png")));

            pushBtn.ToolTip = scmdTips;
        }

        /// <summary>
        /// Builds button data from a command XML node: the first attribute is the button name, and
        /// the first child text of each Butn* element supplies the other fields.
        /// </summary>
        private PushButtonData CreatePBData(XmlNode nodeCmd)
        {
            string butnName = "";
            string butnText = "";
            string butnIcon = "";
            string butnTips = "";
            string butnCmdName = "";
            string butnDllName = "";

            var tcadTabPath = System.Reflection.Assembly.GetExecutingAssembly().Location;

            var dllPath = Path.GetDirectoryName(tcadTabPath);

            string iconPath = Path.Combine(Path.GetDirectoryName(dllPath), "icon");
            // With no attributes the name stays empty.
            if (nodeCmd.Attributes.Count > 0)
            {
                butnName = nodeCmd.Attributes[0].Value;
            }
            
            XmlNode nt = nodeCmd.SelectSingleNode("ButnDllName").FirstChild;
            if (nt != null)
            {
                butnDllName = Path.Combine(dllPath, nt.Value);
            }
            nt = nodeCmd.SelectSingleNode("ButnCmdName").FirstChild;
            if (nt != null)
            {
                butnCmdName = nt.Value;
            }
            nt = nodeCmd.SelectSingleNode("ButnText").FirstChild;
            if (nt != null)
            {
                butnText = nt.Value;
            }
            nt = nodeCmd.SelectSingleNode("ButnIcon").FirstChild;
            if (nt != null)
            {
                butnIcon = nt.Value;
            }
            nt = nodeCmd.SelectSingleNode("ButnTips").FirstChild;
            if (nt != null)
            {
                butnTips = nt.Value;
            }
            // Exactly one space splits the label into two lines, e.g. "A B" becomes "A\nB"; no
            // space or several spaces keep the text unchanged.
            String[] stringSeparators = butnText.Split(' ');
            PushButtonData exportResultsData = null;
            if (stringSeparators.Length == 2)
            {
                exportResultsData = new PushButtonData(butnName, stringSeparators[0] + '\n' + stringSeparators[1], butnDllName, butnCmdName);
            }
            else
            {
                exportResultsData = new PushButtonData(butnName, butnText, butnDllName, butnCmdName);
            }
            // Icons are looked up in the icon folder under the parent of the assembly folder, and
            // each image is set only if its file exists.
            if (File.Exists(Path.Combine(iconPath, butnIcon)))
            {
                exportResultsData.LargeImage = new BitmapImage(new Uri(Path.Combine(iconPath, butnIcon)));
            }

            // Derived icon names follow a suffix rule: "wall.png" yields "wall_s.bmp" for the
            // small image and "wall_t.bmp" for the tooltip image.
            string ButnIconSmall = Path.GetFileNameWithoutExtension(butnIcon);
            string ButnIconGrey = Path.GetFileNameWithoutExtension(butnIcon);

            ButnIconSmall += "_s.bmp";
            ButnIconGrey += "_t.bmp";

            if (File.Exists(Path.Combine(iconPath, ButnIconSmall)))
            {
                exportResultsData.Image = new BitmapImage(new Uri(Path.Combine(iconPath, ButnIconSmall)));
            }
            if (File.Exists(Path.Combine(iconPath, ButnIconGrey)))
            {
                exportResultsData.ToolTipImage = new BitmapImage(new Uri(Path.Combine(iconPath, ButnIconGrey)));
            }
            exportResultsData.ToolTip = butnTips;

            return exportResultsData;
        }

        /// <summary>
        /// Loads Tch.xml from the parent of the assembly folder; each Project element maps to a
        /// panel named by its second attribute. Its Cmd children become single buttons or stacked
        /// groups.
        /// </summary>
        private void AddMenu()
        {
            string tcadTabPath = System.Reflection.Assembly.GetExecutingAssembly().Location;
            string dllPath = Path.GetDirectoryName(tcadTabPath);
            string baseLocation = Path.GetDirectoryName(dllPath); 
            string tName = "";
            XmlDocument document = new XmlDocument();
            document.Load(Path.Combine(baseLocation, "Tch.xml"));
            XmlNode ProjRoot = document.DocumentElement;
            XmlNodeList PrjNlist = ProjRoot.SelectNodes("//Tg_Revit_Arch//Project");
            foreach (XmlNode NodeProj in PrjNlist)
            {
                //创建RibbonPanel
                if (NodeProj.Attributes.Count > 1)
                {
                    String s1 = NodeProj.Attributes[0].Value;
                    tName = NodeProj.Attributes[1].Value;
                }
                RibbonPanel ribbonPanel = null;
                List<RibbonPanel> ribbonPanels = new List<RibbonPanel>(m_app.GetRibbonPanels(TgUITableName));
                foreach (RibbonPanel panel in ribbonPanels)
                {
                    if (panel.Name == tName)
                    {
                        ribbonPanel = panel;
                    }
                }

                if (ribbonPanel == null)
                    ribbonPanel = m_app.CreateRibbonPanel(TgUITableName, tName);

                XmlNodeList CmdNodelist = NodeProj.SelectNodes("Cmd");
                foreach (XmlNode NodeCmd in CmdNodelist)
                {
                    String tag = NodeCmd.Attributes[0].Value;
                    // A group's Subcmd children are stacked; only counts of 2 or 3 add anything,
                    // and any other count adds no items.
                    if (tag == "命令组")
                    {
                        //布局
                        List<PushButtonData> subcmdpbs = new List<PushButtonData>();
                        XmlNodeList SubNodeCmdlist = NodeCmd.SelectNodes("Subcmd");
                        foreach (XmlNode subNodecmd in SubNodeCmdlist)
                        {
                            subcmdpbs.Add(CreatePBData(subNodecmd));
                        }
                        if (subcmdpbs.Count == 2)
                        {
                            ribbonPanel.AddStackedItems(subcmdpbs[0], subcmdpbs[1]);
                        }
                        if (subcmdpbs.Count == 3)
                        {
                            ribbonPanel.AddStackedItems(subcmdpbs[0], subcmdpbs[1], subcmdpbs[2]);
                        }
                    }
                    else
                    {
                        ribbonPanel.AddItem(CreatePBData(NodeCmd));
                    }
                }           
            }
        }

        private void CloseColor(object obj, EventArgs args)
        {
            // Opening an existing document clears the flag that SetColor sets for new documents.
            TgUtility.IsFirstReadIni = false;
        }

        private void SetColor(object obj, EventArgs args)
        {
            TgUtility.IsFirstReadIni = true;
        }

        //关闭文档时保存对话框位置
        private void SaveDlgPos(object obj, EventArgs args)
        {
            TgUtility.IsFirstReadIni = false;       //关闭文档时，将初始化变量设置为false

            string tcadTabPath = System.Reflection.Assembly.GetExecutingAssembly().Location;
            string dllPath = Path.GetDirectoryName(tcadTabPath);

            // Strips the last directory, giving the assembly folder's parent, the same base that
            // AddMenu uses.
            int index = dllPath.LastIndexOf(Path.DirectorySeparatorChar);                                              //移除最后一级目录

            string baseLocation = dllPath.Substring(0, index);
            
            string originalLocation = baseLocation + @"\TgDlgPos.ini";

            if (TgDlg.list.Count < 1)                                                           //字典为空直接返回
                return;
            foreach (KeyValuePair<string, System.Drawing.Point> item in TgDlg.list)             //遍历字典
            {
                System.Drawing.Point st = item.Value;                                           //取出点值
                int x = st.X;                                                                   //取出横坐标
                int y = st.Y;                                                                   //取出纵坐标
                // Each dialog key becomes an ini section holding x and y keys, overwriting earlier
                // values for that dialog.
                WritePrivateProfileString(item.Key, "x", x.ToString(), originalLocation);       //写入ini文件
                WritePrivateProfileString(item.Key, "y", y.ToString(), originalLocation);       //写入ini文件
            }
        }
    }
}
