/*
 * Holds one tax lot's attributes (identifiers, zoning districts, building class, owner and floor
 * areas by use) and builds one from a DataRow whose column names match the property names.
 */
using System.Data;
using CsvHelper.Configuration;

namespace UDTools.Models
{
    public class PlutoLot
    {
        public int Block { get; set; } = 0;
        public int Lot { get; set; } = 0;
        public double BBL { get; set; } = 0;
        public string Borough { get; set; } = "";
        public string Address { get; set; } = "";
        public string ZoneDist1 { get; set; } = "";
        public string ZoneDist2 { get; set; } = "";
        public string ZoneDist3 { get; set; } = "";
        public string ZoneDist4 { get; set; } = "";
        public string BldgClass { get; set; } = "";
        public string LandUse { get; set; } = "";
        public string OwnerName { get; set; } = "";
        /// <summary>
        /// These are nullable but start at 0, and FromDataRow always assigns them a number.
        /// </summary>
        public int? BldgArea { get; set; } = 0;
        public int? ResArea { get; set; } = 0;
        public int? OfficeArea { get; set; } = 0;
        public int? RetailArea { get; set; } = 0;
        public int? GarageArea { get; set; } = 0;
        public int? StrgeArea { get; set; } = 0;
        public int? FactryArea { get; set; } = 0;
        public int? UnitsRes { get; set; } = 0;
        public string Landmark { get; set; } = "";


        /// <summary>
        /// Each cast unboxes the exact column type: Block, the areas and UnitsRes must hold long,
        /// Lot int and BBL double, or the cast throws InvalidCastException, and a DBNull in any of
        /// them also throws. Text columns go through ToString, so a DBNull there becomes an empty
        /// string.
        /// </summary>
        public static PlutoLot FromDataRow(DataRow r)
        {
            PlutoLot l = new PlutoLot();
            l.Address = r["Address"].ToString();
            l.Borough = r["Borough"].ToString();
            // The narrowing from long to int assumes the value fits in int range.
            l.Block = (int)(long)r["Block"];
            l.Lot = (int)r["Lot"];
            l.ZoneDist1 = r["ZoneDist1"].ToString();
            l.ZoneDist2 = r["ZoneDist2"].ToString();
            l.ZoneDist3 = r["ZoneDist3"].ToString();
            l.ZoneDist4 = r["ZoneDist4"].ToString();
            l.BldgClass = r["BldgClass"].ToString();
            l.LandUse = r["LandUse"].ToString();
            l.OwnerName = r["OwnerName"].ToString();
            l.BldgArea = (int)(long)r["BldgArea"];
            l.ResArea = (int)(long)r["ResArea"];
            l.OfficeArea = (int)(long)r["OfficeArea"];
            l.RetailArea = (int)(long)r["RetailArea"];
            l.GarageArea = (int)(long)r["GarageArea"];
            l.StrgeArea = (int)(long)r["StrgeArea"];
            l.FactryArea = (int)(long)r["FactryArea"];
            l.UnitsRes = (int)(long)r["UnitsRes"];
            l.Landmark = r["Landmark"].ToString();
            l.BBL = (double)r["BBL"];
            return l;
        }
    }
}
