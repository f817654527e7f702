/*
 * Holds one tax lot's building-area figures, identifiers and zoning text, built either empty or
 * from a PlutoLot record paired with a curve object in the Rhino document. The PlutoLot
 * constructor treats missing area values as zero, sums them into the Commercial and Manufacturing
 * totals, and measures the lot area from the curve. Both AddToModel overloads attach geometry
 * references to ModelGeoms and then register the lot in the plugin's TaxLotTable.
 */
using Rhino;
using Rhino.Geometry;
using Rhino.DocObjects;
using System.Collections.Generic;
using Rhino.FileIO;

namespace UDTools.Models
{
    public class TaxLot
    {
        public TaxLot()
        {
            // A default instance has an empty geometry list and "None" in each text field, while
            // the numeric fields and TaxLotArea stay zero.
            this.ModelGeoms = new List<ObjRef>();
            this.Address = "None";
            this.BldgClass = "None";
            this.GeomWkt = "None";
            this.Name = "None";
            this.Landmark = "None";
            this.LandUseCode = "None";
            this.OwnerName = "None";
            this.ZonesExisting = "None";
        }
        public TaxLot(Models.PlutoLot pl, ObjRef o)
        {
            this.Residential = pl.ResArea.GetValueOrDefault();
            this.ResidentialUnits = pl.UnitsRes.GetValueOrDefault();
            this.Office = pl.OfficeArea.GetValueOrDefault();
            this.LocalRetail = pl.RetailArea.GetValueOrDefault();
            this.CommercialOther = pl.GarageArea.GetValueOrDefault();
            // Commercial is the sum of office, garage and retail area, so 1000 + 200 + 300 gives
            // 1500, and Manufacturing below adds storage and factory area the same way.
            this.Commercial = this.Office + this.CommercialOther + this.LocalRetail;
            this.Industrial = pl.FactryArea.GetValueOrDefault();
            this.Warehouse = pl.StrgeArea.GetValueOrDefault();
            this.Manufacturing = this.Warehouse + this.Industrial;
            this.Total = pl.BldgArea.GetValueOrDefault();
            this.Block = pl.Block;
            this.Lot = pl.Lot;
            this.Address = pl.Address;
            this.BldgClass = pl.BldgClass;
            // The "F0" format gives a whole number with no decimal point or group separators, so
            // 1000010001 becomes "1000010001".
            this.Name = pl.BBL.ToString("F0");
            this.Landmark = pl.Landmark;
            this.LandUseCode = pl.LandUse;
            this.OwnerName = pl.OwnerName;
            // A null zone district joins as an empty string, so a lot with only one district
            // yields text like "R6, , , ".
            this.ZonesExisting = string.Join(", ", new List<string>() { pl.ZoneDist1, pl.ZoneDist2, pl.ZoneDist3, pl.ZoneDist4 });
            this.GeomWkt = ""; //if we wanted to populate with unions.
            this.ModelGeoms = new List<ObjRef> { o };

            // The lot area comes from the referenced curve, and Compute returns null for a curve
            // it cannot measure, which would make the next line throw.
            var areaProps = AreaMassProperties.Compute(o.Curve());
            this.TaxLotArea = areaProps.Area;
        }
        /// <summary>
        /// BBL
        /// </summary>
        public string Name { get; set; }
        public double TaxLotArea { get; set; }
        public int Commercial { get; set; }
        public int CommercialOther { get; set; } // Garage Area
        public int Industrial { get; set; }
        public int LocalRetail { get; set; } // Retail Area
        public int Manufacturing { get; set; } // Storage & Factory
        public int Office { get; set; }
        public int Residential { get; set; } // Residential Area
        public int ResidentialUnits { get; set; } // Units Residential
        public int Block { get; set; }
        public int Lot { get; set; }
        public int Total { get; set; }
        public int Warehouse { get; set; } // Storage Area

        public List<ObjRef> ModelGeoms { get; set; }
        public string Address { get; set; }
        public string BldgClass { get; set; }
        public string GeomWkt { get; set; }
        public string Landmark { get; set; }
        public string LandUseCode { get; set; }
        public string OwnerName { get; set; }
        public string ZonesExisting { get; set; }

        /// <summary>
        /// Appends existing document objects to ModelGeoms, keeping any earlier references, then
        /// adds this lot to the plugin's table.
        /// </summary>
        public void AddToModel(ObjRef[] modelGeoms)
        {
            UDToolsPlugin plugin = UDToolsPlugin.Instance;
            ModelGeoms.AddRange(modelGeoms);
            plugin.TaxLotTable.Add(this);
        }
        public void AddToModel(RhinoDoc doc, BaseLayer sl)
        {
            UDToolsPlugin plugin = UDToolsPlugin.Instance;
            // Parses GeomWkt as a multipolygon, so this overload needs GeomWkt to hold WKT text,
            // which the PlutoLot constructor leaves empty.
            List<Curve> curves = Helpers.WKT.MultiPolygonToRhCurveList(GeomWkt, false);
            var basePath = LayerManager.GetBaseLayerProperties(sl).Item2;
            curves.ForEach(c => {
                // Each curve is added under the base layer's path with the lot's Name, and the new
                // object's id is wrapped in an ObjRef so ModelGeoms points at the added objects.
                var objId = LayerManager.AddObject(doc, c, basePath, this.Name, false);
                ModelGeoms.Add(new ObjRef(doc, objId));
            });
            plugin.TaxLotTable.Add(this);
        }
    }
}
