// Stand-in for RhinoCommon: the geometry of an object in the stand-in's .3dm file (JSON)
using System;
using System.Linq;
using NetTopologySuite.Geometries;
using Newtonsoft.Json.Linq;

namespace Rhino.Geometry
{
    // A curve is {"curve":[[x,y,z],...]}; a solid is {"slabs":[{"bottom":z0,"top":z1,"rings":[[[x,y],...],...]}]},
    // each slab one polygon: its outer ring counter-clockwise, then its holes, every ring closed.
    internal static class GeometryJson
    {
        internal static JObject Write(GeometryBase g)
        {
            if (g is Curve curve)
            {
                return new JObject { ["curve"] = new JArray(curve.Pts.Select(p => new JArray(p.X, p.Y, p.Z))) };
            }
            // A Mesh throws here, while a .3dm written by Rhino also stores meshes.
            var brep = Brep.TryConvertBrep(g) ?? throw new NotSupportedException("No .3dm form for " + g.ObjectType);
            var slabs = new JArray();
            foreach (var s in brep.Slabs)
            {
                foreach (var p in Slab.Polygons(s.Region))
                {
                    var rings = Slab.Outlines(p, 0, true).Select(c => new JArray(c.Pts.Select(q => new JArray(q.X, q.Y))));
                    slabs.Add(new JObject { ["bottom"] = s.Bottom, ["top"] = s.Top, ["rings"] = new JArray(rings) });
                }
            }
            return new JObject { ["slabs"] = slabs };
        }

        internal static GeometryBase Read(JObject o)
        {
            if (o["curve"] is JArray points)
            {
                return new PolylineCurve(points.Select(p => new Point3d((double)p[0], (double)p[1], (double)p[2])));
            }
            var slabs = o["slabs"].Select(s =>
            {
                var rings = s["rings"].Select(r => Slab.Factory.CreateLinearRing(r.Select(p => new Coordinate((double)p[0], (double)p[1])).ToArray())).ToList();
                return new Slab((double)s["bottom"], (double)s["top"], Slab.Factory.CreatePolygon(rings[0], rings.Skip(1).ToArray()));
            });
            return new Brep { Slabs = slabs.ToList() };
        }
    }
}
