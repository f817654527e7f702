/*
 * Produces a stack of floor solids from a zoning envelope and places them in the model on per-use
 * scenario layers. The constructor runs Generate, which slices the envelope with MakeFloor at
 * rising heights, taking each floor's height and use from the massing goals. It stops when a slice
 * fails, when the lot's remaining ZFA is too small, or when the envelope height would be exceeded.
 * Accepted floors draw down zoningLot.AvailableZFA, so constructing a building changes that lot's
 * state. AddToModel then adds each floor's breps and refreshes the layer colors.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Rhino.Geometry;
using Rhino.Geometry.Intersect;
using UDTools.Helpers;
using Rhino.Collections;
using Rhino.DocObjects;
using Rhino;

namespace UDTools.Models
{
    public class BuildingProposed
    {
        public List<BuildingStorey> Floors { get; set; }
        public Scenario Scenario { get; set; }
        public BuildingProposed(ZoningEnvelope envelope, ZoningLot zoningLot, MassingGoals massingGoals)
        {
            Floors = Generate(envelope, zoningLot, massingGoals);
            Scenario = envelope.Scenario;
        }

        /// <summary>
        /// Each floor goes on MODEL::SCN_&lt;ID&gt;::&lt;CATEGORY&gt;::&lt;group&gt;_&lt;label&gt;.
        /// A residential floor of group 2 labelled X in scenario 5 lands on
        /// MODEL::SCN_5::RESIDENTIAL::02_X, which UpdateLayerColors then colors through its
        /// RESIDENTIAL segment.
        /// </summary>
        public void AddToModel(RhinoDoc doc)
        {
            var scenarioName = String.Format("SCN_{0}", Scenario.ID);
            var scenarioLayer = LayerManager.GetModelLayer(String.Format("MODEL::{0}", scenarioName));
            foreach (var floor in Floors)
            {
                var category = floor.Use.Category.ToString().ToUpper();
                // The group is cast to int and zero-padded to two digits, so group 3 becomes 03.
                var group = ((int)floor.Use.Group).ToString("00");
                var label = floor.Use.Label;
                var layer = LayerManager.GetModelLayer(String.Format("MODEL::{0}::{1}::{2}_{3}",
                    scenarioName, category, group, label));
                var attributes = new ObjectAttributes { LayerIndex = layer.Index };
                foreach (var geom in floor.Geom)
                {
                    doc.Objects.Add(geom, attributes);
                }
            }
            LayerManager.UpdateLayerColors();
            LayerManager.UpdateLayerMaterials();
        }
        private List<BuildingStorey> Generate(ZoningEnvelope envelope, ZoningLot zoningLot, MassingGoals massingGoals)
        {
            // Dumb massing algorithm

            // 1. Calc available GFA and ZFA (by category)

            var floors = new List<BuildingStorey>();
            // ToList makes a separate list, so removing goals here leaves FloorGoalsTable
            // unchanged.
            var floorGoals = massingGoals.FloorGoalsTable.ToList();

            double buildingHeight = 0;
            var envelopeBbox = envelope.Geom.GetBoundingBox(true);
            var bboxHeight = envelopeBbox.Max.Z - envelopeBbox.Min.Z;
            var reductionGeom = envelope.Geom;
            while (true)
            {
                
                // The front goal is always used, and an empty goals table makes this index throw.
                var floorGoal = floorGoals[0];

                // The cut height is the top of the candidate floor. With the envelope base at Z 0,
                // two accepted 12-unit floors and a 10-unit goal, the cut is at 34 and the floor
                // spans 24 to 34.
                var floor = MakeFloor(reductionGeom, envelopeBbox.Min.Z + buildingHeight + floorGoal.Height, floorGoal.Height, floorGoal.Use);
                if (!floor.IsValid) { break; }
                var isResidential = floor.Use.Category == UseCategory.Residential;
                var floorZFA = CalcHelpers.GFAToZFA(floor.GFA, floor.EntranceLevel, isResidential);
                var availableZfaByCategory = zoningLot.AvailableZFA.GetByUseCategory(floor.Use.Category);
                var availableZfaTotal = zoningLot.AvailableZFA.Total;
                var canAcceptZFAByCategory = floorZFA <= availableZfaByCategory;
                var canAcceptZFATotal = floorZFA <= availableZfaTotal;

                // With a 30-unit tall envelope and 12-unit floors, the third floor would need 36,
                // which ends the loop even if ZFA remains.
                var canAcceptHeightAddition = buildingHeight + floorGoal.Height <= bboxHeight;
                var canAcceptFloor = canAcceptZFAByCategory & canAcceptZFATotal & canAcceptHeightAddition;
                // Any failed check ends massing, and no smaller or later floor is tried.
                if (!canAcceptFloor) { break; }

                buildingHeight += floorGoal.Height;
                floors.Add(floor);

                // Deducts from the lot's shared ZFA pool, so the next iteration's checks see the
                // reduced amount.
                zoningLot.AvailableZFA.Subtract(floorZFA, floor.Use.Category);
                // Goals are consumed in order, but the last one is kept and repeats for every
                // further floor.
                if (floorGoals.Count > 1) { floorGoals.RemoveAt(0); }
            }

            RhinoApp.WriteLine("Done massing.");
            return floors;
        }
        /// <summary>
        /// The storey spans from cutHeight minus floorHeight up to cutHeight. When the plane misses
        /// the envelope, a BuildingStorey with no geometry is returned.
        /// </summary>
        private BuildingStorey MakeFloor(Brep envelope, double cutHeight, double floorHeight, ZoningUse use)
        {
            var offsetAbove = 0.5;

            var plane = Plane.WorldXY;
            // The plane sits offsetAbove below the top, so a horizontal envelope face lying
            // exactly at cutHeight is not where the slice is taken.
            plane.OriginZ = cutHeight - offsetAbove;

            var result = Intersection.BrepPlane(envelope, plane, 0.1, out Curve[] curves, out Point3d[] points);
            if (!result || curves.Count() < 1) { return new BuildingStorey(); }

            // If BREP-BREP intersection gives broken curves, work around by joining connected curves
            var joinedCurves = Curve.JoinCurves(curves);

            // Move curve down a bit to assure proper floor cut
            var vector = new Vector3d(0, 0, offsetAbove);
            // Lifts the joined curves by the same offset, back to cutHeight.
            foreach (var curve in joinedCurves) { curve.Translate(vector); }

            // Fix to semicolon bug
            foreach (var curve in joinedCurves) { GeometryHelpers.CoerceCurveDirection(curve); }

            // Extrude geometry down from cut
            var extrudeDirection = new Vector3d(0, 0, -floorHeight);
            var geometry = new List<Brep>();
            foreach (var curve in joinedCurves)
            {
                // Each joined section becomes its own capped solid, so disjoint sections at one
                // level give one brep each.
                var extrusion = Surface.CreateExtrusion(curve, extrudeDirection).ToBrep().CapPlanarHoles(0.01);
                geometry.Add(extrusion);
            }
            var story = new BuildingStorey(geometry) { Use = use };
            return story;
        }
    }

}
