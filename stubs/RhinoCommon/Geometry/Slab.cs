// Stand-in for RhinoCommon: a solid is a stack of slabs, each a plan region (NetTopologySuite) between two heights
using System.Collections.Generic;
using System.Linq;
using NetTopologySuite.Algorithm;
using NetTopologySuite.Geometries;
using NetTopologySuite.Operation.Overlay;
using NetTopologySuite.Operation.OverlayNG;
using NtsGeometry = NetTopologySuite.Geometries.Geometry;

namespace Rhino.Geometry
{
    internal class Slab
    {
        internal static readonly GeometryFactory Factory = new GeometryFactory();
        internal double Bottom;
        internal double Top;
        internal NtsGeometry Region;

        internal Slab(double bottom, double top, NtsGeometry region)
        {
            Bottom = bottom;
            Top = top;
            Region = region;
        }

        /// <summary>
        /// Only X and Y are kept, so a tilted planar curve gives its plan outline, where
        /// RhinoCommon works in the curve's own plane.
        /// </summary>
        internal static NtsGeometry RegionOf(Curve curve)
        {
            if (!curve.IsClosed)
            {
                return Factory.CreatePolygon();
            }
            var ring = curve.Pts.Take(curve.N).Append(curve.Pts[0]);
            return Factory.CreatePolygon(ring.Select(p => new Coordinate(p.X, p.Y)).ToArray());
        }

        internal static List<Slab> Prism(Curve curve, double height)
        {
            double z = curve.PointAtStart.Z;
            var region = RegionOf(curve);
            var slabs = new List<Slab>();
            if (!region.IsEmpty)
            {
                slabs.Add(new Slab(System.Math.Min(z, z + height), System.Math.Max(z, z + height), region));
            }
            return slabs;
        }

        // The overlay, without sliver polygons left by floating error.
        internal static NtsGeometry Op(NtsGeometry a, NtsGeometry b, SpatialFunction function)
        {
            // Polygons under 1e-4 square units are dropped whatever tolerance the caller passed,
            // which RhinoCommon's Boolean methods use instead.
            var polygons = Polygons(OverlayNGRobust.Overlay(a, b, function)).Where(p => p.Area > 1e-4).ToList<NtsGeometry>();
            return polygons.Count == 0 ? Factory.CreatePolygon() : Factory.BuildGeometry(polygons);
        }

        internal static IEnumerable<Polygon> Polygons(NtsGeometry g)
        {
            return Enumerable.Range(0, g.NumGeometries).Select(g.GetGeometryN).OfType<Polygon>().Where(p => !p.IsEmpty);
        }

        // The region of the slabs spanning height z.
        internal static NtsGeometry At(List<Slab> slabs, double z)
        {
            var regions = slabs.Where(s => s.Bottom <= z && z <= s.Top).Select(s => s.Region).ToList();
            return regions.Count == 0 ? Factory.CreatePolygon() : Factory.BuildGeometry(regions).Union();
        }

        // Splits both stacks at every height either has, combines the regions of each height interval
        // and merges adjacent slabs with equal regions.
        internal static List<Slab> Combine(List<Slab> a, List<Slab> b, SpatialFunction function)
        {
            var heights = a.Concat(b).SelectMany(s => new[] { s.Bottom, s.Top }).Distinct().OrderBy(h => h).ToList();
            var result = new List<Slab>();
            for (int i = 0; i + 1 < heights.Count; i++)
            {
                double mid = (heights[i] + heights[i + 1]) / 2;
                var region = Op(At(a, mid), At(b, mid), function);
                if (region.IsEmpty)
                {
                    continue;
                }
                var last = result.LastOrDefault();
                if (last != null && last.Top == heights[i] && Op(last.Region, region, SpatialFunction.SymDifference).IsEmpty)
                {
                    last.Top = heights[i + 1];
                }
                else
                {
                    result.Add(new Slab(heights[i], heights[i + 1], region));
                }
            }
            return result;
        }

        internal static Curve[] Outlines(NtsGeometry region, double z, bool holes)
        {
            var curves = new List<Curve>();
            foreach (var p in Polygons(region))
            {
                curves.Add(Ring(p.Shell, z, true));
                if (holes)
                {
                    curves.AddRange(p.Holes.Select(h => Ring(h, z, false)));
                }
            }
            return curves.ToArray();
        }

        internal static PolylineCurve Ring(LineString ring, double z, bool counterClockwise)
        {
            var curve = new PolylineCurve(ring.Coordinates.Select(c => new Point3d(c.X, c.Y, z)));
            if (Orientation.IsCCW(ring.Coordinates) != counterClockwise)
            {
                curve.Reverse();
            }
            return curve;
        }
    }
}
