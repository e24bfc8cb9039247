/*
 * Registers the add-in's ribbon UI when Revit starts. OnStartup builds a tab and a panel holding
 * one push button, and Revit resolves that button's command class by name from this assembly's
 * file. OnShutdown calls an empty event-removal hook and reports success.
 */
using System;

#region NameSpaces
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using Autodesk.Revit.DB.Events;

using System.Reflection;
using System.IO;
using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.Attributes;
#endregion //NameSpace

namespace SelmeZo
{
    [Regeneration(RegenerationOption.Manual)]
    [Transaction(TransactionMode.Manual)]
    public class App : IExternalApplication
    {
        /// <summary>
        /// Fixed GUID wrapped as a Revit add-in identifier, shared by all instances because it is
        /// static.
        /// </summary>
        static AddInId m_appId = new AddInId(new Guid("356cda5a-e6c5-4c2f-a9ef-b3100116b8c9"));
        private static string ExecutingAssemblyPath = Assembly.GetExecutingAssembly().Location;

        public Result OnStartup(UIControlledApplication application)
        {
            // Add Menu
            AddMenu(application);
            return Result.Succeeded;
        }

        public Result OnShutdown(UIControlledApplication application)
        {
            this.RemoveAppDocEvents();

            return Result.Succeeded;
        }

        //添加菜单
        private void AddMenu(UIControlledApplication app)
        {
            //创建标准柱面板
            app.CreateRibbonTab("标准柱");
            String tabName = "标准柱";

            // Create a custom ribbon panel
            string strAssemblyLocation = Assembly.GetExecutingAssembly().Location;
            // The folder of the assembly is found by cutting at the last separator, so
            // "dir\sub\x.dll" gives "dir\sub".
            int i = strAssemblyLocation.LastIndexOf(Path.DirectorySeparatorChar);
            string strIconLocation = strAssemblyLocation.Substring(0, i);
            // The panel is placed on the tab created above, so the tab name here must match the
            // one passed to CreateRibbonTab.
            RibbonPanel projectPanel = app.CreateRibbonPanel(tabName, "标准柱");

            // Get dll assembly path
            string thisAssemblyPath1 = Assembly.GetAssembly(this.GetType()).Location;
            // create push buttons
            PushButton pushButton = projectPanel.AddItem(new PushButtonData
                ("标准柱", "标准柱", thisAssemblyPath1
                , "SelmeZo.OpenColumnSettingDlg")) as PushButton;
            Uri uriImage = new Uri(Path.Combine(strIconLocation, "export.ico"),
                UriKind.Absolute);
            pushButton.ToolTip = "打开标准柱对话框";
        }

        private void AddAppDocEvents(
          ControlledApplication app)
        {
        }

        /// <summary>
        /// Called from OnShutdown and has an empty body.
        /// </summary>
        private void RemoveAppDocEvents()
        {
        }
    }
}
