// 替身: Revit API 的各类图元 (Autodesk.Revit.DB: 类型, 族, 族实例, 墙, 标高, 轴网, 视图, 材质, 填充/线型图案,
// 图形样式, 标记) 以及单位 (UnitType/DisplayUnitType, 2021 版以前的形式).
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;

namespace Autodesk.Revit.DB
{
    public class ElementType : Element
    {
        internal string m_familyName = "";
        public virtual string FamilyName => m_familyName;

        // 同类同族里名称须唯一
        public virtual ElementType Duplicate(string name)
        {
            if (m_doc.m_elems.Values.OfType<ElementType>().Any(t => t.GetType() == GetType() && t.FamilyName == FamilyName && t.Name == name))
            {
                throw new Exceptions.ArgumentException("The name \"" + name + "\" is already in use.");
            }
            ElementType t2 = (ElementType)CloneElement();
            t2.m_name = name;
            t2.LinkParams();
            return (ElementType)m_doc.AddElement(t2);
        }

        internal virtual void LinkParams()
        {
            m_params.RemoveAll(p => p.m_bip == BuiltInParameter.SYMBOL_NAME_PARAM);
            AddLive(BuiltInParameter.SYMBOL_NAME_PARAM, () => m_name, v => m_name = (string)v);
        }

        // 预览图: 白底, 黑框
        public Bitmap GetPreviewImage(Size size)
        {
            // Always gives a white image with a black frame at the requested size, whatever the
            // type holds, whereas Revit returns the type's real preview picture.
            Bitmap bmp = new Bitmap(size.Width, size.Height);
            using (Graphics g = Graphics.FromImage(bmp))
            {
                g.Clear(System.Drawing.Color.White);
                g.DrawRectangle(Pens.Black, 0, 0, size.Width - 1, size.Height - 1);
            }
            return bmp;
        }
    }

    public class Family : Element
    {
        public Category FamilyCategory => m_cat;
        public ISet<ElementId> GetFamilySymbolIds() =>
            new HashSet<ElementId>(m_doc.m_elems.Values.OfType<FamilySymbol>().Where(s => s.m_family == this).Select(s => s.Id));
    }

    public class FamilySymbol : ElementType
    {
        internal Family m_family;
        internal bool m_bActive;
        internal List<Parameter> m_instParams = new List<Parameter>();
        public Family Family => m_family;
        public override string FamilyName => m_family.Name;
        public override Category Category => m_family.m_cat;
        public bool IsActive => m_bActive;
        public void Activate()
        {
            if (m_bActive) { return; }
            m_doc.Changed(this, () => m_bActive = false);
            m_bActive = true;
        }
    }

    public class Instance : Element
    {
        public virtual Transform GetTransform() => Transform.Identity;
        public Transform GetTotalTransform() => GetTransform();
    }

    public partial class FamilyInstance : Instance
    {
        internal Element m_host;
        internal bool m_facingFlipped, m_handFlipped;
        public FamilySymbol Symbol => m_doc.GetElement(m_typeId) as FamilySymbol;
        public override string Name { get => Symbol?.Name ?? ""; set { } }
        public override Category Category => Symbol?.Category;
        public Element Host => m_host;
        public bool FacingFlipped => m_facingFlipped;
        public bool HandFlipped => m_handFlipped;
        public bool flipHand() { m_doc.Changed(this, () => m_handFlipped = !m_handFlipped); m_handFlipped = !m_handFlipped; return true; }
        public bool flipFacing() { m_doc.Changed(this, () => m_facingFlipped = !m_facingFlipped); m_facingFlipped = !m_facingFlipped; return true; }

        // 位置点处绕 Z 转 Rotation
        public override Transform GetTransform()
        {
            LocationPoint lp = m_loc as LocationPoint;
            Transform t = Transform.CreateRotation(XYZ.BasisZ, lp?.Rotation ?? 0);
            t.Origin = lp?.Point ?? XYZ.Zero;
            return t;
        }

        // 族参数 "宽度"/"深度" 给出平面尺寸, 缺省 1 英尺见方; 高度 "高度" 缺省 1 英尺
        public override BoundingBoxXYZ get_BoundingBox(View view)
        {
            // The box comes only from the "宽度", "深度" and "高度" parameters (each 1 foot if missing
            // or not positive) turned by the point rotation, and is null without a location point,
            // whereas Revit measures the instance's geometry; for example, width 2, depth 1 and
            // rotation 90° give ex = 0.5 and ey = 1.
            if (!(m_loc is LocationPoint lp)) { return null; }
            Func<string, double> size = n => (LookupParameter(n) ?? Symbol?.LookupParameter(n))?.AsDouble() is double d && d > 0 ? d : 1;
            double w = size("宽度") / 2, dp = size("深度") / 2, h = size("高度");
            XYZ p = lp.Point;
            double r = Math.Abs(Math.Sin(lp.Rotation)), c = Math.Abs(Math.Cos(lp.Rotation));
            double ex = w * c + dp * r, ey = w * r + dp * c;
            return new BoundingBoxXYZ { Min = new XYZ(p.X - ex, p.Y - ey, p.Z), Max = new XYZ(p.X + ex, p.Y + ey, p.Z + h) };
        }
    }

    public enum WallKind { Unknown = -1, Basic, Curtain, Stacked }

    public class HostObjAttributes : ElementType { }

    public partial class WallType : HostObjAttributes
    {
        public WallKind Kind { get; internal set; }
        public double Width => get_Parameter(BuiltInParameter.WALL_ATTR_WIDTH_PARAM)?.AsDouble() ?? 0;
    }

    public partial class FloorType : HostObjAttributes { }

    public class HostObject : Element { }

    public partial class Wall : HostObject
    {
        internal bool m_flipped;
        public WallType WallType
        {
            get => m_doc.GetElement(m_typeId) as WallType;
            set { ElementId old = m_typeId; m_doc.Changed(this, () => m_typeId = old); m_typeId = value.Id; }
        }
        public override string Name { get => WallType?.Name ?? ""; set { } }
        public double Width => WallType?.Width ?? 0;
        public bool Flipped => m_flipped;

        // 外侧方向: 定位线方向左转 90° (顺时针画墙外侧朝外), 翻转后取反
        public XYZ Orientation
        {
            get
            {
                Curve c = (m_loc as LocationCurve).Curve;
                XYZ d = c is Line l ? l.Direction : (c.GetEndPoint(1) - c.GetEndPoint(0)).Normalize();
                XYZ o = XYZ.BasisZ.CrossProduct(d).Normalize();
                return m_flipped ? -o : o;
            }
        }

        public void Flip() { m_doc.Changed(this, () => m_flipped = !m_flipped); m_flipped = !m_flipped; }

        // 定位线范围向两侧各加半个墙厚, 高度从底部偏移到偏移加无连接高度
        public override BoundingBoxXYZ get_BoundingBox(View view)
        {
            // The stub widens the base box by half the wall width on both X and Y, whatever the
            // wall's direction, and lifts it by the base offset and unconnected height, whereas
            // Revit measures the wall's actual geometry.
            BoundingBoxXYZ b = base.get_BoundingBox(view);
            double dOffset = get_Parameter(BuiltInParameter.WALL_BASE_OFFSET)?.AsDouble() ?? 0, dHeight = get_Parameter(BuiltInParameter.WALL_USER_HEIGHT_PARAM)?.AsDouble() ?? 0;
            XYZ w = new XYZ(Width / 2, Width / 2, 0);
            return b == null ? null : new BoundingBoxXYZ { Min = b.Min - w + new XYZ(0, 0, dOffset), Max = b.Max + w + new XYZ(0, 0, dOffset + dHeight) };
        }
    }

    public partial class Level : Element
    {
        internal double m_elev;
        public double Elevation
        {
            get => m_elev;
            set { double old = m_elev; m_doc.Changed(this, () => m_elev = old); m_elev = value; }
        }
    }

    public partial class Grid : Element
    {
        public Curve Curve => (m_loc as LocationCurve)?.Curve;
    }

    // 多段轴网: 由若干段轴网组成
    public partial class MultiSegmentGrid : Element
    {
        internal List<ElementId> m_grids = new List<ElementId>();
        public static ElementId GetMultiSegementGridId(Grid grid) =>
            grid.m_doc.m_elems.Values.OfType<MultiSegmentGrid>().FirstOrDefault(m => m.m_grids.Contains(grid.Id))?.Id ?? ElementId.InvalidElementId;
    }

    public class GridType : ElementType { }
    public class DimensionType : ElementType { }
    public class TextElementType : ElementType { }
    public class TextNoteType : TextElementType { }

    public enum ViewType { Undefined = 0, FloorPlan = 1, CeilingPlan = 2, Elevation = 3, ThreeD = 4, Schedule = 5, DrawingSheet = 6, Drafting = 10, Section = 117 }
    public enum ViewFamily { Invalid, ThreeDimensional, FloorPlan, CeilingPlan, Elevation, Section, Drafting }

    public class ViewFamilyType : ElementType
    {
        public ViewFamily ViewFamily { get; internal set; }
    }

    public partial class SketchPlane : Element
    {
        internal double m_elev;
        internal Plane m_plane;
        public static SketchPlane Create(Document document, Plane plane) =>
            (SketchPlane)document.AddElement(new SketchPlane { m_plane = plane, m_elev = plane.Origin.Z });
    }

    public partial class View : Element
    {
        internal ViewType m_viewType;
        internal Level m_genLevel;
        internal SketchPlane m_sketchPlane;
        internal int m_scale = 100;
        public ViewType ViewType => m_viewType;
        public Level GenLevel => m_genLevel;
        public SketchPlane SketchPlane => m_sketchPlane;
        public bool IsTemplate { get; internal set; }
        // 在本视图里隐藏的图元
        internal readonly HashSet<int> m_hidden = new HashSet<int>();
        public void HideElements(ICollection<ElementId> elementIdSet) => Hide(elementIdSet, true);
        public void UnhideElements(ICollection<ElementId> elementIdSet) => Hide(elementIdSet, false);
        void Hide(ICollection<ElementId> ids, bool hide)
        {
            foreach (int id in ids.Select(i => i.IntegerValue).Where(i => m_hidden.Contains(i) != hide).ToList())
            {
                m_doc.Changed(this, () => { if (hide) { m_hidden.Remove(id); } else { m_hidden.Add(id); } });
                if (hide) { m_hidden.Add(id); } else { m_hidden.Remove(id); }
            }
        }
        // 平面视图: 右为 X, 上为 Y, 视线朝 -Z (ViewDirection 指向观察者)
        public XYZ RightDirection => XYZ.BasisX;
        /// <summary>
        /// Right, up and view directions are fixed to the plan axes for every view here, whereas
        /// Revit reports each view's own directions, so elevations, sections and 3D views differ
        /// there.
        /// </summary>
        public XYZ UpDirection => XYZ.BasisY;
        public XYZ ViewDirection => XYZ.BasisZ;
        public int Scale
        {
            get => m_scale;
            set { int old = m_scale; m_doc.Changed(this, () => m_scale = old); m_scale = value; }
        }
    }

    public partial class ViewPlan : View { }

    public class ViewDrafting : View
    {
        // 类型须为绘图视图类型; 名称 "绘图视图 N"
        public static ViewDrafting Create(Document document, ElementId viewFamilyTypeId)
        {
            if (!(document.GetElement(viewFamilyTypeId) is ViewFamilyType t) || t.ViewFamily != ViewFamily.Drafting) { throw new Exceptions.ArgumentException("The type is not a drafting view type."); }
            int n = document.m_elems.Values.OfType<ViewDrafting>().Count() + 1;
            return (ViewDrafting)document.AddElement(new ViewDrafting
            {
                m_name = "绘图视图 " + n, m_viewType = ViewType.Drafting, m_typeId = viewFamilyTypeId, m_cat = document.Settings.Categories.get_Item(BuiltInCategory.OST_Views)
            });
        }
    }

    public class DetailCurveArray : System.Collections.IEnumerable
    {
        internal readonly List<DetailCurve> m_list = new List<DetailCurve>();
        public int Size => m_list.Count;
        public System.Collections.IEnumerator GetEnumerator() => m_list.GetEnumerator();
    }

    public class Material : Element
    {
        internal Color m_color = new Color(127, 127, 127);
        internal ElementId m_cut = ElementId.InvalidElementId, m_surface = ElementId.InvalidElementId;

        // 名称已被占用时抛 ArgumentException
        public static ElementId Create(Document document, string name)
        {
            if (document.m_elems.Values.OfType<Material>().Any(m => m.Name == name)) { throw new Exceptions.ArgumentException("The name is already in use."); }
            return document.AddElement(new Material { m_name = name }).Id;
        }

        public Color Color { get => m_color; set { Color old = m_color; m_doc.Changed(this, () => m_color = old); m_color = value; } }
        public ElementId CutPatternId { get => m_cut; set { ElementId old = m_cut; m_doc.Changed(this, () => m_cut = old); m_cut = value; } }
        public ElementId SurfacePatternId { get => m_surface; set { ElementId old = m_surface; m_doc.Changed(this, () => m_surface = old); m_surface = value; } }
    }

    // 填充图案: 只有实体填充是实心的
    public class FillPattern { internal bool m_bSolid; public bool IsSolidFill => m_bSolid; }
    public class FillPatternElement : Element { internal FillPattern m_pattern = new FillPattern(); public FillPattern GetFillPattern() => m_pattern; }
    public class FilledRegionType : ElementType { }

    public enum LinePatternSegmentType { Dash, Space }

    public class LinePatternSegment
    {
        public LinePatternSegment(LinePatternSegmentType type, double length) { Type = type; Length = length; }
        public LinePatternSegmentType Type { get; set; }
        public double Length { get; set; }
    }

    public class LinePattern
    {
        internal List<LinePatternSegment> m_segs = new List<LinePatternSegment>();
        public LinePattern(string name) { Name = name; }
        public string Name { get; set; }
        public void SetSegments(IList<LinePatternSegment> segments) { m_segs = segments.ToList(); }
    }

    public class LinePatternElement : Element
    {
        internal LinePattern m_pattern;

        // 名称已被占用时抛 ArgumentException
        public static LinePatternElement Create(Document document, LinePattern linePattern)
        {
            if (document.m_elems.Values.OfType<LinePatternElement>().Any(m => m.Name == linePattern.Name)) { throw new Exceptions.ArgumentException("The name is already in use."); }
            return (LinePatternElement)document.AddElement(new LinePatternElement { m_name = linePattern.Name, m_pattern = linePattern });
        }
    }

    public enum GraphicsStyleType { Projection, Cut }

    public class GraphicsStyle : Element
    {
        public Category GraphicsStyleCategory { get; internal set; }
        public GraphicsStyleType GraphicsStyleType { get; internal set; }
    }

    public enum TagMode { TM_ADDBY_CATEGORY, TM_ADDBY_MULTICATEGORY, TM_ADDBY_MATERIAL }
    public enum TagOrientation { Horizontal, Vertical }

    public partial class IndependentTag : Element
    {
        internal ElementId m_tagged;
        internal XYZ m_head;
        public XYZ TagHeadPosition => m_head;
        internal bool m_leader;
        public TagOrientation TagOrientation { get; internal set; }
        // 标记文字: 被标记图元的 "标记"
        public string TagText => m_doc.GetElement(m_tagged)?.get_Parameter(BuiltInParameter.ALL_MODEL_MARK)?.AsString() ?? "";
    }

    public enum UnitType { UT_Undefined = -2, UT_Custom = -1, UT_Length = 0, UT_Area, UT_Volume, UT_Angle }

    public enum DisplayUnitType
    {
        DUT_UNDEFINED = -2, DUT_CUSTOM = -1, DUT_METERS = 0, DUT_CENTIMETERS, DUT_MILLIMETERS, DUT_DECIMAL_FEET,
        DUT_FEET_FRACTIONAL_INCHES, DUT_FRACTIONAL_INCHES, DUT_DECIMAL_INCHES, DUT_METERS_CENTIMETERS,
    }

    public class FormatOptions
    {
        public FormatOptions(DisplayUnitType displayUnits) { DisplayUnits = displayUnits; }
        public DisplayUnitType DisplayUnits { get; set; }
    }

    public class Units
    {
        internal readonly Dictionary<UnitType, FormatOptions> m_fmt = new Dictionary<UnitType, FormatOptions>();
        public FormatOptions GetFormatOptions(UnitType unitType) => m_fmt.TryGetValue(unitType, out FormatOptions f) ? f : new FormatOptions(DisplayUnitType.DUT_DECIMAL_FEET);
        internal void SetFormatOptions(UnitType unitType, FormatOptions options) => m_fmt[unitType] = options;
    }
}
