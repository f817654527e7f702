// Stand-in for RhinoCommon: solids (Brep, Extrusion, Surface) as stacks of slabs, their faces, area and meshes
using System.Collections.Generic;
using System.Linq;
using NetTopologySuite.Geometries.Utilities;
using NetTopologySuite.Operation.Overlay;
using Rhino.DocObjects;
using Rhino.Geometry.Collections;

namespace Rhino.Geometry
{
    public class Brep : GeometryBase
    {
        internal List<Slab> Slabs = new List<Slab>();
        internal bool Open;

        public override ObjectType ObjectType => ObjectType.Brep;
        public override bool HasBrepForm => true;
        public bool IsSolid => !Open && Slabs.Count > 0;
        public BrepSolidOrientation SolidOrientation => IsSolid ? BrepSolidOrientation.Outward : BrepSolidOrientation.None;

        // Per slab and polygon: a top face, a bottom face (not on an open side surface) and a side face per edge.
        public BrepFaceList Faces
        {
            get
            {
                var faces = new BrepFaceList();
                foreach (var s in Slabs)
                {
                    foreach (var p in Slab.Polygons(s.Region))
                    {
                        if (!Open)
                        {
                            faces.Add(new BrepFace(new Vector3d(0, 0, 1), Slab.Ring(p.Shell, s.Top, true)));
                            faces.Add(new BrepFace(new Vector3d(0, 0, -1), Slab.Ring(p.Shell, s.Bottom, true)));
                        }
                        foreach (var ring in p.Holes.Select(h => Slab.Ring(h, 0, false)).Prepend(Slab.Ring(p.Shell, 0, true)))
                        {
                            for (int i = 0; i < ring.N; i++)
                            {
                                var d = ring.Pts[i + 1] - ring.Pts[i];
                                var a = ring.Pts[i];
                                var b = ring.Pts[i + 1];
                                var side = new[] { new Point3d(a.X, a.Y, s.Bottom), new Point3d(b.X, b.Y, s.Bottom), new Point3d(b.X, b.Y, s.Top), new Point3d(a.X, a.Y, s.Top), new Point3d(a.X, a.Y, s.Bottom) };
                                faces.Add(new BrepFace(new Vector3d(d.Y, -d.X, 0) * (1 / d.Length), new PolylineCurve(side)));
                            }
                        }
                    }
                }
                return faces;
            }
        }

        internal override IEnumerable<Point3d> BoxPoints()
        {
            return Slabs.SelectMany(s => s.Region.Coordinates.SelectMany(c => new[] { new Point3d(c.X, c.Y, s.Bottom), new Point3d(c.X, c.Y, s.Top) }));
        }

        /// <summary>
        /// Ignores tolerance and returns a closed Brep that shares this Brep's Slabs list, whatever
        /// its holes; RhinoCommon adds planar cap faces and returns null when it cannot cap.
        /// </summary>
        public Brep CapPlanarHoles(double tolerance)
        {
            return new Brep { Slabs = Slabs };
        }

        /// <summary>
        /// Always returns true and ignores tolerance; RhinoCommon returns false when no faces were
        /// merged.
        /// </summary>
        public bool MergeCoplanarFaces(double tolerance)
        {
            Slabs = Slab.Combine(Slabs, new List<Slab>(), SpatialFunction.Union);
            return true;
        }

        // Slabs always face outward: there is nothing to flip.
        public void Flip()
        {
        }

        public bool Translate(Vector3d translationVector)
        {
            var move = AffineTransformation.TranslationInstance(translationVector.X, translationVector.Y);
            Slabs = Slabs.Select(s => new Slab(s.Bottom + translationVector.Z, s.Top + translationVector.Z, move.Transform(s.Region))).ToList();
            return true;
        }

        /// <summary>
        /// Always gives no pieces, where RhinoCommon returns the parts of this Brep that the cutter
        /// keeps.
        /// </summary>
        public Brep[] Trim(Brep cutter, double intersectionTolerance)
        {
            return new Brep[0];
        }

        static Brep[] Boolean(List<Slab> a, List<Slab> b, SpatialFunction function)
        {
            var slabs = Slab.Combine(a, b, function);
            return slabs.Count == 0 ? new Brep[0] : new[] { new Brep { Slabs = slabs } };
        }

        static List<Slab> All(IEnumerable<Brep> breps)
        {
            return breps.SelectMany(b => b.Slabs).ToList();
        }

        /// <summary>
        /// tolerance and manifoldOnly are ignored here, unlike RhinoCommon, which uses both.
        /// </summary>
        public static Brep[] CreateBooleanUnion(IEnumerable<Brep> breps, double tolerance, bool manifoldOnly)
        {
            return Boolean(All(breps), new List<Slab>(), SpatialFunction.Union);
        }

        public static Brep[] CreateBooleanDifference(Brep firstBrep, Brep secondBrep, double tolerance, bool manifoldOnly)
        {
            return Boolean(firstBrep.Slabs, secondBrep.Slabs, SpatialFunction.Difference);
        }

        public static Brep[] CreateBooleanDifference(IEnumerable<Brep> firstSet, IEnumerable<Brep> secondSet, double tolerance)
        {
            return Boolean(All(firstSet), All(secondSet), SpatialFunction.Difference);
        }

        public static Brep[] CreateBooleanIntersection(Brep firstBrep, Brep secondBrep, double tolerance, bool manifoldOnly)
        {
            return Boolean(firstBrep.Slabs, secondBrep.Slabs, SpatialFunction.Intersection);
        }

        public static Brep[] CreateBooleanIntersection(IEnumerable<Brep> firstSet, IEnumerable<Brep> secondSet, double tolerance)
        {
            return Boolean(All(firstSet), All(secondSet), SpatialFunction.Intersection);
        }

        /// <summary>
        /// Always gives no Breps, where RhinoCommon builds planar faces from the closed input
        /// loops.
        /// </summary>
        public static Brep[] CreatePlanarBreps(IEnumerable<Curve> inputLoops, double tolerance)
        {
            return new Brep[0];
        }

        /// <summary>
        /// Returns the input as it is, unjoined, where RhinoCommon joins Breps along shared naked
        /// edges.
        /// </summary>
        public static Brep[] JoinBreps(IEnumerable<Brep> brepsToJoin, double tolerance)
        {
            return brepsToJoin.ToArray();
        }

        public static Brep TryConvertBrep(GeometryBase geometry)
        {
            return geometry as Brep ?? (geometry as Surface)?.ToBrep();
        }
    }

    public class BrepFace
    {
        readonly Vector3d normal;

        internal BrepFace(Vector3d normal, Curve loop)
        {
            this.normal = normal;
            OuterLoop = new BrepLoop(loop);
        }

        public BrepLoop OuterLoop { get; }

        public Vector3d NormalAt(double u, double v)
        {
            return normal;
        }
    }

    public class BrepLoop
    {
        readonly Curve curve;

        internal BrepLoop(Curve curve)
        {
            this.curve = curve;
        }

        public Curve To3dCurve()
        {
            return curve.DuplicateCurve();
        }
    }

    // A vertical extrusion of a closed curve; Surface.CreateExtrusion gives its open side surface.
    public class Surface : GeometryBase
    {
        internal List<Slab> Slabs = new List<Slab>();
        internal bool Capped;

        public override ObjectType ObjectType => ObjectType.Surface;
        public override bool HasBrepForm => true;

        internal override IEnumerable<Point3d> BoxPoints()
        {
            return ToBrep().BoxPoints();
        }

        /// <summary>
        /// Only the Z of direction is used, so the result is always a vertical prism; RhinoCommon
        /// extrudes along the whole vector.
        /// </summary>
        public static Surface CreateExtrusion(Curve profileCurve, Vector3d direction)
        {
            return new Surface { Slabs = Slab.Prism(profileCurve, direction.Z) };
        }

        public Brep ToBrep()
        {
            return new Brep { Slabs = Slabs, Open = !Capped };
        }
    }

    public class Extrusion : Surface
    {
        public override ObjectType ObjectType => ObjectType.Extrusion;

        /// <summary>
        /// Always extrudes along world Z; RhinoCommon extrudes along the normal of the curve's
        /// plane.
        /// </summary>
        public static Extrusion Create(Curve planarCurve, double height, bool cap)
        {
            return new Extrusion { Slabs = Slab.Prism(planarCurve, height), Capped = cap };
        }
    }

    public class AreaMassProperties
    {
        public double Area { get; private set; }
        public Point3d Centroid { get; private set; }

        public static AreaMassProperties Compute(Curve closedPlanarCurve)
        {
            if (!closedPlanarCurve.IsClosed)
            {
                return null;
            }
            var region = Slab.RegionOf(closedPlanarCurve);
            var c = region.Centroid;
            return new AreaMassProperties { Area = region.Area, Centroid = new Point3d(c.X, c.Y, closedPlanarCurve.PointAtStart.Z) };
        }
    }

    // Meshes are reached by no command: they stay empty.
    public class Mesh : GeometryBase
    {
        public override ObjectType ObjectType => ObjectType.Mesh;

        internal override IEnumerable<Point3d> BoxPoints()
        {
            return new Point3d[0];
        }

        public static Mesh[] CreateFromBrep(Brep brep, MeshingParameters meshingParameters)
        {
            return new Mesh[0];
        }

        public static Mesh[] CreateBooleanIntersection(IEnumerable<Mesh> firstSet, IEnumerable<Mesh> secondSet)
        {
            return new Mesh[0];
        }
    }

    public class MeshingParameters
    {
        public static MeshingParameters Minimal => new MeshingParameters();
    }
}

namespace Rhino.Geometry.Collections
{
    public class BrepFaceList : List<BrepFace>
    {
        // Faces of slabs are planar: none is kinky.
        public bool SplitKinkyFaces()
        {
            return true;
        }
    }
}
