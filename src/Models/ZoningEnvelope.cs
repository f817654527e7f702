/*
 * Builds a zoning envelope solid for one site scenario and places it in the Rhino document. Build
 * looks up the scenario's rules, and GetQualityHousingEnvelope extrudes the lot boundary to full
 * height. The volume then goes through three stages in a fixed order: a slab-depth crop with a low
 * full-lot volume merged back, a front setback cut above the base height, and a rear yard cut.
 * Each stage builds prism cutters with CutterFrom2dOffset and applies them with the Crop, Merge or
 * Cut booleans, which hand back their input unchanged when a boolean fails.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Rhino;
using Rhino.Collections;
using Rhino.Geometry;
using Rhino.DocObjects;
using Rhino.Geometry.Collections;
using Rhino.Geometry.Intersect;
using Rhino.Input;
using Rhino.Input.Custom;

using UDTools.Helpers;

/// <summary>
/// Instance of zoning Envelopes
/// </summary>

namespace UDTools.Models {
    public class ZoningEnvelope {
        public Brep Geom;
        public Scenario Scenario;
        public bool IsRWC { get; set; }

        // Constants
        public static string SkyExposurePlaneType = "Basic";
        public static string RearYardTypeThruLot = "FrontYard";
        public static int FloorDepth = 65;
        public static int AbsoluteHeightMax = 2000; // ft
        public static double GFAMultiplierComMan = 1.15;
        public static double GFAMultiplierRes = 1.10;
        public static double GFAMultiplierGround = 1.15;

        // Cutting tolerances
        public static double CutterTolerance = 0.1; // ft, used to adjust for an edge edge cutterset cases
        /// <summary>
        /// Largest gap that MakeClosed may bridge when closing a cutter outline.
        /// </summary>
        public static double CloseCurveTolerance = 1.0; // ft

        /// <summary>
        /// Computes the geometry at once, so the site must already hold rules for this scenario.
        /// </summary>
        public ZoningEnvelope(Site site, Scenario scenario){
            Geom = Build(site, scenario);
            Scenario = scenario;
        }

        public ZoningEnvelope (Brep geom, Scenario scenario) {
            Geom = geom;
            Scenario = scenario;
        }

        public static Brep Build (Site site, Scenario scenario) {
            ZoningRules rules = site.Scenarios[scenario];
            return GetQualityHousingEnvelope(site.ZoningLot, rules);
        }

        /// <summary>
        /// Places the envelope on a per-scenario layer: for a scenario ID of 3 the path is
        /// MODEL::SCN_3::envelope. Layer colors and materials are refreshed after every add.
        /// </summary>
        public void AddToModel (RhinoDoc doc) {
            string key = $"SCN_{Scenario.ID}";
            Layer layer = LayerManager.GetModelLayer($"MODEL::{key}::envelope");
            ObjectAttributes attr = new ObjectAttributes {
                LayerIndex = layer.Index
            };
            doc.Objects.Add(Geom, attr);
            LayerManager.UpdateLayerColors();
            LayerManager.UpdateLayerMaterials();
        }

        // Zoning algorithms
        // 1. Generate Quality Housing Options
        private static Brep GetQualityHousingEnvelope(ZoningLot zoningLot, ZoningRules zone) {
            Brep volFullHt = new Brep();

            // Fictional lots keep the lot lines built from indices in their constructor, because
            // EvaluateLotLines clears all lot lines and rebuilds them from tax lots.
            if (!zoningLot.IsFictional){
                zoningLot.EvaluateLotLines();
            }
            // start with a full height volume, add features successively
            volFullHt = GetFullHeightVolume(zoningLot, zone);

            // The nested calls run from the inside out: CropSlabDepth first, then
            // CutFrontSetbacks, then CutRearYard, each taking the previous result.
            return CutRearYard (
                CutFrontSetbacks (
                    CropSlabDepth(volFullHt, zoningLot),
                    zoningLot, 
                    zone
                ), zoningLot
            );
        }

        // 2. CreateEnvelope ModelGeoms
        private static Brep GetFullHeightVolume(ZoningLot zoningLot, ZoningRules zone) {
            Brep volume = new Brep();
            // A BldgHeightMax of zero or less means the rules set no limit, so the extrusion uses
            // AbsoluteHeightMax, 2000 ft.
            float maxBldgHt = (zone.BldgHeightMax > 0) ? zone.BldgHeightMax : AbsoluteHeightMax; // ft
            Vector3d v1 = new Vector3d(0, 0, maxBldgHt);
            // bounds = polyline of 2d shape of entire zoning lot
            Polyline bounds = zoningLot.Boundary2D;

            // Get envelope from curve linear offset
            volume = Surface.CreateExtrusion(bounds.ToNurbsCurve(), v1).ToBrep().CapPlanarHoles(0.01);

            return volume;
        }
        

        // 3. Reshape Envelope
        private static Brep GetExemptHeightVolume(ZoningLot zoningLot) {
            // This 23 ft volume covers the whole lot footprint; CropSlabDepth unions it back so
            // the lowest levels keep the full lot after the slab-depth crop.
            double floorDepth = 23;
            Brep cutter = new Brep();

            Vector3d v1 = new Vector3d(0, 0, floorDepth);
            cutter = Surface.CreateExtrusion(zoningLot.Boundary2D.ToNurbsCurve(), v1).ToBrep().CapPlanarHoles(0.01);

            return cutter;
        }

        // FRONT YARDS, i.e. SLAB DEPTH
        private static Brep CropSlabDepth(Brep envelope, ZoningLot zoningLot) {
            Brep result = envelope;
            // Each joined front line yields a 60 ft deep cutter running the full
            // AbsoluteHeightMax, and the running result is intersected with each cutter in turn.
            double slabDepth = 60;

            List<Curve> lines = zoningLot.FrontLotLines.Edges2DJoined;
            // With no front lines the full-height volume passes through untouched, and the low
            // volume is not merged.
            if (lines.Count > 0) {
                lines.ForEach(l => {
                    // Create cutter
                    Brep cutter = CutterFrom2dOffset(l, zoningLot, slabDepth, 0, AbsoluteHeightMax);
                    result = Crop(result, cutter);
                });

                Brep centerCarve = GetExemptHeightVolume(zoningLot);
                result = Merge(result, centerCarve);
            }

            return result;
        }

        private static Brep CutFrontSetbacks(Brep envelope, ZoningLot zoningLot, ZoningRules zone) {
            Brep result = envelope;
            // For a BaseHeightMax of 85, each cutter is the 15 ft strip along a front line from 85
            // ft upward, and that strip is removed from the envelope. A BaseHeightMax of zero or
            // less skips the cut entirely.
            double setback = 15d;
            float baseHt = zone.BaseHeightMax;

            List<Curve> lines = zoningLot.FrontLotLines.Edges2DJoined;
            if (zone.BaseHeightMax > 0) {
                lines.ForEach(l => {
                    // Create cutter
                    Brep cutter = CutterFrom2dOffset(l, zoningLot, setback, baseHt, AbsoluteHeightMax);
                    result = Cut(result, cutter);
                });

            }

            return result;
        }

        private static Brep CutRearYard(Brep envelope, ZoningLot zoningLot) {
            Brep result = envelope;
            // Rear cutters are 30 ft deep and start at 23 ft, the same height as the exempt volume
            // merged earlier. The envelope below 23 ft therefore keeps the rear of the lot.
            double rearYardDepth = 30;
            double rearYardStartHeight = 23;

            List<Curve> lines = zoningLot.RearLotLines.Edges2DJoined;
            if (lines.Count > 0) {
                List<Brep> cutters = new List<Brep>();
                lines.ForEach(l => {
                    // Zero-length lines, and cutters that are not closed solids, are dropped
                    // before any boolean runs, so a bad rear line leaves the envelope as it was.
                    if (l.GetLength() > 0) {
                        Brep cutter = CutterFrom2dOffset(l, zoningLot, rearYardDepth, rearYardStartHeight, AbsoluteHeightMax);
                        if (CheckCutterValidity(cutter)) {
                            cutters.Add(cutter);
                        }

                    }


                });
                if (cutters.Count > 0) {
                    cutters.ForEach(c => {
                        result = Cut(result, c);
                    });
                }
            }

            return result;
        }

        /// <summary>
        /// Builds a prism from a lot line. The edge is offset by offsetDepth toward the side
        /// holding the lot centroid and stretched to the lot boundary. The outline is then closed
        /// with the boundary pieces between the edge and its offset, lifted to startHeight and
        /// extruded by endHeight.
        /// </summary>
        private static Brep CutterFrom2dOffset(Curve l, ZoningLot zoningLot, double offsetDepth, double startHeight, double endHeight) {

            //Offset direction needs to always be outwards for a cutter / envelope offset
            //Generated cutter will propagate to required extends and cut envelope edges square

            Brep cutter = new Brep();

            var origEdge = l.ToNurbsCurve().DuplicateCurve();
            origEdge.MatchCurveDirection(zoningLot.Boundary2D.ToNurbsCurve());

            Curve offsetEdge = origEdge;
            Vector3d norm = new Vector3d(0, 0, 1);

            //Regular offset: Do not extend right away, trim after extension
            var offsets = origEdge.Offset(zoningLot.Centroid, norm, offsetDepth, CutterTolerance, CurveOffsetCornerStyle.None);
            // A failed offset returns an empty Brep, which CheckCutterValidity rejects as not
            // solid.
            if (offsets == null) {
                return cutter; 
            }

            // When the plain offset splits into several pieces, it is redone with sharp corners
            // and only the first piece is kept; a single piece is passed through JoinCurves.
            if (offsets.ToList().Count > 1) {
                offsets = origEdge.Offset(zoningLot.Centroid, norm, offsetDepth, CutterTolerance, CurveOffsetCornerStyle.Sharp);
                offsetEdge = offsets[0];
            } else {
                var offsetEdges = Curve.JoinCurves(offsets);
                offsetEdge = offsetEdges[0]; // need to join just in case the offset is made of line+arc(s)
            }

            List<Curve> space = new List<Curve>();
            space.Add(zoningLot.Boundary2D.ToNurbsCurve());

            //Extend upto closest existing edge
            Curve extLineMax = offsetEdge.ExtendByLine(CurveEnd.Both, space);

            //defaults for not reassigning offset if there is a parallel bounds line
            Curve adjCrvStart = new LineCurve(origEdge.PointAtStart, offsetEdge.PointAtStart);
            Curve adjCrvEnd = new LineCurve(origEdge.PointAtEnd, offsetEdge.PointAtEnd);

            // When the offset reaches the boundary, each side piece becomes the boundary stretch
            // between an offset end and the matching original end, found by closest-point
            // parameters. The extended offset is then trimmed between its first and last crossings
            // of the boundary.
            if (extLineMax != null) {
                //sort out ends with boundary trim portions
                offsetEdge = extLineMax;

                double[] t = new double [4];
                var crvBounds = zoningLot.Boundary2D.ToNurbsCurve();
                crvBounds.ClosestPoint(offsetEdge.PointAtStart, out t[0]);
                crvBounds.ClosestPoint(origEdge.PointAtStart, out t[1]);
                crvBounds.ClosestPoint(origEdge.PointAtEnd, out t[2]);
                crvBounds.ClosestPoint(offsetEdge.PointAtEnd, out t[3]);

                adjCrvStart = crvBounds.Trim(t[0], t[1]);
                adjCrvEnd = crvBounds.Trim(t[2], t[3]);

                double[] adjT = new double[2];
                CurveIntersections adjEvents = Intersection.CurveCurve(crvBounds, offsetEdge, CutterTolerance, CutterTolerance);
                adjT[0] = adjEvents.First().ParameterB;
                adjT[1] = adjEvents.Last().ParameterB;

                Curve modOffsetCrv = offsetEdge.Trim(adjT[0], adjT[1]);
                if (modOffsetCrv != null) {
                    offsetEdge = modOffsetCrv;
                }
            }

            //Join offsetCurve to cropped boundary, orient crv towards extrusion direction, cap, and return as brep
            Curve enclosed = (Curve.JoinCurves(new List<Curve> { offsetEdge, adjCrvStart, origEdge, adjCrvEnd }, 0.1))[0];
            // Only the first joined curve is used; MakeClosed then bridges any remaining gap up to
            // CloseCurveTolerance.
            enclosed.MakeClosed(CloseCurveTolerance);

            // Set curve so output of cutter does have Srf normal outside the crop set
            enclosed.CoerceCurveDirection();

            //set offset curve with envelope base
            Vector3d moveFromBase = new Vector3d(0, 0, startHeight);
            // Lifting the outline by startHeight leaves the envelope below that height untouched
            // by this cutter.
            enclosed.Translate(moveFromBase);

            cutter = Extrusion.Create(enclosed, endHeight, true).ToBrep();

            return cutter;
        }

        private static Brep MassHeightFactor() {
            return new Brep();
        }

        private static bool CheckCutterValidity(Brep cutter) {
            if (cutter.IsSolid) {
                return true;
            } else
                return false;
        }

        /// <summary>
        /// Subtracts cutter from envelope and keeps only the first resulting piece. An exception,
        /// an empty result or a non-solid first piece returns the envelope as it was passed in; a
        /// thrown exception also writes its message to the Rhino command line.
        /// </summary>
        private static Brep Cut(Brep envelope, Brep cutter) {
            cutter.CoerceBrepOrientation();
            envelope.CoerceBrepOrientation();

            Brep[] breps = null;
            try {
                breps = Brep.CreateBooleanDifference(envelope, cutter, CutterTolerance, false);
            } catch (Exception ex) {
                RhinoApp.WriteLine(ex.Message);
            }

            //this solver sometimes flips the brep inside out
            if (breps != null && breps.Length > 0 && breps[0].IsSolid) {
                breps[0].CoerceBrepOrientation();
                envelope = breps[0];
            }

            return envelope;
        }

        /// <summary>
        /// Has the same fallback as Cut, but keeps the intersection, which is the part of the
        /// envelope inside the cutter.
        /// </summary>
        private static Brep Crop(Brep envelope, Brep cutter) {
            cutter.CoerceBrepOrientation();
            envelope.CoerceBrepOrientation();


            Brep[] breps = null;
            try {
                breps = Brep.CreateBooleanIntersection(envelope, cutter, CutterTolerance, false);
            }
            catch (Exception ex) {
                RhinoApp.WriteLine(ex.Message);
            }

            if (breps != null && breps.Length > 0 && breps[0].IsSolid) {
                breps[0].CoerceBrepOrientation();
                envelope = breps[0];
            }

            return envelope;
        }
        /// <summary>
        /// Unions the two solids with the same fallback; if the union yields several separate
        /// pieces, only the first is kept.
        /// </summary>
        private static Brep Merge( Brep envelope, Brep cutter) {
            cutter.CoerceBrepOrientation();
            envelope.CoerceBrepOrientation();

            Brep[] breps = null;
            try {
                breps = Brep.CreateBooleanUnion(new List<Brep> { envelope, cutter }, CutterTolerance, false);
            } catch (Exception ex) {
                RhinoApp.WriteLine(ex.Message);
            }
            if (breps != null && breps.Length > 0 && breps[0].IsSolid) {
                breps[0].CoerceBrepOrientation();
                envelope = breps[0];
            }

            return envelope;
        }

    }
}
