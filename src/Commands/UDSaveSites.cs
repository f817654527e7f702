/*
 * Rhino command that runs the CSV site export and reports success without checking its outcome.
 */
using Rhino;
using Rhino.Commands;

namespace UDTools.Commands
{
  public class UDSaveSites : Command
  {
    public override string EnglishName => "UDSaveSites";
    protected override Result RunCommand(RhinoDoc doc, RunMode mode)
    {
      Export.Site.CSV();
      return Result.Success;
    }
  }
}
