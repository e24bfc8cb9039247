// 替身: Revit API 的房间与平面拓扑 (Autodesk.Revit.DB: UV, BoundingBoxUV, Phase, PlanTopology, PlanCircuit;
// Architecture.Room; Creation.Document.NewRoom). 平面回路由标高上直墙的定位线求得: 在交点处打断, 去掉悬挂的段,
// 沿每条边左侧走出最小的围合区域 (逆时针, 面积为正的即回路). 新房间在其平面视图里用已激活的房间标记类型标记.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB.Architecture;

namespace Autodesk.Revit.DB
{
    public class UV
    {
        public UV(double u, double v) { U = u; V = v; }
        public double U { get; }
        public double V { get; }
    }

    public class BoundingBoxUV
    {
        public BoundingBoxUV(double minU, double minV, double maxU, double maxV) { Min = new UV(minU, minV); Max = new UV(maxU, maxV); }
        public UV Min { get; set; }
        public UV Max { get; set; }
    }

    public class Phase : Element { }

    public class PlanCircuit
    {
        internal Level m_level;
        internal List<UV> m_poly;
        public double Area => Math.Abs(PlanTopology.SignedArea(m_poly));
        public bool IsRoomLocated => m_level.m_doc.m_elems.Values.OfType<Room>().Any(r => r.m_levelId == m_level.Id && r.m_loc is LocationPoint p && Contains(new UV(p.Point.X, p.Point.Y)));

        // 形心在内则取形心, 否则取过中间高度的水平线在回路内的第一段的中点
        public UV GetPointInside()
        {
            UV c = new UV(m_poly.Average(p => p.U), m_poly.Average(p => p.V));
            if (Contains(c)) { return c; }
            double y = (m_poly.Min(p => p.V) + m_poly.Max(p => p.V)) / 2;
            List<double> xs = new List<double>();
            for (int i = 0; i < m_poly.Count; i++)
            {
                UV a = m_poly[i], b = m_poly[(i + 1) % m_poly.Count];
                if ((a.V > y) != (b.V > y)) { xs.Add(a.U + (y - a.V) / (b.V - a.V) * (b.U - a.U)); }
            }
            xs.Sort();
            return new UV((xs[0] + xs[1]) / 2, y);
        }

        internal bool Contains(UV p)
        {
            bool inside = false;
            for (int i = 0, j = m_poly.Count - 1; i < m_poly.Count; j = i++)
            {
                UV a = m_poly[i], b = m_poly[j];
                if ((a.V > p.V) != (b.V > p.V) && p.U < (b.U - a.U) * (p.V - a.V) / (b.V - a.V) + a.U) { inside = !inside; }
            }
            return inside;
        }
    }

    public class PlanCircuitSet : IEnumerable
    {
        internal List<PlanCircuit> m_list = new List<PlanCircuit>();
        public int Size => m_list.Count;
        public bool IsEmpty => m_list.Count == 0;
        public IEnumerator GetEnumerator() => m_list.GetEnumerator();
    }

    public class PlanTopology
    {
        const double Tol = 1e-6;
        public PlanCircuitSet Circuits { get; } = new PlanCircuitSet();

        internal static double SignedArea(List<UV> p) => Enumerable.Range(0, p.Count).Sum(i => p[i].U * p[(i + 1) % p.Count].V - p[(i + 1) % p.Count].U * p[i].V) / 2;

        internal PlanTopology(Document doc, Level level)
        {
            // Unlike Revit, whose circuits are bounded by all room-bounding elements such as
            // curved walls and room separation lines, this stub builds them only from the location
            // lines of straight walls on the level.
            List<UV[]> segs = doc.m_elems.Values.OfType<Wall>().Where(w => w.m_levelId == level.Id && (w.m_loc as LocationCurve)?.Curve is Line)
                .Select(w => { Curve c = ((LocationCurve)w.m_loc).Curve; return new[] { Flat(c.GetEndPoint(0)), Flat(c.GetEndPoint(1)) }; }).ToList();
            // 各段在与其它段的交点处打断
            List<UV> nodes = new List<UV>();
            Func<UV, int> node = p =>
            {
                int i = nodes.FindIndex(q => Math.Abs(q.U - p.U) < Tol && Math.Abs(q.V - p.V) < Tol);
                if (i < 0) { nodes.Add(p); i = nodes.Count - 1; }
                return i;
            };
            HashSet<Tuple<int, int>> edges = new HashSet<Tuple<int, int>>();
            foreach (UV[] s in segs)
            {
                List<double> ts = new List<double> { 0, 1 };
                foreach (UV[] o in segs) { if (o != s) { ts.AddRange(Cross(s, o)); } }
                List<int> ids = ts.Distinct().OrderBy(t => t).Select(t => node(new UV(s[0].U + t * (s[1].U - s[0].U), s[0].V + t * (s[1].V - s[0].V)))).ToList();
                for (int i = 0; i + 1 < ids.Count; i++)
                {
                    if (ids[i] != ids[i + 1]) { edges.Add(Tuple.Create(Math.Min(ids[i], ids[i + 1]), Math.Max(ids[i], ids[i + 1]))); }
                }
            }
            Dictionary<int, List<int>> adj = nodes.Select((p, i) => i).ToDictionary(i => i, i => new List<int>());
            foreach (Tuple<int, int> e in edges) { adj[e.Item1].Add(e.Item2); adj[e.Item2].Add(e.Item1); }
            // 去掉悬挂的段
            for (bool pruned = true; pruned;)
            {
                pruned = false;
                foreach (int k in adj.Keys.Where(i => adj[i].Count == 1).ToList())
                {
                    if (adj[k].Count == 1) { adj[adj[k][0]].Remove(k); adj[k].Clear(); pruned = true; }
                }
            }
            // 沿每条有向边走: 到达一点后取从来路方向顺时针转过的第一条边, 区域在左侧
            Func<int, int, double> ang = (a, b) => Math.Atan2(nodes[b].V - nodes[a].V, nodes[b].U - nodes[a].U);
            HashSet<Tuple<int, int>> used = new HashSet<Tuple<int, int>>();
            foreach (int a0 in adj.Keys)
            {
                foreach (int b0 in adj[a0])
                {
                    List<int> face = new List<int>();
                    int a = a0, b = b0;
                    while (used.Add(Tuple.Create(a, b)))
                    {
                        face.Add(a);
                        double back = ang(b, a);
                        int next = adj[b].OrderBy(c => c == a ? 10 : ((back - ang(b, c)) % (2 * Math.PI) + 2 * Math.PI) % (2 * Math.PI)).First();
                        a = b;
                        b = next;
                    }
                    List<UV> poly = face.Select(i => nodes[i]).ToList();
                    if (face.Count >= 3 && a == a0 && b == b0 && SignedArea(poly) > Tol)
                    {
                        Circuits.m_list.Add(new PlanCircuit { m_level = level, m_poly = poly });
                    }
                }
            }
        }

        static UV Flat(XYZ p) => new UV(p.X, p.Y);

        // 段 o 与段 s 相交 (含端点相接) 处在 s 上的参数
        static IEnumerable<double> Cross(UV[] s, UV[] o)
        {
            double dx = s[1].U - s[0].U, dy = s[1].V - s[0].V, ex = o[1].U - o[0].U, ey = o[1].V - o[0].V;
            double den = dx * ey - dy * ex;
            if (Math.Abs(den) < 1e-12) { yield break; }
            double fx = o[0].U - s[0].U, fy = o[0].V - s[0].V;
            double t = (fx * ey - fy * ex) / den, u = (fx * dy - fy * dx) / den;
            double len = Math.Sqrt(dx * dx + dy * dy), len2 = Math.Sqrt(ex * ex + ey * ey);
            if (t > -Tol / len && t < 1 + Tol / len && u > -Tol / len2 && u < 1 + Tol / len2) { yield return Math.Min(1, Math.Max(0, t)); }
        }
    }
}

namespace Autodesk.Revit.DB.Architecture
{
    public partial class Room : Element
    {
        /// <summary>
        /// Area is the value stored when the room was placed in NewRoom, so it does not follow
        /// later wall edits the way Revit's computed room area does.
        /// </summary>
        public double Area => get_Parameter(BuiltInParameter.ROOM_AREA)?.AsDouble() ?? 0;
        /// <summary>
        /// Read-only in this stub; Revit also lets the room number be set.
        /// </summary>
        public string Number => get_Parameter(BuiltInParameter.ROOM_NUMBER)?.AsString();
    }
}

namespace Autodesk.Revit.Creation
{
    using Autodesk.Revit.DB;
    using Autodesk.Revit.DB.Architecture;

    public partial class Document
    {
        // 回路已有房间时抛 ArgumentException; 编号依次为 1, 2 ...
        public Room NewRoom(Phase phase, PlanCircuit circuit)
        {
            if (circuit.IsRoomLocated) { throw new Exceptions.ArgumentException("The circuit already has a room."); }
            UV p = circuit.GetPointInside();
            XYZ pt = new XYZ(p.U, p.V, circuit.m_level.Elevation);
            // The phase argument is not used here, while Revit creates the room in the given
            // phase.
            Room room = new Room { m_name = "房间", m_levelId = circuit.m_level.Id, m_cat = m_doc.Settings.Categories.get_Item(BuiltInCategory.OST_Rooms), m_loc = new LocationPoint { m_pt = pt } };
            room.AddParam(BuiltInParameter.ROOM_NUMBER, (m_doc.m_elems.Values.OfType<Room>().Count() + 1).ToString());
            room.AddParam(BuiltInParameter.ROOM_AREA, circuit.Area, true);
            m_doc.AddElement(room);
            View view = m_doc.m_elems.Values.OfType<ViewPlan>().FirstOrDefault(v => v.m_genLevel == circuit.m_level && v.m_viewType == ViewType.FloorPlan);
            FamilySymbol tagType = m_doc.m_elems.Values.OfType<FamilySymbol>().FirstOrDefault(s => s.IsActive && s.Category?.Id.IntegerValue == (int)BuiltInCategory.OST_RoomTags);
            if (view != null && tagType != null)
            {
                IndependentTag tag = NewTag(view, room, false, TagMode.TM_ADDBY_CATEGORY, TagOrientation.Horizontal, pt);
                tag.m_typeId = tagType.Id;
            }
            return room;
        }
    }
}
