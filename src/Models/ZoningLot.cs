/*
 * Models a zoning lot, built either from tax lot outlines or as a fictional lot given as a
 * polyline with lot line indices, and sorts its boundary edges into front, side and rear lot
 * lines. The tax lot constructor unions the lots into one boundary polygon, then fills in area,
 * base elevation, centroid and lot lines from it. LotLineProperties holds each category as raw
 * segments plus their joined chains, which the envelope code offsets into cutters. GetAvailableZFA
 * turns a scenario's FAR values into floor-area allowances.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Rhino;
using Rhino.Collections;
using Rhino.DocObjects;
using Rhino.Geometry;
using Rhino.Geometry.Collections;
using Rhino.Geometry.Intersect;
using Rhino.Input;
using Rhino.Input.Custom;

using UDTools.Helpers;

namespace UDTools.Models {
    public class LotLine {

        public LotLine (Curve edge, LotLineType type, LotLineAdjoins adjoins = LotLineAdjoins.NarrowStreet) {
            Adjoins = adjoins;
            Edge = edge;
            Type = type;
        }

        public LotLineAdjoins Adjoins { get; set; } // BarrierEndMatch, RearYardEndMatch, WideStreet, NarrowStreet
        public Curve Edge { get; set; }
        public LotLineType Type { get; set; } //ThroughLot, DoubleFronting, Regular
    }
    public class ZoningLot {

        public bool IsFictional { get; set; }
        public Polyline Boundary2D { get; set; }
        public List<TaxLot> TaxLots { get; set; }
        public double Area { get; set; }
        public double BasePlaneElevation { get; set; }
        public string ZonesExisting { get; set; }
        public string ZonesScenario { get; set; }
        public LotLineProperties FrontLotLines { get; set; }
        public LotLineProperties SideLotLines { get; set; }
        public LotLineProperties RearLotLines { get; set; }
        public Point3d Centroid { get; set; }
        public AreaProperties AvailableZFA { get; set; }
        public ZoningLotType Type { get; set; }


        // Constructors
        public ZoningLot() {
            FrontLotLines = new LotLineProperties();
            SideLotLines = new LotLineProperties();
            RearLotLines = new LotLineProperties();
            AvailableZFA = new AreaProperties();
        }

        /// <summary>
        /// If the tax lots do not union into one polyline, Boundary2D stays null and construction
        /// stops after the zone list, leaving area, centroid and lot lines unset.
        /// </summary>
        public ZoningLot(List<TaxLot> lots) {
            TaxLots = lots;
            Boundary2D = GetBoundary(lots);
            FrontLotLines = new LotLineProperties();
            SideLotLines = new LotLineProperties();
            RearLotLines = new LotLineProperties();
            AvailableZFA = new AreaProperties();

            GetZonesExisting(lots);
            if (Boundary2D == null) return;

            GetArea();
            GetBasePlane();
            GetCentroid();
            EvaluateLotLines();

        }

        /// <summary>
        /// Lot lines come straight from segment indices of bounds, so EvaluateLotLines is not run
        /// here.
        /// </summary>
        public ZoningLot(bool isFictional, Polyline bounds, int[] frontIndices, int[] sideIndices, int[] rearIndices, double basePlane) {
            IsFictional = isFictional;
            Boundary2D = bounds;
            FrontLotLines = new LotLineProperties(bounds, frontIndices);
            SideLotLines = new LotLineProperties(bounds, sideIndices);
            RearLotLines = new LotLineProperties(bounds, rearIndices);
            AvailableZFA = new AreaProperties();
            BasePlaneElevation = basePlane;

            GetArea();
            GetCentroid();
        }

        //Methods
        public void GetAvailableZFA (Site site, Scenario scenario) {
            double lotArea = site.ZoningLot.Area;
            ZoningRules rules = site.Scenarios[scenario];
            // Each allowance is FAR times lot area, truncated to an integer: a ResidentialFAR of
            // 0.5 on a 10001 sq ft lot gives 5000, not 5000.5. Lot area is read from the site's
            // zoning lot, not from this instance.
            AvailableZFA.Residential = (int)(rules.ResidentialFAR * lotArea);
            AvailableZFA.CommunityFacility = (int)(rules.CommunityFacilityFAR * lotArea);
            AvailableZFA.Commercial = (int)(rules.CommercialFAR * lotArea);
            AvailableZFA.Manufacturing = (int)(rules.ManufacturingFAR * lotArea);
            AvailableZFA.ApplyAvailableTotal();
        }
        public double GetFrontage () {
            return FrontLotLines.GetLengthSum();
        }
        private void GetZonesExisting (List<TaxLot> lots) {
            // The set collapses repeated zone strings, so lots that share a zone list it only once
            // in the comma-separated result.
            HashSet<string> zones = new HashSet<string>();
            foreach (TaxLot lot in lots) {
                zones.Add(lot.ZonesExisting);
            }
            ZonesExisting = string.Join(", ", zones);
        }
        private Polyline GetBoundary (List<TaxLot> lots) {
            // Send lot curves to list
            List<Curve> lotCurves = new List<Curve>();
            foreach (TaxLot lot in lots) {
                IEnumerable<Curve> cs = lot.ModelGeoms.Select(g => g.Curve());
                lotCurves.AddRange(cs);
            }

            // Get set of boundaries after union
            Curve[] crvBounds = Curve.CreateBooleanUnion(lotCurves, 0.01);
            // Lots that union into several disjoint outlines, or into a curve that is not a
            // polyline, yield null.
            if (crvBounds.Count() != 1) {
                return null;
            } else {
                return crvBounds.ElementAt(0).TryGetPolyline(out Polyline bounds) ? bounds : null;
            }
        }
        private void GetArea() {
            // Calculate the lot area
            AreaMassProperties amp = AreaMassProperties.Compute(Boundary2D.ToNurbsCurve());
            Area = amp.Area;
        }
        private void GetBasePlane() {
            BasePlaneElevation = 0;
        }
        public void GetCentroid() {
            Centroid = AreaMassProperties.Compute(Boundary2D.ToNurbsCurve()).Centroid;
        }

        // Lot Line Detection Methods
        public void EvaluateLotLines() {
            UDToolsPlugin plugin = UDToolsPlugin.Instance;

            // Reversing a clockwise boundary keeps it counterclockwise before its segments are
            // read.
            if (Boundary2D.ToNurbsCurve().ClosedCurveOrientation() == CurveOrientation.Clockwise) Boundary2D.Reverse();

            ClearAllLotLines();
            List<Curve> bounds = new List<Curve>();
            // Every tax lot in the plugin's table that shares the first tax lot's block number is
            // gathered. The first curve of their union serves as the block outline that front
            // lines must lie on.
            int block = TaxLots[0].Block;

            foreach (TaxLot taxLot in plugin.TaxLotTable) {
                if (taxLot.Block == block) {
                    IEnumerable<Curve> taxCurves = taxLot.ModelGeoms.Select(g => g.Curve());
                    bounds.AddRange(taxCurves);
                }
            }

            List<Curve> taxLotsMerged = Curve.CreateBooleanUnion(bounds, 0.01).ToList();

            Curve blockMergedContaining = taxLotsMerged[0];

            List<Line> lotSegs = Boundary2D.GetSegments().ToList();
            List<Curve> remainingLotLines = new List<Curve>();
            HashSet<Vector3d> frontLotLineDirections = new HashSet<Vector3d>();
            // Each segment is tested at its start, midpoint and end against the block outline,
            // within 0.1. All three points on the outline makes a front line, either endpoint on
            // it without all three makes a side line, and any other segment is left for the rear
            // test.
            lotSegs.ForEach(line => {
                double tolerance = 0.1;
                var segCrv = line.ToNurbsCurve();

                bool onStart = blockMergedContaining.ClosestPoint(segCrv.PointAtStart, out _, tolerance);
                bool onMid = blockMergedContaining.ClosestPoint(segCrv.PointAtNormalizedLength(0.5), out _, tolerance);
                bool onEnd = blockMergedContaining.ClosestPoint(segCrv.PointAtEnd, out _, tolerance);

                if (onStart && onMid && onEnd) {
                    FrontLotLines.Edges2D.Add(segCrv);

                    Line frontLotLine = new Line(segCrv.PointAtStart, segCrv.PointAtEnd);
                    Vector3d frontLotDirection = frontLotLine.Direction;
                    // Direction vectors are kept in a set, so identical vectors count only once.
                    frontLotLineDirections.Add(frontLotDirection);
                } else if (onStart || onEnd) { // some edge is contained in the overall block
                    SideLotLines.Edges2D.Add(segCrv);
                } else {
                    remainingLotLines.Add(segCrv);
                }
            });

            // A leftover segment becomes a rear line when its angle to any front direction is 0 to
            // 0.79 or 2.36 to 3.142 radians, close to parallel either way. Roughly perpendicular
            // leftovers join no category, and Contains stops one curve being added once per
            // matching direction.
            remainingLotLines.ForEach(l => {
                Line remainingLine = new Line(l.PointAtStart, l.PointAtEnd);
                Vector3d thisDirection = remainingLine.Direction;
                frontLotLineDirections.ToList().ForEach(frontLotLineDirection => {
                    //Front to Rear -- using vector angles to compute  because vector direction dot product can check silly negatives, as showns with the more confusing function of CompareDirection()
                    double vecAngle = Vector3d.VectorAngle(frontLotLineDirection, thisDirection);
                    if ((0 <= vecAngle && vecAngle <= 0.79 || 2.36 <= vecAngle && vecAngle <= 3.142) && !RearLotLines.Edges2D.Contains(l)) {
                        RearLotLines.Edges2D.Add(l);
                    }
                });
            });

            // Joined chains are rebuilt last, since the envelope cutters read Edges2DJoined.
            JoinAllLotLines();
        }

        private void ClearAllLotLines() {
            FrontLotLines.Clear();
            SideLotLines.Clear();
            RearLotLines.Clear();
        }

        private void JoinAllLotLines () {
            FrontLotLines.JoinEdges();
            SideLotLines.JoinEdges();
            RearLotLines.JoinEdges();
        }

        private void EvaluateStreetWidth() {

        }

        private void EvaluateShallow() {

        }

        private void EvaluateLotType() {

        }
    }

    public class LotLineProperties {

        public List<Curve> Edges2D { get; set; }
        public List<Curve> Edges2DJoined { get; set; }

        //Constructors
        public LotLineProperties() {
            Edges2D = new List<Curve>();
            Edges2DJoined = new List<Curve>();
        }

        public LotLineProperties (Curve edge) {
            Edges2D = new List<Curve>();

        }

        /// <summary>
        /// Index i takes the polyline segment from vertex i to vertex i + 1, so indices {0, 2} give
        /// the first and third segments. The segments are joined only when at least one index was
        /// given.
        /// </summary>
        public LotLineProperties(Polyline bounds, int [] indices) {
            Edges2D = new List<Curve>();
            Edges2DJoined = new List<Curve>();
            foreach(int i in indices) {
                Edges2D.Add(bounds.SegmentAt(i).ToNurbsCurve());
            }
            if (Edges2D.Count > 0) {
                JoinEdges();
            }
        }

        //Methods
        public double GetLengthSum() {
            double result = 0;
            Edges2D.ForEach(c => {
                result += c.GetLength();
            });
            return result;
        }

        /// <summary>
        /// Replaces the joined list: edges that share endpoints chain into one curve, so two
        /// touching front segments become a single joined curve.
        /// </summary>
        public void JoinEdges() {
            Edges2DJoined = Curve.JoinCurves(Edges2D).ToList();
        }

        public void Clear() {
            Edges2D.Clear();
            Edges2DJoined.Clear();
        }
    }

    public class WholeLotProperties {

        public WholeLotProperties() {

        }
    }

    public class PartialLotProperties {
        public PartialLotProperties() {

        }
    }

}
