// 替身: Revit API 的机电图元 (Autodesk.Revit.DB: Connector, MEPCurve, 布管系统配置; .Mechanical 风管, .Plumbing 水管,
// .Electrical 桥架). 管线是带定位线的图元, 两端各一个连接件 (原点随定位线), 尺寸存在参数里.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB
{
    public enum ConnectorProfileType { Invalid = -1, Round = 0, Rectangular = 1, Oval = 2 }
    public enum Domain { DomainUndefined, DomainHvac, DomainElectrical, DomainPiping, DomainCableTrayConduit }
    public enum MEPSystemClassification { UndefinedSystemClassification, SupplyAir, ReturnAir, ExhaustAir, SupplyHydronic, ReturnHydronic, DomesticHotWater, DomesticColdWater, Sanitary, FireProtectWet, OtherPipe }
    public enum RoutingPreferenceRuleGroupType { Undefined = -1, Segments, Elbows, Junctions, Crosses, Transitions, Unions, MechanicalJoints, TransitionsRectangularToRound, TransitionsRectangularToOval, TransitionsOvalToRound, Caps }

    /// <summary>连接件: 原点取自宿主 (管线端点或族实例位置), 连接是双向的</summary>
    public class Connector
    {
        internal Element m_owner;
        internal Func<XYZ> m_origin;
        internal ConnectorProfileType m_shape;
        internal readonly List<Connector> m_refs = new List<Connector>();
        public Element Owner => m_owner;
        public XYZ Origin => m_origin();
        public ConnectorProfileType Shape => m_shape;
        /// <summary>
        /// Width, Height and Radius give a number for every profile in this stub, taken from the
        /// curve's sizes or else the owner's 宽度, 高度 or 直径 parameter, and 0 when none is found;
        /// Revit's Connector throws for Width or Height on a round connector and for Radius on one
        /// that is not round.
        /// </summary>
        public double Width => m_owner is MEPCurve c ? c.SizeW : Size("宽度");
        public double Height => m_owner is MEPCurve c ? c.SizeH : Size("高度");
        public double Radius => m_owner is MEPCurve c ? c.SizeW / 2 : Size("直径") / 2;
        public bool IsConnected => m_refs.Count > 0;
        public ConnectorSet AllRefs => new ConnectorSet(m_refs);
        double Size(string n) => (m_owner.LookupParameter(n) ?? (m_owner as FamilyInstance)?.Symbol?.LookupParameter(n))?.AsDouble() ?? 0;
        public bool IsConnectedTo(Connector other) => m_refs.Contains(other);
        public void ConnectTo(Connector other)
        {
            if (m_refs.Contains(other)) { return; }
            m_owner.m_doc.Changed(null, () => { m_refs.Remove(other); other.m_refs.Remove(this); });
            m_refs.Add(other); other.m_refs.Add(this);
        }
        public void DisconnectFrom(Connector other)
        {
            if (!m_refs.Contains(other)) { return; }
            m_owner.m_doc.Changed(null, () => { m_refs.Add(other); other.m_refs.Add(this); });
            m_refs.Remove(other); other.m_refs.Remove(this);
        }
    }

    public class ConnectorSet : IEnumerable
    {
        internal readonly List<Connector> m_list;
        public ConnectorSet() { m_list = new List<Connector>(); }
        internal ConnectorSet(IEnumerable<Connector> list) { m_list = list.ToList(); }
        public int Size => m_list.Count;
        public bool IsEmpty => m_list.Count == 0;
        public void Insert(Connector c) { if (!m_list.Contains(c)) { m_list.Add(c); } }
        public ConnectorSetIterator ForwardIterator() => new ConnectorSetIterator(m_list);
        public IEnumerator GetEnumerator() => m_list.GetEnumerator();
    }

    public class ConnectorSetIterator : IEnumerator
    {
        readonly List<Connector> m_list;
        int m_i = -1;
        internal ConnectorSetIterator(List<Connector> list) { m_list = list; }
        public object Current => m_list[m_i];
        public bool MoveNext() => ++m_i < m_list.Count;
        public void Reset() { m_i = -1; }
    }

    public class ConnectorManager
    {
        internal readonly List<Connector> m_list = new List<Connector>();
        public ConnectorSet Connectors => new ConnectorSet(m_list);
        public Element Owner { get; internal set; }
    }

    public class MEPModel
    {
        internal ConnectorManager m_cm = new ConnectorManager();
        public ConnectorManager ConnectorManager => m_cm;
    }

    /// <summary>管线: 定位线两端各一个连接件; 宽/高 (或直径) 按 m_pw/m_ph 指向的参数</summary>
    public class MEPCurve : Element
    {
        internal ConnectorManager m_cm;
        internal BuiltInParameter m_pw = BuiltInParameter.INVALID, m_ph = BuiltInParameter.INVALID;
        internal ConnectorProfileType m_shape = ConnectorProfileType.Rectangular;
        public ConnectorManager ConnectorManager => m_cm;
        internal double SizeW => get_Parameter(m_pw)?.AsDouble() ?? 0;
        internal double SizeH => m_ph == BuiltInParameter.INVALID ? SizeW : get_Parameter(m_ph)?.AsDouble() ?? 0;
        /// <summary>
        /// Width, Height and Diameter answer for every shape here, and Diameter is the same first
        /// size as Width; Revit's MEPCurve throws for Diameter on a curve that is not round and for
        /// Width or Height on a round one.
        /// </summary>
        public double Width => SizeW;
        public double Height => SizeH;
        public double Diameter => SizeW;
        /// <summary>
        /// Always null in this stub, even for a pipe made with a piping system type, whereas Revit
        /// returns the system the curve belongs to.
        /// </summary>
        public MEPSystem MEPSystem => null;
        // 包围盒: 定位线两端外扩截面 (水平方向按走向的法向扩半宽, 竖向扩半高; 立管两向各扩半宽)
        public override BoundingBoxXYZ get_BoundingBox(View view)
        {
            // The view argument is ignored and the box is built only from the centre line and
            // section sizes; Revit's get_BoundingBox gives a view-specific box, or null, when a
            // view is passed.
            Curve c = ((LocationCurve)m_loc).Curve;
            XYZ a = c.GetEndPoint(0), b = c.GetEndPoint(1), n = new XYZ(b.Y - a.Y, a.X - b.X, 0);
            double w = SizeW / 2;
            XYZ e = n.GetLength() < 1e-9 ? new XYZ(w, w, 0) : new XYZ(Math.Abs(n.Normalize().X) * w, Math.Abs(n.Normalize().Y) * w, SizeH / 2);
            return new BoundingBoxXYZ { Min = new XYZ(Math.Min(a.X, b.X), Math.Min(a.Y, b.Y), Math.Min(a.Z, b.Z)) - e, Max = new XYZ(Math.Max(a.X, b.X), Math.Max(a.Y, b.Y), Math.Max(a.Z, b.Z)) + e };
        }

        internal static T Make<T>(Document doc, T c, ElementId typeId, ElementId levelId, XYZ p1, XYZ p2) where T : MEPCurve
        {
            if (p1.DistanceTo(p2) < 0.00256) { throw new Exceptions.ArgumentException("The points are too close."); }
            c.m_typeId = typeId; c.m_levelId = levelId;
            c.m_cat = doc.Settings.Categories.get_Item(c.CatId);
            c.m_loc = new LocationCurve { m_curve = Line.CreateBound(p1, p2) };
            c.m_cm = new ConnectorManager { Owner = c };
            for (int i = 0; i < 2; i++)
            {
                int k = i;
                c.m_cm.m_list.Add(new Connector { m_owner = c, m_shape = c.m_shape, m_origin = () => ((LocationCurve)c.m_loc).Curve.GetEndPoint(k) });
            }
            return (T)doc.AddElement(c);
        }
        internal virtual BuiltInCategory CatId => BuiltInCategory.INVALID;
    }

    public class MEPCurveType : ElementType
    {
        internal RoutingPreferenceManager m_rpm = new RoutingPreferenceManager();
        public RoutingPreferenceManager RoutingPreferenceManager => m_rpm;
        // 复制出的类型带自己的一份布管配置; 族名称可读
        internal override Element CloneElement() { MEPCurveType t = (MEPCurveType)base.CloneElement(); t.m_rpm = m_rpm.Copy(); return t; }
        internal override void LinkParams()
        {
            base.LinkParams();
            m_params.RemoveAll(p => p.m_bip == BuiltInParameter.SYMBOL_FAMILY_NAME_PARAM);
            AddLive(BuiltInParameter.SYMBOL_FAMILY_NAME_PARAM, () => m_familyName, null, true);
        }
        // 管件族类型: 布管配置该组的第一条规则, 没有时取类型的缺省管件参数 (桥架)
        internal FamilySymbol Fitting(RoutingPreferenceRuleGroupType g, BuiltInParameter bip) =>
            m_doc.GetElement(m_rpm.GetNumberOfRules(g) > 0 ? m_rpm.GetRule(g, 0).MEPPartId : get_Parameter(bip)?.AsElementId() ?? ElementId.InvalidElementId) as FamilySymbol;
    }

    public class MEPSystem : Element { }

    public class RoutingPreferenceRule
    {
        public RoutingPreferenceRule(ElementId mepPartId, string description) { MEPPartId = mepPartId; Description = description; }
        public ElementId MEPPartId { get; }
        public string Description { get; }
    }

    /// <summary>布管系统配置: 每组一列规则</summary>
    public class RoutingPreferenceManager
    {
        readonly Dictionary<RoutingPreferenceRuleGroupType, List<RoutingPreferenceRule>> m_rules = new Dictionary<RoutingPreferenceRuleGroupType, List<RoutingPreferenceRule>>();
        List<RoutingPreferenceRule> Group(RoutingPreferenceRuleGroupType g) => m_rules.TryGetValue(g, out List<RoutingPreferenceRule> l) ? l : m_rules[g] = new List<RoutingPreferenceRule>();
        public int GetNumberOfRules(RoutingPreferenceRuleGroupType groupType) => Group(groupType).Count;
        public RoutingPreferenceRule GetRule(RoutingPreferenceRuleGroupType groupType, int index) => Group(groupType)[index];
        public void AddRule(RoutingPreferenceRuleGroupType groupType, RoutingPreferenceRule rule) => Group(groupType).Add(rule);
        public void AddRule(RoutingPreferenceRuleGroupType groupType, RoutingPreferenceRule rule, int index) => Group(groupType).Insert(Math.Min(index, Group(groupType).Count), rule);
        public void RemoveRule(RoutingPreferenceRuleGroupType groupType, int index) => Group(groupType).RemoveAt(index);
        internal RoutingPreferenceManager Copy()
        {
            RoutingPreferenceManager m = new RoutingPreferenceManager();
            foreach (var kv in m_rules) { m.m_rules[kv.Key] = kv.Value.ToList(); }
            return m;
        }
    }
}

namespace Autodesk.Revit.DB.Mechanical
{
    public class Duct : MEPCurve
    {
        public DuctType DuctType => m_doc.GetElement(m_typeId) as DuctType;
        internal override BuiltInCategory CatId => BuiltInCategory.OST_DuctCurves;
    }
    public class DuctType : MEPCurveType
    {
        public ConnectorProfileType Shape { get; internal set; } = ConnectorProfileType.Rectangular;
    }
}

namespace Autodesk.Revit.DB.Plumbing
{
    public class Pipe : MEPCurve
    {
        public PipeType PipeType => m_doc.GetElement(m_typeId) as PipeType;
        internal override BuiltInCategory CatId => BuiltInCategory.OST_PipeCurves;

        public static Pipe Create(Document document, ElementId systemTypeId, ElementId pipeTypeId, ElementId levelId, XYZ startPoint, XYZ endPoint)
        {
            Pipe p = new Pipe { m_shape = ConnectorProfileType.Round, m_pw = BuiltInParameter.RBS_PIPE_DIAMETER_PARAM };
            p.AddParam(BuiltInParameter.RBS_PIPE_DIAMETER_PARAM, 100 / 304.8);
            p.AddParam(BuiltInParameter.RBS_PIPING_SYSTEM_TYPE_PARAM, systemTypeId);
            return Make(document, p, pipeTypeId, levelId, startPoint, endPoint);
        }
    }
    public class PipeType : MEPCurveType { }
    public class PipingSystemType : ElementType
    {
        public MEPSystemClassification SystemClassification { get; internal set; }
    }
    public class PipingSystem : MEPSystem
    {
        public static PipingSystem Create(Document document, ElementId pipingSystemTypeId, string name) =>
            (PipingSystem)document.AddElement(new PipingSystem { m_name = name, m_typeId = pipingSystemTypeId });
    }
}

namespace Autodesk.Revit.DB.Electrical
{
    public enum CableTrayShape { Channel, Ladder, SolidRung }
    public class CableTray : MEPCurve
    {
        internal override BuiltInCategory CatId => BuiltInCategory.OST_CableTray;
        public CableTrayShape GetShapeType() => (m_doc.GetElement(m_typeId) as CableTrayType)?.ShapeType ?? CableTrayShape.Channel;

        public static CableTray Create(Document document, ElementId cableTrayType, XYZ startPoint, XYZ endPoint, ElementId levelId)
        {
            CableTray t = new CableTray { m_pw = BuiltInParameter.RBS_CABLETRAY_WIDTH_PARAM, m_ph = BuiltInParameter.RBS_CABLETRAY_HEIGHT_PARAM };
            t.AddParam(BuiltInParameter.RBS_CABLETRAY_WIDTH_PARAM, 200 / 304.8);
            t.AddParam(BuiltInParameter.RBS_CABLETRAY_HEIGHT_PARAM, 100 / 304.8);
            return Make(document, t, cableTrayType, levelId, startPoint, endPoint);
        }
    }
    public class CableTrayType : MEPCurveType
    {
        public CableTrayShape ShapeType { get; internal set; }
    }
}
