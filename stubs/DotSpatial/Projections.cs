// Replacement for DotSpatial 1.9 (DotSpatial.Projections): coordinate systems and reprojection with ProjNET.
using System;
using System.IO;
using ProjNet.CoordinateSystems;
using ProjNet.CoordinateSystems.Transformations;
using ProjNet.IO.CoordinateSystems;

namespace DotSpatial.Projections
{
    public class ProjectionInfo
    {
        // EPSG:2263, NAD83 / New York Long Island (ftUS), as Esri writes it in a .prj.
        const string Epsg2263 =
            "PROJCS[\"NAD_1983_StatePlane_New_York_Long_Island_FIPS_3104_Feet\"," +
            "GEOGCS[\"GCS_North_American_1983\",DATUM[\"D_North_American_1983\",SPHEROID[\"GRS_1980\",6378137.0,298.257222101]]," +
            "PRIMEM[\"Greenwich\",0.0],UNIT[\"Degree\",0.0174532925199433]]," +
            "PROJECTION[\"Lambert_Conformal_Conic\"],PARAMETER[\"False_Easting\",984250.0],PARAMETER[\"False_Northing\",0.0]," +
            "PARAMETER[\"Central_Meridian\",-74.0],PARAMETER[\"Standard_Parallel_1\",40.66666666666666]," +
            "PARAMETER[\"Standard_Parallel_2\",41.03333333333333],PARAMETER[\"Latitude_Of_Origin\",40.16666666666666]," +
            "UNIT[\"Foot_US\",0.3048006096012192]]";

        ProjectionInfo(CoordinateSystem coordinateSystem)
        {
            CoordinateSystem = coordinateSystem;
        }

        internal CoordinateSystem CoordinateSystem { get; }

        // The name the WKT gives the coordinate system.
        public string Name => CoordinateSystem.Name;

        // Reads the WKT of a .prj file.
        public static ProjectionInfo Open(string prjPath)
        {
            return new ProjectionInfo((CoordinateSystem)CoordinateSystemWktReader.Parse(File.ReadAllText(prjPath)));
        }

        public static ProjectionInfo FromEpsgCode(int code)
        {
            switch (code)
            {
                case 4326:
                    return new ProjectionInfo(GeographicCoordinateSystem.WGS84);
                case 2263:
                    return new ProjectionInfo((CoordinateSystem)CoordinateSystemWktReader.Parse(Epsg2263));
                default:
                    throw new NotSupportedException("EPSG:" + code + " is not known here.");
            }
        }
    }

    public static class Reproject
    {
        // Converts numPoints points in place from startIndex on: xy holds x,y pairs (longitude, latitude when geographic).
        public static void ReprojectPoints(double[] xy, double[] z, ProjectionInfo source, ProjectionInfo dest, int startIndex, int numPoints)
        {
            var transform = new CoordinateTransformationFactory()
                .CreateFromCoordinateSystems(source.CoordinateSystem, dest.CoordinateSystem).MathTransform;
            for (int i = startIndex; i < startIndex + numPoints; i++)
            {
                transform.Transform(ref xy[2 * i], ref xy[2 * i + 1], ref z[i]);
            }
        }
    }
}
