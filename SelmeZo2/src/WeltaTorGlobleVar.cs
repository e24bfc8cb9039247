/*
 * Holds process-wide state shared by the commands and drives Revit tools through keyboard
 * shortcuts. PostRevitCutsMessage brings the Revit window to the front, then looks up the user's
 * shortcut for a command id in Revit's KeyboardShortcuts.xml. The file's path is built from the
 * registry's SystemRoot value, the current user name and the Revit version. The first key sequence
 * found is posted to the window one key-down message per character. The static handler and
 * external event are the channel TextCommand uses to hand work to WeltaTorRequestHandler.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;

using System;
using System.Diagnostics;
using System.Windows.Forms;
using System.IO;
using System.Security.Cryptography;
using System.Xml;
using Microsoft.Win32;
using ValdeFen;

namespace SelmeZo
{
    public static class WeltaTorGlobleVar
    {
        /// <summary>
        /// Captured once, when the class is first used, so every later key message goes to the main
        /// window of the process at that moment.
        /// </summary>
        public static IntPtr GbvRevitHandle = Process.GetCurrentProcess().MainWindowHandle;
        public static TgRevitWindowHandle GbvRevitWindow = new TgRevitWindowHandle(WeltaTorGlobleVar.GbvRevitHandle);
        public static WeltaTorRequestHandler GbvHandler = new WeltaTorRequestHandler();
        /// <summary>
        /// Created from the single shared handler, so raising this event always runs GbvHandler
        /// with whatever RequestCmd was last set.
        /// </summary>
        public static ExternalEvent GbvExEvent = ExternalEvent.Create(GbvHandler);

        /// <summary>
        /// 按顺序发送按键信息
        /// </summary>
        /// <param name="smessage">信息</param>
        public static void PostKeydownMessage(string smessage)
        {
            foreach (char word in smessage)
            {
                // Only key-down messages are posted, with lParam 0; a string such as "FL" yields
                // two messages in that order.
                TgUtility.PostMessage(GbvRevitHandle, (uint)TgUtility.Message.WM_KEYDOWN, (uint)TgUtility.GetEnumKey(word), 0);
            }
        }
        /// <summary>
        /// 获取XML文件路径
        /// </summary>
        /// <param name="sVersion">Revit 版本号</param>
        /// <returns></returns>
        private static string getXmlPath(string sVersion)
        {
            string path = "";
            // The folder name joins the fixed prefix and the version number passed in, so the path
            // only matches when the caller passes Revit's own version string.
            sVersion = "Autodesk Revit " + sVersion;
            //获取C盘
            getRegeditData(Microsoft.Win32.Registry.LocalMachine, "SystemRoot", @"SOFTWARE\Microsoft\Windows NT\CurrentVersion", ref path);
            // GetDirectoryName strips the last folder, so a SystemRoot of C:\Windows yields C:\,
            // giving C:\Users\<user>\AppData\Roaming\Autodesk\Revit\Autodesk Revit
            // <version>\KeyboardShortcuts.xml.
            string sDir = System.IO.Path.GetDirectoryName(path);
            //获取快捷键XML文件
            string sDirPath = sDir + @"Users\" + System.Environment.UserName + @"\AppData\Roaming\Autodesk\Revit\" + sVersion;
            string sFilePath = sDirPath + @"\KeyboardShortcuts.xml";
            return sFilePath;
        }
        /// <summary>
        /// Leaves sget unchanged when the key is missing, the value is absent, or reading throws,
        /// so callers see their own starting value in those cases.
        /// </summary>
        private static void getRegeditData(Microsoft.Win32.RegistryKey Reg, string sValue, string sPath, ref string sget)
        {
            try
            {
                Microsoft.Win32.RegistryKey rk = Reg.OpenSubKey(sPath);
                if (rk == null) return;
                try
                {
                    object ob = rk.GetValue(sValue);
                    if (ob != null)
                    {
                        sget = ob.ToString();
                    }
                }
                catch (System.Exception)
                { }
            }
            catch (System.Exception)
            { }

        }

        /// <summary>
        /// 根据Node，获得快捷方式的shortcuts key
        /// </summary>
        /// <param name="sVersion">Revit 版本号</param>
        /// <param name="sNode">节点名称</param>
        /// <returns></returns>
        public static string GetNodeCommand(string sVersion, string sNode)
        {
            XmlDocument xmldoc = new XmlDocument();
            XmlReaderSettings settings = new XmlReaderSettings();
            settings.IgnoreComments = true;      //忽略文档里面的注释
            string sFilePath = getXmlPath(sVersion);
            // A missing shortcut file gives an empty string, which PostRevitCutsMessage treats as
            // no shortcut set.
            if (!System.IO.File.Exists(sFilePath)) return "";

            XmlReader reader = XmlReader.Create(sFilePath, settings);
            xmldoc.Load(reader);   //加载Xml文件

            XmlNode xn = xmldoc.SelectSingleNode("Shortcuts");
            string sKey = "";
            // Only the direct child elements of the root Shortcuts element are searched, and the
            // first one whose CommandId equals sNode exactly gives the result.
            if (xn is XmlElement)
            {
                XmlNodeList xnl = xn.ChildNodes;
                foreach (XmlNode xn1 in xnl)
                {
                    if (xn1 is XmlElement)
                    {
                        XmlElement xe = xn1 as XmlElement;
                        string sCommandId = xe.GetAttribute("CommandId").ToString();//读取属性
                        if (sNode == sCommandId)
                        {
                            // GetAttribute yields an empty string when the attribute is absent, so
                            // a matching entry without a shortcut also reads as not set.
                            sKey = xe.GetAttribute("Shortcuts").ToString();//读取属性
                            break;
                        }
                    }
                }
            }
            reader.Close();//关闭资源
            // The loaded document is written back to the same path after the reader is closed.
            xmldoc.Save(sFilePath);
            return sKey;
        }

        /// <summary>
        /// 激活窗口，发送按键，执行操作
        /// </summary>
        /// <param name="sVersion"></param>
        /// <param name="sNodeName"></param>
        public static void PostRevitCutsMessage(string sVersion, string sNodeName)
        {
            TgUtility.SetForegroundWindow(WeltaTorGlobleVar.GbvRevitHandle);
            string sKey = GetNodeCommand(sVersion, sNodeName);
            // An empty result covers a missing file, no matching command id and a command id
            // without keys; in each case the user is warned and nothing is sent.
            if (sKey == "")
            {
                TaskDialog.Show("警告！", "未设置快捷键按键!");
                return;
            }
            // Multiple sequences for one command are separated by '#', and only the first is sent;
            // for example "FL#F1" posts F then L.
            PostKeydownMessage(sKey.Split('#')[0]);
        }
    }
}
