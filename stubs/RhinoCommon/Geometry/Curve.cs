// Stand-in for RhinoCommon: curves are polylines (a list of points; segment i spans parameters i..i+1)
using System;
using System.Collections.Generic;
using System.Linq;
using NetTopologySuite.Geometries;
using NetTopologySuite.Operation.Buffer;
using NetTopologySuite.Operation.Overlay;
using Rhino.DocObjects;

namespace Rhino.Geometry
{
    public abstract class GeometryBase
    {
        public abstract ObjectType ObjectType { get; }
        public virtual bool HasBrepForm => false;

        public BoundingBox GetBoundingBox(bool accurate)
        {
            return new BoundingBox(BoxPoints());
        }

        internal abstract IEnumerable<Point3d> BoxPoints();
    }

    public class Point : GeometryBase
    {
        /// <summary>
        /// The location stays private here, so a point shows only through its bounding box;
        /// RhinoCommon's Point also has a public Location property.
        /// </summary>
        readonly Point3d location;

        public Point(Point3d location)
        {
            this.location = location;
        }

        public override ObjectType ObjectType => ObjectType.Point;

        internal override IEnumerable<Point3d> BoxPoints() => new[] { location };
    }

    public abstract class Curve : GeometryBase
    {
        const double Eps = 1e-9;
        internal List<Point3d> Pts;

        internal Curve(IEnumerable<Point3d> points)
        {
            Pts = points.ToList();
        }

        internal IReadOnlyList<Point3d> Points => Pts;
        internal int N => Pts.Count - 1;

        public override ObjectType ObjectType => ObjectType.Curve;
        public bool IsClosed => Pts.Count > 3 && Pts[0].DistanceTo(Pts[N]) < Eps;
        public Point3d PointAtStart => Pts.FirstOrDefault();
        public Point3d PointAtEnd => Pts.LastOrDefault();

        internal override IEnumerable<Point3d> BoxPoints() => Pts;

        int Segment(double t) => Math.Max(0, Math.Min((int)Math.Floor(t), N - 1));

        internal Point3d PointAt(double t)
        {
            int i = Segment(t);
            return Pts[i] + (Pts[i + 1] - Pts[i]) * (t - i);
        }

        internal Vector3d TangentAt(double t)
        {
            int i = Segment(t);
            return Pts[i + 1] - Pts[i];
        }

        public double GetLength()
        {
            double length = 0;
            for (int i = 0; i < N; i++)
            {
                length += Pts[i].DistanceTo(Pts[i + 1]);
            }
            return length;
        }

        public Point3d PointAtNormalizedLength(double length)
        {
            double rest = length * GetLength();
            for (int i = 0; i < N; i++)
            {
                double d = Pts[i].DistanceTo(Pts[i + 1]);
                if (rest <= d && d > 0)
                {
                    return PointAt(i + rest / d);
                }
                rest -= d;
            }
            return PointAtEnd;
        }

        // Ties go to the later segment, so the seam of a closed curve gets the end parameter.
        public bool ClosestPoint(Point3d testPoint, out double t)
        {
            t = 0;
            double best = double.MaxValue;
            for (int i = 0; i < N; i++)
            {
                var d = Pts[i + 1] - Pts[i];
                double u = d * d == 0 ? 0 : Math.Max(0, Math.Min(1, (testPoint - Pts[i]) * d / (d * d)));
                double dist = (Pts[i] + d * u).DistanceTo(testPoint);
                if (dist < best)
                {
                    best = dist;
                    t = i + u;
                }
            }
            return N > 0;
        }

        public bool ClosestPoint(Point3d testPoint, out double t, double maximumDistance)
        {
            ClosestPoint(testPoint, out t);
            if (maximumDistance > 0 && PointAt(t).DistanceTo(testPoint) > maximumDistance)
            {
                t = RhinoMath.UnsetValue;
                return false;
            }
            return true;
        }

        public Curve Trim(double t0, double t1)
        {
            if (t0 > t1 && !IsClosed)
            {
                return null;
            }
            var pts = new List<Point3d>();
            AddPoint(pts, PointAt(t0));
            for (int i = (int)Math.Floor(t0) + 1; i <= N && (i < t1 || t0 > t1); i++)
            {
                AddPoint(pts, Pts[i]);
            }
            for (int i = 1; t0 > t1 && i < t1; i++)
            {
                AddPoint(pts, Pts[i]);
            }
            AddPoint(pts, PointAt(t1));
            return pts.Count < 2 ? null : new PolylineCurve(pts);
        }

        static void AddPoint(List<Point3d> pts, Point3d p)
        {
            if (pts.Count == 0 || pts[pts.Count - 1].DistanceTo(p) > Eps)
            {
                pts.Add(p);
            }
        }

        public bool Reverse()
        {
            Pts.Reverse();
            return true;
        }

        public CurveOrientation ClosedCurveOrientation()
        {
            double area = 0;
            for (int i = 0; i < N; i++)
            {
                area += Pts[i].X * Pts[i + 1].Y - Pts[i + 1].X * Pts[i].Y;
            }
            if (!IsClosed || area == 0)
            {
                return CurveOrientation.Undefined;
            }
            return area > 0 ? CurveOrientation.CounterClockwise : CurveOrientation.Clockwise;
        }

        // Compares the segments of curveA with the tangents of curveB at the points closest to their middles.
        public static bool DoDirectionsMatch(Curve curveA, Curve curveB)
        {
            double sum = 0;
            for (int i = 0; i < curveA.N; i++)
            {
                curveB.ClosestPoint(curveA.PointAt(i + 0.5), out double t);
                sum += curveA.TangentAt(i) * curveB.TangentAt(t);
            }
            return sum >= 0;
        }

        public static Curve ProjectToPlane(Curve curve, Plane plane)
        {
            // Only the Z of each point is replaced by the plane origin's Z, which matches a
            // projection just for horizontal planes; RhinoCommon projects onto any plane along its
            // normal.
            return new PolylineCurve(curve.Pts.Select(p => new Point3d(p.X, p.Y, plane.OriginZ)));
        }

        public bool TryGetPolyline(out Polyline polyline)
        {
            polyline = new Polyline(Pts);
            return true;
        }

        public NurbsCurve ToNurbsCurve()
        {
            return new NurbsCurve(Pts);
        }

        public Curve DuplicateCurve()
        {
            var copy = (Curve)MemberwiseClone();
            copy.Pts = new List<Point3d>(Pts);
            return copy;
        }

        public bool Translate(Vector3d translationVector)
        {
            for (int i = 0; i < Pts.Count; i++)
            {
                Pts[i] += translationVector;
            }
            return true;
        }

        public bool MakeClosed(double tolerance)
        {
            if (IsClosed)
            {
                return true;
            }
            if (tolerance > 0 && PointAtStart.DistanceTo(PointAtEnd) > tolerance)
            {
                return false;
            }
            Pts.Add(Pts[0]);
            return true;
        }

        public PointContainment Contains(Point3d testPoint)
        {
            return Contains(testPoint, Plane.WorldXY, 0);
        }

        public PointContainment Contains(Point3d testPoint, Plane plane, double tolerance)
        {
            // An open curve gives Outside here, while RhinoCommon gives PointContainment.Unset for
            // a curve that is not closed.
            if (!IsClosed)
            {
                return PointContainment.Outside;
            }
            var region = Slab.RegionOf(this);
            var point = Slab.Factory.CreatePoint(new Coordinate(testPoint.X, testPoint.Y));
            if (region.Boundary.Distance(point) <= tolerance)
            {
                return PointContainment.Coincident;
            }
            return region.Contains(point) ? PointContainment.Inside : PointContainment.Outside;
        }

        // Crossing of the lines p + a * r and q + b * s in plan.
        internal static bool Cross(Point3d p, Vector3d r, Point3d q, Vector3d s, out double a, out double b)
        {
            double denom = r.X * s.Y - r.Y * s.X;
            var pq = q - p;
            a = (pq.X * s.Y - pq.Y * s.X) / denom;
            b = (pq.X * r.Y - pq.Y * r.X) / denom;
            return Math.Abs(denom) > 1e-12 * Math.Sqrt((r * r) * (s * s));
        }

        // Offsets to the side of directionPoint with sharp corners, in plan.
        public Curve[] Offset(Point3d directionPoint, Vector3d normal, double distance, double tolerance, CurveOffsetCornerStyle cornerStyle)
        {
            ClosestPoint(directionPoint, out double t);
            var tangent = TangentAt(t);
            var toPoint = directionPoint - PointAt(t);
            double side = tangent.X * toPoint.Y - tangent.Y * toPoint.X > 0 ? distance : -distance;
            // The normal, tolerance and corner style are ignored, and exactly one curve is always
            // returned; RhinoCommon honours the corner style and can return several curves or
            // null.
            var shift = new List<Vector3d>();
            for (int i = 0; i < N; i++)
            {
                var d = Pts[i + 1] - Pts[i];
                shift.Add(new Vector3d(-d.Y, d.X, 0) * (side / Math.Sqrt(d.X * d.X + d.Y * d.Y)));
            }
            bool closed = IsClosed;
            var pts = new List<Point3d>();
            for (int k = 0; k <= N; k++)
            {
                int before = closed && k == 0 ? N - 1 : k - 1;
                int after = closed && k == N ? 0 : k;
                if (before < 0 || after == N)
                {
                    pts.Add(Pts[k] + (before < 0 ? shift[after] : shift[before]));
                }
                else if (Cross(Pts[k] + shift[before], TangentAt(before), Pts[k] + shift[after], TangentAt(after), out double a, out _))
                {
                    pts.Add(Pts[k] + shift[before] + TangentAt(before) * a);
                }
                else
                {
                    pts.Add(Pts[k] + shift[after]);
                }
            }
            return new Curve[] { new PolylineCurve(pts) };
        }

        // Extends the ends along their end segments to the nearest crossing with the given curves.
        public Curve ExtendByLine(CurveEnd side, IEnumerable<GeometryBase> geometry)
        {
            var curve = new PolylineCurve(Pts);
            // Only the curves among the geometry are used as boundaries, so any other geometry is
            // skipped; RhinoCommon also extends to surfaces and breps.
            var targets = geometry.OfType<Curve>().ToList();
            if (side != CurveEnd.End && !curve.ExtendEnd(0, 1, targets))
            {
                return null;
            }
            if (side != CurveEnd.Start && !curve.ExtendEnd(N, N - 1, targets))
            {
                return null;
            }
            return curve;
        }

        bool ExtendEnd(int end, int previous, List<Curve> targets)
        {
            var origin = Pts[end];
            var direction = Pts[end] - Pts[previous];
            double best = double.MaxValue;
            foreach (var target in targets)
            {
                for (int i = 0; i < target.N; i++)
                {
                    if (Cross(origin, direction, target.Pts[i], target.TangentAt(i), out double a, out double b) && a > -Eps && b > -Eps && b < 1 + Eps)
                    {
                        best = Math.Min(best, Math.Max(a, 0));
                    }
                }
            }
            if (best == double.MaxValue)
            {
                return false;
            }
            Pts[end] = origin + direction * best;
            return true;
        }

        public static Curve[] JoinCurves(IEnumerable<Curve> inputCurves)
        {
            return JoinCurves(inputCurves, 0.01);
        }

        // Chains the pieces end to end, reversing pieces as needed; a chain whose ends meet is closed.
        public static Curve[] JoinCurves(IEnumerable<Curve> inputCurves, double joinTolerance)
        {
            var rest = inputCurves.Select(c => c.Pts).ToList();
            var joined = new List<Curve>();
            while (rest.Count > 0)
            {
                var chain = new List<Point3d>(rest[0]);
                rest.RemoveAt(0);
                bool grown = true;
                while (grown && !(chain.Count > 3 && chain[0].DistanceTo(chain[chain.Count - 1]) <= joinTolerance))
                {
                    grown = false;
                    foreach (var p in rest)
                    {
                        var last = chain[chain.Count - 1];
                        if (last.DistanceTo(p[0]) <= joinTolerance)
                        {
                            chain.AddRange(p.Skip(1));
                        }
                        else if (last.DistanceTo(p[p.Count - 1]) <= joinTolerance)
                        {
                            chain.AddRange(p.Take(p.Count - 1).Reverse());
                        }
                        else if (chain[0].DistanceTo(p[p.Count - 1]) <= joinTolerance)
                        {
                            chain.InsertRange(0, p.Take(p.Count - 1));
                        }
                        else if (chain[0].DistanceTo(p[0]) <= joinTolerance)
                        {
                            chain.InsertRange(0, p.Skip(1).Reverse());
                        }
                        else
                        {
                            continue;
                        }
                        rest.Remove(p);
                        grown = true;
                        break;
                    }
                }
                if (chain.Count > 3 && chain[0].DistanceTo(chain[chain.Count - 1]) <= joinTolerance)
                {
                    chain[chain.Count - 1] = chain[0];
                }
                joined.Add(new PolylineCurve(chain));
            }
            return joined.ToArray();
        }

        // Outer outlines of the union; each region grows by the tolerance before the union and shrinks after,
        // so that edges which differ by less than the tolerance merge.
        public static Curve[] CreateBooleanUnion(IEnumerable<Curve> curves, double tolerance)
        {
            var list = curves.ToList();
            var parameters = new BufferParameters(8, EndCapStyle.Flat, JoinStyle.Mitre, 10);
            var grown = list.Select(c => Slab.RegionOf(c).Buffer(tolerance, parameters));
            var union = Slab.Factory.BuildGeometry(grown.ToList()).Union().Buffer(-tolerance, parameters);
            return Slab.Outlines(NetTopologySuite.Simplify.DouglasPeuckerSimplifier.Simplify(union, 1e-6), list[0].PointAtStart.Z, false);
        }

        public static Curve[] CreateBooleanIntersection(Curve curveA, Curve curveB, double tolerance)
        {
            // The tolerance is not used here, though RhinoCommon uses it when intersecting the two
            // curves.
            var region = Slab.Op(Slab.RegionOf(curveA), Slab.RegionOf(curveB), SpatialFunction.Intersection);
            return Slab.Outlines(region, curveA.PointAtStart.Z, false);
        }
    }

    public class PolylineCurve : Curve
    {
        public PolylineCurve(IEnumerable<Point3d> points) : base(points)
        {
        }
    }

    public class LineCurve : Curve
    {
        public LineCurve(Point3d from, Point3d to) : base(new[] { from, to })
        {
        }
    }

    public class NurbsCurve : Curve
    {
        internal NurbsCurve(IEnumerable<Point3d> points) : base(points)
        {
        }
    }
}
