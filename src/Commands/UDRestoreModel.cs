/*
 * Rhino command that lets the user pick a data source from a three-item list and then loads the
 * model from it. Index 1 loads tax lot attributes through the shapefile connector, index 2 through
 * the CSV connector, and any other index restores the model through the server connector. A load
 * that reports false makes the command return Cancel.
 */
using System.Collections.Generic;
using Rhino;
using Rhino.Commands;
using Rhino.Geometry;
using Rhino.Input;
using Rhino.Input.Custom;
using UDToolsConnect = UDTools.Connectors.UDToolsServer;
using UDToolsCSV = UDTools.Connectors.CSV;
using UDToolsShapefile = UDTools.Connectors.Shapefile;

namespace UDTools.Commands
{
  public class UDRestoreModel : Command
  {
    public override string EnglishName => "UDRestoreModel";
    protected override Result RunCommand(RhinoDoc doc, RunMode mode)
    {
      var go = new GetOption();
      go.AcceptNothing(true);

      go.SetCommandPrompt("Select source:");

      // add a toggle for the selection of a source
      var listOptions = new List<string> { "Server", "Mappluto", "Pluto" };

      var localListIndex = 0;
      // AddOptionList returns the option's index, which the loop compares with OptionIndex to
      // recognise a click on this list.
      var listIndex = go.AddOptionList("Source", listOptions, localListIndex);

      while (true)
      {

        // get value, Nothing returned
        var res = go.Get();
        if (go.CommandResult() != Result.Success)
        {
          return go.CommandResult();
        }

        if (res == GetResult.Option)
        {
          // update the selected index
          if (go.OptionIndex() == listIndex)
          {
            // CurrentListOptionIndex is the position in listOptions, so 0 is Server, 1 Mappluto
            // and 2 Pluto.
            localListIndex = go.Option().CurrentListOptionIndex;
          }
          continue;
        }

        // Any other result, such as Enter (allowed by AcceptNothing), ends the loop with the last
        // index chosen.
        break;
      }

      // do the thing
      if (localListIndex == 1)
      {
        if (!UDToolsShapefile.LoadTaxLotAttributes(doc)) return Result.Cancel;
      }
      else if (localListIndex == 2)
      {
        if (!UDToolsCSV.LoadTaxLotAttributes(doc)) return Result.Cancel;
      }
      else
      {
        UDToolsConnect.RestoreModel(doc);
      }
      return Result.Success;
    }
  }
}
