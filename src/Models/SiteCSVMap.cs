/*
 * Declares the CsvHelper class map that binds a Site to a fixed table of columns, so sites are
 * written to or read from CSV with stable headers and positions. The constructor registers one
 * member map per column and gives each both a zero-based column index and a header name. Values
 * come from nested parts of Site: identity and counts, the zoning lot, ZFA and GFA figures for
 * each use, utilized FAR, height, and required versus provided parking, loading and bicycle space.
 * CsvHelper applies these maps once the class map is registered on a reader's or writer's context.
 */
using CsvHelper.Configuration;
using System.Linq;
using UDTools.Helpers;

namespace UDTools.Models
{
    /// <summary>
    /// Derives from ClassMap&lt;Site&gt;, so CsvHelper handles Site through the member maps built
    /// in the constructor instead of reflecting over every property of Site.
    /// </summary>
    public class SiteCSVMap : ClassMap<Site>
    {
        /// <summary>
        /// All mapping happens here. Each Map call takes a member expression, and the chained Index
        /// and Name calls set that member's column position and header text. Moving an index moves
        /// the column for every consumer of the file, so indexes and names need to change together.
        /// </summary>
        public SiteCSVMap()
        {
            Map(m => m.ID)
                .Index(0)
                .Name("Site ID");
            // The lot count comes from the stored Counts.Lots value. CsvHelper follows the member
            // chain Counts then Lots to get the value for each row.
            Map(m => m.Counts.Lots)
                .Index(1)
                .Name("Lot Count");
            // Columns 2 to 4 come from the site's zoning lot. The scenario zones are written under
            // the header "Proposed Zoning".
            Map(m => m.ZoningLot.Area)
                .Index(2)
                .Name("Zoning Lot Area");
            Map(m => m.ZoningLot.ZonesExisting)
                .Index(3)
                .Name("Existing Zoning");
            Map(m => m.ZoningLot.ZonesScenario)
                .Index(4)
                .Name("Proposed Zoning");
            Map(m => m.Group)
                .Index(5)
                .Name("Group");
            Map(m => m.Note)
                .Index(6)
                .Name("Note");
            // From index 7 to 52 the columns come in ZFA and GFA pairs. Each ZFA sits at an odd
            // index and its GFA at the even index after it; for example, Office uses 29 and 30.
            Map(m => m.ZFA.Residential)
                .Index(7)
                .Name("Residential ZFA");
            Map(m => m.GFA.Residential)
                .Index(8)
                .Name("Residential GFA");
            Map(m => m.ZFA.MedicalOffice)
                .Index(9)
                .Name("Medical Office ZFA");
            Map(m => m.GFA.MedicalOffice)
                .Index(10)
                .Name("Medical Office GFA");
            Map(m => m.ZFA.School)
                .Index(11)
                .Name("School ZFA");
            Map(m => m.GFA.School)
                .Index(12)
                .Name("School GFA");
            Map(m => m.ZFA.HouseOfWorship)
                .Index(13)
                .Name("House of Worship ZFA");
            Map(m => m.GFA.HouseOfWorship)
                .Index(14)
                .Name("House of Worship GFA");
            Map(m => m.ZFA.CommunityFacilityOther)
                .Index(15)
                .Name("Community Facility Other ZFA");
            Map(m => m.GFA.CommunityFacilityOther)
                .Index(16)
                .Name("Community Facility Other GFA");
            // The Community Facility pair at 17 and 18 comes after the medical office, school,
            // house of worship and other community facility pairs. Commercial at 37 and 38 and
            // Manufacturing at 49 and 50 likewise follow the pairs listed before them.
            Map(m => m.ZFA.CommunityFacility)
                .Index(17)
                .Name("Community Facility ZFA");
            Map(m => m.GFA.CommunityFacility)
                .Index(18)
                .Name("Community Facility GFA");
            Map(m => m.ZFA.LocalRetail)
                .Index(19)
                .Name("Local Retail ZFA");
            Map(m => m.GFA.LocalRetail)
                .Index(20)
                .Name("Local Retail GFA");
            Map(m => m.ZFA.LocalRetail)
                .Index(21)
                .Name("Local Retail ZFA");
            Map(m => m.GFA.LocalRetail)
                .Index(22)
                .Name("Local Retail GFA");
            Map(m => m.ZFA.DestinationRetail)
                .Index(23)
                .Name("Destination Retail ZFA");
            Map(m => m.GFA.DestinationRetail)
                .Index(24)
                .Name("Destination Retail GFA");
            Map(m => m.ZFA.Supermarket)
                .Index(25)
                .Name("Supermarket ZFA");
            Map(m => m.GFA.Supermarket)
                .Index(26)
                .Name("Supermarket GFA");
            Map(m => m.ZFA.Supermarket)
                .Index(27)
                .Name("Supermarket ZFA");
            Map(m => m.GFA.Supermarket)
                .Index(28)
                .Name("Supermarket GFA");
            Map(m => m.ZFA.Office)
                .Index(29)
                .Name("Office ZFA");
            Map(m => m.GFA.Office)
                .Index(30)
                .Name("Office GFA");
            Map(m => m.ZFA.LifeSciences)
                .Index(31)
                .Name("Life Sciences ZFA");
            Map(m => m.GFA.LifeSciences)
                .Index(32)
                .Name("Life Sciences GFA");
            Map(m => m.ZFA.CommercialOther)
                .Index(33)
                .Name("Commercial Other ZFA");
            Map(m => m.GFA.CommercialOther)
                .Index(34)
                .Name("Commercial Other GFA");
            Map(m => m.ZFA.Hotel)
                .Index(35)
                .Name("Hotel ZFA");
            Map(m => m.GFA.Hotel)
                .Index(36)
                .Name("Hotel GFA");
            Map(m => m.ZFA.Commercial)
                .Index(37)
                .Name("Commercial ZFA");
            Map(m => m.GFA.Commercial)
                .Index(38)
                .Name("Commercial GFA");
            Map(m => m.ZFA.Warehouse)
                .Index(39)
                .Name("Warehouse ZFA");
            Map(m => m.GFA.Warehouse)
                .Index(40)
                .Name("Warehouse GFA");
            Map(m => m.ZFA.SelfStorage)
                .Index(41)
                .Name("Self Storage ZFA");
            Map(m => m.GFA.SelfStorage)
                .Index(42)
                .Name("Self Storage GFA");
            Map(m => m.ZFA.AutoRelated)
                .Index(43)
                .Name("Auto Related ZFA");
            Map(m => m.GFA.AutoRelated)
                .Index(44)
                .Name("Auto Related GFA");
            Map(m => m.ZFA.Industrial)
                .Index(45)
                .Name("Industrial ZFA");
            Map(m => m.GFA.Industrial)
                .Index(46)
                .Name("Industrial GFA");
            Map(m => m.ZFA.ManufacturingOther)
                .Index(47)
                .Name("Manufacturing Other ZFA");
            Map(m => m.GFA.ManufacturingOther)
                .Index(48)
                .Name("Manufacturing Other GFA");
            Map(m => m.ZFA.Manufacturing)
                .Index(49)
                .Name("Manufacturing ZFA");
            Map(m => m.GFA.Manufacturing)
                .Index(50)
                .Name("Manufacturing GFA");
            // The totals at 51 and 52 are read from the stored Total members of ZFA and GFA;
            // nothing here sums the per-use columns.
            Map(m => m.ZFA.Total)
                .Index(51)
                .Name("Total ZFA");
            Map(m => m.GFA.Total)
                .Index(52)
                .Name("Total GFA");
            // Indexes 53 to 57 hold utilized FAR for each group, plus the total.
            Map(m => m.UtilizedFAR.Residential)
                .Index(53)
                .Name("Residential FAR");
            Map(m => m.UtilizedFAR.CommunityFacility)
                .Index(54)
                .Name("Community Facility FAR");
            Map(m => m.UtilizedFAR.Commercial)
                .Index(55)
                .Name("Commercial FAR");
            Map(m => m.UtilizedFAR.Manufacturing)
                .Index(56)
                .Name("Manufacturing FAR");
            Map(m => m.UtilizedFAR.Total)
                .Index(57)
                .Name("Total FAR");
            // The "Total Height" column is fed by the height measured from the base plane in Dims.
            Map(m => m.Dims.HeightFromBasePlane)
                .Index(58)
                .Name("Total Height");
            Map(m => m.Counts.HotelRooms)
                .Index(59)
                .Name("Hotel Rooms");
            Map(m => m.Counts.ResidentialUnits)
                .Index(60)
                .Name("Residential Units");
            // Indexes jump from 60 to 64 and again from 64 to 67, so no Site member is bound to
            // columns 61 to 63 or to 65 and 66.
            Map(m => m.ParkingRequired.SpacesResidential)
                .Index(64)
                .Name("Residential Parking Required");
            Map(m => m.ParkingRequired.SpacesCommunityFacility)
                .Index(67)
                .Name("Community Facility Parking Required");
            Map(m => m.ParkingRequired.SpacesCommercial)
                .Index(68)
                .Name("Commercial Parking Required");
            Map(m => m.ParkingRequired.SpacesManufacturing)
                .Index(69)
                .Name("Manufacturing Parking Required");
            // Required parking is given as spaces per group, total spaces and required area.
            // Provided parking at 72 is a GFA figure only; this map has no count of provided
            // spaces.
            Map(m => m.ParkingRequired.SpacesTotal)
                .Index(70)
                .Name("Total Parking Required");
            Map(m => m.ParkingRequired.Area)
                .Index(71)
                .Name("Parking Required GFA");
            Map(m => m.GFA.Parking)
                .Index(72)
                .Name("Parking Provided GFA");
            // Loading and bicycle parking follow the same pattern: required spaces, required area,
            // then provided GFA, at 73 to 75 and at 76 to 78.
            Map(m => m.LoadingRequired.SpacesTotal)
                .Index(73)
                .Name("Loading Berths Required");
            Map(m => m.LoadingRequired.Area)
                .Index(74)
                .Name("Loading Required GFA");
            Map(m => m.GFA.Loading)
                .Index(75)
                .Name("Loading Provided GFA");
            Map(m => m.BikeParkingRequired.SpacesTotal)
                .Index(76)
                .Name("Total Bicycle Parking Required");
            Map(m => m.BikeParkingRequired.Area)
                .Index(77)
                .Name("Bicycle Parking Required GFA");
            Map(m => m.GFA.BikeParking)
                .Index(78)
                .Name("Bicycle Parking Provided GFA");

        }
    }

}
