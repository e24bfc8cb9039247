// 替身: Revit 的界面 API (Autodesk.Revit.UI: UIApplication, UIDocument, UIView, TaskDialog, 外部命令/应用/事件,
// PostCommand). 需要用户操作的地方从 RevitStandIn 的队列取答案, 并把请求打印到标准输出.
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Events;

namespace Autodesk.Revit.UI
{
    public enum Result { Failed = -1, Succeeded = 0, Cancelled = 1 }

    public interface IExternalApplication
    {
        Result OnStartup(UIControlledApplication application);
        Result OnShutdown(UIControlledApplication application);
    }

    public interface IExternalCommand
    {
        Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements);
    }

    public class ExternalCommandData
    {
        public ExternalCommandData(UIApplication application) { Application = application; }
        public UIApplication Application { get; }
    }

    public interface IExternalEventHandler
    {
        void Execute(UIApplication app);
        string GetName();
    }

    public enum ExternalEventRequest { Accepted, Pending, Denied, TimedOut }

    // Raise 在调用者的线程上立即执行处理程序
    public class ExternalEvent : IDisposable
    {
        readonly IExternalEventHandler m_handler;
        ExternalEvent(IExternalEventHandler handler) { m_handler = handler; }
        public static ExternalEvent Create(IExternalEventHandler handler) => new ExternalEvent(handler);
        public ExternalEventRequest Raise()
        {
            // Revit instead queues the request and calls the handler later, when it is idle, so
            // code that counts on the handler having run before Raise returns works only in this
            // stub.
            m_handler.Execute(RevitStandIn.UIApplication);
            return ExternalEventRequest.Accepted;
        }
        public void Dispose() { }
    }

    public class UIApplication
    {
        public UIApplication(Application application) { Application = application; }
        public Application Application { get; }
        public UIDocument ActiveUIDocument => Application.m_activeUIDoc;

        /// <summary>
        /// Only the request is printed; Revit would run the command after the current command
        /// returns.
        /// </summary>
        public void PostCommand(RevitCommandId commandId) => RevitStandIn.Post("PostCommand " + commandId.Name);
    }

    public class UIControlledApplication
    {
        public UIControlledApplication(Application application)
        {
            m_app = application;
            ControlledApplication = new ControlledApplication(application);
        }
        internal readonly Application m_app;
        public ControlledApplication ControlledApplication { get; }

        // 页签名已存在时抛 ArgumentException
        public void CreateRibbonTab(string tabName)
        {
            if (Autodesk.Windows.ComponentManager.Ribbon.Tabs.Any(t => t.Title == tabName)) { throw new Exceptions.ArgumentException("Tab \"" + tabName + "\" already exists."); }
            Autodesk.Windows.ComponentManager.Ribbon.Tabs.Add(new Autodesk.Windows.RibbonTab { Title = tabName, Id = tabName });
        }

        public RibbonPanel CreateRibbonPanel(string tabName, string panelName)
        {
            Autodesk.Windows.RibbonTab tab = Autodesk.Windows.ComponentManager.Ribbon.Tabs.FirstOrDefault(t => t.Title == tabName);
            if (tab == null) { throw new Exceptions.ArgumentException("Tab \"" + tabName + "\" does not exist."); }
            if (tab.m_panels.Any(p => p.Name == panelName)) { throw new Exceptions.ArgumentException("Panel \"" + panelName + "\" already exists."); }
            RibbonPanel panel = new RibbonPanel { Name = panelName, Title = panelName };
            tab.m_panels.Add(panel);
            return panel;
        }

        public List<RibbonPanel> GetRibbonPanels(string tabName) =>
            Autodesk.Windows.ComponentManager.Ribbon.Tabs.FirstOrDefault(t => t.Title == tabName)?.m_panels.ToList()
            ?? throw new Exceptions.ArgumentException("Tab \"" + tabName + "\" does not exist.");
    }

    public class UIDocument
    {
        internal readonly List<UIView> m_views = new List<UIView>();
        public UIDocument(Document document) { Document = document; }
        public Document Document { get; }
        public Selection.Selection Selection => new Selection.Selection(this);

        // 设为活动视图时打开其窗口 (UIView), 窗口矩形与缩放同宿主给的
        public View ActiveView
        {
            get => Document.m_activeView;
            set
            {
                if (value == null) { throw new Exceptions.ArgumentNullException("view"); }
                if (value.Document != Document || value.IsTemplate) { throw new Exceptions.ArgumentException("The view cannot be activated."); }
                Document.m_activeView = value;
                if (!m_views.Any(v => v.ViewId == value.Id)) { m_views.Add(new UIView(value.Id)); }
            }
        }

        public IList<UIView> GetOpenUIViews() => m_views.ToList();
        internal UIView ActiveUIView => m_views.FirstOrDefault(v => v.ViewId == ActiveView?.Id) ?? m_views.FirstOrDefault();

        public bool CanPlaceElementType(ElementType elementType) => elementType.Category != null;

        /// <summary>
        /// Only printed, and no placement follows, unlike Revit, which starts placing that type
        /// once the command ends.
        /// </summary>
        public void PostRequestForElementTypePlacement(ElementType elementType) =>
            RevitStandIn.Post("PostRequestForElementTypePlacement " + elementType.Id + " " + elementType.FamilyName + ": " + elementType.Name);

        // 在队列的下一个点放一个实例 (每次先激活类型并设为当前类型, 再放实例, 各是一次文档改动), 队列空时如 Esc 取消
        public void PromptForFamilyInstancePlacement(FamilySymbol familySymbol)
        {
            // Places one instance per call, whereas Revit keeps placing instances until the user
            // cancels.
            XYZ pt = RevitStandIn.NextPoint(this, "PromptForFamilyInstancePlacement " + familySymbol.FamilyName + ": " + familySymbol.Name);
            Transaction ta = new Transaction(Document, "激活族类型");
            ta.Start();
            Document.Changed(familySymbol, () => { });
            familySymbol.Activate();
            ta.Commit();
            Transaction t = new Transaction(Document, "放置族实例");
            t.Start();
            FamilyInstance fi = new FamilyInstance { m_typeId = familySymbol.Id, m_levelId = ActiveView?.GenLevel?.Id ?? ElementId.InvalidElementId, m_loc = new LocationPoint { m_pt = pt } };
            fi.m_params.AddRange(familySymbol.m_instParams.Select(p => p.CloneFor(fi)));
            Document.AddElement(fi);
            t.Commit();
        }
    }

    public class Rectangle
    {
        public Rectangle(int left, int top, int right, int bottom) { Left = left; Top = top; Right = right; Bottom = bottom; }
        public int Left { get; }
        public int Top { get; }
        public int Right { get; }
        public int Bottom { get; }
    }

    // 视图窗口: 屏幕矩形与缩放角点 (左下, 右上) 由 RevitStandIn 给定
    public partial class UIView
    {
        internal UIView(ElementId viewId) { ViewId = viewId; m_corners = RevitStandIn.ZoomCorners.ToList(); }
        internal List<XYZ> m_corners;
        public ElementId ViewId { get; }
        public Rectangle GetWindowRectangle() => RevitStandIn.ViewRect;
        public IList<XYZ> GetZoomCorners() => m_corners.ToList();
    }

    public enum TaskDialogResult { None = 0, Ok = 1, Cancel = 2, Retry = 4, Yes = 6, No = 7, Close = 8, CommandLink1 = 1001, CommandLink2 = 1002, CommandLink3 = 1003, CommandLink4 = 1004 }

    [Flags]
    public enum TaskDialogCommonButtons { None = 0, Ok = 1, Yes = 2, No = 4, Cancel = 8, Retry = 16, Close = 32 }

    // 文字写到标准输出, 答案取队列 (answer N), 否则取默认
    public enum TaskDialogCommandLinkId { CommandLink1 = 1001, CommandLink2, CommandLink3, CommandLink4 }

    public class TaskDialog
    {
        readonly string m_title;
        readonly List<string> m_links = new List<string>();
        public TaskDialog(string title) { m_title = title; }
        public string MainInstruction { get; set; }
        public string MainContent { get; set; }
        public TaskDialogResult DefaultButton { get; set; }
        public TaskDialogCommonButtons CommonButtons { get; set; }
        public void AddCommandLink(TaskDialogCommandLinkId id, string mainContent) => m_links.Add((int)id - 1000 + "." + mainContent);
        public void AddCommandLink(TaskDialogCommandLinkId id, string mainContent, string supplementalContent) => AddCommandLink(id, mainContent + " (" + supplementalContent + ")");
        // 默认答案: DefaultButton, 否则第一个命令链接, 否则关闭
        public TaskDialogResult Show() => Ask(m_title, MainInstruction + (m_links.Count > 0 ? " [" + string.Join(" ", m_links) + "]" : ""),
            DefaultButton != TaskDialogResult.None ? DefaultButton : m_links.Count > 0 ? TaskDialogResult.CommandLink1 : TaskDialogResult.Close);

        public static TaskDialogResult Show(string title, string mainInstruction) => Ask(title, mainInstruction, TaskDialogResult.Close);

        public static TaskDialogResult Show(string title, string mainInstruction, TaskDialogCommonButtons buttons) =>
            Ask(title, mainInstruction, buttons.HasFlag(TaskDialogCommonButtons.Ok) ? TaskDialogResult.Ok : buttons.HasFlag(TaskDialogCommonButtons.Yes) ? TaskDialogResult.Yes
                : buttons.HasFlag(TaskDialogCommonButtons.Retry) ? TaskDialogResult.Retry : buttons.HasFlag(TaskDialogCommonButtons.No) ? TaskDialogResult.No
                : buttons.HasFlag(TaskDialogCommonButtons.Cancel) ? TaskDialogResult.Cancel : TaskDialogResult.Close);

        static TaskDialogResult Ask(string title, string text, TaskDialogResult def)
        {
            TaskDialogResult r = RevitStandIn.NextAnswer() is int a ? (TaskDialogResult)a : def;
            Console.WriteLine("TaskDialog [" + title + "] " + text + " -> " + r);
            return r;
        }
    }

    public enum PostableCommand
    {
        AlignedDimension, AngularDimension, ArcLengthDimension, DetailLine, LinearDimension, RadialDimension, RoofByFace, Room, SystemSetting,
    }

    public class RevitCommandId
    {
        RevitCommandId(string name) { Name = name; }
        public string Name { get; }
        public static RevitCommandId LookupPostableCommandId(PostableCommand postableCommand) => new RevitCommandId("ID_" + postableCommand);
    }
}

// 代码只 using 这个命名空间
namespace Autodesk.Revit.UI.Events
{
    public class IdlingEventArgs : Autodesk.Revit.DB.Events.RevitAPIEventArgs { }
}
