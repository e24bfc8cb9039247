// 替身: Revit API 的建筑图元 (Autodesk.Revit.DB.Architecture: 房间, 楼梯, 栏杆扶手) 与墙的创建, 幕墙网格, 楼板,
// 屋顶, 墙饰条, 尺寸标注, 模型线, 三维视图, 族实例与轴网的创建 (Autodesk.Revit.Creation.Document).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB.Architecture;
using Autodesk.Revit.DB.Structure;

namespace Autodesk.Revit.DB
{
    public partial class Plane
    {
        public Plane(XYZ normal, XYZ origin) { Normal = normal.Normalize(); Origin = origin; }
        public Plane() { }
        public XYZ XVec => Math.Abs(Normal.Z) > 0.999 ? XYZ.BasisX : XYZ.BasisZ.CrossProduct(Normal).Normalize();
        public XYZ YVec => Normal.CrossProduct(XVec);
        public static Plane CreateByNormalAndOrigin(XYZ normal, XYZ origin) => new Plane(normal, origin);
    }

    public partial class Level
    {
        public static Level Create(Document document, double elevation)
        {
            Level lv = (Level)document.AddElement(new Level { m_name = "标高 " + (document.m_elems.Values.OfType<Level>().Count() + 1), m_elev = elevation, m_cat = document.Settings.Categories.get_Item(BuiltInCategory.OST_Levels) });
            lv.AddLive(BuiltInParameter.LEVEL_ELEV, () => lv.m_elev, x => lv.m_elev = (double)x);
            lv.AddLive(BuiltInParameter.DATUM_TEXT, () => lv.m_name, x => lv.m_name = (string)x);
            return lv;
        }
    }

    public partial class SketchPlane
    {
        public Plane GetPlane() => m_plane ?? new Plane(XYZ.BasisZ, new XYZ(0, 0, m_elev));
    }

    public partial class View
    {
        public ViewDetailLevel DetailLevel { get; set; }
        public DisplayStyle DisplayStyle { get; set; }
    }

    public class View3D : View
    {
        public static View3D CreateIsometric(Document document, ElementId viewFamilyTypeId) =>
            (View3D)document.AddElement(new View3D { m_name = "{三维}", m_viewType = ViewType.ThreeD, m_typeId = viewFamilyTypeId, m_cat = document.Settings.Categories.get_Item(BuiltInCategory.OST_Views) });
    }

    public enum ViewDetailLevel { Undefined, Coarse, Medium, Fine }
    public enum DisplayStyle { Undefined, Wireframe, HLR, Shading, ShadingWithEdges, Rendering, Realistic, FlatColors }
    public enum FailureSeverity { None, Warning, Error, DocumentCorruption }

    public partial class FailureDefinitionId
    {
        public Guid Guid => new Guid(System.Security.Cryptography.MD5.Create().ComputeHash(System.Text.Encoding.UTF8.GetBytes(m_name)));
    }

    public partial class FailureMessageAccessor
    {
        /// <summary>
        /// Always gives Warning in this stub, whereas Revit gives the severity the failure message
        /// actually has, which can also be Error or DocumentCorruption.
        /// </summary>
        public FailureSeverity GetSeverity() => FailureSeverity.Warning;
    }

    public partial class FailuresAccessor
    {
        public void ResolveFailure(FailureMessageAccessor failure) => m_list.Remove(failure);
    }

    public partial class IndependentTag
    {
        public LinkElementId TaggedElementId => new LinkElementId(m_tagged);
    }

    public class AddInId
    {
        public AddInId(Guid val) { m_guid = val; }
        internal Guid m_guid;
        public Guid GetGUID() => m_guid;
    }


    public enum ShellLayerType { Exterior, Interior }

    public partial class CompoundStructure
    {
        // 核心层: 第一个结构层 (无则第 0 层)
        public int GetFirstCoreLayerIndex() => Math.Max(0, m_layers.FindIndex(l => l.Function == MaterialFunctionAssignment.Structure));
        public void SetLayerWidth(int layerIdx, double width) { m_layers[layerIdx].Width = width; }
    }

    public partial class Wall
    {
        /// <summary>
        /// Each call gives a new, empty CurtainGrid in this stub, whereas in Revit the grid holds
        /// the curtain wall's grid lines.
        /// </summary>
        public CurtainGrid CurtainGrid => WallType?.Kind == WallKind.Curtain ? new CurtainGrid() : null;
    }

    public class CurtainGrid
    {
        /// <summary>
        /// Always throws in this stub, whereas Revit adds a U or V grid line to the curtain grid at
        /// the given position.
        /// </summary>
        public CurtainGridLine AddGridLine(bool isUGridLine, XYZ position, bool oneSegmentOnly) => throw new Exceptions.InvalidOperationException("The curtain grid is not modelled.");
        /// <summary>
        /// Both lists are always empty in this stub, even where Revit would list the grid lines of
        /// the curtain grid.
        /// </summary>
        public ICollection<ElementId> GetUGridLineIds() => new List<ElementId>();
        public ICollection<ElementId> GetVGridLineIds() => new List<ElementId>();
    }

    public class CurtainGridLine : Element
    {
        public Curve FullCurve => (m_loc as LocationCurve)?.Curve;
        /// <summary>
        /// Segment curves always come back empty, and AddMullions creates no mullion and returns an
        /// empty set in this stub, whereas Revit returns the line's segments and the mullions it
        /// adds.
        /// </summary>
        public CurveArray AllSegmentCurves => new CurveArray();
        public ElementSet AddMullions(Curve curve, MullionType mullionType, bool oneSegmentOnly) => new ElementSet();
    }

    public class MullionType : ElementType { }
    /// <summary>
    /// CurtainGrids is always empty in this stub, whereas in Revit it holds the curtain system's
    /// grids.
    /// </summary>
    public class CurtainSystem : Element { public CurtainGridSet CurtainGrids => new CurtainGridSet(); }
    public class WallSweep : Element { }
    public class Floor : HostObject
    {
        internal CurveArray m_profile;
        public FloorType FloorType => m_doc.GetElement(m_typeId) as FloorType;
        public override string Name { get => FloorType?.Name ?? ""; set { } }

        // 轮廓的平面范围; 顶面在标高加偏移处, 向下一个板厚
        public override BoundingBoxXYZ get_BoundingBox(View view)
        {
            List<XYZ> pts = m_profile.Cast<Curve>().SelectMany(c => Enumerable.Range(0, 9).Select(i => c.Evaluate(i / 8.0, true))).ToList();
            double top = ((m_doc.GetElement(m_levelId) as Level)?.Elevation ?? 0) + (get_Parameter(BuiltInParameter.FLOOR_HEIGHTABOVELEVEL_PARAM)?.AsDouble() ?? 0);
            return new BoundingBoxXYZ { Min = new XYZ(pts.Min(p => p.X), pts.Min(p => p.Y), top - (get_Parameter(BuiltInParameter.FLOOR_ATTR_THICKNESS_PARAM)?.AsDouble() ?? 0)), Max = new XYZ(pts.Max(p => p.X), pts.Max(p => p.Y), top) };
        }
    }

    // 楼板类型的复合结构: 同墙类型, 写回时类型厚度为各层之和
    public partial class FloorType
    {
        internal CompoundStructure m_cs;
        public CompoundStructure GetCompoundStructure() => m_cs?.Copy() ?? new CompoundStructure { m_layers = { new CompoundStructureLayer(get_Parameter(BuiltInParameter.FLOOR_ATTR_DEFAULT_THICKNESS_PARAM)?.AsDouble() ?? 0, MaterialFunctionAssignment.Structure, ElementId.InvalidElementId) }, StructuralMaterialIndex = 0 };
        public void SetCompoundStructure(CompoundStructure structure)
        {
            CompoundStructure old = m_cs;
            Parameter w = get_Parameter(BuiltInParameter.FLOOR_ATTR_DEFAULT_THICKNESS_PARAM);
            object oldWidth = w?.Value;
            m_doc.Changed(this, () => { m_cs = old; w?.Raw(oldWidth); });
            m_cs = structure.Copy();
            w?.Raw(m_cs.GetWidth());
        }
        internal override Element CloneElement()
        {
            FloorType t = (FloorType)base.CloneElement();
            t.m_cs = m_cs?.Copy();
            return t;
        }
    }

    public class FootPrintRoof : Element
    {
        /// <summary>
        /// Profiles are always empty and every slope angle is 0 in this stub, whereas Revit returns
        /// the roof's footprint curves and their slopes.
        /// </summary>
        public ModelCurveArrArray GetProfiles() => new ModelCurveArrArray();
        public double get_SlopeAngle(ModelCurve curve) => 0;
    }

    public class ModelCurveArray : IEnumerable
    {
        internal List<ModelCurve> m_list = new List<ModelCurve>();
        public int Size => m_list.Count;
        public IEnumerator GetEnumerator() => m_list.GetEnumerator();
    }

    public class ModelCurveArrArray : IEnumerable
    {
        internal List<ModelCurveArray> m_list = new List<ModelCurveArray>();
        public int Size => m_list.Count;
        public IEnumerator GetEnumerator() => m_list.GetEnumerator();
    }

    public partial class CurveElement
    {
        public CurveElementType CurveElementType => this is DetailCurve ? CurveElementType.DetailCurve : CurveElementType.ModelCurve;
    }

    public partial class ModelCurve
    {
        public SketchPlane SketchPlane => m_sketch;
    }

    public enum CurveElementType { Invalid, ModelCurve, DetailCurve, SymbolicCurve, ReferenceLine, CurveByPoints, RoomSeparation, AreaSeparation, SpaceSeparation }
    public class Sketch : Element
    {
        public CurveArrArray Profile { get; internal set; } = new CurveArrArray();
        public SketchPlane SketchPlane { get; internal set; }
    }

    public class CurveArrArray : IEnumerable
    {
        internal List<CurveArray> m_list = new List<CurveArray>();
        public int Size => m_list.Count;
        public void Append(CurveArray a) => m_list.Add(a);
        public CurveArray get_Item(int i) => m_list[i];
        public IEnumerator GetEnumerator() => m_list.GetEnumerator();
    }

    public class CylindricalHelix : HermiteSpline { }

    public class LinkElementId
    {
        internal LinkElementId(ElementId id) { HostElementId = id; }
        public ElementId HostElementId { get; }
        public ElementId LinkedElementId => ElementId.InvalidElementId;
    }

    public partial class ElementId
    {
        public static bool operator >(ElementId a, ElementId b) => a.IntegerValue > b.IntegerValue;
        public static bool operator <(ElementId a, ElementId b) => a.IntegerValue < b.IntegerValue;
    }

    public partial class ViewPlan
    {
        public static ViewPlan Create(Document document, ElementId viewFamilyTypeId, ElementId levelId)
        {
            Level lv = (Level)document.GetElement(levelId);
            SketchPlane sp = (SketchPlane)document.AddElement(new SketchPlane { m_name = lv.Name, m_elev = lv.Elevation });
            ViewPlan vp = (ViewPlan)document.AddElement(new ViewPlan { m_name = lv.Name, m_viewType = ViewType.FloorPlan, m_genLevel = lv, m_sketchPlane = sp, m_typeId = viewFamilyTypeId, m_cat = document.Settings.Categories.get_Item(BuiltInCategory.OST_Views) });
            vp.AddLive(BuiltInParameter.VIEW_NAME, () => vp.m_name, x => vp.m_name = (string)x);
            return vp;
        }
    }

    public static partial class ElementTransformUtils
    {
        // 族实例按平面镜像: 位置点镜像, 朝向反射, 左右翻转
        public static void MirrorElement(Document document, ElementId elementToMirror, Plane plane)
        {
            // In this stub the element itself is moved and flipped, and only point-located
            // elements are handled. Revit's MirrorElement instead creates a mirrored copy and
            // leaves the element in place.
            Element e = document.GetElement(elementToMirror);
            if (!(e?.Location is LocationPoint lp)) { throw new Exceptions.ArgumentException("The element cannot be mirrored."); }
            XYZ n = plane.Normal, p = lp.Point;
            XYZ dir = new XYZ(Math.Cos(lp.Rotation), Math.Sin(lp.Rotation), 0);
            XYZ md = dir - n * (2 * dir.DotProduct(n));
            lp.Put(p - n * (2 * (p - plane.Origin).DotProduct(n)), Math.Atan2(md.Y, md.X));
            if (e is FamilyInstance fi) { document.Changed(fi, () => fi.m_handFlipped = !fi.m_handFlipped); fi.m_handFlipped = !fi.m_handFlipped; }
        }
    }

    public class CurtainGridSet : IEnumerable
    {
        internal List<CurtainGrid> m_list = new List<CurtainGrid>();
        public int Size => m_list.Count;
        public IEnumerator GetEnumerator() => m_list.GetEnumerator();
    }

    public class MullionTypeSet : IEnumerable
    {
        internal List<MullionType> m_list = new List<MullionType>();
        public int Size => m_list.Count;
        public IEnumerator GetEnumerator() => m_list.GetEnumerator();
    }
    public class Sweep : Element
    {
        /// <summary>
        /// ProfileSymbol and ProfileSketch are always null in this stub, unlike Revit, where a
        /// sweep has one of the two.
        /// </summary>
        public FamilySymbolProfile ProfileSymbol => null;
        public Sketch ProfileSketch => null;
    }
    public class FamilySymbolProfile { public FamilySymbol Profile => null; }

    public partial class ReferenceArray
    {
        [System.Runtime.CompilerServices.IndexerName("ItemAt")]
        public Reference this[int i] => m_list[i];
    }

    public partial class Dimension
    {
        public View View => m_doc.GetElement(m_ownerViewId) as View;
        public int NumberOfSegments => m_refs.Count > 2 ? m_refs.Count - 1 : 0;
    }

    public partial class MultiSegmentGrid
    {
        public ICollection<ElementId> GetGridIds() => m_grids.ToList();
    }

    public partial class Grid
    {
        public GridType GridType
        {
            get => m_doc.GetElement(m_typeId) as GridType;
            set { ElementId old = m_typeId; m_doc.Changed(this, () => m_typeId = old); m_typeId = value.Id; }
        }
        // 替身的轴网在竖向不设范围, 已贯穿所有标高
        public void ExtendToAllLevels() { }
        public bool IsCurved => Curve is Arc;
        public override string Name { get => m_name; set { CheckName(m_doc, this, value); base.Name = value; } }

        // 名称在轴网间唯一 (多段轴网连同其各段算一根), 重名抛 ArgumentException
        static int Owner(Element e) => e is Grid g && MultiSegmentGrid.GetMultiSegementGridId(g) is ElementId m && m.IntegerValue > 0 ? m.IntegerValue : e.Id.IntegerValue;
        internal static void CheckName(Document doc, Element self, string name)
        {
            if (string.IsNullOrEmpty(name) || doc.m_elems.Values.Any(e => (e is Grid || e is MultiSegmentGrid) && e.m_name == name && Owner(e) != Owner(self)))
            {
                throw new Exceptions.ArgumentException("The name \"" + name + "\" is already in use.");
            }
        }
    }

    public partial class MultiSegmentGrid
    {
        // 改名连同各段
        public override string Name { get => m_name; set { Grid.CheckName(m_doc, this, value); base.Name = value; foreach (ElementId id in m_grids) { m_doc.GetElement(id).Name = value; } } }

        // 曲线环的每段成一根轴网, 与多段轴网同名; 类型须为轴网类型, 草图平面须存在
        public static MultiSegmentGrid Create(Document document, ElementId typeId, CurveLoop curveLoop, ElementId sketchPlaneId)
        {
            if (!(document.GetElement(typeId) is GridType) || !(document.GetElement(sketchPlaneId) is SketchPlane))
            {
                throw new Exceptions.ArgumentException("The grid type or sketch plane is not valid.");
            }
            MultiSegmentGrid m = (MultiSegmentGrid)document.AddElement(new MultiSegmentGrid { m_typeId = typeId, m_cat = document.Settings.Categories.get_Item(BuiltInCategory.OST_Grids) });
            foreach (Curve c in curveLoop)
            {
                CurveArray one = new CurveArray();
                one.Append(c);
                Grid g = (Grid)document.Create.NewGrids(one).m_list[0];
                m.m_name = m.m_grids.Count == 0 ? g.m_name : m.m_name;
                g.m_name = m.m_name;
                g.m_typeId = typeId;
                m.m_grids.Add(g.Id);
            }
            return m;
        }

        public void ChangeTypeId(ElementId typeId)
        {
            foreach (Element e in m_grids.Select(id => m_doc.GetElement(id)).Append(this).ToList())
            {
                ElementId old = e.m_typeId;
                m_doc.Changed(e, () => e.m_typeId = old);
                e.m_typeId = typeId;
            }
        }
    }

    public class SpatialElementBoundaryOptions { }

    public class BoundarySegment
    {
        public Curve Curve { get; internal set; }
        public Element Element { get; internal set; }
        public Curve GetCurve() => Curve;
        public ElementId ElementId => Element?.Id ?? ElementId.InvalidElementId;
    }


    public static class HostObjectUtils
    {
        /// <summary>
        /// Always gives an empty list in this stub, whereas Revit returns references to the
        /// exterior or interior side faces of the host.
        /// </summary>
        public static IList<Reference> GetSideFaces(HostObject hostObject, ShellLayerType side) => new List<Reference>();
    }
}

namespace Autodesk.Revit.DB.Architecture
{
    public partial class Room
    {
        /// <summary>
        /// Always gives no loops in this stub, whereas Revit returns the boundary segments of a
        /// placed, bounded room.
        /// </summary>
        public IList<IList<BoundarySegment>> GetBoundarySegments(SpatialElementBoundaryOptions options) => new List<IList<BoundarySegment>>();
    }

    /// <summary>
    /// GetPath always gives an empty list in this stub, whereas Revit returns the curves of the
    /// rail's path.
    /// </summary>
    public class TopRail : Element { public IList<Curve> GetPath() => new List<Curve>(); }

    public class StairsPath { }
}

namespace Autodesk.Revit.DB.ExtensibleStorage { internal class Schema { } }
namespace Autodesk.Revit.DB.Analysis { internal class AnalysisDisplayStyle { } }
namespace Autodesk.Revit.DB.IFC { internal class ExporterIFC { } }

namespace Autodesk.Revit.Creation
{
    using Autodesk.Revit.DB;
    using Autodesk.Revit.DB.Mechanical;

    public partial class Application
    {
        public CurveArray NewCurveArray() => new CurveArray();
    }

    public partial class FamilyItemFactory
    {
        public ModelCurve NewModelCurve(Curve curve, SketchPlane sketchPlane) => m_doc.Create.NewModelCurve(curve, sketchPlane);
        public DetailCurve NewDetailCurve(View view, Curve geometryCurve) => m_doc.Create.NewDetailCurve(view, geometryCurve);
    }

    public partial class Document
    {
        // 族实例: 标高上的点 (Z 为绝对高程), 宿主墙上则取墙的标高
        FamilyInstance Place(XYZ location, FamilySymbol symbol, Element host, Level level, StructuralType st)
        {
            if (symbol == null || !symbol.IsValidObject) { throw new Exceptions.ArgumentException("The symbol is not valid."); }
            if (!symbol.IsActive) { throw new Exceptions.ArgumentException("The symbol is not active."); }
            FamilyInstance fi = new FamilyInstance { m_typeId = symbol.Id, m_host = host, m_levelId = level?.Id ?? host?.LevelId ?? ElementId.InvalidElementId, m_loc = new LocationPoint { m_pt = location } };
            fi.m_params.AddRange(symbol.m_instParams.Select(p => p.CloneFor(fi)));
            fi.AddParam(BuiltInParameter.FAMILY_LEVEL_PARAM, fi.m_levelId);
            Level lv = m_doc.GetElement(fi.m_levelId) as Level;
            fi.AddParam(BuiltInParameter.INSTANCE_SILL_HEIGHT_PARAM, host is Wall && lv != null ? location.Z - lv.Elevation : 0.0);
            fi.m_mep = new MEPModel();
            fi.m_st = st;
            // 柱: 底/顶标高 (顶标高缺省为上一层) 与偏移; 结构柱带结构材质
            int cat = symbol.Category?.Id.IntegerValue ?? 0;
            if (cat == (int)BuiltInCategory.OST_Columns || cat == (int)BuiltInCategory.OST_StructuralColumns)
            {
                Level top = m_doc.m_elems.Values.OfType<Level>().Where(l => lv != null && l.Elevation > lv.Elevation).OrderBy(l => l.Elevation).FirstOrDefault() ?? lv;
                fi.AddParam(BuiltInParameter.FAMILY_BASE_LEVEL_PARAM, fi.m_levelId);
                fi.AddParam(BuiltInParameter.FAMILY_TOP_LEVEL_PARAM, top?.Id ?? ElementId.InvalidElementId);
                fi.AddParam(BuiltInParameter.FAMILY_BASE_LEVEL_OFFSET_PARAM, 0.0);
                fi.AddParam(BuiltInParameter.FAMILY_TOP_LEVEL_OFFSET_PARAM, 0.0);
                if (st == StructuralType.Column) { fi.AddParam(BuiltInParameter.STRUCTURAL_MATERIAL_PARAM, ElementId.InvalidElementId); }
            }
            return (FamilyInstance)m_doc.AddElement(fi);
        }

        public FamilyInstance NewFamilyInstance(XYZ location, FamilySymbol symbol, StructuralType structuralType) => Place(location, symbol, null, null, structuralType);
        public FamilyInstance NewFamilyInstance(XYZ location, FamilySymbol symbol, Level level, StructuralType structuralType) => Place(location, symbol, null, level, structuralType);
        public FamilyInstance NewFamilyInstance(XYZ location, FamilySymbol symbol, Element host, Level level, StructuralType structuralType) => Place(location, symbol, host, level, structuralType);

        // 朝向 referenceDirection: 平面转角取其与 X 轴的夹角
        public FamilyInstance NewFamilyInstance(XYZ location, FamilySymbol symbol, XYZ referenceDirection, Element host, StructuralType structuralType)
        {
            FamilyInstance fi = Place(location, symbol, host, null, structuralType);
            ((LocationPoint)fi.m_loc).m_rot = Math.Atan2(referenceDirection.Y, referenceDirection.X);
            return fi;
        }

        public FamilyInstance NewFamilyInstance(Reference reference, XYZ location, XYZ referenceDirection, FamilySymbol symbol) =>
            NewFamilyInstance(location, symbol, referenceDirection, m_doc.GetElement(reference), StructuralType.NonStructural);

        public Grid NewGrid(Line line) => NewGridOf(line);
        public Grid NewGrid(Arc arc) => NewGridOf(arc);

        public ElementSet NewGrids(CurveArray curves)
        {
            ElementSet set = new ElementSet();
            foreach (Curve c in curves)
            {
                if (!(c is Line || c is Arc)) { throw new Exceptions.ArgumentException("The curve is not valid for a grid."); }
                set.Insert(NewGridOf(c));
            }
            return set;
        }

        // 新轴网名称按已有轴网数编号
        Grid NewGridOf(Curve curve)
        {
            GridType gt = m_doc.First<GridType>();
            Grid g = new Grid { m_typeId = gt?.Id ?? ElementId.InvalidElementId, m_cat = m_doc.Settings.Categories.get_Item(BuiltInCategory.OST_Grids), m_loc = new LocationCurve { m_curve = curve } };
            int n = m_doc.m_elems.Values.OfType<Grid>().Count() + 1;
            while (m_doc.m_elems.Values.OfType<Grid>().Any(x => x.Name == n.ToString())) { n++; }
            g.m_name = n.ToString();
            return (Grid)m_doc.AddElement(g);
        }

        // 标高上一点处的房间, 编号依次
        public Room NewRoom(Level level, UV point)
        {
            Room r = new Room { m_name = "房间", m_levelId = level.Id, m_cat = m_doc.Settings.Categories.get_Item(BuiltInCategory.OST_Rooms), m_loc = new LocationPoint { m_pt = new XYZ(point.U, point.V, level.Elevation) } };
            r.AddParam(BuiltInParameter.ROOM_NUMBER, (m_doc.m_elems.Values.OfType<Room>().Count() + 1).ToString());
            return (Room)m_doc.AddElement(r);
        }

        public ModelCurveArray NewRoomBoundaryLines(SketchPlane sketchPlane, CurveArray curves, View view)
        {
            ModelCurveArray a = new ModelCurveArray();
            foreach (Curve c in curves) { a.m_list.Add(NewModelCurve(c, sketchPlane)); }
            return a;
        }

        public Floor NewFloor(CurveArray profile, FloorType floorType, Level level, bool structural, XYZ normal) => NewFloor(profile, floorType, level, structural);

        // 轮廓须首尾相接闭合
        public Floor NewFloor(CurveArray profile, FloorType floorType, Level level, bool structural)
        {
            List<Curve> cs = profile.Cast<Curve>().ToList();
            if (cs.Count < 3 || cs.Where((c, i) => !c.GetEndPoint(1).IsAlmostEqualTo(cs[(i + 1) % cs.Count].GetEndPoint(0), 1e-4)).Any()) { throw new Exceptions.ArgumentException("The profile is not a closed loop."); }
            Floor f = new Floor { m_profile = profile, m_typeId = floorType.Id, m_levelId = level.Id, m_cat = m_doc.Settings.Categories.get_Item(BuiltInCategory.OST_Floors) };
            f.AddParam(BuiltInParameter.FLOOR_ATTR_THICKNESS_PARAM, floorType.get_Parameter(BuiltInParameter.FLOOR_ATTR_DEFAULT_THICKNESS_PARAM)?.AsDouble() ?? 0.5, true);
            f.AddParam(BuiltInParameter.FLOOR_HEIGHTABOVELEVEL_PARAM, 0.0);
            return (Floor)m_doc.AddElement(f);
        }

        public Duct NewDuct(XYZ point1, XYZ point2, DuctType ductType)
        {
            bool round = ductType.Shape == ConnectorProfileType.Round;
            Duct d = new Duct { m_shape = ductType.Shape, m_pw = round ? BuiltInParameter.RBS_CURVE_DIAMETER_PARAM : BuiltInParameter.RBS_CURVE_WIDTH_PARAM, m_ph = round ? BuiltInParameter.INVALID : BuiltInParameter.RBS_CURVE_HEIGHT_PARAM };
            if (round) { d.AddParam(BuiltInParameter.RBS_CURVE_DIAMETER_PARAM, 300 / 304.8); }
            else { d.AddParam(BuiltInParameter.RBS_CURVE_WIDTH_PARAM, 500 / 304.8); d.AddParam(BuiltInParameter.RBS_CURVE_HEIGHT_PARAM, 300 / 304.8); }
            Level lv = m_doc.m_elems.Values.OfType<Level>().OrderBy(l => Math.Abs(l.Elevation - point1.Z)).FirstOrDefault();
            return MEPCurve.Make(m_doc, d, ductType.Id, lv?.Id ?? ElementId.InvalidElementId, point1, point2);
        }

        public FamilyInstance NewElbowFitting(Connector connector1, Connector connector2) => NewFitting(RoutingPreferenceRuleGroupType.Elbows, BuiltInParameter.RBS_CURVETYPE_DEFAULT_HORIZONTAL_BEND_PARAM, connector1, connector2);
        public FamilyInstance NewUnionFitting(Connector connector1, Connector connector2) => NewFitting(RoutingPreferenceRuleGroupType.Unions, BuiltInParameter.RBS_CURVETYPE_DEFAULT_TRANSITION_PARAM, connector1, connector2);
        public FamilyInstance NewTeeFitting(Connector connector1, Connector connector2, Connector connector3) => NewFitting(RoutingPreferenceRuleGroupType.Junctions, BuiltInParameter.RBS_CURVETYPE_DEFAULT_TEE_PARAM, connector1, connector2, connector3);
        public FamilyInstance NewCrossFitting(Connector connector1, Connector connector2, Connector connector3, Connector connector4) => NewFitting(RoutingPreferenceRuleGroupType.Crosses, BuiltInParameter.RBS_CURVETYPE_DEFAULT_CROSS_PARAM, connector1, connector2, connector3, connector4);

        // 管件: 第一根管线类型给出的管件族类型, 放在各连接件原点的中点 (共点时即该点), 每端一个连接件与管线相连
        FamilyInstance NewFitting(RoutingPreferenceRuleGroupType g, BuiltInParameter bip, params Connector[] cs)
        {
            FamilySymbol fs = (m_doc.GetElement((cs[0].Owner as MEPCurve)?.m_typeId ?? ElementId.InvalidElementId) as MEPCurveType)?.Fitting(g, bip);
            if (fs == null) { throw new Exceptions.InvalidOperationException("No fitting family is set in the routing preferences."); }
            if (cs.Any(c => !(c.Owner is MEPCurve) || c.IsConnected)) { throw new Exceptions.ArgumentException("The connectors are not free ends of curves."); }
            XYZ pt = cs.Aggregate(XYZ.Zero, (a, c) => a + c.Origin) / cs.Length;
            fs.m_bActive = true;
            FamilyInstance fi = Place(pt, fs, null, m_doc.GetElement(cs[0].Owner.LevelId) as Level, StructuralType.NonStructural);
            fi.m_mep.m_cm.Owner = fi;
            foreach (Connector c in cs)
            {
                XYZ o = c.Origin;
                Connector f = new Connector { m_owner = fi, m_shape = c.Shape, m_origin = () => o };
                fi.m_mep.m_cm.m_list.Add(f);
                f.ConnectTo(c);
            }
            return fi;
        }
    }
}

namespace Autodesk.Revit.DB
{
    public partial class FamilyInstance
    {
        internal MEPModel m_mep;
        internal StructuralType m_st;
        public StructuralType StructuralType => m_st;
        public MEPModel MEPModel => m_mep;
        public XYZ FacingOrientation { get { double r = (m_loc as LocationPoint)?.Rotation ?? 0; XYZ f = new XYZ(-Math.Sin(r), Math.Cos(r), 0); return m_facingFlipped ? -f : f; } }
        public XYZ HandOrientation { get { double r = (m_loc as LocationPoint)?.Rotation ?? 0; XYZ h = new XYZ(Math.Cos(r), Math.Sin(r), 0); return m_handFlipped ? -h : h; } }
    }

    public partial class Document
    {
        public MullionTypeSet MullionTypes => new MullionTypeSet { m_list = m_elems.Values.OfType<MullionType>().ToList() };
    }
}

namespace Autodesk.Revit.UI
{
    public partial class UIView
    {
        /// <summary>
        /// Only records the two corners in this stub, whereas Revit zooms and centers the view on
        /// the rectangle.
        /// </summary>
        public void ZoomAndCenterRectangle(DB.XYZ viewCorner1, DB.XYZ viewCorner2) { m_corners = new List<DB.XYZ> { viewCorner1, viewCorner2 }; }
    }

    public partial class RibbonPanel
    {
        public bool Visible { get; set; } = true;
    }
}
