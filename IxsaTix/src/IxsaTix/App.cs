/*
 * Revit external application entry point: startup and shutdown both report success, and a ribbon
 * helper builds a tab, an axis-grid panel and one push button whose command class is loaded by
 * name from this assembly.
 */
using System;

using System.Reflection;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using ValdeFen;

namespace IxsaTix
{
    [Transaction(TransactionMode.Manual), Regeneration(RegenerationOption.Manual)]
    public class App : IExternalApplication
    {
        static AddInId m_appId = new AddInId(new Guid("356CDA5A-E6C5-4c2f-A9EF-B3222116B8C9"));
        static string ExecutingAssemblyPath = System.Reflection.Assembly.GetExecutingAssembly().Location;

        public Result OnStartup(Autodesk.Revit.UI.UIControlledApplication application)
        {
            return Result.Succeeded;
        }

        public Result OnShutdown(Autodesk.Revit.UI.UIControlledApplication application)
        {
            RemoveAppDocEvents();
            return Result.Succeeded;
        }
        private void AddMenu(Autodesk.Revit.UI.UIControlledApplication app)
        {
            // GetRibbonPanels throws when no tab of that name exists, so the lookup doubles as an
            // existence check and the catch creates the tab only in that case.
            try
            {
                app.GetRibbonPanels("天正建筑");
            }
            catch
            {
                app.CreateRibbonTab("天正建筑");
            }


            string ReresPath = System.Reflection.Assembly.GetExecutingAssembly().Location;
            int index = ReresPath.LastIndexOf("\\");
            ReresPath = ReresPath.Substring(0, index);

            RibbonPanel rvtPanel = app.CreateRibbonPanel("天正建筑", "轴网");
            string thisAssemblyPath = Assembly.GetAssembly(this.GetType()).Location;

            // Revit resolves the button's command from the assembly path and full class name given
            // here, so the class name must match a command class in that assembly.
            PushButton SelfdefineButton = rvtPanel.AddItem(new PushButtonData
            ("绘制轴网", "绘制轴网", thisAssemblyPath, "IxsaTix.DrawAxis")) as PushButton;
            SelfdefineButton.ToolTip = "使用绘制轴网对话框插入轴网";
        }
        void AddAppDocEvents(Autodesk.Revit.ApplicationServices.ControlledApplication app)
        {
            
        }
        void RemoveAppDocEvents()
        {
            
        }
    }
}
