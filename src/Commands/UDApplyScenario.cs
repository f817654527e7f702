/*
 * Applies the current scenario through the plugin and reports the scenario's ID on the command
 * line. The scenario is looked up before applying so its ID can be printed afterwards.
 */
using Rhino;
using Rhino.Commands;
using Rhino.Display;
using Rhino.Geometry;
using Rhino.Input;
using Rhino.Input.Custom;
using Rhino.UI;

namespace UDTools.Commands
{
    public class UDApplyScenario : Command
    {
        public override string EnglishName
        {
            get { return "UDApplyScenario"; }
        }

        protected override Result RunCommand(RhinoDoc doc, RunMode mode)
        {
            UDToolsPlugin plugin = UDToolsPlugin.Instance;
            // The current scenario is picked by indexing the plugin's scenario table with the
            // plugin's current-scenario key.
            Models.Scenario scenario = plugin.ScenarioTable[plugin.ScenarioCurrent];
            plugin.ApplyScenario();
            RhinoApp.WriteLine("Applied Scenario {0} to all sites.", scenario.ID);
            return Result.Success;
        }
    }
}
