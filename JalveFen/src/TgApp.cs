/*
 * Entry point of the Revit external application for this add-in. OnStartup and OnShutdown report
 * success and do no other work. AddMenu builds a ribbon tab with five panels, each holding one
 * push button bound by full type name to a command class in this assembly. The button icons are
 * loaded from the parent of the assembly's folder. AddAppDocEvents creates and enables an
 * AppDocEvents object for the controlled application, and RemoveAppDocEvents disables that same
 * object.
 */
using System;
using System.IO;
using System.Windows.Media.Imaging;

using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

namespace JalveFen
{
    [Autodesk.Revit.Attributes.Regeneration(Autodesk.Revit.Attributes.RegenerationOption.Manual)]
    [Autodesk.Revit.Attributes.Transaction(Autodesk.Revit.Attributes.TransactionMode.Manual)]
    public class TgApp : IExternalApplication
    {
        /// <summary>
        /// The add-in id is built once, at type initialisation, from a constant GUID.
        /// </summary>
        private static AddInId m_appId = new AddInId(new Guid("17B03100-7658-415D-BEF9-2A8890408944"));
        /// <summary>
        /// The assembly location is read once when the type is initialised; AddMenu computes its
        /// own copy separately.
        /// </summary>
        private static string ExecutingAssemblyPath = System.Reflection.Assembly.GetExecutingAssembly().Location; // this dll's assembly location
        private static string sfullname = System.Reflection.Assembly.GetExecutingAssembly().GetName().Name;
        private AppDocEvents m_appDocEvents;
        private const string thisAddinFileName = "JalveFen.addin";

        private delegate int FOO();

        /// <summary>
        /// Called when Revit exits
        /// </summary>
        /// <param name="application"></param>
        /// <returns></returns>
        public Result OnShutdown(UIControlledApplication application)
        {
            return Result.Succeeded;
        }

        /// <summary>
        /// Called when Revit Starts (i.e. before an Revit document is opened)
        /// </summary>
        /// <param name="application"></param>
        /// <returns></returns>
        public Result OnStartup(UIControlledApplication application)
        {
            return Result.Succeeded;
        }

        private void AddMenu(UIControlledApplication app)
        {
            // Get dll assembly path
            string AddInPath = System.Reflection.Assembly.GetExecutingAssembly().Location;
            // The folder is everything before the last backslash, e.g. A\B\x.dll gives A\B; the
            // icons are then looked up one level higher, in A.
            int pos1 = AddInPath.LastIndexOf("\\");
            string AddinFolderPath = AddInPath.Substring(0, pos1);

            bool TestAppAddMenu = false;

            // 增加自定义工具条
            string Directory = AddinFolderPath + "\\..";

            // Every CreateRibbonPanel call below names this same tab text, so the two must stay
            // identical.
            app.CreateRibbonTab("天正接口");

            // 导出
            RibbonPanel ribbonPanel = app.CreateRibbonPanel("天正接口", "导出");

            // Create a push button to trigger a command add it to the ribbon panel.
            string thisAssemblyPath = System.Reflection.Assembly.GetAssembly(GetType()).Location;

            // The arguments are the button's internal name, its caption, the assembly holding the
            // command and the full name of the command class that Revit instantiates on click.
            var push_button_data = new PushButtonData(
                "导出",
                "导出天正",
                thisAssemblyPath,
                "JalveFen.JalveFenCommad");

            var push_button = ribbonPanel.AddItem(push_button_data) as PushButton;

            // Combining with the parent-folder segment keeps the path absolute, as
            // UriKind.Absolute requires.
            Uri plmsUri = new Uri(System.IO.Path.Combine(Directory, "export.ico"), UriKind.Absolute);
            BitmapImage plmsImage = new BitmapImage(plmsUri);

            push_button.LargeImage = plmsImage;

            // All ribbon buttons should be given tooltips.
            push_button.ToolTip = "将Revit中墙门窗实体导出到天正软件中";
            // This button reuses its icon as the tooltip image; none of the other buttons sets a
            // tooltip image.
            push_button.ToolTipImage = plmsImage;

            // 导入
            RibbonPanel ribbonPanelTangentImport = app.CreateRibbonPanel("天正接口", "导入");

            var push_buttonTangentImport_data = new PushButtonData(
                "导入",
                "导入天正",
                thisAssemblyPath,
                "JalveFen.TangentImportCommad");

            var push_buttonTangentImport = ribbonPanelTangentImport.AddItem(push_buttonTangentImport_data) as PushButton;

            Uri plmsUriTangentImport = new Uri(System.IO.Path.Combine(Directory, "import.ico"), UriKind.Absolute);
            BitmapImage plmsImageTangentImport = new BitmapImage(plmsUriTangentImport);

            push_buttonTangentImport.ToolTip = "将天正软件实体导入Revit中";
            push_buttonTangentImport.LargeImage = plmsImageTangentImport;

            // 门窗族替换
            RibbonPanel ribbonPanelTangentFamilyReplace = app.CreateRibbonPanel("天正接口", "族替换");

            var push_buttonTangentFamilyReplace_data = new PushButtonData(
                "替换",
                "族替换",
                thisAssemblyPath,
                "JalveFen.TangentFamilyReplaceCommad");

            var push_buttonTangentFamilyReplace = ribbonPanelTangentFamilyReplace.AddItem(push_buttonTangentFamilyReplace_data) as PushButton;

            Uri plmsUriTangentFamilyReplace = new Uri(System.IO.Path.Combine(Directory, "门窗转换.ico"), UriKind.Absolute);
            BitmapImage plmsImageTangentFamilyReplace = new BitmapImage(plmsUriTangentFamilyReplace);

            push_buttonTangentFamilyReplace.ToolTip = "替换图中所有满足条件的族";
            push_buttonTangentFamilyReplace.LargeImage = plmsImageTangentFamilyReplace;

            //局部三维
            RibbonPanel ribbonPanelTangentDisplayPart3D = app.CreateRibbonPanel("天正接口", "局部三维");
            var push_buttonTangentDisplayPart3D_data = new PushButtonData(
                "显示",
                "局部三维",
                thisAssemblyPath,
                "JalveFen.TangentPart3DCommad");

            var push_buttonTangentDisplayPart3D = ribbonPanelTangentDisplayPart3D.AddItem(push_buttonTangentDisplayPart3D_data) as PushButton;

            Uri plmsUriTangentDisplayPart3D = new Uri(System.IO.Path.Combine(Directory, "Part3D.ico"), UriKind.Absolute);
            BitmapImage plmsImageTangentDisplayPart3D = new BitmapImage(plmsUriTangentDisplayPart3D);

            push_buttonTangentDisplayPart3D.ToolTip = "显示局部三维";
            push_buttonTangentDisplayPart3D.LargeImage = plmsImageTangentDisplayPart3D;

            // 测试
            RibbonPanel ribbonPanelTangentTest = app.CreateRibbonPanel("天正接口", "测试");
            // Shares its internal name with the local 3D button, but sits in a different panel.
            var push_buttonTangentTest_data = new PushButtonData(
                "显示",
                "测试",
                thisAssemblyPath,
                "JalveFen.TangentTest");

            var push_buttonTangentTest = ribbonPanelTangentTest.AddItem(push_buttonTangentTest_data) as PushButton;

            // Reuses the local 3D icon file.
            Uri plmsUriTangentTest = new Uri(System.IO.Path.Combine(Directory, "Part3D.ico"), UriKind.Absolute);
            BitmapImage plmsImageTangentTest = new BitmapImage(plmsUriTangentTest);

            push_buttonTangentTest.ToolTip = "测试";
            push_buttonTangentTest.LargeImage = plmsImageTangentTest;

            // 测试单个dll test
            ribbonPanelTangentTest.Visible = !TestAppAddMenu;

        }

        private void AddAppDocEvents(Autodesk.Revit.ApplicationServices.ControlledApplication app)
        {
            // Events are enabled right after creation, and the instance is kept so
            // RemoveAppDocEvents disables the same object.
            this.m_appDocEvents = new AppDocEvents(app);
            this.m_appDocEvents.EnableEvents();
        }
        private void RemoveAppDocEvents()
        {
            // Must follow AddAppDocEvents, the only place the field is assigned; called first, it
            // throws a NullReferenceException.
            this.m_appDocEvents.DisableEvents();
        }
    }
}
