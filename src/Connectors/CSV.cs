using CsvHelper;
using CsvHelper.Configuration;
using Rhino;
using Rhino.Collections;
using Rhino.DocObjects;
using Rhino.UI;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using UDTools.Helpers;
using UDTools.Models;

namespace UDTools.Connectors
{
    public class CSV
    {
        // This method reads UDSites_XXXX.csv. These definitions derive from File / Import / Honeybee Format on NYC's bytes collaboration server.
        // It's a surprisingly minimal format that links Zoning Lots to Zoning Sites and rationalizes which zoning districts are in use across a scenario of study.
        public static bool Sites()
        {
            var izr = UDToolsPlugin.Instance;

            // Nonblocking pop up. Allows user to export CSV and then import new Sites CSV and have them placed.
            var openFile = new OpenFileDialog();
            if (!openFile.ShowOpenDialog()) return false;

            // The tables are cleared only after a file is chosen, so cancelling keeps the current
            // sites and scenarios. A read that fails partway leaves them empty or partly filled.
            izr.SiteTable.Clear();
            izr.ScenarioTable.Clear();

            using (var reader = new StreamReader(openFile.FileName))
            using (var csv = new CsvReader(reader, CultureInfo.InvariantCulture))
            {
                // Remove this from site once sites are updated.
                List<Site> recSites = new List<Site>();
                // The first Read moves onto the header row, and ReadHeader stores it. GetField by
                // column name depends on that stored header.
                csv.Read();
                csv.ReadHeader();

                // Create site models per UDSiteRecord
                while (csv.Read())
                {

                    // NOTE: Mapping to UDSite is not quite ready because Site Models are to be updated to account for:
                    // Multiple Zoning districts per Site, and
                    // existence of MAP Type Zoning Districts for Contexts and Site Plans.
                    // Until this is ready, arrows are used
                    var record = new Site
                    {
                        ID = csv.GetField("ID"),
                        Note = csv.GetField("Note"),
                        Group = csv.GetField("Group"),
                        Scenarios = new Dictionary<Scenario, ZoningRules>(),
                        LotIDs = new List<string>()
                    };
                    // Slurp dynamic headers with scenarios.
                    var dynamicScenarioHeaders = csv.Context.HeaderRecord.ToList().Where(field => field.Contains("Zone")).ToList();

                    var zoningMap = new ZoningCalculator();

                    // Any column whose header contains "Zone" is a scenario column. The scenario
                    // name is the header with every "Zone" removed, so "BuildZone" becomes
                    // "Build".
                    foreach (string header in dynamicScenarioHeaders)
                    {
                        // Grab Scenario Names and Create New Scenarios I Haven't Yet Seen.
                        var scenarioName = header.Replace("Zone", "");
                        var zoneCode = csv.GetField(header);
                        Scenario scenarioToAdd;
                        // Scenarios are shared across rows by ID. The first row creates them and
                        // later rows reuse them.
                        if (izr.ScenarioTable.ToList().Exists(s => s.ID == scenarioName))
                        {
                            scenarioToAdd = izr.ScenarioTable.ToList().Find(s => s.ID == scenarioName);
                        }
                        else
                        {
                            scenarioToAdd = new Scenario(scenarioName);
                            izr.ScenarioTable.Add(scenarioToAdd);
                            RhinoApp.WriteLine("Added Scenario: {0}", scenarioName);
                        }

                        // Grab Zoning Districts and Begin Bulk Parsing
                        // This will eventually be migrated to list, but I've used lookup for simplicity until Site model is updated.

                        ZoningRules rules = zoningMap.Lookup(zoneCode);
                        // Dictionary.Add throws if two headers reduce to the same scenario name,
                        // for example "AZone" and "ZoneA" both become "A".
                        record.Scenarios.Add(scenarioToAdd, rules);
                    }

                    // Append Zone Factor Records to Zoning Lots that were created when importing PLUTO (Analysis needs zoning factors)
                    var lots = csv.GetField("TaxLots").Split(',').Select((lot) => lot.Trim());
                    // Lot names are comma-separated and trimmed. A name with no existing lot gets
                    // a name-only placeholder, so the site can still reference it. LotIDs keeps
                    // every name, duplicates included.
                    foreach (string lotName in lots)
                    {
                        var lot = izr.TaxLotTable.FirstOrDefault(l => l.Name == lotName);
                        if (lot != null)
                        {
                            RhinoApp.WriteLine($"Using existing Lot: {lotName}.");
                        }
                        else
                        {
                            RhinoApp.WriteLine($"Lot not found: {lotName}.");
                            lot = new TaxLot
                            {
                                Name = lotName
                            };
                            izr.TaxLotTable.Add(lot);
                        }
                        record.LotIDs.Add(lotName);
                        // Zoning Attributes are updated when Scenarios are updated from RWCDS (IZR.ApplyScenario)
                    }

                    // Locate the Zoning Lot and Assign it to the Site.
                    // IZR needs to be able to handle multiple zip codes per site (for complex Sites).
                    // Lots need to become Zoning Lots when Scenario activated. This method of "Shadowing" might be the solution?
                    record.TryGetZoningLot();
                    // Rows whose lots do not form one boundary are dropped. Placeholder lots and
                    // scenarios created for those rows stay in their tables.
                    if (record.ZoningLot.Boundary2D == null)
                    {
                        RhinoApp.WriteLine($"The lots of Site {record.ID} do not form one Zoning Lot.");
                        continue;
                    }
                    recSites.Add(record);
                }

                // Sites are added only after the whole file has been read.
                recSites.ForEach((r => izr.SiteTable.Add(r)));
                // Layers are created for every scenario, including scenarios seen only on dropped
                // rows.
                izr.ScenarioTable.ToList().ForEach(s => LayerManager.CreateScenarioLayers(s.ID));
            }

            RhinoApp.WriteLine("Done reading");
            return true;
        }

        /// <summary>
        /// Replaces ZoneRulesTable with the rows of the chosen CSV. Returns false only when the
        /// dialog is cancelled.
        /// </summary>
        public static bool Zoning()
        {
            var izr = UDToolsPlugin.Instance;

            var openFile = new OpenFileDialog();
            if (!openFile.ShowOpenDialog()) return false;
            izr.ZoneRulesTable.Clear();

            using (var reader = new StreamReader(openFile.FileName))
            using (var csv = new CsvReader(reader, CultureInfo.InvariantCulture))
            {
                // GetRecords is lazy, so it must be enumerated before the reader is disposed. The
                // loop below does this inside the using block.
                var records = csv.GetRecords<ZoningRules>();

                foreach (ZoningRules z in records)
                {
                    izr.ZoneRulesTable.Add(z);
                }
            }
            foreach (ZoningRules z in izr.ZoneRulesTable)
            {
                RhinoApp.WriteLine($"Added Custom Zone: {z.ID}");
            }
            return true;
        }

        public static bool LoadTaxLotAttributes(RhinoDoc doc)
        {
            var izr = UDToolsPlugin.Instance;

            var (taxlotName, taxlotLayer, taxlotColor) = LayerManager.GetBaseLayerProperties(BaseLayer.TaxLot);
            // Collect lot objects on the layer outlined in the addon file
            var objects = LayerManager.GetLayerObjects(doc, taxlotLayer);

            var dialog = new OpenFileDialog();
            if (!dialog.ShowOpenDialog()) return false;
            // After this clear, only CSV rows that match an object become TaxLots. Unmatched rows
            // are dropped.
            izr.TaxLotTable.Clear();

            // Due to some tomfoolery with C#'s weak CSVRecord model, we need to pass an annonymous object
            // Probably, the case of the header cells is inconsistent in our CSVs, The below will specify whats
            // is capitalized and whats not. Previously, we used a JSON cache to not worry about these conventions.
            // Not a massive issue, but should probably be sorted out at some point.
            var prepareHeadForMatch = new CsvConfiguration(CultureInfo.InvariantCulture)
            {
                PrepareHeaderForMatch = (header, index) => header.ToLower()
            };


            // The configuration lowercases headers before matching, so column names match the
            // PlutoLot members regardless of capitalization.
            using (var reader = new StreamReader(dialog.FileName))
            using (var csv = new CsvReader(reader, prepareHeadForMatch))
            {

                var plutoRecords = csv.GetRecords<PlutoLot>();


                foreach (PlutoLot lot in plutoRecords)
                {
                    // "F0" writes BBL with no decimals, so 1000010001.0 becomes "1000010001", the
                    // form used as object names. When several objects share that name, the first
                    // one is used.
                    var bblstring = lot.BBL.ToString("F0");
                    var matchedObject = objects
                        .Where(l => l.Name == bblstring)
                        .FirstOrDefault();
                    if (matchedObject != null)
                    {
                        RhinoApp.WriteLine($"Restored Lot {lot.BBL.ToString()} from PLUTO");
                        var matchedRef = new ObjRef(matchedObject);
                        var newLot = new TaxLot(lot, matchedRef);
                        izr.TaxLotTable.Add(newLot);

                    }
                }


            }
            return true;
        }

        // Export Current Scenario to CSV
        public static void ExportScenarioCSV(string path)
        {

            var izr = UDToolsPlugin.Instance;
            var sites = izr.SiteTable;
            // The current scenario is applied first so the written sites reflect it.
            izr.ApplyScenario();

            using (var writer = new StreamWriter(path))
            using (var csv = new CsvWriter(writer, CultureInfo.InvariantCulture))
            {
                csv.Configuration.RegisterClassMap<SiteCSVMap>();
                csv.WriteRecords(sites);
                RhinoApp.WriteLine($"Wrote scenario CSV to {path}.");
            }

        }

    }
}
