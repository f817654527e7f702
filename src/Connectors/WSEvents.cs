using System;
using Newtonsoft.Json;
using Rhino;
using System.Runtime.CompilerServices;
using UDTools.Helpers;
using UDTools.Models;

namespace UDTools.Connectors
{
  public class WsEvents
  {
    /// <summary>
    /// Overload for direct calls outside an event handler.
    /// </summary>
    public static void NotifyStateChange()
    {
      NotifyStateChangeBase();
    }

    // Provide the two parameters that an event requires
    public static void NotifyStateChange(object sender, EventArgs e)
    {
      NotifyStateChangeBase();
    }

    // This base function should do all the actual work
    private static void NotifyStateChangeBase()
    {
      UDToolsPlugin plugin = UDToolsPlugin.Instance;

      // We want to re-calculate the current RWCDS map every time the state changes
      // We don't know what caused the state change, so we'll just check every time to see if the master state is correct
      // But only do that when at least one Site exists

      if (plugin.SiteTable.Count > 0)
      {
        Site currentSite = plugin.SiteTable[plugin.SiteCurrent];
        if (currentSite != null)
        {
          // A failing scenario is only logged, so the dashboard still receives the state below.
          try
          {
            currentSite.ApplyScenario();
          }
          catch
          {
            RhinoApp.WriteLine("Failed to apply scenario on Site {0}", currentSite.ID);
          }
        }
      }
      // The state is sent on every call, even with no Site or a failed scenario.
      string serialized = plugin.SerializeToJson();
      plugin.DashboardServer.SendWsMessage("updatePluginState", serialized);
    }
  }
}
