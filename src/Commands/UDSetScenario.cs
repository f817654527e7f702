/*
 * Rhino command that asks for a scenario ID and makes the matching scenario current. It does this
 * by storing that scenario's position in the plugin's scenario table as the current index. An
 * unknown ID prints a message and returns Failure, leaving the current scenario unchanged.
 */
using System.Linq;
using Rhino;
using Rhino.Commands;
using Rhino.Input;
using Rhino.Input.Custom;

namespace UDTools.Commands
{
  public class UDSetScenario : Command
  {
    public override string EnglishName => "UDSetScenario";
    protected override Result RunCommand(RhinoDoc doc, RunMode mode)
    {
      var plugin = UDToolsPlugin.Instance;

      // prompt user for the scenario ID
      var result = Result.Nothing;
      var newID = "";
      result = RhinoGet.GetString("ID of Scenario to make active:", true,
                                  ref newID);
      if (result != Result.Success)
      {
        return result;
      }

      // check for the given scenario ID
      var newIndex = plugin.ScenarioTable.ToList().FindIndex(
        delegate (Models.Scenario s)
        {
          // This is an exact string comparison, so FindIndex returns -1 when nothing matches and
          // the first position when IDs repeat.
          return s.ID == newID;
        }
      );
      if (newIndex < 0)
      {

        RhinoApp.WriteLine("Scenario {0} not found, please try again.", newID);
        return Result.Failure;
      }
      else
      {
        plugin.ScenarioCurrent = newIndex;
        RhinoApp.WriteLine("Scenario {0} is now current.", newID);
        return Result.Success;
      }
    }
  }
}
