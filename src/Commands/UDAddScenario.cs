/*
 * Adds scenarios to the plugin's scenario table from the Rhino command line, either one named
 * scenario or one per value of the DefaultScenario enum. CommandLineOptions prompts the user and
 * stores the choice in the static NewScenarioName and UseDefaults. RunCommand reads those values
 * afterwards, so the prompt must run before the table is touched. Adding is refused once any site
 * exists.
 */
using Rhino;
using Rhino.Commands;
using Rhino.DocObjects;
using Rhino.Input;
using Rhino.Input.Custom;
using System;
using System.Linq;
using UDTools.Connectors;
using UDTools.Helpers;
using UDTools.Models;

namespace UDTools.Commands
{
  public class UDAddScenario : Command
  {
    public override string EnglishName { get { return "UDAddScenario"; } }
    public static string NewScenarioName { get; set; }
    public static bool UseDefaults { get; set; }

    public static Result CommandLineOptions(RhinoDoc doc)
    {
      UDToolsPlugin plugin = UDToolsPlugin.Instance;

      // Scenarios must exist before sites. With, say, 2 sites already defined, the command prints
      // that count and cancels without prompting.
      if (plugin.SiteTable.Count > 0)
      {
        RhinoApp.WriteLine("{0} Sites are already defined. Please add Scenarios before importing or adding Sites.", plugin.SiteTable.Count);
        return Result.Cancel;
      }

      GetString gs = new GetString();
      gs.AcceptEnterWhenDone(true);
      // With AcceptNothing, pressing Enter on an empty prompt returns GetResult.Nothing, which is
      // turned into Cancel below.
      gs.AcceptNothing(true);
      gs.SetCommandPrompt("Enter an ID for the new Scenario or use Defaults");
      gs.AddOption("UseDefaults");
      GetResult get_rc = gs.Get();
      if (gs.CommandResult() != Result.Success)
        return gs.CommandResult();
      if (get_rc == GetResult.Nothing)
        return Result.Cancel;

      // Default Scenario specified
      if (get_rc == GetResult.Option)
      {
        UseDefaults = true;
      }

      // Custom Scenario specified
      if (get_rc == GetResult.String)
      {
        UseDefaults = false;
        NewScenarioName = gs.StringResult();
      }

      return Result.Success;
    }

    protected override Result RunCommand(RhinoDoc doc, RunMode mode)
    {
      Result result = CommandLineOptions(doc);
      UDToolsPlugin plugin = UDToolsPlugin.Instance;

      if (result != Result.Success)
        return Result.Cancel;

      string addedScenarios;
      string scenarioList;

      if (UseDefaults)
      {
        // Add a Scenario for each enum value
        foreach (DefaultScenario scenario in Enum.GetValues(typeof(DefaultScenario)))
        {
          // Each scenario is named after its enum member name, so the scenario IDs are exactly the
          // enum's member names.
          Scenario newScenario = new Scenario(Enum.GetName(typeof(DefaultScenario), scenario));
          plugin.ScenarioTable.Add(newScenario);
        }
        addedScenarios = "default scenarios";
      }
      else
      {
        Scenario newScenario = new Scenario(NewScenarioName);
        plugin.ScenarioTable.Add(newScenario);
        addedScenarios = string.Format("Scenario {0}", NewScenarioName);
      }

      // Joins the whole table, not just the entries added here, using each Scenario's string form.
      scenarioList = string.Join(", ", plugin.ScenarioTable);

      RhinoApp.WriteLine("Successfully added {0}", addedScenarios);

      RhinoApp.WriteLine("Current Scenarios: {0}", scenarioList);

      return Result.Success;
    }
  }
}
