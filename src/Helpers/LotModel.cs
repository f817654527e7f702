using Rhino.Geometry;
using System.Collections.Generic;
using UDTools.Models;

namespace UDTools.Helpers
{
    public class Model
    {
        /// <summary>
        ///  From a bundled or group of polylines that layer into multipolygons, convert to a set
        ///  of flat breps capturing the feature as best as possible.
        /// </summary>
        public static List<Brep> BrepFromPolylines(List<Polyline> polylines)
        {

            return null;
        }
    }

}
