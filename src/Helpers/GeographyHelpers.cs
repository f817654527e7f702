/*
 * Converts local model coordinates to latitude and longitude. It adds the document's stored
 * state-plane origin, then reprojects the result with DotSpatial.
 */
using DotSpatial.Projections;
using Rhino;
using System.Linq;

namespace UDTools.Helpers
{
    public class GeographyHelpers
    {
        public static (double lat, double lon) LocalXYToLatLon(RhinoDoc doc, double localX, double localY)
        {
            var originString = doc.Strings.GetValue("UDToolsOrigin");
            // The origin is stored as comma-separated text, and at least two numbers are needed.
            // double.Parse reads them in the current culture.
            var offset = originString.Split(',').Select(double.Parse).ToArray();
            var xOffset = offset[0];
            var yOffset = offset[1];
            double xSP = localX + xOffset;
            double ySP = localY + yOffset;
            // EPSG 2263 is NYC Long Island State Plane (Feet)
            ProjectionInfo sourceOriginalProj = ProjectionInfo.FromEpsgCode(2263);
            // EPSG 4326 is DD (the common Lat / Long)
            ProjectionInfo WGS84 = ProjectionInfo.FromEpsgCode(4326);
            double[] xy = new double[] { xSP, ySP };
            double[] z = new double[] { 0 };
            Reproject.ReprojectPoints(xy, z, sourceOriginalProj, WGS84, 0, 1);
            // The reprojected array holds longitude first, so the tuple is swapped to (lat, lon).
            return (xy[1], xy[0]);
        }
    }
}
