/*
 * Models a development site built from tax lots and computes its floor areas, FAR, unit and room
 * counts, and parking, loading and bike parking needs for a scenario. ApplyScenario drives the
 * work: it fills the GFA and ZFA buckets either from summed lot data or from Breps on the
 * scenario's site sublayers, then derives counts, utilized FAR and space requirements from those
 * buckets in a fixed order. LotIDs, Scenarios and ZoningLot must be set first, since ZoningLot
 * supplies base elevation, area and frontage and Scenarios supplies each scenario's rules.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using CsvHelper.Configuration;
using Newtonsoft.Json;
using Rhino.FileIO;
using Rhino.Geometry;
using Rhino.Input;
using Rhino.Input.Custom;
using System.Runtime.CompilerServices;
using UDTools.Helpers;
using UDTools.Commands;

namespace UDTools.Models
{
    public class Site
    {
        /// <summary>
        /// Creates only the result objects; Scenarios, LotIDs, Lots and ZoningLot stay null until
        /// assigned.
        /// </summary>
        public Site()
        {
            GFA = new AreaProperties();
            ZFA = new AreaProperties();
            Counts = new CountProperties();
            Dims = new DistanceProperties();
            BikeParkingRequired = new ParkingProperties();
            LoadingRequired = new ParkingProperties();
            ParkingRequired = new ParkingProperties();
            AllowedFAR = new RatioProperties();
            UtilizedFAR = new RatioProperties();
        }

        // Site data
        public Dictionary<Scenario, ZoningRules> Scenarios { get; set; }
        /// <summary>
        /// Names compared with TaxLot.Name in the plugin's TaxLotTable by TryGetLots.
        /// </summary>
        public List<string> LotIDs { get; set; }
        public List<TaxLot> Lots { get; set; }
        public ZoningLot ZoningLot { get; set; }

        // Site results object properties
        public AreaProperties GFA { get; set; }
        public AreaProperties ZFA { get; set; }
        public CountProperties Counts { get; set; }
        public DistanceProperties Dims { get; set; }
        public ParkingProperties BikeParkingRequired { get; set; }
        public ParkingProperties LoadingRequired { get; set; }
        public ParkingProperties ParkingRequired { get; set; }
        public RatioProperties AllowedFAR { get; set; }
        public RatioProperties UtilizedFAR { get; set; }

        // Data import/export columns
        public string Group { get; set; }
        public string ID { get; set; }
        public string Note { get; set; }
        public string Blank { get; set; }

        /// <summary>
        /// Resolves each ID to the first lot with that Name. Unknown IDs are skipped, duplicate IDs
        /// add the same lot again, and the order follows LotIDs.
        /// </summary>
        public List<TaxLot> TryGetLots()
        {
            List<TaxLot> outLots = new List<TaxLot>();
            foreach (string id in LotIDs)
            {
                TaxLot lot = UDToolsPlugin.Instance.TaxLotTable
                    .FirstOrDefault(l => l.Name == id);
                if (lot != null) outLots.Add(lot);
            }
            return outLots;
        }

        /// <summary>
        /// Rebuilds ZoningLot from the lots found now. ApplyScenario reads ZoningLot but never
        /// rebuilds it, so run this after LotIDs or the lot table change.
        /// </summary>
        public void TryGetZoningLot()
        {
            var outLots = TryGetLots();
            ZoningLot = new ZoningLot(outLots);
        }

        public bool TryGetExistingEnvelope(Scenario scenario, out ZoningEnvelope result)
        {

            var layerName = scenario.GetLayerName();
            // Breps come from the scenario layer's envelope sublayer for this site. Only the first
            // is used, and an empty result returns false with a null envelope.
            List<Brep> result_geom = LayerManager.GetSiteLayerBreps(layerName + "::envelope", this);

            if (result_geom.Count < 1)
            {
                result = null;
                return false;
            }
            else
            {
                Brep brep = result_geom.ElementAt(0);
                result = new ZoningEnvelope(brep, scenario);
                return true;
            }
        }

        /// <summary>
        /// Re-runs with the plugin's current scenario, which Scenario.MakeCurrent sets;
        /// ScenarioCurrent must be a valid index into ScenarioTable.
        /// </summary>
        public void ApplyScenario()
        {
            // just for re-apply
			UDToolsPlugin p = UDToolsPlugin.Instance;
            Scenario scn = p.ScenarioTable[p.ScenarioCurrent];
            ApplyScenario(scn);
        }

        public void ApplyScenario(Scenario scenario)
        {
            var sublayers = LayerManager.GetSiteSublayerBreps(scenario.GetLayerName(), this);

            // Counts sublayers whose key equals an upper-cased UseCategory name, which tells
            // whether NoAction has modelled use geometry; keys in other letter case don't match.
            var majorUses = Enum.GetNames(typeof(UseCategory))
                .Select(n => n.ToUpper());
            var modelBreps = sublayers
                .Where(i => (majorUses.Contains(i.Key)))
                .Count();

            // The rules lookup throws KeyNotFoundException when this site has no entry for the
            // scenario, before any result changes.
            var rules = Scenarios[scenario];
            // Existing always uses lot data. NoAction uses the model only when at least one use
            // sublayer exists and lot data otherwise. Any other ID uses the model.
            switch (scenario.ID)
            {
                case "Existing":
                    ApplyPluto();
                    break;
                case "NoAction":
                    if (modelBreps > 0)
                    {
                        ApplyModel(scenario);
                    } else
					{
                        ApplyPluto();
                    }
                    break;
                default:
					ApplyModel(scenario);
                    break;
            }
            // Stores the rule set's ID on the zoning lot alongside these results.
            ZoningLot.ZonesScenario = rules.ID;

            // applies to current & future
            Counts.Lots = TryGetLots().Count; // count lots
            // The steps below read Counts and ZFA, so they must run after the fill above. Units
            // are counted before parking and bike parking use them, and loading resets its own
            // values first.
            CountHotelRooms();
            CountResidentialUnits();

            CalculateUtilizedFAR();
            CalculateParking(scenario);
            CalculateLoading(scenario);
            CalculateBikeParking();
        }

        public void ZoomTo()
        {
            var box = new BoundingBox(ZoningLot.Boundary2D);
            ViewManager.ZoomToBox(box);
        }

        /// <summary>
        /// Adds each lot's area figures into GFA by reflection. A TaxLot property is used only when
        /// AreaProperties has one with the same name and type, and ZFA is derived from the running
        /// GFA sum rather than added lot by lot.
        /// </summary>
        private void ApplyPluto()
        {
            // mapping properties
            var props = new AreaProperties().GetType().GetProperties();
            var lotProps = new TaxLot().GetType().GetProperties();
            var ignoreProps = new string[] { "ID", "ZonesExisting" };

            // reset props
            var outLots = TryGetLots();
            // Both buckets are zeroed so a repeat run starts from nothing instead of adding to the
            // last result.
            GFA.Reset();
            ZFA.Reset();

            foreach (TaxLot l in outLots)
            {
                foreach (var lp in lotProps)
                {
                    var ap_all = props
                        .Where(ap => ap.Name == lp.Name)
                        .Where(ap => ap.PropertyType == lp.PropertyType);
                    foreach (var ap in ap_all)
                    {
                        if (ignoreProps.Contains(ap.Name)) continue;

                        // set value for gfa
                        int lotValue = (int)lp.GetValue(l);
                        // The int casts hold because matched properties share a type and every
                        // AreaProperties property is int.
                        int siteValue = (int)ap.GetValue(GFA);
                        int total = lotValue + siteValue;
                        ap.SetValue(GFA, total);

                        // set value for zfa, must be iterative
                        bool isRes = ap.Name == "Residential";
                        // ZFA is overwritten from the running total, so after the last lot it is
                        // GFAToZFA of the whole sum. With lots of 1000 and 500 residential, the
                        // first gives GFA 1000 and ZFA GFAToZFA(1000); the second gives GFA 1500
                        // and ZFA GFAToZFA(1500).
                        int zoned_i = CalcHelpers.GFAToZFA(total, isRes: isRes);
                        ap.SetValue(ZFA, zoned_i);
                    }
                }
            }
        }

        /// <summary>
        /// Sorts each Brep on the scenario's site sublayers into a major use bucket, taken from the
        /// first two characters of the sublayer name, and a detail bucket, taken from the text
        /// after its first underscore. Area and distance buckets are zeroed first so repeated runs
        /// don't accumulate. Each Brep's ZFA share is converted separately, with first-storey
        /// handling, and the tallest non-envelope Brep sets the height.
        /// </summary>
        private void ApplyModel(Scenario s)
        {
            // important values
            double height = 0;
            double baseElevation = ZoningLot.BasePlaneElevation;

            // make sure we're fresh
            GFA.Reset();
            ZFA.Reset();
            Dims.Reset();

			UDToolsPlugin p = UDToolsPlugin.Instance;
            var sublayers = LayerManager.GetSiteSublayerBreps(s.GetLayerName(), this);

            foreach (var sublayer in sublayers)
            {
                string sublayerName = sublayer.Key;
                List<Brep> breps = sublayer.Value;
                // A new set is made for each sublayer. On a 05 sublayer the major case marks
                // hotel, so a hotel detail key there adds nothing more. A hotel detail key under
                // another code still adds to Hotel.
                HashSet<string> hasHotel = new HashSet<string>(); // keeps hotel area from being counted twice
                string majorUse = "";
                // Names shorter than two characters throw ArgumentOutOfRangeException. Names that
                // don't start with a listed code, such as parking, fall to the default case.
                string majorKey = sublayerName.Substring(0, 2); // e.g. "01_apt"
                // This is null when the name has no underscore, and null matches no detail case;
                // for 03_school it is school.
                string minorKey = sublayerName.Split('_').ElementAtOrDefault(1); // e.g. "01_apt"

                foreach (Brep brep in breps)
                {
                    // pre-calcs
                    var bbox = brep.GetBoundingBox(true);
                    // True when the Brep's bottom lies strictly within 5 of the base elevation:
                    // with base 100, a bottom of 97 qualifies and a bottom of 105 does not.
                    bool isFirstStorey = bbox.Min.Z - 5 < baseElevation && baseElevation < bbox.Min.Z + 5;
                    if (!sublayerName.Contains("envelope"))
                    {
                        // Height starts at 0, so Breps wholly below the base plane never make it
                        // negative.
                        height = Math.Max(height, bbox.Max.Z - baseElevation);
                    }
                    int gfa_i = CalcHelpers.MeasureGFA(brep);
                    switch (majorKey)
                    {
                        // Residential                             
                        case "01":
                        case "02":
                            majorUse = "RESIDENTIAL";
                            GFA.Residential += gfa_i;
                            ZFA.Residential += CalcHelpers.GFAToZFA(gfa_i, isFirstStorey, isRes: true);
                            break;
                        // Community Facility
                        case "03":
                        case "04":
                            majorUse = "COMMUNITYFACILITY";
                            GFA.CommunityFacility += gfa_i;
                            ZFA.CommunityFacility += CalcHelpers.GFAToZFA(gfa_i, isFirstStorey, isRes: true);
                            break;
                        // Hotel
                        case "05":
                            // Hotel area is added to Commercial as well, so Commercial includes
                            // hotel space.
                            hasHotel.Add("hotel");
                            GFA.Hotel += gfa_i;
                            ZFA.Hotel += CalcHelpers.GFAToZFA(gfa_i, isFirstStorey);
                            majorUse = "COMMERCIAL";
                            GFA.Commercial += gfa_i;
                            ZFA.Commercial += CalcHelpers.GFAToZFA(gfa_i, isFirstStorey);
                            break;
                        // Commercial
                        case "06":
                        case "07":
                        case "08":
                        case "09":
                        case "10":
                        case "11":
                        case "12":
                        case "13":
                        case "14":
                        case "15":
                            majorUse = "COMMERCIAL";
                            GFA.Commercial += gfa_i;
                            ZFA.Commercial += CalcHelpers.GFAToZFA(gfa_i, isFirstStorey);
                            break;
                        // General Service
                        case "16":
                            // The plugin assumption decides whether code 16 counts as commercial
                            // or manufacturing.
                            if (p.Assumptions.TREATGENERALSERVICEASCOMMERCIAL)
                            {
                                majorUse = "COMMERCIAL";
                                GFA.Commercial += gfa_i;
                                ZFA.Commercial += CalcHelpers.GFAToZFA(gfa_i, isFirstStorey);
                            }
						    else
						    {
                                majorUse = "MANUFACTURING";
                                GFA.Manufacturing += gfa_i;
                                ZFA.Manufacturing += CalcHelpers.GFAToZFA(gfa_i, isFirstStorey);                            
                            }
                            break;
                        // Warehouse/Industrial
                        case "17":
                        case "18":
                            majorUse = "MANUFACTURING";
                            GFA.Manufacturing += gfa_i;
                            ZFA.Manufacturing += CalcHelpers.GFAToZFA(gfa_i, isFirstStorey);
                            break;
                        // Other codes add nothing here and leave majorUse empty for the whole
                        // sublayer.
                        default:
                            break;
                    }

                    // break out values, dupe into type special bucket
                    switch (minorKey)
                    {
                        // Detail buckets repeat area already counted in a major bucket, and
                        // ApplyTotal does not sum them.
                        case "medical-office":
                            GFA.MedicalOffice += gfa_i;
                            ZFA.MedicalOffice += CalcHelpers.GFAToZFA(gfa_i, isFirstStorey);
                            break;
                        case "school":
                            GFA.School += gfa_i;
                            ZFA.School += CalcHelpers.GFAToZFA(gfa_i, isFirstStorey);
                            break;
                        case "house-of-worship":
                            GFA.HouseOfWorship += gfa_i;
                            ZFA.HouseOfWorship += CalcHelpers.GFAToZFA(gfa_i, isFirstStorey);
                            break;
                        case "local-retail":
                            GFA.LocalRetail += gfa_i;
                            ZFA.LocalRetail += CalcHelpers.GFAToZFA(gfa_i, isFirstStorey);
                            break;
                        case "destination-retail":
                            GFA.DestinationRetail += gfa_i;
                            ZFA.DestinationRetail += CalcHelpers.GFAToZFA(gfa_i, isFirstStorey);
                            break;
                        case "supermarket":
                            GFA.Supermarket += gfa_i;
                            ZFA.Supermarket += CalcHelpers.GFAToZFA(gfa_i, isFirstStorey);
                            break;
                        case "office":
                            GFA.Office += gfa_i;
                            ZFA.Office += CalcHelpers.GFAToZFA(gfa_i, isFirstStorey);
                            break;
                        case "life-sciences":
                            GFA.LifeSciences += gfa_i;
                            ZFA.LifeSciences += CalcHelpers.GFAToZFA(gfa_i, isFirstStorey);
                            break;
                        case "hotel":
                            if (!hasHotel.Contains("hotel"))
                            {
                                GFA.Hotel += gfa_i;
                                ZFA.Hotel += CalcHelpers.GFAToZFA(gfa_i, isFirstStorey);
                            }
                            break;
                        case "warehouse":
                            GFA.Warehouse += gfa_i;
                            ZFA.Warehouse += CalcHelpers.GFAToZFA(gfa_i, isFirstStorey);
                            break;
                        case "self-storage":
                            GFA.SelfStorage += gfa_i;
                            ZFA.SelfStorage += CalcHelpers.GFAToZFA(gfa_i, isFirstStorey);
                            break;
                        case "auto-related":
                            GFA.AutoRelated += gfa_i;
                            ZFA.AutoRelated += CalcHelpers.GFAToZFA(gfa_i, isFirstStorey);
                            break;
                        case "industrial":
                            GFA.Industrial += gfa_i;
                            ZFA.Industrial += CalcHelpers.GFAToZFA(gfa_i, isFirstStorey);
                            break;
                        case "other":
                            // Filed by this Brep's major use; under residential or an unlisted
                            // code it adds nothing.
                            if (majorUse == "COMMUNITYFACILITY")
                            {
                                GFA.CommunityFacilityOther += gfa_i;
                                ZFA.CommunityFacilityOther += CalcHelpers.GFAToZFA(gfa_i, isFirstStorey);
                            }
                            else if (majorUse == "COMMERCIAL")
                            {
                                GFA.CommercialOther += gfa_i;
                                ZFA.CommercialOther += CalcHelpers.GFAToZFA(gfa_i, isFirstStorey);
                            }
                            else if (majorUse == "MANUFACTURING")
                            {
                                GFA.ManufacturingOther += gfa_i;
                                ZFA.ManufacturingOther += CalcHelpers.GFAToZFA(gfa_i, isFirstStorey);
                            }
                            break;
                    }

                    // parking, loading, bike (outside indiv area conditionals)
                    switch (sublayerName)
                    {
                        // The switch matches the whole sublayer name, so only names exactly
                        // parking, loading or bikeparking count here, and they add GFA only, never
                        // ZFA.
                        case "parking":
                            GFA.Parking += gfa_i;
                            break;
                        case "loading":
                            GFA.Loading += gfa_i;
                            break;
                        case "bikeparking":
                            GFA.BikeParking += gfa_i;
                            break;
                        default:
                            break;
                    }
                }
            }

            // apply breakouts
            Dims.HeightFromBasePlane = height;
            Dims.BasePlaneElevation = baseElevation;
            Dims.Frontage = ZoningLot.GetFrontage();

            // GFA properties calc individually, total calc later, ZFA same
            GFA.ApplyTotal();
            ZFA.ApplyTotal();
        }

        private void CountHotelRooms()
        {
            // This is integer division because the result goes to an int property: 10,000 hotel
            // ZFA at 300 per room gives 33 rooms.
            Counts.HotelRooms = ZFA.Hotel / UDToolsPlugin.Instance.Assumptions.HOTELROOMAREA; 
        }

        private void CountResidentialUnits()
        {
            // Same integer division: 9,500 residential ZFA at 1,000 per unit gives 9 units.
            Counts.ResidentialUnits = ZFA.Residential / UDToolsPlugin.Instance.Assumptions.RESIDENTIALUNITAREA;
        }

        /// <summary>
        /// Each use's spaces are floored, then kept only when strictly above that use's waiver,
        /// otherwise zero. Residential starts from unit count times a percentage; the others start
        /// from ZFA divided by a factor. For example, 120 units at 0.4 give 48 spaces, kept with a
        /// waiver of 10 but zeroed with a waiver of 48.
        /// </summary>
        private void CalculateParking(Scenario s)
        {
			UDToolsPlugin p = UDToolsPlugin.Instance;
            ZoningRules r = Scenarios[s];

            // parking spaces (saving facility commercial for later loading)
            int s_res = (int)System.Math.Floor(Counts.ResidentialUnits * r.ResidentialParkingPct);
            ParkingRequired.SpacesResidential = s_res > r.ResidentialParkingWaiver ? s_res : 0;
            int s_comfac = (int)System.Math.Floor(ZFA.CommunityFacility / r.CommunityFacilityParkingFactor);
            ParkingRequired.SpacesCommunityFacility = s_comfac > r.CommunityFacilityParkingWaiver ? s_comfac : 0;
            int s_comm = (int)System.Math.Floor(ZFA.Commercial / r.CommercialParkingFactor);
            ParkingRequired.SpacesCommercial = s_comm > r.CommercialParkingWaiver ? s_comm : 0;
            int s_man = (int)System.Math.Floor(ZFA.Manufacturing / r.ManufacturingParkingFactor);
            ParkingRequired.SpacesManufacturing = s_man > r.ManufacturingParkingWaiver ? s_man : 0;

            int total_s = 
                ParkingRequired.SpacesResidential 
                + ParkingRequired.SpacesCommunityFacility 
                + ParkingRequired.SpacesCommercial
                + ParkingRequired.SpacesManufacturing;
            ParkingRequired.SpacesTotal = total_s;
            ParkingRequired.Area = ParkingRequired.SpacesTotal * p.Assumptions.PARKINGSPACEAREA;
        }

        private void CalculateLoading(Scenario s)
        {
			UDToolsPlugin p = UDToolsPlugin.Instance;
            ZoningRules r = Scenarios[s];
            // The reset comes first because uses whose loading threshold isn't positive are
            // skipped and would otherwise keep old values.
            LoadingRequired.Reset();

            // loading spaces (use special loading thresholds, then combine with parking totals)
            if (r.CommunityFacilityLoading > 0) LoadingRequired.SpacesCommunityFacility = (int)System.Math.Floor(ZFA.CommunityFacility / r.CommunityFacilityLoading);
            if (r.CommercialLoading > 0) LoadingRequired.SpacesCommercial = (int)System.Math.Floor(ZFA.Commercial / r.CommercialLoading);
            if (r.ManufacturingLoading > 0) LoadingRequired.SpacesManufacturing = (int)System.Math.Floor(ZFA.Manufacturing / r.ManufacturingLoading);
            
            int total_s =  LoadingRequired.SpacesCommunityFacility + LoadingRequired.SpacesCommercial + LoadingRequired.SpacesManufacturing;
            LoadingRequired.SpacesTotal = total_s;
            LoadingRequired.Area = LoadingRequired.SpacesTotal * p.Assumptions.LOADINGSPACEAREA;
        }

        /// <summary>
        /// Counts one space per 2 units and one per 10,000 ZFA for community facility and for
        /// commercial, each floored. Unless the total exceeds 3, every value is reset to zero. For
        /// example, 7 units give 3 and 25,000 commercial ZFA gives 2, so 5 spaces are kept.
        /// </summary>
        private void CalculateBikeParking()
        {
			UDToolsPlugin p = UDToolsPlugin.Instance;

            // constant thresholds
            int minSpaces = 3; // greater than 3
            double resFac = 0.5; // 1 per 2 units
            double commFacFac = 10000; //1 per 10,000 gsf
            double commFac = 10000; //1 per 10,000 gsf

            BikeParkingRequired.SpacesResidential = (int)System.Math.Floor(Counts.ResidentialUnits * resFac);
            BikeParkingRequired.SpacesCommunityFacility = (int)System.Math.Floor(ZFA.CommunityFacility / commFacFac);
            BikeParkingRequired.SpacesCommercial = (int)System.Math.Floor(ZFA.Commercial / commFac);

            int total_s = BikeParkingRequired.SpacesResidential + BikeParkingRequired.SpacesCommunityFacility + BikeParkingRequired.SpacesCommercial;
            if (total_s > minSpaces)
            {
                BikeParkingRequired.SpacesTotal = total_s;
                BikeParkingRequired.Area = BikeParkingRequired.SpacesTotal * p.Assumptions.BIKEPARKINGSPACEAREA;
            } else
            {
                // A total of 3 or fewer clears the per-use counts and area too, not just the
                // total.
                BikeParkingRequired.Reset();
            }
        }

        /// <summary>
        /// Divides each major ZFA by the zoning lot area and sums the four ratios, so the lot area
        /// must be non-zero for finite results.
        /// </summary>
        private void CalculateUtilizedFAR()
        {
            UtilizedFAR.Residential = ZFA.Residential / ZoningLot.Area;
            UtilizedFAR.CommunityFacility = ZFA.CommunityFacility / ZoningLot.Area;
            UtilizedFAR.Commercial = ZFA.Commercial / ZoningLot.Area;
            UtilizedFAR.Manufacturing = ZFA.Manufacturing / ZoningLot.Area;
            double[] fars = { UtilizedFAR.Residential, UtilizedFAR.CommunityFacility, UtilizedFAR.Commercial, UtilizedFAR.Manufacturing };
            UtilizedFAR.Total = fars.Sum();
        }
    }
}
