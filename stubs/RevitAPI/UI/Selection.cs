// 替身: Revit 的拾取 (Autodesk.Revit.UI.Selection). 拾取取自 RevitStandIn 的队列 (宿主的 pick/box 行或测试放入),
// 队列空如用户按 Esc: 抛 OperationCanceledException. 点拾取之前先把鼠标移到该点 (本机替身发出鼠标钩子与 WM_MOUSEMOVE).
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;

namespace Autodesk.Revit.UI.Selection
{
    public enum ObjectType { Nothing, Element, PointOnElement, Edge, Face }
    public enum PickBoxStyle { Crossing, Enclosing, Directional }

    public interface ISelectionFilter
    {
        bool AllowElement(Element elem);
        bool AllowReference(Reference reference, XYZ position);
    }

    public class PickedBox
    {
        public XYZ Min { get; internal set; }
        public XYZ Max { get; internal set; }
    }

    public class Selection
    {
        readonly UIDocument m_uidoc;
        internal Selection(UIDocument uidoc) { m_uidoc = uidoc; }

        public ICollection<ElementId> GetElementIds() => RevitStandIn.Selected.ToList();

        public XYZ PickPoint(string statusPrompt) => RevitStandIn.NextPoint(m_uidoc, "PickPoint " + statusPrompt);

        public Reference PickObject(ObjectType objectType, string statusPrompt) => PickObject(objectType, null, statusPrompt);

        // 不合过滤器的元素如同点了不可选的东西: 跳过, 取下一个
        public Reference PickObject(ObjectType objectType, ISelectionFilter selectionFilter, string statusPrompt)
        {
            while (true)
            {
                Element e = RevitStandIn.NextElement(m_uidoc, "PickObject " + statusPrompt);
                // objectType is ignored and only AllowElement is consulted, so Edge, Face or
                // PointOnElement picks still give the whole element's reference, unlike Revit,
                // which returns a reference to the picked geometry and also calls AllowReference.
                if (selectionFilter == null || selectionFilter.AllowElement(e)) { return RevitStandIn.RefOf(e); }
                System.Console.WriteLine("  图元 " + e.Id + " 不可选, 忽略");
            }
        }

        // 连续的图元拾取 (至少一个) 直到队列里下一项不是图元, 如按 "完成"
        public IList<Reference> PickObjects(ObjectType objectType, ISelectionFilter selectionFilter, string statusPrompt)
        {
            List<Reference> refs = new List<Reference> { PickObject(objectType, selectionFilter, statusPrompt) };
            while (RevitStandIn.NextIsElement())
            {
                Element e = RevitStandIn.NextElement(m_uidoc, "PickObjects");
                if (selectionFilter == null || selectionFilter.AllowElement(e)) { refs.Add(RevitStandIn.RefOf(e)); }
            }
            return refs;
        }

        public IList<Element> PickElementsByRectangle(string statusPrompt) => PickElementsByRectangle(null, statusPrompt);

        // 从左往右框选 (x1 < x2) 为窗选: 包围盒全在框内; 从右往左为交叉选: 包围盒与框相交
        public IList<Element> PickElementsByRectangle(ISelectionFilter selectionFilter, string statusPrompt)
        {
            XYZ[] box = RevitStandIn.NextBox(m_uidoc, "PickElementsByRectangle " + statusPrompt);
            bool window = box[0].X <= box[1].X;
            double x0 = System.Math.Min(box[0].X, box[1].X), x1 = System.Math.Max(box[0].X, box[1].X);
            double y0 = System.Math.Min(box[0].Y, box[1].Y), y1 = System.Math.Max(box[0].Y, box[1].Y);
            return new FilteredElementCollector(m_uidoc.Document, m_uidoc.ActiveView.Id).Where(e =>
            {
                BoundingBoxXYZ b = e.get_BoundingBox(null);
                if (b == null) { return false; }
                bool hit = window ? b.Min.X >= x0 && b.Max.X <= x1 && b.Min.Y >= y0 && b.Max.Y <= y1
                    : b.Max.X >= x0 && b.Min.X <= x1 && b.Max.Y >= y0 && b.Min.Y <= y1;
                return hit && (selectionFilter == null || selectionFilter.AllowElement(e));
            }).ToList();
        }

        public PickedBox PickBox(PickBoxStyle style, string statusPrompt)
        {
            // The style argument is ignored here.
            XYZ[] box = RevitStandIn.NextBox(m_uidoc, "PickBox " + statusPrompt);
            return new PickedBox
            {
                Min = new XYZ(System.Math.Min(box[0].X, box[1].X), System.Math.Min(box[0].Y, box[1].Y), box[0].Z),
                Max = new XYZ(System.Math.Max(box[0].X, box[1].X), System.Math.Max(box[0].Y, box[1].Y), box[0].Z)
            };
        }
    }
}
