/*
 * Loads zoning rules with CSV.Zoning and returns Cancel when that call reports false, otherwise
 * Success.
 */
using Rhino;
using Rhino.Commands;
using UDTools.Connectors;


namespace UDTools.Commands
{
    public class UDLoadZoneRules : Command
    {
        public override string EnglishName => "UDLoadZoneRules";

        protected override Result RunCommand(RhinoDoc doc, RunMode mode)
        {
            if (!CSV.Zoning()) return Result.Cancel;

            return Result.Success;
        }
    }
}
