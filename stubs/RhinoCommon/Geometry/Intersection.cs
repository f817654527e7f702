// Stand-in for RhinoCommon: curve-curve crossings in plan and horizontal sections of solids
using System;
using System.Collections.Generic;
using System.Linq;

namespace Rhino.Geometry.Intersect
{
    public class IntersectionEvent
    {
        /// <summary>
        /// Internal here, so code outside the stub cannot read it, unlike RhinoCommon, where
        /// ParameterA is public.
        /// </summary>
        internal double ParameterA { get; set; }
        public double ParameterB { get; internal set; }
    }

    public class CurveIntersections : List<IntersectionEvent>
    {
    }

    public static class Intersection
    {
        // Crossings of the segments in plan, one event per point, sorted along curveA.
        public static CurveIntersections CurveCurve(Curve curveA, Curve curveB, double tolerance, double overlapTolerance)
        {
            // overlapTolerance is never used and no overlap events are made here, unlike
            // RhinoCommon, which reports overlaps as events of their own.
            var events = new CurveIntersections();
            for (int i = 0; i < curveA.N; i++)
            {
                for (int j = 0; j < curveB.N; j++)
                {
                    var da = curveA.TangentAt(i);
                    var db = curveB.TangentAt(j);
                    if (!Curve.Cross(curveA.Pts[i], da, curveB.Pts[j], db, out double a, out double b))
                    {
                        continue;
                    }
                    double ea = tolerance / da.Length, eb = tolerance / db.Length;
                    if (a < -ea || a > 1 + ea || b < -eb || b > 1 + eb)
                    {
                        continue;
                    }
                    double ta = i + Math.Max(0, Math.Min(1, a));
                    if (!events.Any(e => curveA.PointAt(e.ParameterA).DistanceTo(curveA.PointAt(ta)) <= tolerance))
                    {
                        events.Add(new IntersectionEvent { ParameterA = ta, ParameterB = j + Math.Max(0, Math.Min(1, b)) });
                    }
                }
            }
            events.Sort((x, y) => x.ParameterA.CompareTo(y.ParameterA));
            return events;
        }

        // The outlines (outer rings and holes) of the slab spanning the plane's height.
        public static bool BrepPlane(Brep brep, Plane plane, double tolerance, out Curve[] intersectionCurves, out Point3d[] intersectionPoints)
        {
            intersectionCurves = Slab.Outlines(Slab.At(brep.Slabs, plane.OriginZ), plane.OriginZ, true);
            intersectionPoints = new Point3d[0];
            return intersectionCurves.Length > 0;
        }
    }
}
