// 替身: Revit API 的几何连接 (JoinGeometryUtils) 与图元相交过滤 (ElementIntersectsElementFilter).
// 文档记下连接的两个图元, 第一个为切割者; 相交按两图元的包围盒 (含边界).
using System;
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB
{
    public partial class Document
    {
        internal readonly List<int[]> m_joins = new List<int[]>();    // {切割者, 被切割者}
    }

    // 几何连接: 文档记下连接的两个图元, 第一个为切割者
    public static class JoinGeometryUtils
    {
        static int[] Find(Document doc, Element a, Element b) => doc.m_joins.FirstOrDefault(j => (j[0] == a.m_id && j[1] == b.m_id) || (j[0] == b.m_id && j[1] == a.m_id));

        public static bool AreElementsJoined(Document document, Element firstElement, Element secondElement) => Find(document, firstElement, secondElement) != null;

        public static void JoinGeometry(Document document, Element firstElement, Element secondElement)
        {
            // Unlike Revit, which also rejects elements that cannot be joined, this stub checks
            // only for a repeat join or an element joined to itself.
            if (Find(document, firstElement, secondElement) != null || firstElement.m_id == secondElement.m_id) { throw new Exceptions.ArgumentException("The elements are already joined."); }
            int[] j = { firstElement.m_id, secondElement.m_id };
            document.Changed(null, () => document.m_joins.Remove(j));
            document.m_joins.Add(j);
        }

        public static bool IsCuttingElementInJoin(Document document, Element firstElement, Element secondElement) =>
            (Find(document, firstElement, secondElement) ?? throw new Exceptions.ArgumentException("The elements are not joined."))[0] == firstElement.m_id;

        public static void SwitchJoinOrder(Document document, Element firstElement, Element secondElement)
        {
            int[] j = Find(document, firstElement, secondElement) ?? throw new Exceptions.ArgumentException("The elements are not joined.");
            Action swap = () => { int t = j[0]; j[0] = j[1]; j[1] = t; };
            document.Changed(null, swap);
            swap();
        }
    }

    // 两图元的包围盒相交 (含边界), 不含图元自身
    public class ElementIntersectsElementFilter : ElementFilter
    {
        internal Element m_elem;
        public ElementIntersectsElementFilter(Element element) { m_elem = element; }
        internal override bool Passes(Element e)
        {
            BoundingBoxXYZ a = m_elem.get_BoundingBox(null), b = e.get_BoundingBox(null);
            // Compares bounding boxes only, touching ones included; Revit tests the solid geometry
            // of the elements.
            return e.m_id != m_elem.m_id && a != null && b != null && Enumerable.Range(0, 3).All(i => a.Min[i] <= b.Max[i] + 1e-9 && b.Min[i] <= a.Max[i] + 1e-9);
        }
    }
}
