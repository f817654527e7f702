/*
 * Tests sites and their zoning: restoring lots from PLUTO, adding sites from tax lots or from a
 * drawn custom lot, sorting lot lines, and building envelopes and massings. It also checks the
 * figures that UDApplyScenario computes. Most tests start from TwoSites. After it, the assertions
 * show S1 on a 75 by 100 ft corner lot made of lots 1 and 2, and S2 on a 25 by 100 ft interior
 * lot, under the scenarios Existing, NoAction and WithAction. Geometry checks run in callbacks
 * while the document is open and read breps from layers named MODEL::SCN_ followed by the
 * scenario.
 */
using System;
using System.Linq;
using Rhino;
using Rhino.Geometry;
using Rhino.Geometry.Intersect;
using UDTools.Models;
using Xunit;
using static UDTools.Tests.CommandLine;

namespace UDTools.Tests
{
    public class SiteTests
    {
        /// <summary>
        /// Single throws unless exactly one site has the ID, so a missing or duplicated site fails
        /// the test at this point.
        /// </summary>
        static Site Site(string id) => Plugin.SiteTable.Single(s => s.ID == id);

        // Area of the envelope's section at height z on the scenario's envelope layer, for the site's lot.
        static double EnvelopeArea(string scenario, Site site, double z)
        {
            // Single also requires exactly one envelope brep for the site on that layer.
            var envelope = LayerManager.GetSiteLayerBreps($"MODEL::SCN_{scenario}::envelope", site).Single();
            var plane = Plane.WorldXY;
            plane.OriginZ = z;
            // A horizontal plane at height z cuts the envelope. When the plane misses it, as above
            // the envelope's top, the area is 0.
            if (!Intersection.BrepPlane(envelope, plane, 0.01, out Curve[] curves, out Point3d[] points)) return 0;
            // Clockwise section curves count as negative, so clockwise loops are subtracted from
            // counter-clockwise ones.
            return curves.Sum(c => AreaMassProperties.Compute(c).Area * (c.ClosedCurveOrientation() == CurveOrientation.Clockwise ? -1 : 1));
        }

        [Fact]
        public void RestoringLotsFromPluto()
        {
            Reset();
            // The final empty answer ends the command with Cancel after the restore.
            var output = Type(OpenBlock("UDRestoreModel", "Source=Pluto", "", ""));

            Assert.Contains("Restored Lot 3012340042 from PLUTO", output);
            Assert.Contains("UDRestoreModel finished: Cancel", output);
            Assert.Equal(6, Plugin.TaxLotTable.Count);
            var lot = Plugin.TaxLotTable.Single(l => l.Name == "3012340001");
            Assert.Equal(8640, lot.Residential);
            Assert.Equal(2880, lot.Commercial);
            Assert.Equal(5000, lot.TaxLotArea, 6);
            Assert.Equal("R6A, , , ", lot.ZonesExisting);
            // Lot 41 has no garage or factory area: the known retail and storage areas still count.
            var retail = Plugin.TaxLotTable.Single(l => l.Name == "3012340041");
            Assert.Equal(2880, retail.Commercial);
            Assert.Equal(500, retail.Manufacturing);
        }

        [Fact]
        public void AddingSitesByTaxLots()
        {
            Reset();
            var output = Type(TwoSites("UDAddScenario", "UDAddSite", "S4", "", "3012340001 3012340003", "",
                "UDAddSite", "S5", "", "3012340004", "", "Method=EnterEach", "", "R6A", "!"));

            Assert.Contains("No districts found, falling back to manual entry method.", output);
            // Labels sit at each lot's centre. S1 spans x from −80 to −5 and S2 from −5 to 20,
            // both with y from −100 to 0, which gives (−42.5, −50) and (7.5, −50).
            Assert.Contains("Draw text 'S1' at (-42.5, -50.0)", output);
            Assert.Contains("Draw text 'S2' at (7.5, -50.0)", output);
            Assert.Contains("2 Sites are already defined. Please add Scenarios before importing or adding Sites.", output);
            var s1 = Site("S1");
            Assert.Equal(7500, s1.ZoningLot.Area, 6);
            Assert.Equal(new[] { "3012340001", "3012340002" }, s1.LotIDs);
            // Each site maps scenario objects to zoning districts: R6A under Existing and
            // NoAction, R7A under WithAction, listed in table order.
            Assert.Equal(new[] { "R6A", "R6A", "R7A" }, Plugin.ScenarioTable.Select(s => s1.Scenarios[s].ID));
            // ScenarioTable[2] is WithAction.
            Assert.Equal("R6A", Site("S2").Scenarios[Plugin.ScenarioTable[2]].ID);
            // Lots that are not one zoning lot, cancelled zoning entry: no site.
            Assert.Contains("UDAddSite finished: Failure", output);
            Assert.DoesNotContain("Command failed", output);
            Assert.Equal(new[] { "S1", "S2" }, Plugin.SiteTable.Select(s => s.ID));
        }

        [Fact]
        public void AddingASiteRequiresAScenario()
        {
            Reset();
            var output = Type("UDAddSite");
            Assert.Contains("No Scenarios are defined. Please run AddScenario or ImportSites before proceeding.", output);
        }

        [Fact]
        public void LotLinesOfACornerAndAnInteriorLot()
        {
            Reset();
            Type(TwoSites());

            var corner = Site("S1").ZoningLot;
            // The corner lot fronts two streets, 75 and 100 ft long, so its frontage is their sum,
            // 175, and it has no rear lot line.
            Assert.Equal(new[] { 75.0, 100.0 }, corner.FrontLotLines.Edges2D.Select(e => e.GetLength()).OrderBy(l => l));
            Assert.Equal(2, corner.SideLotLines.Edges2D.Count);
            Assert.Empty(corner.RearLotLines.Edges2D);
            Assert.Equal(175, corner.GetFrontage(), 6);

            var interior = Site("S2").ZoningLot;
            // The interior lot has one front line, 25 ft long at y = −100, and one rear line at y
            // = 0, 100 ft behind it.
            Assert.Equal(25, interior.FrontLotLines.Edges2D.Single().PointAtStart.DistanceTo(interior.FrontLotLines.Edges2D.Single().PointAtEnd), 6);
            Assert.Equal(-100, interior.FrontLotLines.Edges2D.Single().PointAtStart.Y, 6);
            Assert.Equal(2, interior.SideLotLines.Edges2D.Count);
            Assert.Equal(0, interior.RearLotLines.Edges2D.Single().PointAtStart.Y, 6);
        }

        [Fact]
        public void AddingACustomZoningLot()
        {
            Reset();
            // C0 gets only empty answers and is cancelled. For C1 after lot 3012340004, the points
            // typed near y = −99, at x = 44 and x = 21, and near y = −1 match the front, two side
            // and rear lines asserted below. R6A is then entered as the zoning.
            var output = Type(OpenBlock("UDAddScenario", "Study", "UDAddSite", "C0", "Method=SelectCustom", "", "",
                "UDAddSite", "C1", "Method=SelectCustom", "", "3012340004",
                "32,-99", "", "44,-50", "21,-50", "", "32,-1", "", "", "R6A"));

            Assert.Contains("Successfully registered rear lot line segment.", output);
            Assert.Contains("UDAddSite finished: Cancel", output);
            var lot = Site("C1").ZoningLot;
            Assert.True(lot.IsFictional);
            Assert.Equal(2500, lot.Area, 6);
            Assert.Equal(-100, lot.FrontLotLines.Edges2D.Single().PointAtEnd.Y, 6);
            Assert.Equal(2, lot.SideLotLines.Edges2D.Count);
            Assert.Equal(0, lot.RearLotLines.Edges2D.Single().PointAtEnd.Y, 6);
            // Study is the only scenario in this model, so the site's scenario map has a single
            // entry.
            Assert.Equal("R6A", Site("C1").Scenarios.Single().Value.ID);
        }

        [Fact]
        public void SettingAndRemovingSites()
        {
            Reset();
            // The second UDRemoveSite gets an empty name, which gives "Site  not found." with two
            // spaces. The last call asks for S1 again after it has been removed.
            var output = Type(TwoSites("UDSetSite", "S2", "UDSetSite", "S9", "UDRemoveSite", "S1", "UDRemoveSite", "", "UDRemoveSite", "S1"));

            // Setting S2 zooms to its lot: x from −5 to 20, y from −100 to 0.
            Assert.Contains("View zoomed to (-5.0, -100.0) - (20.0, 0.0).", output);
            Assert.Contains("Site S2 is now current.", output);
            Assert.Contains("Site S9 not found, please try again.", output);
            Assert.Contains("Successfully removed Site S1.", output);
            Assert.Contains("Site  not found.", output);
            Assert.Contains("Site S1 not found.", output);
            Assert.Equal("S2", Plugin.SiteTable.Single().ID);
        }

        [Fact]
        public void EnvelopesOfAnInteriorAndACornerLot()
        {
            Reset();
            // UDGenerateEnvelope works on the current site and scenario, so S2 gets a WithAction
            // envelope and S1 an Existing one.
            Type(TwoSites("UDSetScenario", "WithAction", "UDSetSite", "S2", "UDGenerateEnvelope", "UDSetScenario", "Existing", "UDSetSite", "S1", "UDGenerateEnvelope",
                (Action)(() =>
                {
                    // Interior R6A lot: whole lot to 23 ft, 60 ft deep above, 15 ft setback above 60 ft, 70 ft limit.
                    var s2 = Site("S2");
                    // 25 × 100 = 2500 at 10 ft, 25 × 60 = 1500 at 40 ft, 25 × (60 − 15) = 1125 at
                    // 65 ft, and nothing above the 70 ft limit.
                    Assert.Equal(2500, EnvelopeArea("WithAction", s2, 10), 3);
                    Assert.Equal(1500, EnvelopeArea("WithAction", s2, 40), 3);
                    Assert.Equal(1125, EnvelopeArea("WithAction", s2, 65), 3);
                    Assert.Equal(0, EnvelopeArea("WithAction", s2, 75), 3);

                    // Corner lot: 60 ft from both fronts above 23 ft (less a 15 x 40 ft inner corner), 15 ft setbacks on both.
                    var s1 = Site("S1");
                    Assert.Equal(7500, EnvelopeArea("Existing", s1, 10), 3);
                    // 7500 − 15 × 40 = 6900.
                    Assert.Equal(6900, EnvelopeArea("Existing", s1, 40), 3);
                    Assert.Equal(4500, EnvelopeArea("Existing", s1, 65), 3);
                })));
        }
    
        /// <summary>
        /// Counts the site's breps on one layer. The massing checks treat each brep as one floor.
        /// </summary>
        static int Count(string layer, Site site) => LayerManager.GetSiteLayerBreps(layer, site).Count;

        [Fact]
        public void GeneratingMassings()
        {
            Reset();
            var output = Type(TwoSites("UDSetScenario", "WithAction", "UDSetSite", "S2", "UDGenerateEnvelope", "UDGenerateMassing", "",
                (Action)(() =>
                {
                    // R6A, FAR 3 on 2500 sq ft: a 15 ft community facility floor (ZFA 2225), then 10 ft residential
                    // floors of 1500 sq ft (ZFA 1305) until the 7500 sq ft of ZFA runs out: four of them, 55 ft.
                    var s2 = Site("S2");
                    Assert.Equal(1, Count("MODEL::SCN_WithAction::COMMUNITYFACILITY::03_unknown", s2));
                    var floors = LayerManager.GetSiteLayerBreps("MODEL::SCN_WithAction::RESIDENTIAL::02_unknown", s2);
                    Assert.Equal(4, floors.Count);
                    // ZFA 2225 + 4 × 1305 = 7445 fits within 7500, and a fifth floor would bring
                    // it to 8750. Height is 15 + 4 × 10 = 55 ft.
                    Assert.Equal(55, floors.Max(f => f.GetBoundingBox(true).Max.Z), 6);
                }),
                "UDSetScenario", "NoAction", "UDGenerateMassing", "Mode=StepThrough", "", "", "",
                "UDSetScenario", "Existing", "UDGenerateMassing", "Mode=Auto", "",
                // The corner lot's 7500 sq ft at FAR 3: the ground floor and two residential floors of 6900 sq ft.
                (Action)(() => Assert.Equal(2, Count("MODEL::SCN_Existing::RESIDENTIAL::02_unknown", Site("S1"))))));

            Assert.Contains("Using existing envelope for site S2, scenario WithAction", output);
            Assert.Contains("Adjust parameters for Site S2", output);
            Assert.Contains("Successfully generated massing for site S2, scenario NoAction", output);
            Assert.Contains("Successfully generated massing for site S1, scenario Existing", output);
        }

        [Fact]
        public void MassingInARaisedEnvelope()
        {
            Reset();
            // The callback moves the envelope up 10 ft after UDGenerateEnvelope and before
            // UDGenerateMassing. The expected top is 10 + 15 + 4 × 10 = 65 ft.
            Type(TwoSites("UDSetScenario", "WithAction", "UDSetSite", "S2", "UDGenerateEnvelope",
                (Action)(() => LayerManager.GetSiteLayerBreps("MODEL::SCN_WithAction::envelope", Site("S2")).Single().Translate(new Vector3d(0, 0, 10))),
                "UDGenerateMassing", "",
                // The floors stack from the envelope's base at 10 ft: the ground floor to 25 ft, four more to 65 ft.
                (Action)(() =>
                {
                    var ground = LayerManager.GetSiteLayerBreps("MODEL::SCN_WithAction::COMMUNITYFACILITY::03_unknown", Site("S2")).Single();
                    Assert.Equal(10, ground.GetBoundingBox(true).Min.Z, 6);
                    Assert.Equal(65, LayerManager.GetSiteLayerBreps("MODEL::SCN_WithAction::RESIDENTIAL::02_unknown", Site("S2")).Max(f => f.GetBoundingBox(true).Max.Z), 6);
                })));
        }

        [Fact]
        public void ApplyingScenarios()
        {
            Reset();
            // Rules loaded in this separate Type call still apply to the next one, because only
            // Reset drops them.
            Type("UDLoadZoneRules", System.IO.Path.Combine(Data, "zoning", "rules.csv"));
            Type(TwoSites("UDSetScenario", "WithAction", "UDSetSite", "S2", "UDGenerateMassing", "", "UDApplyScenario",
                (Action)(() =>
                {
                    // The loaded R6A (FAR 3.9, base 65 ft, 85 ft): ground floor 2500 sq ft, five floors of 1500 and one of 1125.
                    var s2 = Site("S2");
                    // Residential GFA is 5 × 1500 + 1125 = 8625 and residential ZFA is 5 × 1305 +
                    // 978 = 7503. Total ZFA is 2175 + 7503 = 9678, and residential FAR used is
                    // 7503 / 2500 ≈ 3.0012.
                    Assert.Equal(2500, s2.GFA.CommunityFacility);
                    Assert.Equal(2175, s2.ZFA.CommunityFacility);
                    Assert.Equal(8625, s2.GFA.Residential);
                    Assert.Equal(5 * 1305 + 978, s2.ZFA.Residential);
                    Assert.Equal(9678, s2.ZFA.Total);
                    Assert.Equal(8, s2.Counts.ResidentialUnits);
                    Assert.Equal(7503 / 2500.0, s2.UtilizedFAR.Residential, 6);
                    // 15 + 6 × 10 = 75 ft for the ground floor and six residential floors.
                    Assert.Equal(75, s2.Dims.HeightFromBasePlane, 6);
                    Assert.Equal(25, s2.Dims.Frontage, 6);
                    Assert.Equal(4, s2.ParkingRequired.SpacesResidential);
                    Assert.Equal(2, s2.ParkingRequired.SpacesCommunityFacility);
                    Assert.Equal(1800, s2.ParkingRequired.Area);
                    Assert.Equal(0, s2.LoadingRequired.SpacesTotal);
                    Assert.Equal(4, s2.BikeParkingRequired.SpacesTotal);
                }),
                "UDSetScenario", "Existing", "UDApplyScenario",
                (Action)(() =>
                {
                    // Existing: the PLUTO areas of lots 1 and 2.
                    var s1 = Site("S1");
                    Assert.Equal(12780, s1.GFA.Residential);
                    Assert.Equal(11118, s1.ZFA.Residential);
                    Assert.Equal(2563, s1.ZFA.Commercial);
                    Assert.Equal(15660, s1.GFA.Total);
                    Assert.Equal(13, s1.Counts.ResidentialUnits);
                    Assert.Equal(2, s1.Counts.Lots);
                    Assert.Equal(12, s1.ParkingRequired.SpacesTotal);
                    Assert.Equal(1, s1.LoadingRequired.SpacesTotal);
                }),
                // WithAction's built-in R7A asks for no loading berths.
                "UDSetScenario", "WithAction", "UDApplyScenario",
                (Action)(() => Assert.Equal(0, Site("S1").LoadingRequired.SpacesTotal))));
        }

        [Fact]
        public void LoadingSites()
        {
            Reset();
            // S3 is rejected, so two sites are imported. The second UDLoadSites gets an empty path
            // and cancels.
            var output = Type(OpenBlock("UDLoadSites", System.IO.Path.Combine(Data, "model", "sites.csv"), "UDLoadSites", ""));

            Assert.Contains("Using existing Lot: 3012340002.", output);
            Assert.Contains("The lots of Site S3 do not form one Zoning Lot.", output);
            Assert.Contains("Successfully imported 2 sites from file", output);
            Assert.Contains("UDLoadSites finished: Cancel", output);
            // After loading, the table holds the three standard scenarios in this order.
            Assert.Equal(new[] { "Existing", "NoAction", "WithAction" }, Plugin.ScenarioTable.Select(s => s.ID));
            Assert.Equal(7500, Site("S1").ZoningLot.Area, 6);
            Assert.Equal("R7A", Site("S2").Scenarios[Plugin.ScenarioTable[2]].ID);
            Assert.Equal("Interior", Site("S2").Note);
        }
    }
}
