// 替身: Revit API 的注释与详图图元 (Autodesk.Revit.DB: TextNote, DetailCurve/ModelCurve, Group, Dimension, Plane)
// 及 Autodesk.Revit.Creation 里创建它们的方法. 注释与详图线属于视图, 模型线在草图平面上; 位置与引用存真值.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB
{
    [Flags]
    public enum TextAlignFlags { TEF_ALIGN_LEFT = 64, TEF_ALIGN_CENTER = 128, TEF_ALIGN_RIGHT = 256, TEF_ALIGN_TOP = 512, TEF_ALIGN_BOTTOM = 1024, TEF_ALIGN_MIDDLE = 2048 }
    public enum TextNoteLeaderTypes { TNLT_OPEN_90 }
    public enum TextNoteLeaderStyles { TNLS_ARROW_BACK_ANGLE_30 }

    // 文字: 名称即其文字; 引线记下端点与转折点
    public class TextNote : Element
    {
        internal string m_text;
        internal double m_width;
        internal TextAlignFlags m_align;
        internal XYZ m_leaderEnd, m_leaderElbow;
        public string Text => m_text;
        public override string Name { get => m_text; set { } }
        public XYZ Coord => (m_loc as LocationPoint).Point;
        public double Width
        {
            get => m_width;
            set { double old = m_width; m_doc.Changed(this, () => m_width = old); m_width = value; }
        }
        public TextNoteType TextNoteType
        {
            get => m_doc.GetElement(m_typeId) as TextNoteType;
            set { ElementId old = m_typeId; m_doc.Changed(this, () => m_typeId = old); m_typeId = value.Id; }
        }
    }

    public partial class CurveElement : Element
    {
        internal ElementId m_style = ElementId.InvalidElementId;
        public Curve GeometryCurve => (m_loc as LocationCurve).Curve;
        public GraphicsStyle LineStyle
        {
            get => m_doc.GetElement(m_style) as GraphicsStyle;
            set
            {
                if (value == null) { throw new Exceptions.ArgumentNullException("LineStyle"); }
                ElementId old = m_style; m_doc.Changed(this, () => m_style = old); m_style = value.Id;
            }
        }
    }

    public class DetailCurve : CurveElement { }
    public partial class ModelCurve : CurveElement { internal SketchPlane m_sketch; }
    public class ModelLine : ModelCurve { }
    public class ModelArc : ModelCurve { }

    public partial class Plane
    {
        public XYZ Normal { get; internal set; }
        public XYZ Origin { get; internal set; }
    }

    public class GroupType : ElementType { }

    // 组: 名称即组类型名
    public class Group : Element
    {
        internal List<ElementId> m_members;
        public GroupType GroupType => m_doc.GetElement(m_typeId) as GroupType;
        public override string Name { get => GroupType?.Name ?? ""; set { } }
        public IList<ElementId> GetMemberIds() => m_members.ToList();
    }

    public enum DimensionShape { Linear, Angular, Radial, Arc, ArcLength, Diameter, SpotElevation, SpotCoordinate, SpotSlope }

    // 线性尺寸标注: 尺寸线与所注的引用
    public partial class Dimension : Element
    {
        internal Line m_line;
        internal List<Reference> m_refs;
        public Curve Curve => m_line;
        public DimensionShape DimensionShape => DimensionShape.Linear;
        public DimensionType DimensionType
        {
            get => m_doc.GetElement(m_typeId) as DimensionType;
            set { ElementId old = m_typeId; m_doc.Changed(this, () => m_typeId = old); m_typeId = value.Id; }
        }
        public override string Name { get => DimensionType?.Name ?? ""; set { } }
        // 两个引用的标注值为其拾取点在尺寸线方向上的距离; 多于两个时分段
        public double? Value => m_refs.Count == 2 ? (double?)Along(1) - Along(0) : null;
        public DimensionSegmentArray Segments
        {
            get
            {
                DimensionSegmentArray a = new DimensionSegmentArray();
                for (int i = 0; m_refs.Count > 2 && i + 1 < m_refs.Count; i++)
                {
                    a.m_list.Add(new DimensionSegment { Value = Along(i + 1) - Along(i), Origin = m_line.Project(m_refs[i].GlobalPoint ?? XYZ.Zero).XYZPoint.Add(m_line.Direction * ((Along(i + 1) - Along(i)) / 2)) });
                }
                return a;
            }
        }
        double Along(int i) => (m_refs[i].GlobalPoint ?? XYZ.Zero).DotProduct(m_line.Direction);
        public ReferenceArray References
        {
            get { ReferenceArray a = new ReferenceArray(); foreach (Reference r in m_refs) { a.Append(r); } return a; }
        }
    }

    public class DimensionSegment
    {
        public double? Value { get; internal set; }
        public XYZ Origin { get; internal set; }
    }

    public class DimensionSegmentArray : IEnumerable
    {
        internal readonly List<DimensionSegment> m_list = new List<DimensionSegment>();
        public int Size => m_list.Count;
        public IEnumerator GetEnumerator() => m_list.GetEnumerator();
    }

    public partial class ReferenceArray : IEnumerable
    {
        internal readonly List<Reference> m_list = new List<Reference>();
        public void Append(Reference reference) => m_list.Add(reference);
        public int Size => m_list.Count;
        public bool IsEmpty => m_list.Count == 0;
        public Reference get_Item(int index) => m_list[index];
        public IEnumerator GetEnumerator() => m_list.GetEnumerator();
    }
}

namespace Autodesk.Revit.Creation
{
    using Autodesk.Revit.DB;

    public partial class Application
    {
        // 法向为零时抛 ArgumentException
        public Plane NewPlane(XYZ normal, XYZ origin)
        {
            if (normal.IsZeroLength()) { throw new Exceptions.ArgumentException("normal has zero length."); }
            return new Plane { Normal = normal.Normalize(), Origin = origin };
        }
    }

    public partial class Document
    {
        Category Cat(BuiltInCategory c) => m_doc.Settings.Categories.get_Item(c);

        public TextNote NewTextNote(View view, XYZ origin, XYZ baseVec, XYZ upVec, double lineWidth, TextAlignFlags textAlign, string strText)
        {
            if (view == null || string.IsNullOrEmpty(strText)) { throw new Exceptions.ArgumentException("view or text is invalid."); }
            TextNoteType t = m_doc.First<TextNoteType>();
            TextNote n = new TextNote
            {
                m_text = strText, m_width = lineWidth, m_align = textAlign, m_ownerViewId = view.Id, m_typeId = t?.Id ?? ElementId.InvalidElementId,
                m_cat = Cat(BuiltInCategory.OST_TextNotes), m_loc = new LocationPoint { m_pt = origin }
            };
            return (TextNote)m_doc.AddElement(n);
        }

        public TextNote NewTextNote(View view, XYZ origin, XYZ baseVec, XYZ upVec, double lineWidth, TextAlignFlags textAlign,
            TextNoteLeaderTypes leaderType, TextNoteLeaderStyles leaderStyle, XYZ leaderEnd, XYZ leaderElbow, string strText)
        {
            TextNote n = NewTextNote(view, origin, baseVec, upVec, lineWidth, textAlign, strText);
            n.m_leaderEnd = leaderEnd;
            n.m_leaderElbow = leaderElbow;
            return n;
        }

        // 详图线须在视图平面内 (平面视图: 水平)
        public DetailCurve NewDetailCurve(View view, Curve geometryCurve)
        {
            // Only the end-point heights are compared, so every view is treated as horizontal. A
            // curve in the vertical plane of a section view is rejected here, though Revit accepts
            // it. A 3D view is accepted here, though Revit rejects it.
            if (view == null || !geometryCurve.IsBound || Math.Abs(geometryCurve.GetEndPoint(0).Z - geometryCurve.GetEndPoint(1).Z) > 1e-9)
            {
                throw new Exceptions.ArgumentException("The curve is not in the plane of the view.");
            }
            DetailCurve c = new DetailCurve { m_ownerViewId = view.Id, m_cat = Cat(BuiltInCategory.OST_Lines), m_loc = new LocationCurve { m_curve = geometryCurve.Clone() } };
            return (DetailCurve)m_doc.AddElement(c);
        }

        // 曲线须在草图平面内
        public ModelCurve NewModelCurve(Curve geometryCurve, SketchPlane sketchPlane)
        {
            Plane p = sketchPlane.m_plane;
            // A sketch plane with no stored plane, such as the one ViewPlan.Create makes, skips
            // this check entirely. Otherwise only the end points are tested, while Revit requires
            // the whole curve to lie in the plane.
            if (p != null && new[] { 0, 1 }.Any(i => Math.Abs((geometryCurve.GetEndPoint(i) - p.Origin).DotProduct(p.Normal)) > 1e-9))
            {
                throw new Exceptions.ArgumentException("The curve is not in the sketch plane.");
            }
            // Every curve that is not an arc becomes a ModelLine here. Revit also makes
            // ModelEllipse, ModelNurbSpline and ModelHermiteSpline for those curve kinds.
            ModelCurve c = geometryCurve is Arc ? (ModelCurve)new ModelArc() : new ModelLine();
            c.m_sketch = sketchPlane; c.m_cat = Cat(BuiltInCategory.OST_Lines); c.m_loc = new LocationCurve { m_curve = geometryCurve.Clone() };
            return (ModelCurve)m_doc.AddElement(c);
        }

        // 新组带新组类型 "组 N"; 成员须在文档里
        public Group NewGroup(ICollection<ElementId> elementIds)
        {
            if (elementIds.Count == 0 || elementIds.Any(id => m_doc.GetElement(id) == null)) { throw new Exceptions.ArgumentException("The elements cannot be grouped."); }
            int n = m_doc.m_elems.Values.OfType<GroupType>().Count() + 1;
            GroupType t = (GroupType)m_doc.AddElement(new GroupType { m_name = "组 " + n, m_familyName = "组" });
            ElementId[] views = elementIds.Select(id => m_doc.GetElement(id).m_ownerViewId).Distinct().ToArray();
            Group g = new Group { m_members = elementIds.ToList(), m_typeId = t.Id, m_ownerViewId = views.Length == 1 ? views[0] : ElementId.InvalidElementId };
            return (Group)m_doc.AddElement(g);
        }

        public Dimension NewDimension(View view, Line line, ReferenceArray references) =>
            NewDimension(view, line, references, m_doc.First<DimensionType>());

        // 至少两个引用, 各指向文档里的图元
        public Dimension NewDimension(View view, Line line, ReferenceArray references, DimensionType dimensionType)
        {
            if (references.Size < 2 || references.m_list.Any(r => m_doc.GetElement(r.ElementId) == null))
            {
                throw new Exceptions.ArgumentException("The references are not valid for a dimension.");
            }
            Dimension d = new Dimension
            {
                m_line = line, m_refs = references.m_list.ToList(), m_ownerViewId = view.Id,
                m_typeId = dimensionType?.Id ?? ElementId.InvalidElementId, m_cat = Cat(BuiltInCategory.OST_Dimensions)
            };
            return (Dimension)m_doc.AddElement(d);
        }
    }
}
