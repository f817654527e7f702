/*
 * Imports tax lots from a shapefile through Shapefile.ImportTaxLots and returns that call's result
 * unchanged.
 */
using Rhino;
using Rhino.Commands;
using UDTools.Connectors;
using UDTools.Models;
using Rhino.Collections;

namespace UDTools.Commands
{
    public class UDImportShapefile : Command
    {
        public override string EnglishName => "UDImportShapefile";

        protected override Result RunCommand(RhinoDoc doc, RunMode mode)
        {
            return Shapefile.ImportTaxLots(doc);
        }
    }
}
