/*
 * Brings the document's layers in line with the current scenario. It creates that scenario's
 * layers by ID, then refreshes layer colors and materials.
 */
using Rhino;
using Rhino.Commands;
using Rhino.Display;
using Rhino.DocObjects;
using Rhino.Geometry;
using Rhino.Input;
using Rhino.Input.Custom;
using Rhino.UI;

namespace UDTools.Commands
{
    public class UDCheckLayers : Command
    {
        public override string EnglishName
        {
            get { return "UDCheckLayers"; }
        }

        protected override Result RunCommand(RhinoDoc doc, RunMode mode)
        {
            UDToolsPlugin plugin = UDToolsPlugin.Instance;
            Models.Scenario scenario = plugin.ScenarioTable[plugin.ScenarioCurrent];

            // Layers are created first, so the color and material updates that follow also see any
            // layers just added for this scenario.
            LayerManager.CreateScenarioLayers(scenario.ID);
            LayerManager.UpdateLayerColors();
            LayerManager.UpdateLayerMaterials();

            return Result.Success;
        }
    }
}
