// Replacement for DotSpatial 1.9 (DotSpatial.Topology): the coordinate and geometry types UDTools reads.
using System.Collections.Generic;

namespace DotSpatial.Topology
{
    public class Coordinate
    {
        public Coordinate(double x, double y, double z)
        {
            X = x;
            Y = y;
            Z = z;
        }

        public double X { get; }
        public double Y { get; }
        // NaN for 2D data.
        public double Z { get; }
    }

    public interface IBasicGeometry
    {
        // The vertices in order (for a polygon: its shell, then its holes).
        IList<Coordinate> Coordinates { get; }
    }
}
