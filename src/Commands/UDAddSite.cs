/*
 * Builds a new Site record interactively and appends it to the plugin's site table. It asks for an
 * ID, then gets a zoning lot in one of two ways: from picked tax-lot curves, or from a user
 * polyline whose front, side and rear edges are tagged by clicking. It then attaches zoning rules
 * for each scenario, either by finding district curves that contain the lot centroid or from typed
 * district IDs. At least one scenario must exist first. Every cancel or failure returns before the
 * site table is touched, and only a completed site turns on the bounds overlay.
 */
using Rhino;
using Rhino.Commands;
using Rhino.Input;
using Rhino.Input.Custom;
using Rhino.DocObjects;
using Rhino.Geometry;
using System.Collections.Generic;
using System.Linq;
using UDTools.Display;
using UDTools.Helpers;
using UDTools.Models;
using System.Collections.ObjectModel;

namespace UDTools.Commands
{
    public class UDAddSite : Command
    {
        /// <summary>
        /// Static conduit shared by every run of this command and kept apart from the one in
        /// UDLoadSites; enabling it once keeps the site bounds drawn across later commands.
        /// </summary>
        static readonly SiteBounds BoundsOverlayConduit = new SiteBounds();
        public override string EnglishName => "UDAddSite";

        protected override Result RunCommand(RhinoDoc doc, RunMode mode)
        {
            UDToolsPlugin p = UDToolsPlugin.Instance;

            // Get Site specification
            Result rc = Result.Cancel;
            // Check that there are any Scenarios
            if (p.ScenarioTable.Count < 1)
            {
                RhinoApp.WriteLine("No Scenarios are defined. Please run AddScenario or ImportSites before proceeding.");
                return rc;
            }

            string id = "";
            // Any non-success result from the prompt, such as Escape, aborts the command before
            // anything is created.
            rc = RhinoGet.GetString("Enter an ID for the new Site.", true, ref id);
            if (rc != Result.Success) return rc;

            GetOption go = new GetOption();
            go.AcceptNothing(true);
            go.SetCommandPrompt("How do you want to define the Zoning Lot?");

            List<string> lotMethods = new List<string> { "SelectTaxLots",
                                                         "SelectCustom"
            };

            int lotMethodIndex = 0;
            int lotMethodIndexOption = go.AddOptionList("Method", lotMethods, lotMethodIndex);
            // Clicking the Method option only records the new list index and prompts again. Enter
            // or any other accepted result leaves the loop with the last choice, which defaults to
            // index 0 (SelectTaxLots). A non-success command result aborts the command.
            while (true)
            {
                var get_rc = go.Get();
                if (go.CommandResult() != Result.Success)
                    return go.CommandResult();

                if (get_rc == GetResult.Option)
                {
                    if (go.OptionIndex() == lotMethodIndexOption)
                    {
                        lotMethodIndex = go.Option().CurrentListOptionIndex;
                    }
                    continue;
                }

                break;
            }

            var method = lotMethods[lotMethodIndex];
            
            // The initial object is always replaced, because the method string can only be one of
            // the two list entries matched below.
            ZoningLot zl = new ZoningLot();
            switch (method)
            {
                case "SelectTaxLots":
                    zl = SelectZoningLotByModelTaxLots(doc);
                    break;
                case "SelectCustom":
                    zl = SelectCustomZoningLot(doc);
                    break;
            }
            // A null lot means the picking step was cancelled or the curve could not become a
            // polyline. A lot without a 2D boundary is reported as a failure rather than a cancel.
            if (zl == null) return Result.Cancel;
            if (zl.Boundary2D == null) return Result.Failure;
            List<string> lotIDs = new List<string>();
            // LotIDs stays an empty list when the lot carries no tax lots, so the Site never gets
            // a null list here.
            if (zl.TaxLots != null)
            {
                lotIDs = zl.TaxLots.Select(l => l.Name)
                                   .ToList();
            }
            Site curSite = new Site
            {
                ID = id,
                ZoningLot = zl,
                LotIDs = lotIDs
            };

            ObservableCollection<Scenario> scenarios = p.ScenarioTable;
            GetOption assignStrategy = new GetOption();
            assignStrategy.AcceptNothing(true);
            assignStrategy.SetCommandPrompt("How should zoning be assigned for each Scenario?");

            List<string> assignMethods = new List<string>
            {
                "UseBoundaries",
                "EnterEach"
            };

            int assignMethodIndex = 0;
            int assignMethodIndexOption = assignStrategy.AddOptionList("Method", assignMethods, assignMethodIndex);
            while (true)
            {
                var get_rc = assignStrategy.Get();
                if (assignStrategy.CommandResult() != Result.Success)
                    return assignStrategy.CommandResult();

                if (get_rc == GetResult.Option)
                {
                    if (assignStrategy.OptionIndex() == assignMethodIndexOption)
                    {
                        assignMethodIndex = assignStrategy.Option().CurrentListOptionIndex;
                    }
                    continue;
                }

                break;
            }

            // If UseBoundaries fails for any scenario, typed entry runs for every scenario. The
            // geometry method sets site.Scenarios only on success, so no partial matches carry
            // over.
            switch (assignMethods[assignMethodIndex])
            {
                case "UseBoundaries":
                    Result assignRc = AssignZonesByGeometry(doc, scenarios, curSite);
                    if (assignRc == Result.Success) break;
                    RhinoApp.WriteLine("No districts found, falling back to manual entry method.");
                    rc = AssignZonesByEntry(doc, scenarios, curSite);
                    if (rc != Result.Success) return rc;
                    break;
                case "EnterEach":
                    rc = AssignZonesByEntry(doc, scenarios, curSite);
                    if (rc != Result.Success) return rc;
                    break;
            }

            // Reached only after zoning was assigned for every scenario.
            p.SiteTable.Add(curSite);
            BoundsOverlayConduit.Enabled = true;
            doc.Views.Redraw();
            RhinoApp.WriteLine("Successfully added Site {0} using {1}.", id, method);
            return Result.Success;
        }
        
        /// <summary>
        /// Looks up the district by entry, rather than checking proximity.
        /// </summary>
        private Result AssignZonesByEntry(RhinoDoc doc, IEnumerable<Scenario> scenarios, Site site)
        {
            
            // Prompts once per scenario in collection order. The first cancelled or failed prompt
            // aborts the whole assignment and leaves site.Scenarios unchanged, because the
            // dictionary is stored only after the loop.
            ZoningCalculator zCalc = new ZoningCalculator();

            Dictionary<Scenario, ZoningRules> rules = new Dictionary<Scenario, ZoningRules>();
            foreach (var scenario in scenarios)
            {
                string zDistrict = "";
                Result rc = RhinoGet.GetString($"Enter Zoning District ID for Scenario {scenario.ID}.",
                    true, ref zDistrict);
                if (rc != Result.Success)
                {
                    RhinoApp.WriteLine($"Failed to identify Zoning for Scenario {scenario.ID}. Please start over.");
                    return rc;
                }
                ZoningRules zr = zCalc.Lookup(zDistrict);
                rules.Add(scenario, zr);
            }

            site.Scenarios = rules;

            return Result.Success;
        }
        /// <summary>
        /// Match the lot[s] to district[s] by proximity
        /// </summary>
        /// <param name="doc">current Rhino document</param>
        /// <param name="scenarios">IEnumerable list of active Scenarios</param>
        /// <param name="site">the new Site</param>
        private Result AssignZonesByGeometry(RhinoDoc doc, IEnumerable<Scenario> scenarios, Site site)
        {
            
            // Scenarios are handled in collection order. Rules are gathered in a local dictionary
            // and stored only when every scenario finds a district.
            ZoningCalculator zCalc = new ZoningCalculator();

            Dictionary<Scenario, ZoningRules> rules = new Dictionary<Scenario, ZoningRules>();
            foreach (var scenario in scenarios)
            {
                // The lot centroid stands in for the whole lot, so a lot spanning two districts is
                // matched only by the district that holds its centroid.
                Point3d testPoint = site.ZoningLot.Centroid;
                string layerKey = $"MODEL::SCN_{scenario.ID}::zoningdistrict";

                // The scenario with ID "Existing" reads district curves from the base 2D layer
                // instead of a scenario-specific layer.
                if (scenario.ID == "Existing") layerKey = "MODEL::BASE::2D::zoningdistrict";
                var objects = LayerManager.GetLayerObjects(doc, layerKey);
                var matches = new List<string>();
                // Only closed curves that strictly contain the centroid count. A centroid lying
                // exactly on a district edge, or inside an open curve, does not match.
                foreach(var obj in objects)
                {
                    var geo = obj.Geometry;
                    if (geo.ObjectType == ObjectType.Curve)
                    {
                        var curve = (Curve)geo;
                        if (curve.IsClosed && curve.Contains(testPoint) == PointContainment.Inside) {
                            matches.Add(obj.Name);
                        }
                    }
                }

                if (matches.Count > 0)
                {
                    // Overlapping districts are joined into one lookup key with spaces. For
                    // example, curves named "A" and "B" give the key "A B".
                    string zDistrict = string.Join(" ", matches);
                    ZoningRules zr = zCalc.Lookup(zDistrict);
                    rules.Add(scenario, zr);
                }
                else
                {
                    // The first scenario with no containing district fails the whole method, which
                    // sends the caller to manual entry.
                    return Result.Failure;
                }
            }

            site.Scenarios = rules;

            return Result.Success;
        }

        private ZoningLot SelectCustomZoningLot(RhinoDoc doc)
        {
            ObjectType filter = ObjectType.Curve;

            //Get closed polyline from user input
            GetObject go = new GetObject();
            go.SetCommandPrompt("Pick closed polyline to use as the Zoning Lot.");
            go.GeometryFilter = filter;
            go.AcceptNothing(true);
            // Enter, Escape or any other non-object result returns null, which the caller treats
            // as a cancel.
            if (go.Get() != GetResult.Object) return null;
            Polyline pline;
            // Only the first picked object is used. A curve that cannot be represented as a
            // polyline yields null.
            if (!go.Objects().ElementAt(0).Curve().TryGetPolyline(out pline)) return null;
            doc.Objects.UnselectAll();

            // Three picking passes run in the fixed order front, side, rear. Each returns indexes
            // into the polyline's segment list, which the ZoningLot constructor receives as three
            // arrays.
            List<int> frontDxList = PickZoningLotEdges(doc, "Front", pline);
            List<int> sideDxList = PickZoningLotEdges(doc, "Side", pline);
            List<int> rearDxList = PickZoningLotEdges(doc, "Rear", pline);

            return new ZoningLot(true, pline, frontDxList.ToArray(),
                sideDxList.ToArray(), rearDxList.ToArray(), 0.0);
        }

        private List<int> PickZoningLotEdges(RhinoDoc doc, string lotLineType, Polyline bounds)
        {
            double distTolerance = 3; //feet
            List<int> dxList = new List<int>();
            
            GetPoint gp = new GetPoint();
            gp.AcceptNothing(true);
            string cmdPrompt = $"Click near {lotLineType.ToLower()} lot line segments, or press Enter to continue.";
            gp.SetCommandPrompt(cmdPrompt);
            // Keeps accepting clicks until any non-point result, such as Enter or Escape, ends the
            // pass; the indexes collected so far are returned either way.
            for (; ; )
            {
                var gpRc = gp.Get();

                if (gpRc != GetResult.Point)
                    break;

                //test point's proximity to lot bound segments
                Point3d testPoint = gp.Point();
                Line[] lbSegs = bounds.GetSegments(); // "lot boundary segments"
                int lsCnt = lbSegs.Count();
                int registeredCnt = dxList.Count;
                // Segments are tested in index order and the first one closer than the tolerance
                // wins, even if a later segment is nearer. For example, a click 1.2 from segment 0
                // and 0.5 from segment 1 registers index 0. Clicking the same edge twice records
                // its index twice.
                for (int l = 0; l < lsCnt; l++)
                {
                    Line ls = lbSegs[l];
                    Point3d closePt = ls.ClosestPoint(testPoint, true);
                    double distance = testPoint.DistanceTo(closePt);
                    if (distance < distTolerance)
                    {
                        dxList.Add(l);
                        RhinoApp.WriteLine($"Successfully registered {lotLineType.ToLower()} lot line segment.");
                        break;
                    }
                }
                // An unchanged count means no segment was within tolerance of this click.
                if (dxList.Count == registeredCnt)
                {
                    RhinoApp.WriteLine("No lot line found, try again.");
                }
            }
            return dxList;
        }

        private ZoningLot SelectZoningLotByModelTaxLots(RhinoDoc doc)
        {
            ObjectType filter = ObjectType.Curve;
            UDToolsPlugin plugin = UDToolsPlugin.Instance;

            // Select polylines
            GetObject go = new GetObject();
            go.SetCommandPrompt("Pick closed polyline(s) to use as the Zoning Lot.");
            go.GeometryFilter = filter;
            if (go.GetMultiple(1, 20) != GetResult.Object) return null; // Minimum of 1 to pick, maximum 20

            // Get the tax lot objects
            var tlIds = new List<System.Guid>();
            for (int i = 0; i < go.ObjectCount; i++) {
               tlIds.Add(go.Object(i).ObjectId);
            }

            // Get list of TaxLot objects corresponding to Rhino objects
            var taxlots = new List<TaxLot>();
            // Each picked object's Name is matched against the tax lot table by Name, taking the
            // first match. Objects whose name matches no tax lot are skipped silently, so the
            // ZoningLot can receive an empty list.
            tlIds.ForEach(delegate (System.Guid id)
            {
                RhinoObject obj = doc.Objects.Find(id);
                string geomId = obj.Name;
                var lot = plugin.TaxLotTable
                    .FirstOrDefault(l => l.Name == geomId);
                if (lot != null) {
                    taxlots.Add(lot);
                }
            });

            ZoningLot zl = new ZoningLot(taxlots);

            return zl;
        }
    }
}
