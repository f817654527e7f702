// Replacement for DotSpatial 1.9 (DotSpatial.Data): reads a shapefile with NetTopologySuite.IO.Esri.Shapefile.
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using DotSpatial.Topology;
using NetTopologySuite.IO.Esri;
using NetTopologySuite.IO.Esri.Dbf;
using NetTopologySuite.IO.Esri.Dbf.Fields;

namespace DotSpatial.Data
{
    public interface IFeatureSet : IDisposable
    {
        Extent Extent { get; }
        IList<IFeature> Features { get; }
    }

    public interface IFeature
    {
        // The .dbf attributes of the feature.
        DataRow DataRow { get; }
        IBasicGeometry BasicGeometry { get; }
    }

    public class Extent
    {
        internal Extent(Coordinate center)
        {
            Center = center;
        }

        public Coordinate Center { get; }
    }

    public class FeatureSet : IFeatureSet
    {
        public Extent Extent { get; private set; }
        public IList<IFeature> Features { get; } = new List<IFeature>();

        // The features are read into memory when opened, so no file stays open.
        public void Dispose()
        {
        }

        // Reads the .shp and .dbf next to each other at path.
        public static IFeatureSet Open(string path)
        {
            var fs = new FeatureSet();
            var table = new DataTable();
            using (var reader = Shapefile.OpenRead(path))
            {
                foreach (var field in reader.Fields)
                {
                    table.Columns.Add(field.Name, ColumnType(field));
                }
                var box = reader.BoundingBox;
                fs.Extent = new Extent(new Coordinate(box.Centre.X, box.Centre.Y, double.NaN));
                while (reader.Read(out bool deleted))
                {
                    if (deleted)
                    {
                        continue;
                    }
                    var row = table.NewRow();
                    foreach (var field in reader.Fields)
                    {
                        // The column converts the value to its type.
                        row[field.Name] = field.Value ?? DBNull.Value;
                    }
                    table.Rows.Add(row);
                    var coordinates = reader.Geometry.Coordinates.Select(c => new Coordinate(c.X, c.Y, c.Z)).ToList();
                    // Only the flat list of the shape's coordinates is kept, so the parts and
                    // holes of a multipart shape are not told apart here, whereas a DotSpatial
                    // feature keeps its full geometry.
                    fs.Features.Add(new Feature(row, new BasicGeometry(coordinates)));
                }
            }
            return fs;
        }

        // Numbers with decimals or wider than 18 digits are Double, up to 9 digits Int32, else Int64.
        static Type ColumnType(DbfField field)
        {
            if (field.FieldType != DbfType.Numeric && field.FieldType != DbfType.Float)
            {
                return field.FieldType == DbfType.Character ? typeof(string) : typeof(object);
            }
            if (field.NumericScale > 0 || field.Length > 18)
            {
                return typeof(double);
            }
            return field.Length <= 9 ? typeof(int) : typeof(long);
        }
    }

    class Feature : IFeature
    {
        public Feature(DataRow dataRow, IBasicGeometry basicGeometry)
        {
            DataRow = dataRow;
            BasicGeometry = basicGeometry;
        }

        public DataRow DataRow { get; }
        public IBasicGeometry BasicGeometry { get; }
    }

    class BasicGeometry : IBasicGeometry
    {
        public BasicGeometry(IList<Coordinate> coordinates)
        {
            Coordinates = coordinates;
        }

        public IList<Coordinate> Coordinates { get; }
    }
}
