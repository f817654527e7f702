/*
 * Rhino command that asks for a site ID, finds it in the plugin's site table and removes it.
 * Before removing, it resets the current site index to zero, then prints a message and redraws the
 * views. An ID with no match prints a message and returns Failure, and a prompt that does not
 * succeed returns its own result.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Rhino;
using Rhino.Commands;
using Rhino.Geometry;
using Rhino.Input;
using Rhino.Input.Custom;
using UDToolsConnect = UDTools.Connectors.UDToolsServer;

namespace UDTools.Commands
{
  public class UDRemoveSite : Command
  {
    public override string EnglishName => "UDRemoveSite";
    protected override Result RunCommand(RhinoDoc doc, RunMode mode)
    {
      var plugin = UDToolsPlugin.Instance;

      // prompt user for the Site to remove
      var result = Result.Nothing;
      var removeSiteID = "";
      result = RhinoGet.GetString("Enter ID of the Site to remove.", true, ref removeSiteID);
      if (result != Result.Success)
      {
        return result;
      }

      // find the site they're referring to
      var listOfSites = plugin.SiteTable.Where(i => i.ID == removeSiteID);
      if (listOfSites.Count() < 1)
      {
        RhinoApp.WriteLine("Site {0} not found.", removeSiteID);
        return Result.Failure;
      }
      // Single expects exactly one match, so two sites sharing the ID would make it throw instead
      // of removing either.
      var removeSite = listOfSites.Single();

      // remove the site
      plugin.SiteCurrent = 0;
      plugin.SiteTable.Remove(removeSite);
      RhinoApp.WriteLine("Successfully removed Site {0}.", removeSiteID);
      // Redraw so the views catch up with the change to the site table.
      doc.Views.Redraw();

      return Result.Success;
    }
  }
}
