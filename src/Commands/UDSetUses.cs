/*
 * Rhino command that prints the plugin's floor-use table and loops over two options. ClearTable
 * empties the table. AddUse prompts for a use group (1 to 18), an optional label and a floor
 * height (0 to 100), then appends a FloorGoals entry built on a ZoningUse to the end of the table.
 * Enter ends the loop, and a failed prompt ends it while keeping that prompt's result. If the
 * table is empty on exit it is replaced by a new MassingGoals, so clearing without adding leaves
 * the defaults rather than no uses.
 */
using Rhino;
using Rhino.Commands;
using Rhino.Input;
using Rhino.Input.Custom;
using UDTools.Models;

namespace UDTools.Commands
{
  public class UDSetUses : Command
  {
    public override string EnglishName => "UDSetUses";

    /// <summary>
    /// Prompts in order for group, label and height. If any prompt does not succeed it returns that
    /// result at once and adds nothing.
    /// </summary>
    private Result AddFloor()
    {
      var plugin = UDToolsPlugin.Instance;

      // setup defaults
      string Label = "unknown";
      double Height = 10;
      // Group is a double because GetNumber works on doubles, and the default of 0 lies outside
      // the accepted 1 to 18 range.
      double Group = 0;

      // Use Group
      Result res = RhinoGet.GetNumber("Enter use group:", false,
                  ref Group, 1, 18);
      if (res != Result.Success)
      {
        return res;
      }

      // Label
      res = RhinoGet.GetString("Enter (optional) floor use label:", true,
                  ref Label);
      if (res != Result.Success)
      {
        return res;
      }

      // Height
      res = RhinoGet.GetNumber("Enter floor height:", false,
                  ref Height,
                  0, 100);
      if (res != Result.Success)
      {
        return res;
      }

      // The int cast truncates, so an entered 12.9 becomes use group 12.
      var use = new ZoningUse((int)Group);
      use.Label = Label;

      var floor = new FloorGoals(Height, use);

      // add the new floor to the end of the list
      plugin.MassingGoals.FloorGoalsTable.Add(floor);

      return Result.Success;

    }

    protected override Result RunCommand(RhinoDoc doc, RunMode mode)
    {
      var plugin = UDToolsPlugin.Instance;
      var result = Result.Success;

      // print the requirements
      RhinoApp.WriteLine("Current use table:");
      RhinoApp.WriteLine(plugin.MassingGoals.ToString());

      // wait for the user to do a thing
      var go = new GetOption();
      go.SetCommandPrompt("Options:");
      go.AcceptNothing(true);

      var optionClear = go.AddOption("ClearTable");
      var optionAdd = go.AddOption("AddUse");

      while (true)
      {
        var res = go.Get();
        if (go.CommandResult() != Result.Success)
        {
          // The result is kept rather than returned so the empty-table check below still runs
          // after a cancel.
          result = go.CommandResult();
          break;
        }

        if (res == GetResult.Option)
        {
          if (go.OptionIndex() == optionClear)
          {
            RhinoApp.WriteLine("Clearing the use table.");
            plugin.MassingGoals.Clear();
          }

          // add a floor to the max table
          if (go.OptionIndex() == optionAdd)
          {
            RhinoApp.WriteLine("Adding new use:");
            // The returned Result is discarded, so cancelling a sub-prompt leaves the option loop
            // running with the table unchanged.
            AddFloor();
            RhinoApp.WriteLine("Current uses table:");
            RhinoApp.WriteLine(plugin.MassingGoals.ToString());
          }

          continue;
        }

        break;
      }

      // if the table is empty, restore the default
      if (plugin.MassingGoals.IsEmpty())
      {
        RhinoApp.WriteLine("Use table is empty, restoring defaults.");
        plugin.MassingGoals = new MassingGoals();
      }

      return result;
    }
  }
}
