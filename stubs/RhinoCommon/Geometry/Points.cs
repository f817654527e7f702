// Stand-in for RhinoCommon: points, vectors, the horizontal plane, lines and bounding boxes
using System;
using System.Collections.Generic;
using System.Linq;

namespace Rhino.Geometry
{
    public struct Point3d
    {
        public Point3d(double x, double y, double z)
        {
            X = x;
            Y = y;
            Z = z;
        }

        public double X { get; set; }
        public double Y { get; set; }
        public double Z { get; set; }

        public double DistanceTo(Point3d other)
        {
            return (this - other).Length;
        }

        public static Point3d operator +(Point3d p, Vector3d v)
        {
            return new Point3d(p.X + v.X, p.Y + v.Y, p.Z + v.Z);
        }

        public static Vector3d operator -(Point3d a, Point3d b)
        {
            return new Vector3d(a.X - b.X, a.Y - b.Y, a.Z - b.Z);
        }
    }

    public struct Point2d
    {
        public Point2d(double x, double y)
        {
            X = x;
            Y = y;
        }

        public double X { get; set; }
        public double Y { get; set; }
    }

    public struct Vector3d
    {
        public Vector3d(double x, double y, double z)
        {
            X = x;
            Y = y;
            Z = z;
        }

        public double X { get; set; }
        public double Y { get; set; }
        public double Z { get; set; }

        /// <summary>
        /// Internal here, unlike RhinoCommon, where Length is a public property of Vector3d.
        /// </summary>
        internal double Length => Math.Sqrt(this * this);

        public static Vector3d operator *(Vector3d v, double f)
        {
            return new Vector3d(v.X * f, v.Y * f, v.Z * f);
        }

        public static double operator *(Vector3d a, Vector3d b)
        {
            return a.X * b.X + a.Y * b.Y + a.Z * b.Z;
        }

        public static double VectorAngle(Vector3d a, Vector3d b)
        {
            return Math.Acos(Math.Max(-1, Math.Min(1, a * b / (a.Length * b.Length))));
        }
    }

    // Only horizontal planes occur: a plane is its height.
    public struct Plane
    {
        public static Plane WorldXY => new Plane();

        public double OriginZ { get; set; }
    }

    public struct Line
    {
        public Line(Point3d from, Point3d to)
        {
            From = from;
            To = to;
        }

        /// <summary>
        /// From and To are read-only here, unlike RhinoCommon, whose Line lets both be set.
        /// </summary>
        public Point3d From { get; }
        public Point3d To { get; }
        public Vector3d Direction => To - From;

        public Point3d ClosestPoint(Point3d testPoint, bool limitToFiniteSegment)
        {
            var d = Direction;
            double t = d * d == 0 ? 0 : (testPoint - From) * d / (d * d);
            if (limitToFiniteSegment)
            {
                t = Math.Max(0, Math.Min(1, t));
            }
            return From + d * t;
        }

        public NurbsCurve ToNurbsCurve()
        {
            return new NurbsCurve(new[] { From, To });
        }
    }

    public struct BoundingBox
    {
        public BoundingBox(IEnumerable<Point3d> points)
        {
            var p = points.ToList();
            Min = new Point3d(p.Min(q => q.X), p.Min(q => q.Y), p.Min(q => q.Z));
            Max = new Point3d(p.Max(q => q.X), p.Max(q => q.Y), p.Max(q => q.Z));
        }

        /// <summary>
        /// Min and Max are read-only here, while RhinoCommon's BoundingBox lets both be set.
        /// </summary>
        public Point3d Min { get; }
        public Point3d Max { get; }
        public Point3d Center => new Point3d((Min.X + Max.X) / 2, (Min.Y + Max.Y) / 2, (Min.Z + Max.Z) / 2);
    }

    public class Polyline : List<Point3d>
    {
        public Polyline()
        {
        }

        public Polyline(IEnumerable<Point3d> collection) : base(collection)
        {
        }

        public Line SegmentAt(int index)
        {
            return new Line(this[index], this[index + 1]);
        }

        public Line[] GetSegments()
        {
            return Enumerable.Range(0, Count - 1).Select(SegmentAt).ToArray();
        }

        public PolylineCurve ToPolylineCurve()
        {
            return new PolylineCurve(this);
        }

        public NurbsCurve ToNurbsCurve()
        {
            return new NurbsCurve(this);
        }
    }
}
