/*
 * Covers MapPLUTO shapefiles: importing their lots into the model, refusing data in another
 * projection, restoring lot data from the file, and parsing rows into PlutoLot. It also covers the
 * lookups and coordinate conversions that depend on the model's origin. The import tests run
 * commands through Type and then check the tax-lot table and the lot curves on the taxlot layer.
 * PlutoLotsFromShapefileRows reads the file directly with DotSpatial and runs no command.
 */
using System;
using System.IO;
using System.Linq;
using DotSpatial.Data;
using Rhino;
using UDTools.Helpers;
using UDTools.Models;
using Xunit;
using static UDTools.Tests.CommandLine;

namespace UDTools.Tests
{
    public class ShapefileTests
    {
        static readonly string MapPluto = Path.Combine(Data, "mappluto", "mappluto.shp");

        /// <summary>
        /// Takes the last taxlot object with the given name, so after a second import it measures
        /// the newest copy. It returns that object's bounding-box minimum and maximum X.
        /// </summary>
        static double[] LotXs(string name) => LayerManager.GetLayerObjects(RhinoDoc.ActiveDoc, "MODEL::BASE::2D::taxlot")
            .Where(o => o.Name == name).Select(o => o.Geometry.GetBoundingBox(true)).Select(b => new[] { b.Min.X, b.Max.X }).Last();

        [Fact]
        public void ImportingMapPlutoLots()
        {
            Reset();
            double[] centred = null, shifted = null;
            var output = Type("UDImportShapefile", MapPluto, (Action)(() => centred = LotXs("3012340001")),
                "Open", BlockModel, "No", "UDImportShapefile", MapPluto, (Action)(() => shifted = LotXs("3012340001")));

            // Without an origin the data's centre (990042.5, 190050) is the origin; the block's is (990080, 190100).
            Assert.Equal(new[] { -42.5, -17.5 }, centred);
            // The lot spans x from 990000 to 990025 in the file. Centred, that gives 990000 −
            // 990042.5 = −42.5 and 990025 − 990042.5 = −17.5. With the block's origin it gives −80
            // and −55.
            Assert.Equal(new[] { -80.0, -55.0 }, shifted);
            Assert.Equal(8, Plugin.TaxLotTable.Count);
            var lot = Plugin.TaxLotTable.First(l => l.Name == "3012340001");
            Assert.Equal(4500, lot.Residential);
            // The area is a floating-point value, so it is compared to six decimal places.
            Assert.Equal(2500, lot.TaxLotArea, 6);
            Assert.Equal("R6A, , , ", lot.ZonesExisting);
        }

        [Fact]
        public void AShapefileInAnotherProjectionIsRefused()
        {
            Reset();
            // The second import gets an empty path, which gives the Cancel result alongside the
            // Failure from the refused file.
            var output = Type("UDImportShapefile", Path.Combine(Data, "mappluto", "foreign.shp"), "UDImportShapefile", "");

            Assert.Contains("The provided file must be in the NAD_1983_StatePlane_New_York_Long_Island_FIPS_3104_Feet coordinate system (EPSG:2263). Please reproject and try again", output);
            Assert.Contains("UDImportShapefile finished: Failure", output);
            Assert.Contains("UDImportShapefile finished: Cancel", output);
            // The refused file must add no lots.
            Assert.Empty(Plugin.TaxLotTable);
        }

        [Fact]
        public void RestoringLotsFromMapPluto()
        {
            Reset();
            // The first UDRestoreModel restores from the named MapPLUTO file. The second gets an
            // empty answer and cancels.
            var output = Type("UDImportShapefile", MapPluto, "UDRestoreModel", "Source=Mappluto", "", MapPluto, "UDRestoreModel", "Source=Mappluto", "", "");

            Assert.Contains("Restored Lot 3012340004 from MapPLUTO", output);
            Assert.Contains("UDRestoreModel finished: Cancel", output);
            Assert.Equal(4, Plugin.TaxLotTable.Count);
            Assert.Equal(6, Plugin.TaxLotTable.Single(l => l.Name == "3012340004").ResidentialUnits);
        }

        [Fact]
        public void PlutoLotsFromShapefileRows()
        {
            // Each feature's attribute row becomes a PlutoLot, in the file's feature order.
            var lots = FeatureSet.Open(MapPluto).Features.Select(f => PlutoLot.FromDataRow(f.DataRow)).ToList();

            Assert.Equal(new[] { 1, 2, 3, 4 }, lots.Select(l => l.Lot));
            Assert.Equal(1234, lots[0].Block);
            Assert.Equal(3012340003d, lots[2].BBL);
            Assert.Equal("R6B", lots[2].ZoneDist2);
            Assert.Equal(1500, lots[0].RetailArea);
        }

        [Fact]
        public void LookingUpLotsBuildingsAndStreetView()
        {
            Reset();
            string opened = null;
            var output = Type("Open", BlockModel, "No",
                (Action)(() =>
                {
                    // The conversion uses the active document's origin, so it runs in a callback
                    // after the block model is open. The Street View URL is built from the point
                    // 10,20 that is typed later.
                    var (lat, lon) = GeographyHelpers.LocalXYToLatLon(RhinoDoc.ActiveDoc, 10, 20);
                    opened = Opener("https://zola.planning.nyc.gov/l/lot/3/01234/0003",
                        "https://a810-bisweb.nyc.gov/bisweb/PropertyProfileOverviewServlet?bin=3334001&go4=+GO+&requestid=0",
                        $"https://www.google.com/maps/@?api=1&map_action=pano&viewpoint={lat},{lon}");
                }),
                "UDLookup", "3012340003", "UDLookup", "3334001", "UDLookup", "StreetView", "10,20");

            // Three lines must be recorded, one for each expected URL: the lot, the building and
            // Street View.
            Assert.Equal(3, Lines(opened, 3).Length);
        }

        [Fact]
        public void StatePlaneFeetToLatitudeAndLongitude()
        {
            var model = Temp("origin.3dm");
            // This model holds only the origin string, so local point (0, 0) converts to the
            // origin itself. The result is checked to five decimal places.
            File.WriteAllText(model, "{\"strings\":{\"UDToolsOrigin\":\"988226,215175\"}}");
            (double lat, double lon) point = (0, 0);
            Type("Open", model, (Action)(() => point = GeographyHelpers.LocalXYToLatLon(RhinoDoc.ActiveDoc, 0, 0)));

            Assert.Equal(40.757281, point.lat, 5);
            Assert.Equal(-73.985648, point.lon, 5);
        }
    }
}
