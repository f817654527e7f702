/*
 * Rhino command that asks for a site ID, finds the first site with that ID in the plugin's site
 * table and stores its position as the current site index. When the plugin's ZoomToSite flag is
 * on, it also zooms to that site. An unknown ID prints a message and returns Failure without
 * changing the current site.
 */
using System.Linq;
using Rhino;
using Rhino.Commands;
using Rhino.Input;
using Rhino.Input.Custom;

namespace UDTools.Commands
{
  public class UDSetSite : Command
  {
    public override string EnglishName => "UDSetSite";
    protected override Result RunCommand(RhinoDoc doc, RunMode mode)
    {
      var plugin = UDToolsPlugin.Instance;

      // prompt user for the site ID
      var result = Result.Nothing;
      var newSiteID = "";
      result = RhinoGet.GetString("ID of Site to make active:", true,
                                  ref newSiteID);
      if (result != Result.Success)
      {
        return result;
      }

      // check for the given site ID
      var newIndex = plugin.SiteTable.ToList().FindIndex(
        delegate (Models.Site s)
        {
          return s.ID == newSiteID;
        }
      );
      if (newIndex < 0)
      {

        RhinoApp.WriteLine("Site {0} not found, please try again.", newSiteID);
        return Result.Failure;
      }
      else
      {
        // The index is set before the zoom below, because the zoom reads the site back through
        // SiteCurrent.
        plugin.SiteCurrent = newIndex;

        if (plugin.ZoomToSite)
        {
          plugin.SiteTable[plugin.SiteCurrent].ZoomTo();
        }

        RhinoApp.WriteLine("Site {0} is now current.", newSiteID);
        return Result.Success;
      }
    }
  }
}
