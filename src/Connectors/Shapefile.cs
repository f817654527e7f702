/*
 * Reads shapefiles with DotSpatial and turns their features into Rhino curves and TaxLot records.
 * ImportTaxLots checks the companion projection file and shifts every vertex by a shared origin.
 * It then adds each curve to the tax-lot layer, named by its formatted BBL, and records a TaxLot
 * in the plugin table. LoadTaxLotAttributes instead rebuilds the table by matching features to
 * curves already on that layer by object name.
 */
using DotSpatial.Data;
using DotSpatial.Projections;
using DotSpatial.Topology;
using Rhino;
using Rhino.Commands;
using Rhino.DocObjects;
using Rhino.Geometry;
using Rhino.UI;
using System;
using System.Collections.Generic;
using System.Linq;
using UDTools.Connectors;
using UDTools.Models;

namespace UDTools.Connectors
{
  public class Shapefile
  {
    public static Rhino.Commands.Result ImportTaxLots(RhinoDoc doc)
    {
      UDToolsPlugin plugin = UDToolsPlugin.Instance;

      OpenFileDialog ofd = new OpenFileDialog();
      if (!ofd.ShowOpenDialog()) return Rhino.Commands.Result.Cancel;
      // The projection is read from the file beside the shapefile: "lots.shp" gives "lots.prj".
      ProjectionInfo fileProjInfo = ProjectionInfo.Open(ofd.FileName.Replace(".shp", ".prj"));
      string targetCoords = "NAD_1983_StatePlane_New_York_Long_Island_FIPS_3104_Feet";
      string targetEPSG = "2263";
      if (fileProjInfo.Name != targetCoords)
      {
        RhinoApp.WriteLine("The provided file must be in the {0} coordinate system (EPSG:{1}). Please reproject and try again", targetCoords, targetEPSG);
        return Rhino.Commands.Result.Failure;
      }
      // Get shapefile geometry
      using IFeatureSet fs = FeatureSet.Open(ofd.FileName);

      Point3d origin = new Point3d(0, 0, 0);

      string originFromRhino = doc.Strings.GetValue("UDToolsOrigin");

      // A stored origin is text in the form "x,y", so "1000.5,2000" sets X to 1000.5 and Y to
      // 2000. Without a stored origin, the shapefile's extent center is used.
      if (originFromRhino != null)
      {
        var ptXY = originFromRhino.Split(',').Select(double.Parse).ToArray();
        origin.X = ptXY[0];
        origin.Y = ptXY[1];
      }
      else
      {
        Coordinate ptXY = fs.Extent.Center;
        origin.X = ptXY.X;
        origin.Y = ptXY.Y;
      }

      foreach (IFeature feature in fs.Features)
      {
        PlutoLot pl = PlutoLot.FromDataRow(feature.DataRow);

        var (taxlotName, taxlotLayer, taxlotColor) = LayerManager.GetBaseLayerProperties(BaseLayer.TaxLot);

        var poly = DotSpatialToRhino(feature.BasicGeometry, origin.X, origin.Y);

        // The curve's object name is the BBL formatted with no decimals. LoadTaxLotAttributes and
        // RestoreLayer later use that name to match objects back to lots.
        Guid c = LayerManager.AddObject(doc, poly, taxlotLayer, pl.BBL.ToString("F0"));

        ObjRef oref = new ObjRef(doc, c);

        TaxLot importedTaxLot = new TaxLot(pl, oref);
        plugin.TaxLotTable.Add(importedTaxLot);
      }

      return Rhino.Commands.Result.Success;
    }

    public static bool LoadTaxLotAttributes(RhinoDoc doc)
    {
      UDToolsPlugin plugin = UDToolsPlugin.Instance;

      var (taxlotName, taxlotLayer, taxlotColor) = LayerManager.GetBaseLayerProperties(BaseLayer.TaxLot);
      var objects = LayerManager.GetLayerObjects(doc, taxlotLayer);

      OpenFileDialog ofd = new OpenFileDialog();
      if (!ofd.ShowOpenDialog()) return false;
      // The table is cleared only after a file is chosen, so cancelling the dialog keeps the
      // current lots. Features with no matching curve are skipped.
      plugin.TaxLotTable.Clear();

      using IFeatureSet fs = FeatureSet.Open(ofd.FileName);

      foreach (IFeature feature in fs.Features)
      {
        PlutoLot pl = PlutoLot.FromDataRow(feature.DataRow);

        var bblstring = pl.BBL.ToString("F0");
        var match = objects.Where(l => l.Name == bblstring).FirstOrDefault();

        if (match != null)
        {
          ObjRef o = new ObjRef(match);
          TaxLot newLot = new TaxLot(pl, o);
          plugin.TaxLotTable.Add(newLot);
          RhinoApp.WriteLine("Restored Lot {0} from MapPLUTO", pl.BBL.ToString());
        }
      }
      return true;
    }

    public static PolylineCurve DotSpatialToRhino(IBasicGeometry p, double shiftX = 0, double shiftY = 0, double shiftZ = 0)
    {
      var verts = p.Coordinates;

      var rhPoints = new List<Point3d>();

      foreach (var v in verts)
      {
        var x = v.X - shiftX;
        var y = v.Y - shiftY;
        // Shifts each vertex by the given offsets and treats a missing Z as 0. With shifts (1000,
        // 2000, 0), the vertex (1005, 2010, NaN) becomes (5, 10, 0).
        var z = double.IsNaN(v.Z) ? 0 - shiftZ : v.Z - shiftZ;

        Point3d rv = new Point3d(x, y, z);

        rhPoints.Add(rv);
      }

      PolylineCurve poly = new Polyline(rhPoints).ToPolylineCurve();
      return poly;
    }
  }
}
