/*
 * Builds a zoning envelope for the plugin's current site and scenario, adds it to the document,
 * redraws the views and reports success.
 */
using Rhino;
using Rhino.Commands;
using Rhino.Input;
using Rhino.Geometry;
using Rhino.DocObjects;
using UDTools.Display;
using UDTools.Models;
using UDTools.Helpers;

namespace UDTools.Commands
{
    public class UDGenerateEnvelope : Command
    {
        public override string EnglishName => "UDGenerateEnvelope";

        /// <summary>
        /// Public and static so other code can add an envelope without running the command. It
        /// always returns Success and does not redraw, so callers must redraw themselves.
        /// </summary>
        public static Result RunBaseCommand(RhinoDoc doc)
        {
            UDToolsPlugin pg = UDToolsPlugin.Instance;
            Scenario curScenario = pg.ScenarioTable[pg.ScenarioCurrent];

            ZoningEnvelope env = new ZoningEnvelope(pg.SiteTable[pg.SiteCurrent], curScenario);
            env.AddToModel(doc);

            return Result.Success;
        }

        protected override Result RunCommand(RhinoDoc doc, RunMode mode)
        {
            Result rc = RunBaseCommand(doc);
            doc.Views.Redraw();
            RhinoApp.WriteLine("Successfully generated envelope.");
            return rc;
        }
    }
}
