/*
 * Clips breps, meshes and curves against closed boundary curves, and cuts footprint solids out of
 * ground solids. A boundary is first turned counterclockwise, dropped to a plane at Z -100 and
 * extruded 500 units into a capped cutter. The cutter's orientation is fixed before any Boolean or
 * trim. The direction and orientation helpers are extension methods that change their argument in
 * place, so callers' curves and breps are modified.
 */
using Rhino;
using Rhino.Geometry;
using System;
using System.Collections.Generic;
using System.Linq;
using UDTools.Models;

namespace UDTools.Helpers
{
    public static class GeometryHelpers
    {
        public static Brep BrepWithinCurve(Brep untrimmedBrep, Curve trimCurve)
        {


            // Reverses the caller's curve in place when it is clockwise, so the cutter built from
            // it always has a counterclockwise base.
            CoerceCurveDirection(trimCurve);
            var flipPlane = Plane.WorldXY;
            // With the plane at Z -100 and a 500 extrusion, the cutter spans Z -100 to 400.
            // Geometry between those heights lies inside it.
            flipPlane.OriginZ = -100;
            var projectedTrimCurve = Curve.ProjectToPlane(trimCurve, flipPlane);

            // While Height is deprecated in UDTools, this function still needs a stable height to extrude.
            var height = 500;
            var trimBrep = Extrusion.Create(projectedTrimCurve, height, true).ToBrep();
            CoerceBrepOrientation(trimBrep);
            var b = untrimmedBrep.Trim(trimBrep, 0.01);
            // Only the first trimmed piece is returned. An empty trim result gives null.
            var c = b.ElementAtOrDefault(0);
            return c;
        }

        public static IEnumerable<Brep> BrepWithinCurves(Brep untrimmedBrep, IEnumerable<Curve> trimCurves)
        {
            return new List<Brep> { untrimmedBrep };
        }


        public static void CoerceCurveDirection(this Curve curve)
        {
            // Only a clockwise result triggers a reverse. Counterclockwise, open or undefined
            // orientations are left as they are.
            if (curve.ClosedCurveOrientation() == CurveOrientation.Clockwise)
            {
                curve.Reverse();
            }
        }

        public static void CoerceBrepOrientation(this Brep b)
        {
            // Coplanar faces are merged and kinked faces split before the orientation check. An
            // inward-facing solid is then flipped so its normals point out.
            b.MergeCoplanarFaces(.01);
            b.Faces.SplitKinkyFaces();
            if (b.SolidOrientation == BrepSolidOrientation.Inward)
            {
                b.Flip();

            }
        }

        public static IEnumerable<Curve> CurveWithinCurve(Curve untrimmedCurve, Curve trimCurve)
        {

            // Returns the regions shared by both closed curves at 0.01 tolerance. Several separate
            // pieces can come back.
            var b = Curve.CreateBooleanIntersection(untrimmedCurve, trimCurve, 0.01);
            return b;
        }

        public static List<Brep> GroundDiffFromCurves(List<Curve> inputCurves, List<Brep> ground, string layer)
        {
            var projectHeight = 500;
            var tolerance = 0.01;

            var doc = RhinoDoc.ActiveDoc;

            var outerBreps = new List<Brep>();
            foreach (var b in inputCurves)
            {
                // First, make sure the curve is CCW if end user used non-CCW input curve.
                // Curve Trimming is very sensitive to Curve direction.
                CoerceCurveDirection(b);
                var outerBrep = Extrusion.Create(b, projectHeight, true).ToBrep();
                CoerceBrepOrientation(outerBrep);
                outerBreps.Add(outerBrep);
            }
            ground.ForEach((g) => CoerceBrepOrientation(g));
            // The intersections of footprints and ground become the pieces added to the document.
            // If the Boolean returns null, nothing is added.
            var groundDiff = Brep.CreateBooleanIntersection(outerBreps, ground, tolerance)?.ToList() ?? new List<Brep>();

            // The difference becomes the returned ground. If that Boolean returns null, the input
            // ground list is returned unchanged.
            ground = Brep.CreateBooleanDifference(ground, outerBreps, tolerance)?.ToList() ?? ground;

            var genAttributes = new Rhino.DocObjects.ObjectAttributes();

            // The target layer is looked up by its full path: MODEL::BASE::3D:: followed by the
            // given name.
            var matchedLayer = LayerManager.GetModelLayer("MODEL::BASE::3D::" + layer);
            genAttributes.LayerIndex = matchedLayer.Index;

            foreach (var b in groundDiff)
            {
                doc.Objects.Add(b, genAttributes);
            }

            return ground;
        }

        public static void MatchCurveDirection(this Curve input, Curve guide)
        {
            // Reverses the input in place only when it does not already run the same way as the
            // guide.
            if (!Curve.DoDirectionsMatch(input, guide))
            {
                input.Reverse();
            }
        }

        /// <summary>
        /// Builds the same cutter as BrepWithinCurve, meshes it with minimal parameters and
        /// intersects it with the mesh. It returns the first piece, or null when there is none.
        /// </summary>
        public static Mesh MeshWithinCurve(Mesh untrimmedMesh, Curve trimCurve)
        {
            CoerceCurveDirection(trimCurve);
            // NOTE: This height doesn't do anything now that this is turned into a Mesh, however
            //       is sufficiently tall.
            var flipPlane = Plane.WorldXY;
            flipPlane.OriginZ = -100;
            var projectedTrimCurve = Curve.ProjectToPlane(trimCurve, flipPlane);

            var height = 500;
            var trimBrep = Extrusion.Create(projectedTrimCurve, height, true).ToBrep();
            CoerceBrepOrientation(trimBrep);
            var trimMesh = Rhino.Geometry.Mesh.CreateFromBrep(trimBrep, MeshingParameters.Minimal);

            var intersect = Mesh.CreateBooleanIntersection(new List<Mesh> { untrimmedMesh }, trimMesh);
            return intersect.ElementAtOrDefault(0);
        }

        // Bake on plane
        public static void SetBrepOnWorldXYPlane(Brep b)
        {
            var bounds = b.GetBoundingBox(true);
            // Shifts the brep by minus its lowest bounding-box Z, so it rests on Z 0. For example,
            // a min Z of 12 gives a translation of -12, and a min Z of -3 gives +3.
            var translation = new Vector3d(0, 0, -bounds.Min.Z);
            b.Translate(translation);
        }

    }
}
