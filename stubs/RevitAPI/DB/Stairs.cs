// 替身: Revit API 的楼梯与栏杆扶手 (Autodesk.Revit.DB.StairsEditScope, Autodesk.Revit.DB.Architecture: Stairs, StairsType,
// StairsRun, StairsLanding, Railing, RailingType). 楼梯在 StairsEditScope 里建, Cancel 撤销其间的全部事务. 梯段的踢面数由路径长
// 与类型的踏步深度得出, 高度 = 踢面数 × 实际踢面高 (楼梯高 / 所需踢面数). 梯段两侧各一根梯边梁, 平台沿外露边有梯边梁;
// 编辑提交时沿楼梯左右两侧各生成一道栏杆扶手: 梯段边线, 经平台时走平台轮廓上不与梯段端线重合的一侧.
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB.Architecture;

namespace Autodesk.Revit.DB
{
    public class StairsEditScope : IDisposable
    {
        internal Document m_doc;
        internal ElementId m_stairsId;
        internal List<Action> m_undo = new List<Action>();
        /// <summary>
        /// The transactionName argument is ignored in this stub, and its transactions carry a fixed
        /// name; Revit uses the given name for the edit scope.
        /// </summary>
        public StairsEditScope(Document document, string transactionName) { m_doc = document; }
        public bool IsActive => m_doc.m_stairsScope == this;
        public bool IsPermitted => m_doc.m_stairsScope == null && m_doc.m_trans == null;

        // 新楼梯: 底部/顶部标高, 缺省类型
        public ElementId Start(ElementId baseLevelId, ElementId topLevelId)
        {
            if (!IsPermitted) { throw new Exceptions.InvalidOperationException("The stairs edit scope cannot be started."); }
            m_doc.m_stairsScope = this;
            Transaction t = new Transaction(m_doc, "楼梯");
            t.Start();
            StairsType type = m_doc.First<StairsType>();
            Stairs s = (Stairs)m_doc.AddElement(new Stairs { m_typeId = type?.Id ?? ElementId.InvalidElementId, m_levelId = baseLevelId, m_topId = topLevelId, m_cat = m_doc.Settings.Categories.get_Item(BuiltInCategory.OST_Stairs) });
            s.LinkStairsParams();
            t.Commit();
            return m_stairsId = s.Id;
        }

        // 生成栏杆扶手 (一个事务, 经失败预处理器), 结束编辑
        public TransactionStatus Commit(IFailuresPreprocessor failuresPreprocessor)
        {
            if (!IsActive || m_doc.m_trans != null) { throw new Exceptions.InvalidOperationException("The stairs edit scope cannot be committed."); }
            Stairs s = (Stairs)m_doc.GetElement(m_stairsId);
            Transaction t = new Transaction(m_doc, "楼梯");
            t.GetFailureHandlingOptions().SetFailuresPreprocessor(failuresPreprocessor);
            t.Start();
            if (s.Runs.Sum(r => r.ActualRisersNumber) != s.DesiredRisersNumber) { m_doc.PostWarning(new FailureDefinitionId("实际踢面数与所需踢面数不同.")); }
            RailingType rt = m_doc.First<RailingType>();
            foreach (int side in new[] { 1, -1 })
            {
                List<Curve> path = s.SidePath(side);
                if (path.Count > 0) { m_doc.AddElement(new Railing { m_path = path, m_hostId = s.Id, m_typeId = rt?.Id ?? ElementId.InvalidElementId, m_cat = m_doc.Settings.Categories.get_Item(BuiltInCategory.OST_Railings) }); }
            }
            t.Commit();
            m_doc.m_stairsScope = null;
            // Always reports Committed, whatever the preprocessor or the transaction does, whereas
            // Revit can return another status such as RolledBack when failure handling rolls the
            // changes back.
            return TransactionStatus.Committed;
        }

        public void Cancel()
        {
            if (!IsActive || m_doc.m_trans != null) { throw new Exceptions.InvalidOperationException("The stairs edit scope cannot be cancelled."); }
            for (int i = m_undo.Count - 1; i >= 0; i--) { m_undo[i](); }
            m_doc.m_stairsScope = null;
        }

        /// <summary>
        /// Editing existing stairs is not supported in this stub and always throws; Revit opens the
        /// given stairs for editing.
        /// </summary>
        public ElementId Start(ElementId stairsId) => throw new Exceptions.InvalidOperationException("Only new stairs are modelled.");
        public void Dispose() { if (IsActive && m_doc.m_trans == null) { Cancel(); } }
    }
}

namespace Autodesk.Revit.DB.Architecture
{
    public enum StairsRunJustification { Left, Center, Right, LeftExterior, RightExterior }

    // 类型参数: 最大踢面高度, 最小踏步深度, 最小梯段宽度
    public class StairsType : ElementType
    {
        internal double Param(BuiltInParameter p) => get_Parameter(p)?.AsDouble() ?? 0;
    }

    public class RailingType : ElementType { }

    public class Stairs : Element
    {
        internal ElementId m_topId;
        internal double m_height = 10;

        internal void LinkStairsParams()
        {
            AddLive(BuiltInParameter.STAIRS_BASE_LEVEL_PARAM, () => m_levelId, v => m_levelId = (ElementId)v);
            AddLive(BuiltInParameter.STAIRS_TOP_LEVEL_PARAM, () => m_topId, v => m_topId = (ElementId)v);
            AddLive(BuiltInParameter.STAIRS_STAIRS_HEIGHT, () => Height, v => m_height = (double)v);
            AddLive(BuiltInParameter.STAIRS_ACTUAL_NUMBER_OF_RISERS, () => Runs.Sum(r => r.ActualRisersNumber), null, true);
        }

        internal double BaseElevation => (m_doc.GetElement(m_levelId) as Level)?.Elevation ?? 0;
        // 有顶部标高时为两标高之差, 否则为设定的高度
        public double Height => m_doc.GetElement(m_topId) is Level top ? top.Elevation - BaseElevation : m_height;
        internal StairsType Type => m_doc.GetElement(m_typeId) as StairsType;
        internal int DesiredRisersNumber => (int)Math.Ceiling(Height / Type.Param(BuiltInParameter.STAIRS_ATTR_MAX_RISER_HEIGHT) - 1e-6);
        public double ActualRiserHeight => Height / DesiredRisersNumber;
        public double ActualTreadDepth => Type.Param(BuiltInParameter.STAIRS_ATTR_TREAD_DEPTH_PARAM);
        public override string Name { get => Type?.Name ?? ""; set { } }
        internal List<StairsRun> Runs => m_doc.m_elems.Values.OfType<StairsRun>().Where(r => r.m_stairsId == Id).OrderBy(r => r.BaseElevation).ToList();
        internal List<StairsLanding> Landings => m_doc.m_elems.Values.OfType<StairsLanding>().Where(r => r.m_stairsId == Id).ToList();

        public ICollection<ElementId> GetStairsRuns() => Runs.Select(r => r.Id).ToList();
        public ICollection<ElementId> GetStairsLandings() => Landings.Select(r => r.Id).ToList();
        public ICollection<ElementId> GetStairsSupports() => m_doc.m_elems.Values.OfType<StairsSupport>().Where(x => x.m_stairsId == Id).Select(x => x.Id).ToList();
        public IList<ElementId> GetAssociatedRailings() => m_doc.m_elems.Values.OfType<Railing>().Where(r => r.m_hostId == Id).Select(r => r.Id).ToList();

        // 梯段与平台的平面范围, 高度从底部到顶部
        public override BoundingBoxXYZ get_BoundingBox(View view)
        {
            List<XYZ> pts = Runs.SelectMany(r => new[] { r.Edge(1).GetEndPoint(0), r.Edge(1).GetEndPoint(1), r.Edge(-1).GetEndPoint(0), r.Edge(-1).GetEndPoint(1) })
                .Concat(Landings.SelectMany(l => l.m_loop.Polygon())).ToList();
            if (pts.Count == 0) { return null; }
            return new BoundingBoxXYZ { Min = new XYZ(pts.Min(p => p.X), pts.Min(p => p.Y), BaseElevation), Max = new XYZ(pts.Max(p => p.X), pts.Max(p => p.Y), BaseElevation + Height) };
        }

        // 一侧 (1 左, -1 右) 的连续路径: 各梯段边线, 梯段之间走平台轮廓 (无平台时直连)
        internal List<Curve> SidePath(int side)
        {
            List<Curve> path = new List<Curve>();
            List<StairsRun> runs = Runs;
            for (int i = 0; i < runs.Count; i++)
            {
                if (i > 0)
                {
                    XYZ a = path.Last().GetEndPoint(1), b = runs[i].Edge(side).GetEndPoint(0);
                    StairsLanding l = Landings.FirstOrDefault(x => Math.Abs(x.m_base - runs[i - 1].TopElevation) < 1e-6);
                    if (l != null) { path.AddRange(l.Walk(a, b, runs)); }
                    else if (a.DistanceTo(b) > 0.00256) { path.Add(Line.CreateBound(a, b)); }
                }
                path.Add(runs[i].Edge(side));
            }
            return path;
        }
    }

    public class StairsRun : Element
    {
        internal ElementId m_stairsId;
        internal Line m_path;   // 中线, Z 为相对楼梯底部的高度
        internal double m_width;
        internal int m_risers;
        internal double m_riser;

        // 路径须水平; 踢面数 = 路径长 / 踏步深度 + 1
        public static StairsRun CreateStraightRun(Document document, ElementId stairsId, Line locationPath, StairsRunJustification justification)
        {
            Stairs s = document.GetElement(stairsId) as Stairs;
            if (s == null || document.m_stairsScope?.m_stairsId != stairsId) { throw new Exceptions.InvalidOperationException("The stairs is not in edit mode."); }
            StairsType t = s.Type;
            double w = t.Param(BuiltInParameter.STAIRS_ATTR_MINIMUM_RUN_WIDTH), depth = t.Param(BuiltInParameter.STAIRS_ATTR_TREAD_DEPTH_PARAM);
            XYZ right = locationPath.Direction.CrossProduct(XYZ.BasisZ) * (w / 2);
            // Only Left and Right shift the path here; LeftExterior and RightExterior are treated
            // like Center, unlike Revit, which aligns those to the outer edge of the run's
            // supports.
            Line c = (Line)locationPath.CreateTransformed(Transform.CreateTranslation(justification == StairsRunJustification.Left ? right : justification == StairsRunJustification.Right ? -right : XYZ.Zero));
            StairsRun r = new StairsRun
            {
                m_stairsId = stairsId, m_path = c, m_width = w, m_risers = (int)Math.Round(c.Length / depth) + 1, m_riser = s.Height / s.DesiredRisersNumber,
                m_levelId = s.m_levelId, m_cat = s.m_cat, m_name = "梯段", m_loc = new LocationCurve { m_curve = c }
            };
            r.AddLive(BuiltInParameter.STAIRS_RUN_ACTUAL_NUMBER_OF_RISERS, () => r.m_risers, null, true);
            r.AddLive(BuiltInParameter.STAIRS_RUN_ACTUAL_RUN_WIDTH, () => r.m_width, null, true);
            r.AddLive(BuiltInParameter.STAIRS_RUN_BOTTOM_ELEVATION, () => r.BaseElevation, null, true);
            document.AddElement(r);
            foreach (int side in new[] { 1, -1 })
            {
                document.AddElement(new StairsSupport { m_stairsId = stairsId, m_ownerId = r.Id, m_side = side, m_name = "梯边梁", m_loc = new LocationCurve { m_curve = r.Edge(side) } });
            }
            return r;
        }

        /// <summary>
        /// Sketched and spiral runs, which Revit creates, always throw in this stub.
        /// </summary>
        public static StairsRun CreateSketchedRun(Document document, ElementId stairsId, double baseElevation, IList<Curve> boundaryCurves, IList<Curve> riserCurves, IList<Curve> stairsPath) => throw new Exceptions.InvalidOperationException("Only straight runs are modelled.");
        public static StairsRun CreateSpiralRun(Document document, ElementId stairsId, XYZ center, double radius, double startAngle, double includedAngle, bool clockwise, StairsRunJustification justification) => throw new Exceptions.InvalidOperationException("Only straight runs are modelled.");
        public CurveLoop GetStairsPath() => CurveLoop.Create(new List<Curve> { m_path });

        public double BaseElevation => m_path.Origin.Z;
        public double BottomElevation => BaseElevation;
        public double Height => m_risers * m_riser;
        public double TopElevation => BaseElevation + Height;
        public int ActualRisersNumber => m_risers;
        public double ActualRunWidth => m_width;
        public IList<ElementId> GetLeftSupports() => Supports(1);
        public IList<ElementId> GetRightSupports() => Supports(-1);
        IList<ElementId> Supports(int side) => m_doc.m_elems.Values.OfType<StairsSupport>().Where(x => x.m_ownerId == Id && x.m_side == side).Select(x => x.Id).ToList();

        // 平面边线 (楼梯底部高度): 1 左, -1 右, 沿上楼方向
        internal Line Edge(int side)
        {
            XYZ n = XYZ.BasisZ.CrossProduct(m_path.Direction) * (side * m_width / 2);
            Func<XYZ, XYZ> flat = p => new XYZ(p.X, p.Y, 0) + n;
            return Line.CreateBound(flat(m_path.GetEndPoint(0)), flat(m_path.GetEndPoint(1)));
        }

        // 梯段两端的踏步线
        internal IEnumerable<Line> EndLines() => new[] { 0, 1 }.Select(i => Line.CreateBound(Edge(1).GetEndPoint(i), Edge(-1).GetEndPoint(i)));
    }

    // 梯边梁 (Revit 里是支撑类别的图元, API 只给其 Id)
    internal class StairsSupport : Element
    {
        internal ElementId m_stairsId, m_ownerId;
        internal int m_side;
    }

    public class StairsLanding : Element
    {
        internal ElementId m_stairsId;
        internal CurveLoop m_loop;
        internal double m_base;

        // 草图平台: 闭合轮廓; 沿外露边 (不与梯段端线重合的) 各一根梯边梁
        public static StairsLanding CreateSketchedLanding(Document document, ElementId stairsId, CurveLoop curveLoop, double baseElevation)
        {
            Stairs s = document.GetElement(stairsId) as Stairs;
            if (s == null || document.m_stairsScope?.m_stairsId != stairsId) { throw new Exceptions.InvalidOperationException("The stairs is not in edit mode."); }
            if (curveLoop.IsOpen()) { throw new Exceptions.ArgumentException("The curve loop is not closed."); }
            CurveLoop flat = CurveLoop.Create(curveLoop.Select(c => c.CreateTransformed(Transform.CreateTranslation(new XYZ(0, 0, -c.GetEndPoint(0).Z)))).ToList());
            StairsLanding l = new StairsLanding { m_stairsId = stairsId, m_loop = flat, m_base = baseElevation, m_levelId = s.m_levelId, m_cat = s.m_cat, m_name = "平台" };
            document.AddElement(l);
            List<StairsRun> runs = s.Runs;
            List<Curve> free = new List<Curve>();
            for (int i = 1; i < runs.Count; i++)
            {
                if (Math.Abs(runs[i - 1].TopElevation - baseElevation) > 1e-6) { continue; }
                foreach (int side in new[] { 1, -1 }) { free.AddRange(l.Walk(runs[i - 1].Edge(side).GetEndPoint(1), runs[i].Edge(side).GetEndPoint(0), runs)); }
            }
            foreach (Curve c in free) { document.AddElement(new StairsSupport { m_stairsId = stairsId, m_ownerId = l.Id, m_name = "梯边梁", m_loc = new LocationCurve { m_curve = c } }); }
            return l;
        }

        public double BaseElevation
        {
            get => m_base;
            set { double old = m_base; m_doc.Changed(this, () => m_base = old); m_base = value; }
        }

        /// <summary>
        /// Fixed value in this stub; in Revit the landing thickness comes from its landing type.
        /// </summary>
        public double Thickness => 0.5;
        public CurveLoop GetFootprintBoundary() => CurveLoop.Create(m_loop.ToList());
        public IList<ElementId> GetAllSupports() => m_doc.m_elems.Values.OfType<StairsSupport>().Where(x => x.m_ownerId == Id).Select(x => x.Id).ToList();

        // 从 a 到 b 沿轮廓的两条走法中, 取不与梯段端线重合的一条 (都重合时取较短的)
        internal List<Curve> Walk(XYZ a, XYZ b, List<StairsRun> runs)
        {
            List<Curve> loop = m_loop.ToList();
            List<Line> ends = runs.SelectMany(r => r.EndLines()).ToList();
            int ka = loop.FindIndex(c => c.Project(a).Distance < 1e-5), kb = loop.FindIndex(c => c.Project(b).Distance < 1e-5);
            if (ka < 0 || kb < 0) { return a.DistanceTo(b) > 0.00256 ? new List<Curve> { Line.CreateBound(a, b) } : new List<Curve>(); }
            List<List<Curve>> walks = new[] { 1, -1 }.Select(step => WalkDir(loop, ka, Frac(loop[ka], a), kb, Frac(loop[kb], b), step)).ToList();
            Func<List<Curve>, bool> onEnds = w => w.Any(c => Enumerable.Range(1, 15).Any(i => ends.Any(e => e.Project(c.Evaluate(i / 16.0, true)).Distance < 1e-5)));
            return walks.FirstOrDefault(w => !onEnds(w)) ?? walks.OrderBy(w => w.Sum(c => c.Length)).First();
        }

        static double Frac(Curve c, XYZ p) => (c.Project(p).Parameter - c.m_t0) / (c.m_t1 - c.m_t0);

        static List<Curve> WalkDir(List<Curve> loop, int k, double fa, int m, double fb, int step)
        {
            List<Curve> r = new List<Curve>();
            int n = loop.Count;
            for (int i = 0, c = k; i <= n; i++, c = (c + step + n) % n)
            {
                bool last = c == m && (i > 0 || (step > 0 ? fb >= fa : fb <= fa));
                double from = i == 0 ? fa : step > 0 ? 0 : 1, to = last ? fb : step > 0 ? 1 : 0;
                XYZ p0 = loop[c].Evaluate(from, true), p1 = loop[c].Evaluate(to, true);
                if (p0.DistanceTo(p1) > 0.00256) { r.Add(loop[c] is Arc ? (Curve)Arc.Create(p0, p1, loop[c].Evaluate((from + to) / 2, true)) : Line.CreateBound(p0, p1)); }
                if (last) { break; }
            }
            return r;
        }
    }

    public class Railing : Element
    {
        internal List<Curve> m_path;
        internal ElementId m_hostId;
        public ElementId HostId => m_hostId;
        /// <summary>
        /// Always the invalid id here; Revit returns the id of the railing's top rail.
        /// </summary>
        public ElementId TopRail => ElementId.InvalidElementId;
        public override string Name { get => m_doc.GetElement(m_typeId)?.Name ?? ""; set { } }
        public IList<Curve> GetPath() => m_path.Select(c => c.Clone()).ToList();
        public bool IsValidType(ElementId railingTypeId) => m_doc.GetElement(railingTypeId) is RailingType;
        /// <summary>
        /// The box covers only points sampled along the path, so unlike Revit it leaves out the
        /// railing's height above its path.
        /// </summary>
        public override BoundingBoxXYZ get_BoundingBox(View view)
        {
            List<XYZ> pts = m_path.SelectMany(c => Enumerable.Range(0, 9).Select(i => c.Evaluate(i / 8.0, true))).ToList();
            return new BoundingBoxXYZ { Min = new XYZ(pts.Min(p => p.X), pts.Min(p => p.Y), pts.Min(p => p.Z)), Max = new XYZ(pts.Max(p => p.X), pts.Max(p => p.Y), pts.Max(p => p.Z)) };
        }
    }
}
