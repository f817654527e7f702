/*
 * Rhino command that edits plugin-wide settings through an option loop. Four toggles (Enabled,
 * DashboardServer, DesktopMode, ZoomToSite) start from the plugin's current state. Three actions
 * print the version and URLs, prompt for and store a new server URL, or open the local dashboard
 * and end the command. Each click applies its change at once and the loop keeps running until
 * Enter or a failed prompt. GetServerUrl is the URL prompt and returns an empty string when no
 * text is entered.
 */
using System;
using Rhino;
using Rhino.Commands;
using Rhino.Geometry;
using Rhino.Input;
using Rhino.Input.Custom;
using UDTools;
using UDTools.Helpers;

namespace UDTools.Commands
{
  public class UDTools : Command
  {
    public override string EnglishName => "UDTools";

    /// <summary>
    /// Returns the typed text only when Get yields a string; pressing Enter on empty input or
    /// cancelling both give "", which the caller treats as no URL.
    /// </summary>
    public static string GetServerUrl()
    {
      // prompt user for the url
      var getString = new GetString();
      getString.AcceptEnterWhenDone(true);
      getString.AcceptNothing(true);
      getString.SetCommandPrompt("Enter server URL");
      var result = getString.Get();

      return result == Rhino.Input.GetResult.String ? getString.StringResult() : "";
    }

    protected override Result RunCommand(RhinoDoc doc, RunMode mode)
    {
      var plugin = UDToolsPlugin.Instance;

      // wait for the user to do a thing
      var go = new GetOption();
      go.SetCommandPrompt("Set UDTools options:");
      go.AcceptNothing(true);

      // setup toggles
      var toggleDefault = new Rhino.Input.Custom.OptionToggle(plugin.Enabled, "Off", "On");
      var togglePrimarySwitch = go.AddOptionToggle("Enabled", ref toggleDefault);
      // This toggle starts from whether the server is actually running, not from a stored flag.
      var toggleDashboardDefault = new Rhino.Input.Custom.OptionToggle(plugin.DashboardServer.IsRunning(), "Off", "On");
      var toggleDashboardSwitch = go.AddOptionToggle("DashboardServer", ref toggleDashboardDefault);
      var toggleProxyDefault = new Rhino.Input.Custom.OptionToggle(plugin.UseProxy, "Off", "On");
      var toggleProxySwitch = go.AddOptionToggle("DesktopMode", ref toggleProxyDefault);
      var toggleZoomDefault = new Rhino.Input.Custom.OptionToggle(plugin.ZoomToSite, "Off", "On");
      var toggleZoomSwitch = go.AddOptionToggle("ZoomToSite", ref toggleZoomDefault);

      // setup options
      var optionInfo = go.AddOption("PrintInfo");
      var optionSetUrl = go.AddOption("SetServerUrl");
      var optionDashboard = go.AddOption("LaunchDashboard");

      while (true)
      {
        var res = go.Get();
        if (go.CommandResult() != Result.Success)
        {
          return go.CommandResult();
        }

        if (res == GetResult.Option)
        {

          if (go.OptionIndex() == optionDashboard)
          {
            System.Diagnostics.Process.Start(string.Format("http://localhost:{0}",
                plugin.DashboardPort));
            RhinoApp.WriteLine("Opened UDTools dashboard");

            // don't continue
            return Result.Success;
          }


          // print configuration
          if (go.OptionIndex() == optionInfo)
          {
            RhinoApp.WriteLine("UDTools version: {0}", plugin.Version);
            RhinoApp.WriteLine("Server: {0}", plugin.UDToolsServerUrl);
            RhinoApp.WriteLine("Proxy: {0}", plugin.ProxyUrl);
          }

          // toggle on and off
          if (go.OptionIndex() == togglePrimarySwitch)
          {
            // The toggle's CurrentValue already reflects this click, so it is copied straight into
            // the plugin.
            if (toggleDefault.CurrentValue)
            {
              plugin.Enabled = true;
              RhinoApp.WriteLine("UDTools is on");

            }
            else
            {
              plugin.Enabled = false;
              RhinoApp.WriteLine("UDTools is off");

            }
          }
          else if (go.OptionIndex() == optionSetUrl)
          {
            // An empty result leaves the stored URL untouched.
            var url = GetServerUrl();

            // save the URL if the user entered something
            if (url.Length > 0)
            {
              // Updates the in-memory URL and also writes it to the plugin settings under the
              // UDToolsServerUrl key.
              plugin.UDToolsServerUrl = url;

              // save the new URL to settings
              plugin.Settings.SetString("UDToolsServerUrl", url);

              RhinoApp.WriteLine("Server is set to {0}.", url);
            }
            else
            {
              RhinoApp.WriteLine("Failed to set server URL, please try again.");
            }

          }

          // toggle the dashboard server on and off
          if (go.OptionIndex() == toggleDashboardSwitch)
          {
            // The toggle's own value is ignored here; the server's live state decides whether to
            // start or stop it.
            var oldState = plugin.DashboardServer.IsRunning();
            if (!oldState)
            {
              plugin.DashboardServer.Start();
            }
            else
            {
              plugin.DashboardServer.Stop();
            }

            // Reports the intended new state, the inverse of oldState, without checking the server
            // again.
            var stateString = StringFormatHelpers.BoolAsOnOff(!oldState);
            RhinoApp.WriteLine("Dashboard Server is {0}.", stateString);
          }
          // toggle Zoom To Site
          else if (go.OptionIndex() == toggleZoomSwitch)
          {
            // Flips the plugin flag instead of reading the toggle; both start equal and each click
            // flips both.
            plugin.ZoomToSite = !plugin.ZoomToSite;
            string state = StringFormatHelpers.BoolAsOnOff(plugin.ZoomToSite);
            RhinoApp.WriteLine("Zoom to Site is {0}", state);
          }
          // toggle Desktop Mode
          else if (go.OptionIndex() == toggleProxySwitch)
          {
            // Unlike ZoomToSite, the proxy flag is copied from the toggle value.
            if (toggleProxyDefault.CurrentValue)
            {
              plugin.UseProxy = true;
              RhinoApp.WriteLine(String.Format("Desktop Mode is ON, sending requests as {0}.",
                    plugin.ProxyUrl));
            }
            else
            {
              plugin.UseProxy = false;
              RhinoApp.WriteLine(String.Format("Desktop Mode is OFF."));
            }
          }

          continue;
        }

        // A non-option result such as Enter ends the loop with Success.
        break;
      }

      return Result.Success;
    }
  }
}
