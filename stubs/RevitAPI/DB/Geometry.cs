// 替身: Revit API 的几何 (Autodesk.Revit.DB: XYZ, Transform, Curve/Line/Arc, CurveLoop, 求交与投影,
// 拉伸实体, 包围盒). 内部单位为英尺, 角度为弧度, 计算都是真的.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB
{
    public partial class XYZ
    {
        private readonly double m_x, m_y, m_z;
        public XYZ() { }
        public XYZ(double x, double y, double z) { m_x = x; m_y = y; m_z = z; }
        public double X => m_x;
        public double Y => m_y;
        public double Z => m_z;
        public double this[int i] => i == 0 ? m_x : i == 1 ? m_y : i == 2 ? m_z : throw new Exceptions.ArgumentException("index");
        public static XYZ Zero => new XYZ(0, 0, 0);
        public static XYZ BasisX => new XYZ(1, 0, 0);
        public static XYZ BasisY => new XYZ(0, 1, 0);
        public static XYZ BasisZ => new XYZ(0, 0, 1);

        public static XYZ operator +(XYZ a, XYZ b) => new XYZ(a.m_x + b.m_x, a.m_y + b.m_y, a.m_z + b.m_z);
        public static XYZ operator -(XYZ a, XYZ b) => new XYZ(a.m_x - b.m_x, a.m_y - b.m_y, a.m_z - b.m_z);
        public static XYZ operator -(XYZ a) => new XYZ(-a.m_x, -a.m_y, -a.m_z);
        public static XYZ operator *(XYZ a, double d) => new XYZ(a.m_x * d, a.m_y * d, a.m_z * d);
        public static XYZ operator *(double d, XYZ a) => a * d;
        public static XYZ operator /(XYZ a, double d) => new XYZ(a.m_x / d, a.m_y / d, a.m_z / d);

        public XYZ Add(XYZ b) => this + b;
        public XYZ Negate() => -this;
        public double GetLength() => Math.Sqrt(m_x * m_x + m_y * m_y + m_z * m_z);
        public double DotProduct(XYZ b) => m_x * b.m_x + m_y * b.m_y + m_z * b.m_z;
        public XYZ CrossProduct(XYZ b) => new XYZ(m_y * b.m_z - m_z * b.m_y, m_z * b.m_x - m_x * b.m_z, m_x * b.m_y - m_y * b.m_x);
        public double DistanceTo(XYZ b) => (this - b).GetLength();
        internal bool IsZeroLength() => GetLength() < 1e-9;

        // 零向量归一化仍为零向量
        public XYZ Normalize()
        {
            double l = GetLength();
            return l < 1e-12 ? new XYZ(0, 0, 0) : this / l;
        }

        // 0 到 π, 不带符号
        // 绕 normal 从本向量逆时针转到 right 的角度, [0, 2π)
        public double AngleOnPlaneTo(XYZ right, XYZ normal)
        {
            double a = Math.Atan2(normal.Normalize().DotProduct(CrossProduct(right)), DotProduct(right));
            return a < 0 ? a + 2 * Math.PI : a;
        }

        public double AngleTo(XYZ b)
        {
            double l = GetLength() * b.GetLength();
            if (l < 1e-18) { return 0; }
            return Math.Acos(Math.Max(-1, Math.Min(1, DotProduct(b) / l)));
        }

        public bool IsAlmostEqualTo(XYZ b) => IsAlmostEqualTo(b, 1e-9);
        public bool IsAlmostEqualTo(XYZ b, double tolerance) => DistanceTo(b) <= tolerance;

        public override string ToString() => string.Format("({0:F9}, {1:F9}, {2:F9})", m_x, m_y, m_z);
    }

    public class Transform
    {
        private XYZ m_o = XYZ.Zero, m_bx = XYZ.BasisX, m_by = XYZ.BasisY, m_bz = XYZ.BasisZ;
        public static Transform Identity => new Transform();
        public XYZ Origin { get => m_o; set => m_o = value; }
        public XYZ BasisX { get => m_bx; set => m_bx = value; }
        public XYZ BasisY { get => m_by; set => m_by = value; }
        public XYZ BasisZ { get => m_bz; set => m_bz = value; }
        public XYZ get_Basis(int i) => i == 0 ? m_bx : i == 1 ? m_by : m_bz;

        public static Transform CreateTranslation(XYZ v) => new Transform { m_o = v };

        // 绕过原点的轴旋转 (右手定则)
        public static Transform CreateRotation(XYZ axis, double angle)
        {
            XYZ k = axis.Normalize();
            double c = Math.Cos(angle), s = Math.Sin(angle);
            Func<XYZ, XYZ> r = v => v * c + k.CrossProduct(v) * s + k * (k.DotProduct(v) * (1 - c));
            return new Transform { m_bx = r(XYZ.BasisX), m_by = r(XYZ.BasisY), m_bz = r(XYZ.BasisZ) };
        }

        public static Transform CreateRotationAtPoint(XYZ axis, double angle, XYZ point)
        {
            Transform t = CreateRotation(axis, angle);
            t.m_o = point - t.OfVector(point);
            return t;
        }

        public XYZ OfVector(XYZ v) => m_bx * v.X + m_by * v.Y + m_bz * v.Z;
        public XYZ OfPoint(XYZ p) => m_o + OfVector(p);

        // 只用于刚体 (正交基): 逆为转置
        public Transform Inverse
        {
            get
            {
                Transform t = new Transform
                {
                    m_bx = new XYZ(m_bx.X, m_by.X, m_bz.X),
                    m_by = new XYZ(m_bx.Y, m_by.Y, m_bz.Y),
                    m_bz = new XYZ(m_bx.Z, m_by.Z, m_bz.Z)
                };
                t.m_o = -t.OfVector(m_o);
                return t;
            }
        }
    }

    public abstract class GeometryObject { }

    public class Point : GeometryObject { }

    public enum SetComparisonResult { LeftEmpty = 1, RightEmpty = 2, BothEmpty = 4, Subset = 8, Superset = 16, Overlap = 32, Disjoint = 64, Equal = 128 }

    public class IntersectionResult
    {
        public XYZ XYZPoint { get; internal set; }
        public double Parameter { get; internal set; }
        public double Distance { get; internal set; }
    }

    public class IntersectionResultArray : IEnumerable
    {
        internal readonly List<IntersectionResult> m_list = new List<IntersectionResult>();
        public int Size => m_list.Count;
        public bool IsEmpty => m_list.Count == 0;
        [System.Runtime.CompilerServices.IndexerName("ItemAt")]
        public IntersectionResult this[int i] => m_list[i];
        public IntersectionResult get_Item(int i) => m_list[i];
        public IEnumerator GetEnumerator() => m_list.GetEnumerator();
    }

    /// <summary>
    /// 曲线: 原始参数 t 上的点由 RawPoint 给出; 有界曲线取 [m_t0, m_t1].
    /// </summary>
    public abstract class Curve : GeometryObject
    {
        internal const double Tol = 1e-6;
        internal double m_t0, m_t1;
        internal bool m_bBound;

        internal abstract XYZ RawPoint(double t);
        internal abstract XYZ RawProject(XYZ p, out double t);
        internal abstract Curve Copy();
        internal abstract Curve Transformed(Transform t);

        public bool IsBound => m_bBound;
        public abstract bool IsCyclic { get; }
        public abstract double Length { get; }

        public XYZ GetEndPoint(int i)
        {
            if (!m_bBound) { throw new Exceptions.InvalidOperationException("The curve is unbound."); }
            return RawPoint(i == 0 ? m_t0 : m_t1);
        }

        public XYZ Evaluate(double parameter, bool normalized) =>
            RawPoint(normalized ? m_t0 + parameter * (m_t1 - m_t0) : parameter);

        public void MakeBound(double t0, double t1) { m_t0 = t0; m_t1 = t1; m_bBound = true; }
        public void MakeUnbound() { m_bBound = false; }
        public Curve Clone() => Copy();
        public Curve CreateTransformed(Transform transform) => Transformed(transform);

        // 有界曲线投影到最近点 (含端点)
        public IntersectionResult Project(XYZ point)
        {
            XYZ q = RawProject(point, out double t);
            if (m_bBound && !InRange(t, 0))
            {
                XYZ p0 = RawPoint(m_t0), p1 = RawPoint(m_t1);
                bool b0 = p0.DistanceTo(point) <= p1.DistanceTo(point);
                t = b0 ? m_t0 : m_t1;
                q = b0 ? p0 : p1;
            }
            return new IntersectionResult { XYZPoint = q, Parameter = t, Distance = q.DistanceTo(point) };
        }

        public double Distance(XYZ point) => Project(point).Distance;

        internal virtual bool InRange(double t, double tol) => !m_bBound || (t >= m_t0 - tol && t <= m_t1 + tol);

        // 点是否在曲线上 (容差内), 并给出其参数
        internal bool OnCurve(XYZ p, out double t)
        {
            XYZ q = RawProject(p, out t);
            return q.DistanceTo(p) <= Tol * 10 && InRange(t, Tol * 10 / Math.Max(1, ParamScale));
        }

        internal virtual double ParamScale => 1;

        public SetComparisonResult Intersect(Curve curve) => Intersect(curve, out IntersectionResultArray r);

        public SetComparisonResult Intersect(Curve curve, out IntersectionResultArray resultArray)
        {
            resultArray = null;
            List<XYZ> pts;
            SetComparisonResult overlap = CurveMath.Coincident(this, curve, out pts);
            if (overlap == SetComparisonResult.Disjoint && pts == null)
            {
                pts = CurveMath.Crossings(this, curve);
            }
            pts = pts?.Where(p => OnCurve(p, out double a) && curve.OnCurve(p, out double b)).ToList();
            if (pts == null || pts.Count == 0) { return overlap; }
            resultArray = new IntersectionResultArray();
            foreach (XYZ p in pts)
            {
                if (resultArray.m_list.Any(r => r.XYZPoint.IsAlmostEqualTo(p, Tol))) { continue; }
                OnCurve(p, out double t);
                resultArray.m_list.Add(new IntersectionResult { XYZPoint = p, Parameter = t });
            }
            return overlap == SetComparisonResult.Disjoint ? SetComparisonResult.Overlap : overlap;
        }
    }

    public class Line : Curve
    {
        internal XYZ m_o, m_d;
        public XYZ Origin => m_o;
        public XYZ Direction => m_d;
        public override bool IsCyclic => false;
        public override double Length => m_bBound ? m_t1 - m_t0 : double.PositiveInfinity;

        public static Line CreateBound(XYZ endpoint1, XYZ endpoint2)
        {
            double l = endpoint1.DistanceTo(endpoint2);
            if (l < 0.00256) { throw new Exceptions.ArgumentsInconsistentException("Curve length is too small for Revit's tolerance."); }
            return new Line { m_o = endpoint1, m_d = (endpoint2 - endpoint1) / l, m_t0 = 0, m_t1 = l, m_bBound = true };
        }

        public static Line CreateUnbound(XYZ origin, XYZ direction)
        {
            if (direction.IsZeroLength()) { throw new Exceptions.ArgumentException("direction has zero length."); }
            return new Line { m_o = origin, m_d = direction.Normalize() };
        }

        internal override XYZ RawPoint(double t) => m_o + m_d * t;

        internal override XYZ RawProject(XYZ p, out double t)
        {
            t = (p - m_o).DotProduct(m_d);
            return RawPoint(t);
        }

        internal override Curve Copy() => (Line)MemberwiseClone();

        internal override Curve Transformed(Transform t)
        {
            Line l = (Line)MemberwiseClone();
            l.m_o = t.OfPoint(m_o);
            l.m_d = t.OfVector(m_d).Normalize();
            return l;
        }
    }

    public class Arc : Curve
    {
        internal XYZ m_c, m_x, m_y;
        internal double m_r;
        public XYZ Center => m_c;
        public double Radius => m_r;
        public XYZ XDirection => m_x;
        public XYZ YDirection => m_y;
        public XYZ Normal => m_x.CrossProduct(m_y);
        public override bool IsCyclic => true;
        public override double Length => m_bBound ? (m_t1 - m_t0) * m_r : 2 * Math.PI * m_r;
        internal override double ParamScale => m_r;

        public static Arc Create(XYZ center, double radius, double startAngle, double endAngle, XYZ xAxis, XYZ yAxis)
        {
            if (radius <= 0 || endAngle <= startAngle) { throw new Exceptions.ArgumentException("radius or angles are invalid."); }
            XYZ x = xAxis.Normalize();
            XYZ y = (yAxis - x * yAxis.DotProduct(x)).Normalize();
            return new Arc { m_c = center, m_r = radius, m_x = x, m_y = y, m_t0 = startAngle, m_t1 = endAngle, m_bBound = true };
        }

        // 由两端点与弧上一点: 从 end0 经 pointOnArc 到 end1 绕法向逆时针
        public static Arc Create(XYZ end0, XYZ end1, XYZ pointOnArc)
        {
            XYZ u = end1 - end0, v = pointOnArc - end0, n = u.CrossProduct(v);
            double n2 = n.DotProduct(n);
            if (n2 < 1e-18) { throw new Exceptions.ArgumentsInconsistentException("The points are collinear."); }
            XYZ c = end0 + (n.CrossProduct(u) * v.DotProduct(v) + v.CrossProduct(n) * u.DotProduct(u)) / (2 * n2);
            XYZ normal = (pointOnArc - end0).CrossProduct(end1 - pointOnArc).Normalize();
            XYZ x = (end0 - c).Normalize();
            Arc a = new Arc { m_c = c, m_r = end0.DistanceTo(c), m_x = x, m_y = normal.CrossProduct(x), m_t0 = 0, m_bBound = true };
            a.m_t1 = a.AngleOf(end1);
            if (a.m_t1 < 1e-12) { a.m_t1 = 2 * Math.PI; }
            return a;
        }

        // 点在弧平面内的角度, [0, 2π)
        internal double AngleOf(XYZ p)
        {
            XYZ q = p - m_c;
            double a = Math.Atan2(q.DotProduct(m_y), q.DotProduct(m_x));
            return a < 0 ? a + 2 * Math.PI : a;
        }

        internal override XYZ RawPoint(double t) => m_c + (m_x * Math.Cos(t) + m_y * Math.Sin(t)) * m_r;

        internal override XYZ RawProject(XYZ p, out double t)
        {
            t = AngleOf(p);
            if (m_bBound)
            {
                while (t < m_t0 - 1e-12) { t += 2 * Math.PI; }
                while (t > m_t0 + 2 * Math.PI) { t -= 2 * Math.PI; }
            }
            return RawPoint(t);
        }

        internal override bool InRange(double t, double tol) => base.InRange(t, tol) || t >= m_t0 + 2 * Math.PI - tol;

        internal override Curve Copy() => (Arc)MemberwiseClone();

        internal override Curve Transformed(Transform t)
        {
            Arc a = (Arc)MemberwiseClone();
            a.m_c = t.OfPoint(m_c);
            a.m_x = t.OfVector(m_x).Normalize();
            a.m_y = t.OfVector(m_y).Normalize();
            return a;
        }
    }

    /// <summary>
    /// 曲线求交的数学: Coincident 处理共线/共圆 (重叠段的端点), Crossings 给出候选交点 (不查参数范围).
    /// </summary>
    internal static class CurveMath
    {
        internal static SetComparisonResult Coincident(Curve a, Curve b, out List<XYZ> pts)
        {
            pts = null;
            bool same = false;
            if (a is Line la && b is Line lb)
            {
                same = la.m_d.CrossProduct(lb.m_d).GetLength() < 1e-9 && (lb.m_o - la.m_o).CrossProduct(la.m_d).GetLength() < Curve.Tol;
            }
            else if (a is Arc aa && b is Arc ab)
            {
                same = aa.m_c.IsAlmostEqualTo(ab.m_c, Curve.Tol) && Math.Abs(aa.m_r - ab.m_r) < Curve.Tol
                    && aa.Normal.CrossProduct(ab.Normal).GetLength() < 1e-9;
            }
            if (!same) { return SetComparisonResult.Disjoint; }
            // 共线或共圆: 各自的端点落在另一条上的, 即为重叠段的端点
            pts = new List<XYZ>();
            bool aInB = true, bInA = true;
            if (a.IsBound) { foreach (int i in new[] { 0, 1 }) { if (b.OnCurve(a.GetEndPoint(i), out double t)) { pts.Add(a.GetEndPoint(i)); } else { aInB = false; } } }
            else { aInB = !b.IsBound; }
            if (b.IsBound) { foreach (int i in new[] { 0, 1 }) { if (a.OnCurve(b.GetEndPoint(i), out double t)) { pts.Add(b.GetEndPoint(i)); } else { bInA = false; } } }
            else { bInA = !a.IsBound; }
            if (aInB && bInA) { return SetComparisonResult.Equal; }
            if (aInB) { return SetComparisonResult.Subset; }
            if (bInA) { return SetComparisonResult.Superset; }
            return pts.Count > 1 && !pts[0].IsAlmostEqualTo(pts[pts.Count - 1], Curve.Tol) ? SetComparisonResult.Overlap : SetComparisonResult.Disjoint;
        }

        internal static List<XYZ> Crossings(Curve a, Curve b)
        {
            if (a is Line l1 && b is Line l2) { return LineLine(l1, l2); }
            if (a is Line l && b is Arc c) { return LineCircle(l, c); }
            if (a is Arc c1 && b is Line l3) { return LineCircle(l3, c1); }
            if (a is Arc ca && b is Arc cb) { return CircleCircle(ca, cb); }
            return new List<XYZ>();
        }

        static List<XYZ> LineLine(Line a, Line b)
        {
            List<XYZ> r = new List<XYZ>();
            XYZ n = a.m_d.CrossProduct(b.m_d), w = b.m_o - a.m_o;
            double n2 = n.DotProduct(n);
            if (n2 < 1e-18) { return r; }
            XYZ p = a.m_o + a.m_d * (w.CrossProduct(b.m_d).DotProduct(n) / n2);
            XYZ q = b.m_o + b.m_d * (w.CrossProduct(a.m_d).DotProduct(n) / n2);
            if (p.DistanceTo(q) <= Curve.Tol) { r.Add(p); }
            return r;
        }

        static List<XYZ> LineCircle(Line l, Arc c)
        {
            List<XYZ> r = new List<XYZ>();
            XYZ n = c.Normal;
            double dn = l.m_d.DotProduct(n);
            if (Math.Abs(dn) > 1e-9)
            {
                // 直线穿过圆所在平面: 至多一个交点
                r.Add(l.m_o + l.m_d * ((c.m_c - l.m_o).DotProduct(n) / dn));
                return r;
            }
            if (Math.Abs((l.m_o - c.m_c).DotProduct(n)) > Curve.Tol) { return r; }
            double tf = (c.m_c - l.m_o).DotProduct(l.m_d);
            double h = (l.m_o + l.m_d * tf).DistanceTo(c.m_c);
            if (h > c.m_r + Curve.Tol) { return r; }
            double s = Math.Sqrt(Math.Max(0, c.m_r * c.m_r - h * h));
            r.Add(l.m_o + l.m_d * (tf - s));
            if (s > Curve.Tol) { r.Add(l.m_o + l.m_d * (tf + s)); }
            return r;
        }

        static List<XYZ> CircleCircle(Arc a, Arc b)
        {
            List<XYZ> r = new List<XYZ>();
            XYZ n = a.Normal;
            if (n.CrossProduct(b.Normal).GetLength() > 1e-9 || Math.Abs((b.m_c - a.m_c).DotProduct(n)) > Curve.Tol) { return r; }
            XYZ dv = b.m_c - a.m_c;
            double d = dv.GetLength();
            if (d < Curve.Tol || d > a.m_r + b.m_r + Curve.Tol || d < Math.Abs(a.m_r - b.m_r) - Curve.Tol) { return r; }
            double x = (d * d + a.m_r * a.m_r - b.m_r * b.m_r) / (2 * d);
            double h = Math.Sqrt(Math.Max(0, a.m_r * a.m_r - x * x));
            XYZ e = dv / d, f = n.CrossProduct(e);
            r.Add(a.m_c + e * x + f * h);
            if (h > Curve.Tol) { r.Add(a.m_c + e * x - f * h); }
            return r;
        }
    }

    public class CurveArray : IEnumerable
    {
        internal readonly List<Curve> m_list = new List<Curve>();
        public void Append(Curve c) => m_list.Add(c);
        public int Size => m_list.Count;
        public bool IsEmpty => m_list.Count == 0;
        public Curve get_Item(int i) => m_list[i];
        [System.Runtime.CompilerServices.IndexerName("ItemAt")]
        public Curve this[int i] => m_list[i];
        public void Clear() => m_list.Clear();
        public IEnumerator GetEnumerator() => m_list.GetEnumerator();
    }

    public class CurveLoop : IEnumerable<Curve>
    {
        internal readonly List<Curve> m_list = new List<Curve>();

        // 相邻曲线须首尾相接, 否则抛 ArgumentException
        public static CurveLoop Create(IList<Curve> curves)
        {
            CurveLoop loop = new CurveLoop();
            foreach (Curve c in curves) { loop.Append(c); }
            return loop;
        }

        public void Append(Curve curve)
        {
            if (m_list.Count > 0 && !m_list[m_list.Count - 1].GetEndPoint(1).IsAlmostEqualTo(curve.GetEndPoint(0), 1e-4))
            {
                throw new Exceptions.ArgumentException("The curves are not contiguous.");
            }
            m_list.Add(curve);
        }

        internal int NumberOfCurves() => m_list.Count;
        internal bool IsOpen() => m_list.Count == 0 || !m_list[m_list.Count - 1].GetEndPoint(1).IsAlmostEqualTo(m_list[0].GetEndPoint(0), 1e-4);
        public IEnumerator<Curve> GetEnumerator() => m_list.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => m_list.GetEnumerator();

        // 折线化的顶点 (圆弧按 16 段)
        internal List<XYZ> Polygon()
        {
            List<XYZ> pts = new List<XYZ>();
            foreach (Curve c in m_list)
            {
                int n = c is Arc ? 16 : 1;
                for (int i = 0; i < n; i++) { pts.Add(c.Evaluate((double)i / n, true)); }
            }
            return pts;
        }
    }

    public class BoundingBoxXYZ
    {
        public XYZ Min { get; set; }
        public XYZ Max { get; set; }
    }

    public class Options
    {
        public bool ComputeReferences { get; set; }
        public View View { get; set; }
    }

    public class FaceArray : IEnumerable
    {
        internal List<Face> m_list = new List<Face>();
        public void Append(Face face) => m_list.Add(face);
        public int Size => m_list.Count;
        public bool IsEmpty => m_list.Count == 0;
        public Face get_Item(int i) => m_list[i];
        public IEnumerator GetEnumerator() => m_list.GetEnumerator();
    }

    public class EdgeArray : IEnumerable
    {
        internal List<Edge> m_list = new List<Edge>();
        public int Size => m_list.Count;
        public bool IsEmpty => m_list.Count == 0;
        public Edge get_Item(int i) => m_list[i];
        [System.Runtime.CompilerServices.IndexerName("ItemAt")]
        public Edge this[int i] => m_list[i];
        public IEnumerator GetEnumerator() => m_list.GetEnumerator();
    }

    public class EdgeArrayArray : IEnumerable
    {
        internal List<EdgeArray> m_list = new List<EdgeArray>();
        public int Size => m_list.Count;
        public bool IsEmpty => m_list.Count == 0;
        public EdgeArray get_Item(int i) => m_list[i];
        [System.Runtime.CompilerServices.IndexerName("ItemAt")]
        public EdgeArray this[int i] => m_list[i];
        public IEnumerator GetEnumerator() => m_list.GetEnumerator();
    }

    public class Edge : GeometryObject
    {
        internal Curve m_curve;
        public Curve AsCurve() => m_curve;
        public double ApproximateLength => m_curve.Length;
    }

    public abstract class Face : GeometryObject
    {
        internal List<List<Curve>> m_loops = new List<List<Curve>>();
        public EdgeArrayArray EdgeLoops => new EdgeArrayArray { m_list = m_loops.Select(l => new EdgeArray { m_list = l.Select(c => new Edge { m_curve = c }).ToList() }).ToList() };
        public virtual double Area => 0;
        public virtual IntersectionResult Project(XYZ point) => null;
    }

    /// <summary>平面: 原点与法向, 边界为闭合多边形</summary>
    public class PlanarFace : Face
    {
        internal XYZ m_origin, m_normal;
        public XYZ Origin => m_origin;
        public XYZ FaceNormal => m_normal;
        public XYZ Normal => m_normal;
        public override double Area => Math.Abs(m_loops[0].Sum(c => { XYZ a = c.GetEndPoint(0), b = c.GetEndPoint(1); return a.CrossProduct(b).DotProduct(m_normal); }) / 2);
        public override IntersectionResult Project(XYZ point)
        {
            double d = (point - m_origin).DotProduct(m_normal);
            XYZ q = point - m_normal * d;
            return new IntersectionResult { XYZPoint = q, Distance = Math.Abs(d) };
        }
    }

    public class CylindricalFace : Face { }

    public class RevolvedFace : Face
    {
        public XYZ Origin => XYZ.Zero;
        public XYZ Axis => XYZ.BasisZ;
        public Curve Curve => null;
    }

    /// <summary>
    /// 直柱体实体: 闭合轮廓沿方向拉伸一段距离 (替身只记轮廓, 面与边按棱柱计数).
    /// </summary>
    public class Solid : GeometryObject
    {
        internal List<CurveLoop> m_loops = new List<CurveLoop>();
        internal XYZ m_dir = XYZ.BasisZ;
        internal double m_dist;
        // 棱柱的面: 底面 (法向逆拉伸方向), 顶面, 每段轮廓一个侧面 (直线段为平面)
        public FaceArray Faces
        {
            get
            {
                FaceArray fa = new FaceArray();
                if (m_loops.Count == 0) { return fa; }
                XYZ d = m_dir.Normalize(), v = d * m_dist;
                Transform up = Transform.CreateTranslation(v);
                fa.m_list.Add(new PlanarFace { m_origin = m_loops[0].m_list[0].GetEndPoint(0), m_normal = -d, m_loops = m_loops.Select(l => l.m_list.ToList()).ToList() });
                fa.m_list.Add(new PlanarFace { m_origin = m_loops[0].m_list[0].GetEndPoint(0) + v, m_normal = d, m_loops = m_loops.Select(l => l.m_list.Select(c => c.CreateTransformed(up)).ToList()).ToList() });
                foreach (Curve c in m_loops.SelectMany(l => l.m_list))
                {
                    XYZ a = c.GetEndPoint(0), b = c.GetEndPoint(1);
                    List<Curve> side = new List<Curve> { c, Line.CreateBound(b, b + v), c.CreateTransformed(up), Line.CreateBound(a + v, a) };
                    fa.m_list.Add(c is Line ? new PlanarFace { m_origin = a, m_normal = (b - a).CrossProduct(d).Normalize(), m_loops = { side } } : (Face)new CylindricalFace { m_loops = { side } });
                }
                return fa;
            }
        }
        public EdgeArray Edges
        {
            get
            {
                Transform up = Transform.CreateTranslation(m_dir.Normalize() * m_dist);
                List<Curve> cs = m_loops.SelectMany(l => l.m_list).ToList();
                return new EdgeArray { m_list = cs.Select(c => new Edge { m_curve = c }).Concat(cs.Select(c => new Edge { m_curve = c.CreateTransformed(up) }))
                    .Concat(cs.Select(c => new Edge { m_curve = Line.CreateBound(c.GetEndPoint(0), c.GetEndPoint(0) + m_dir.Normalize() * m_dist) })).ToList() };
            }
        }
        public double Volume => m_loops.Count == 0 ? 0 : Math.Abs(Area(m_loops[0].Polygon())) * m_dist * Math.Abs(m_dir.Normalize().Z);

        internal static double Area(List<XYZ> p)
        {
            double a = 0;
            for (int i = 0; i < p.Count; i++) { XYZ q = p[(i + 1) % p.Count]; a += p[i].X * q.Y - q.X * p[i].Y; }
            return a / 2;
        }

        // 与轴对齐盒子是否相交: 竖向拉伸时按平面多边形与矩形相交, 再比高度范围
        internal bool Intersects(XYZ min, XYZ max)
        {
            if (m_loops.Count == 0) { return false; }
            List<XYZ> poly = m_loops[0].Polygon();
            double z0 = poly.Min(p => p.Z), z1 = z0 + m_dir.Normalize().Z * m_dist;
            if (Math.Max(z0, z1) < min.Z - Curve.Tol || Math.Min(z0, z1) > max.Z + Curve.Tol) { return false; }
            if (poly.Any(p => p.X >= min.X && p.X <= max.X && p.Y >= min.Y && p.Y <= max.Y)) { return true; }
            XYZ[] box = { new XYZ(min.X, min.Y, 0), new XYZ(max.X, min.Y, 0), new XYZ(max.X, max.Y, 0), new XYZ(min.X, max.Y, 0) };
            if (box.Any(b => Inside(poly, b))) { return true; }
            for (int i = 0; i < poly.Count; i++)
            {
                for (int j = 0; j < 4; j++)
                {
                    if (SegCross(poly[i], poly[(i + 1) % poly.Count], box[j], box[(j + 1) % 4])) { return true; }
                }
            }
            return false;
        }

        static bool Inside(List<XYZ> poly, XYZ p)
        {
            bool c = false;
            for (int i = 0, j = poly.Count - 1; i < poly.Count; j = i++)
            {
                if ((poly[i].Y > p.Y) != (poly[j].Y > p.Y)
                    && p.X < (poly[j].X - poly[i].X) * (p.Y - poly[i].Y) / (poly[j].Y - poly[i].Y) + poly[i].X) { c = !c; }
            }
            return c;
        }

        static bool SegCross(XYZ a, XYZ b, XYZ c, XYZ d)
        {
            Func<XYZ, XYZ, XYZ, double> o = (p, q, r) => (q.X - p.X) * (r.Y - p.Y) - (q.Y - p.Y) * (r.X - p.X);
            return o(a, b, c) * o(a, b, d) <= 0 && o(c, d, a) * o(c, d, b) <= 0;
        }
    }

    public static class GeometryCreationUtilities
    {
        public static Solid CreateExtrusionGeometry(IList<CurveLoop> profileLoops, XYZ extrusionDir, double extrusionDist)
        {
            if (profileLoops.Count == 0 || profileLoops.Any(l => l.IsOpen()) || extrusionDist <= 0)
            {
                throw new Exceptions.ArgumentException("The profile must be closed loops and the distance positive.");
            }
            return new Solid { m_loops = profileLoops.ToList(), m_dir = extrusionDir, m_dist = extrusionDist };
        }
    }

    public class GeometryInstance : GeometryObject
    {
        internal GeometryElement m_geo;
        public GeometryElement GetInstanceGeometry() => m_geo;
        public GeometryElement SymbolGeometry => m_geo;
    }

    public class GeometryElement : GeometryObject, IEnumerable<GeometryObject>
    {
        internal readonly List<GeometryObject> m_list = new List<GeometryObject>();
        public IEnumerator<GeometryObject> GetEnumerator() => m_list.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => m_list.GetEnumerator();
    }

    public class Reference
    {
        public Reference(Element element) { ElementId = element.Id; }
        public ElementId ElementId { get; }
        public XYZ GlobalPoint { get; internal set; }
    }
}

namespace Autodesk.Revit.DB
{
    /// <summary>样条: 替身按控制点折线取点</summary>
    public class HermiteSpline : Curve
    {
        internal List<XYZ> m_pts = new List<XYZ>();
        public IList<XYZ> ControlPoints => m_pts.ToList();
        public override bool IsCyclic => false;
        public override double Length => Enumerable.Range(1, m_pts.Count - 1).Sum(i => m_pts[i].DistanceTo(m_pts[i - 1]));
        internal override XYZ RawPoint(double t)
        {
            int i = Math.Max(0, Math.Min(m_pts.Count - 2, (int)Math.Floor(t)));
            return m_pts[i] + (m_pts[i + 1] - m_pts[i]) * (t - i);
        }
        internal override XYZ RawProject(XYZ p, out double t)
        {
            t = 0; XYZ best = m_pts[0];
            for (int i = 0; i + 1 < m_pts.Count; i++)
            {
                XYZ d = m_pts[i + 1] - m_pts[i];
                double u = Math.Max(0, Math.Min(1, (p - m_pts[i]).DotProduct(d) / Math.Max(1e-18, d.DotProduct(d))));
                XYZ q = m_pts[i] + d * u;
                if (q.DistanceTo(p) < best.DistanceTo(p)) { best = q; t = i + u; }
            }
            return best;
        }
        internal override Curve Copy() => new HermiteSpline { m_pts = m_pts.ToList(), m_t0 = m_t0, m_t1 = m_t1, m_bBound = m_bBound };
        internal override Curve Transformed(Transform t) => new HermiteSpline { m_pts = m_pts.Select(t.OfPoint).ToList(), m_t0 = m_t0, m_t1 = m_t1, m_bBound = m_bBound };
    }
}
