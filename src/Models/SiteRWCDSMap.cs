/*
 * Flattens one Site into a row of string properties, reading the same nested parts of Site that
 * the CSV class map reads but turning every number into text at construction time. The constructor
 * holds all the logic. It copies each value once, derives three rounded-up shares of the
 * residential unit count, and converts provided parking area into whole spaces using the
 * parking-space area from the plugin's shared assumptions. After construction the properties are
 * plain settable strings, so later changes to the Site show up only in a newly built instance.
 */
using System.Linq;

namespace UDTools.Models
{
    /// <summary>
    /// Holds only strings, so a consumer sees preformatted text. The parameterless ToString calls
    /// format numbers with the current culture.
    /// </summary>
    public class SiteRWCDSMap
    {
        /// <summary>
        /// Needs a fully populated Site. The code dereferences s and its ZoningLot, ZFA, GFA,
        /// Counts, ParkingRequired, LoadingRequired, BikeParkingRequired, UtilizedFAR, Dims and
        /// LotIDs without checks, so a null in any of them throws before the object is complete.
        /// </summary>
        public SiteRWCDSMap(Site s)
        {
            // The plugin singleton is fetched once and used only for the parking-space area in the
            // ParkingProv calculation.
            UDToolsPlugin udToolsPlugin = UDToolsPlugin.Instance;

            SiteID = s.ID;
            // The lot count is the number of entries in LotIDs, counted through LINQ, rather than
            // the stored Counts.Lots value that the CSV map exports.
            LotCount = s.LotIDs.Count().ToString();
            ZoningLotArea = s.ZoningLot.Area.ToString();
            // Text members such as the zones, Group and Note are assigned as they are, so they can
            // stay null, while numeric members are always converted to text.
            ZoningExisting = s.ZoningLot.ZonesExisting;
            ZoningProposed = s.ZoningLot.ZonesScenario;
            Group = s.Group;
            ResidentialZFA = s.ZFA.Residential.ToString();
            ResidentialGFA = s.GFA.Residential.ToString();
            ResidentialUnits = s.Counts.ResidentialUnits.ToString();
            // Each share multiplies the unit count by a fraction and rounds up, so any partial
            // unit counts as a whole one. For example, 37 units gives 7.4, 9.25 and 11.1, stored
            // as 8, 10 and 12; zero units gives 0 for all three.
            ResidentialUnits20 = System.Math.Ceiling(s.Counts.ResidentialUnits*0.20).ToString();
            ResidentialUnits25 = System.Math.Ceiling(s.Counts.ResidentialUnits*0.25).ToString();
            ResidentialUnits30 = System.Math.Ceiling(s.Counts.ResidentialUnits*0.30).ToString();
            MedicalOfficeZFA = s.ZFA.MedicalOffice.ToString();
            MedicalOfficeGFA = s.GFA.MedicalOffice.ToString();
            SchoolZFA = s.ZFA.School.ToString();
            SchoolGFA = s.GFA.School.ToString();
            WorshipZFA = s.ZFA.HouseOfWorship.ToString();
            WorshipGFA = s.GFA.HouseOfWorship.ToString();
            CFOtherZFA = s.ZFA.CommunityFacilityOther.ToString();
            CFOtherGFA = s.GFA.CommunityFacilityOther.ToString();
            CommunityFacilityZFA = s.ZFA.CommunityFacility.ToString();
            CommunityFacilityGFA = s.GFA.CommunityFacility.ToString();
            LocalRetailZFA = s.ZFA.LocalRetail.ToString();
            LocalRetailGFA = s.GFA.LocalRetail.ToString();
            DestRetailZFA = s.ZFA.DestinationRetail.ToString();
            DestRetailGFA = s.GFA.DestinationRetail.ToString();
            SupermarketZFA = s.ZFA.Supermarket.ToString();
            SupermarketGFA = s.GFA.Supermarket.ToString();
            OfficeZFA = s.ZFA.Office.ToString();
            OfficeGFA = s.GFA.Office.ToString();
            LifeScienceZFA = s.ZFA.LifeSciences.ToString();
            LifeScienceGFA = s.GFA.LifeSciences.ToString();
            CommercialOtherZFA = s.ZFA.CommercialOther.ToString();
            CommercialOtherGFA = s.GFA.CommercialOther.ToString();
            HotelZFA = s.ZFA.Hotel.ToString();
            HotelGFA = s.GFA.Hotel.ToString();
            HotelRooms = s.Counts.HotelRooms.ToString();
            CommercialZFA = s.ZFA.Commercial.ToString();
            CommercialGFA = s.GFA.Commercial.ToString();
            WarehouseZFA = s.ZFA.Warehouse.ToString();
            WarehouseGFA = s.GFA.Warehouse.ToString();
            SelfStorageZFA = s.ZFA.SelfStorage.ToString();
            SelfStorageGFA = s.GFA.SelfStorage.ToString();
            AutoRelatedZFA = s.ZFA.AutoRelated.ToString();
            AutoRelatedGFA = s.GFA.AutoRelated.ToString();
            IndustrialZFA = s.ZFA.Industrial.ToString();
            IndustrialGFA = s.GFA.Industrial.ToString();
            ManufacturingOtherZFA = s.ZFA.ManufacturingOther.ToString();
            ManufacturingOtherGFA = s.GFA.ManufacturingOther.ToString();
            ManufacturingZFA = s.ZFA.Manufacturing.ToString();
            ManufacturingGFA = s.GFA.Manufacturing.ToString();
            ParkingReqRes = s.ParkingRequired.SpacesResidential.ToString();
            ParkingReqRes25 = "NOT DONE";
            ParkingReqRes30 = "NOT DONE";
            ParkingReqCF = s.ParkingRequired.SpacesCommunityFacility.ToString();
            ParkingReqCM = s.ParkingRequired.SpacesCommercial.ToString();
            ParkingReqM = s.ParkingRequired.SpacesManufacturing.ToString();
            ParkingReq = s.ParkingRequired.SpacesTotal.ToString();
            ParkingReqGFA = s.ParkingRequired.Area.ToString();
            // Provided spaces are the provided parking GFA divided by the assumed area per space,
            // rounded down so that only whole spaces count. For example, an area of 10,000 at 300
            // per space gives 33.33, stored as 33. Both operands are cast to float before
            // dividing, so a zero space area gives infinity or NaN rather than a divide-by-zero
            // exception.
            ParkingProv = System.Math.Floor((float)s.GFA.Parking / (float)udToolsPlugin.Assumptions.PARKINGSPACEAREA).ToString();
            ParkingProvGFA = s.GFA.Parking.ToString();
            LoadingReq = s.LoadingRequired.SpacesTotal.ToString();
            LoadingReqGFA = s.LoadingRequired.Area.ToString();
            LoadingProvGFA = s.GFA.Loading.ToString();
            BikeParkingReq = s.BikeParkingRequired.SpacesTotal.ToString();
            BikeParkingReqGFA = s.BikeParkingRequired.Area.ToString();
            BikeParkingProvGFA = s.GFA.BikeParking.ToString();
            // Totals, utilized FAR and height are copied from values already stored on the Site;
            // nothing here sums the per-use figures.
            TotalZFA = s.ZFA.Total.ToString();
            TotalGFA = s.GFA.Total.ToString();
            FARResidential = s.UtilizedFAR.Residential.ToString();
            FARCommunityFacility = s.UtilizedFAR.CommunityFacility.ToString();
            FARCommercial = s.UtilizedFAR.Commercial.ToString();
            FARManufacturing = s.UtilizedFAR.Manufacturing.ToString();
            FARTotal = s.UtilizedFAR.Total.ToString();
            HeightTotal = s.Dims.HeightFromBasePlane.ToString();
            Note = s.Note;
        }

        public string SiteID { get; set; }
        public string LotCount { get; set; }
        public string ZoningLotArea { get; set; }
        public string ZoningExisting { get; set; }
        public string ZoningProposed { get; set; }
        public string Group { get; set; }
        public string ResidentialZFA { get; set; }
        public string ResidentialGFA { get; set; }
        public string ResidentialUnits { get; set; }
        /// <summary>
        /// These three hold the rounded-up 20, 25 and 30 percent shares of ResidentialUnits
        /// computed in the constructor.
        /// </summary>
        public string ResidentialUnits20 { get; set; }
        public string ResidentialUnits25 { get; set; }
        public string ResidentialUnits30 { get; set; }
        public string MedicalOfficeZFA { get; set; }
        public string MedicalOfficeGFA { get; set; }
        public string SchoolZFA { get; set; }
        public string SchoolGFA { get; set; }
        public string WorshipZFA { get; set; }
        public string WorshipGFA { get; set; }
        public string CFOtherZFA { get; set; }
        public string CFOtherGFA { get; set; }
        public string CommunityFacilityZFA { get; set; }
        public string CommunityFacilityGFA { get; set; }
        public string LocalRetailZFA { get; set; }
        public string LocalRetailGFA { get; set; }
        public string DestRetailZFA { get; set; }
        public string DestRetailGFA { get; set; }
        public string SupermarketZFA { get; set; }
        public string SupermarketGFA { get; set; }
        public string OfficeZFA { get; set; }
        public string OfficeGFA { get; set; }
        public string LifeScienceZFA { get; set; }
        public string LifeScienceGFA { get; set; }
        public string CommercialOtherZFA { get; set; }
        public string CommercialOtherGFA { get; set; }
        public string HotelZFA { get; set; }
        public string HotelGFA { get; set; }
        public string HotelRooms { get; set; }
        public string CommercialZFA { get; set; }
        public string CommercialGFA { get; set; }
        public string WarehouseZFA { get; set; }
        public string WarehouseGFA { get; set; }
        public string SelfStorageZFA { get; set; }
        public string SelfStorageGFA { get; set; }
        public string AutoRelatedZFA { get; set; }
        public string AutoRelatedGFA { get; set; }
        public string IndustrialZFA { get; set; }
        public string IndustrialGFA { get; set; }
        public string ManufacturingOtherZFA { get; set; }
        public string ManufacturingOtherGFA { get; set; }
        public string ManufacturingZFA { get; set; }
        public string ManufacturingGFA { get; set; }
        public string ParkingReqRes { get; set; }
        public string ParkingReqRes25 { get; set; }
        public string ParkingReqRes30 { get; set; }
        public string ParkingReqCF { get; set; }
        public string ParkingReqCM { get; set; }
        public string ParkingReqM { get; set; }
        public string ParkingReq { get; set; }
        public string ParkingReqGFA { get; set; }
        /// <summary>
        /// ParkingProv is a count of spaces derived from area, while ParkingProvGFA holds the raw
        /// provided area it was derived from.
        /// </summary>
        public string ParkingProv { get; set; }
        public string ParkingProvGFA { get; set; }
        public string LoadingReq { get; set; }
        public string LoadingReqGFA { get; set; }
        public string LoadingProvGFA { get; set; }
        public string BikeParkingReq { get; set; }
        public string BikeParkingReqGFA { get; set; }
        public string BikeParkingProvGFA { get; set; }
        public string TotalZFA { get; set; }
        public string TotalGFA { get; set; }
        public string FARResidential { get; set; }
        public string FARCommunityFacility { get; set; }
        public string FARCommercial { get; set; }
        public string FARManufacturing { get; set; }
        public string FARTotal { get; set; }
        public string HeightTotal { get; set; }
        /// <summary>
        /// Copies Site.Note unchanged and is the last property.
        /// </summary>
        public string Note { get; set; }

    }
}
