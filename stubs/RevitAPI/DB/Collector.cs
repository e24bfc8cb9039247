// 替身: Revit API 的图元收集与过滤 (Autodesk.Revit.DB.FilteredElementCollector, 过滤器). 过滤是真的.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB
{
    public abstract class ElementFilter
    {
        internal abstract bool Passes(Element e);
    }

    internal class ElementClassFilter : ElementFilter
    {
        internal Type m_type;
        internal ElementClassFilter(Type type) { m_type = type; }
        internal override bool Passes(Element e) => m_type.IsInstanceOfType(e);
    }

    internal class ElementCategoryFilter : ElementFilter
    {
        internal int m_cat;
        internal ElementCategoryFilter(BuiltInCategory category) { m_cat = (int)category; }
        internal override bool Passes(Element e) => e.Category != null && (e.Category.Id.IntegerValue == m_cat || e.Category.Parent?.Id.IntegerValue == m_cat);
    }

    // 包围盒含点 (含边界)
    public class BoundingBoxContainsPointFilter : ElementFilter
    {
        internal XYZ m_pt;
        internal double m_tol = 1e-9;
        public BoundingBoxContainsPointFilter(XYZ point) { m_pt = point; }
        internal override bool Passes(Element e)
        {
            BoundingBoxXYZ b = e.get_BoundingBox(null);
            return b != null && m_pt.X >= b.Min.X - m_tol && m_pt.X <= b.Max.X + m_tol && m_pt.Y >= b.Min.Y - m_tol
                && m_pt.Y <= b.Max.Y + m_tol && m_pt.Z >= b.Min.Z - m_tol && m_pt.Z <= b.Max.Z + m_tol;
        }
    }

    // 图元 (按其包围盒) 与实体相交
    public class ElementIntersectsSolidFilter : ElementFilter
    {
        internal Solid m_solid;
        public ElementIntersectsSolidFilter(Solid solid) { m_solid = solid; }
        internal override bool Passes(Element e)
        {
            BoundingBoxXYZ b = e.get_BoundingBox(null);
            // Only the element's bounding box is tested against the solid in this stub. Revit
            // tests the element's own geometry, so here an element passes whenever its box touches
            // the solid.
            return b != null && m_solid.Intersects(b.Min, b.Max);
        }
    }

    public class ElementIsElementTypeFilter : ElementFilter
    {
        internal bool m_inverted;
        public ElementIsElementTypeFilter(bool inverted) { m_inverted = inverted; }
        internal override bool Passes(Element e) => (e is ElementType) != m_inverted;
    }

    public class LogicalOrFilter : ElementFilter
    {
        internal ElementFilter m_a, m_b;
        public LogicalOrFilter(ElementFilter filter1, ElementFilter filter2) { m_a = filter1; m_b = filter2; }
        internal override bool Passes(Element e) => m_a.Passes(e) || m_b.Passes(e);
    }

    public class Outline
    {
        public Outline(XYZ minimumPoint, XYZ maximumPoint) { MinimumPoint = minimumPoint; MaximumPoint = maximumPoint; }
        public XYZ MinimumPoint { get; }
        public XYZ MaximumPoint { get; }
        public bool IsEmpty => MinimumPoint.X > MaximumPoint.X || MinimumPoint.Y > MaximumPoint.Y || MinimumPoint.Z > MaximumPoint.Z;
    }

    // 包围盒在 Outline 内 (含边界); inverted 时取反. 没有包围盒的图元不通过
    public class BoundingBoxIsInsideFilter : ElementFilter
    {
        internal Outline m_ol;
        internal bool m_inverted;
        public BoundingBoxIsInsideFilter(Outline outline, bool inverted) { m_ol = outline; m_inverted = inverted; }
        internal override bool Passes(Element e)
        {
            BoundingBoxXYZ b = e.get_BoundingBox(null);
            if (b == null) { return false; }
            bool inside = b.Min.X >= m_ol.MinimumPoint.X && b.Max.X <= m_ol.MaximumPoint.X && b.Min.Y >= m_ol.MinimumPoint.Y
                && b.Max.Y <= m_ol.MaximumPoint.Y && b.Min.Z >= m_ol.MinimumPoint.Z && b.Max.Z <= m_ol.MaximumPoint.Z;
            return inside != m_inverted;
        }
    }

    // 包围盒与 Outline 相交 (含边界)
    public class BoundingBoxIntersectsFilter : ElementFilter
    {
        internal Outline m_ol;
        public BoundingBoxIntersectsFilter(Outline outline) { m_ol = outline; }
        internal override bool Passes(Element e)
        {
            BoundingBoxXYZ b = e.get_BoundingBox(null);
            return b != null && b.Min.X <= m_ol.MaximumPoint.X && b.Max.X >= m_ol.MinimumPoint.X && b.Min.Y <= m_ol.MaximumPoint.Y
                && b.Max.Y >= m_ol.MinimumPoint.Y && b.Min.Z <= m_ol.MaximumPoint.Z && b.Max.Z >= m_ol.MinimumPoint.Z;
        }
    }

    public class FilteredElementCollector : IEnumerable<Element>
    {
        List<Element> m_list;

        public FilteredElementCollector(Document document) { m_list = document.m_elems.Values.ToList(); }

        // 视图里可见的: 非视图专有的模型图元与该视图拥有的图元, 不含在该视图里隐藏的
        public FilteredElementCollector(Document document, ElementId viewId)
        {
            m_list = document.m_elems.Values.Where(e => !(e is ElementType) && !(e is View) && e.Category != null
                && (e.m_ownerViewId.IntegerValue < 0 || e.m_ownerViewId == viewId) && !((document.GetElement(viewId) as View)?.m_hidden.Contains(e.m_id) ?? false)).ToList();
        }

        FilteredElementCollector Keep(Func<Element, bool> pred) { m_list = m_list.Where(pred).ToList(); return this; }

        public FilteredElementCollector OfClass(Type type) => Keep(new ElementClassFilter(type).Passes);
        public FilteredElementCollector OfCategory(BuiltInCategory category) => Keep(new ElementCategoryFilter(category).Passes);
        public FilteredElementCollector WhereElementIsNotElementType() => Keep(e => !(e is ElementType));
        public FilteredElementCollector WhereElementIsElementType() => Keep(e => e is ElementType);
        public FilteredElementCollector WherePasses(ElementFilter filter) => Keep(filter.Passes);
        public FilteredElementCollector Excluding(ICollection<ElementId> idsToExclude) => Keep(e => !idsToExclude.Contains(e.Id));

        public IList<Element> ToElements() => m_list.ToList();
        public ICollection<ElementId> ToElementIds() => m_list.Select(e => e.Id).ToList();
        public Element FirstElement() => m_list.FirstOrDefault();
        public FilteredElementIterator GetElementIterator() => new FilteredElementIterator(m_list);
        public IEnumerator<Element> GetEnumerator() => m_list.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => m_list.GetEnumerator();
    }

    public class FilteredElementIterator : IEnumerator<Element>
    {
        readonly List<Element> m_list;
        int m_i = -1;
        internal FilteredElementIterator(List<Element> list) { m_list = list; }
        public Element Current => m_list[m_i];
        object IEnumerator.Current => Current;
        public bool MoveNext() => ++m_i < m_list.Count;
        public void Reset() { m_i = -1; }
        public void Dispose() { }
    }
}
