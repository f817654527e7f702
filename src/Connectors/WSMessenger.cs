/*
 * Handles each message a dashboard sends over the /Dashboard WebSocket, using the same action/body
 * shape that DashboardServer broadcasts. OnMessage parses the JSON, then runs the named action
 * against the plugin and the active Rhino document. Replies, such as the full plugin state or
 * RWCDS results, go back as broadcasts to every session, not just the sender.
 */
using Newtonsoft.Json;
using Rhino;
using System.Runtime.CompilerServices;
using UDTools.Helpers;
using WebSocketSharp;
using WebSocketSharp.Server;

namespace UDTools.Connectors
{
  public class WSMessenger : WebSocketBehavior
  {

    private class WsData
    {
      public string action { get; set; }
      public string body { get; set; }
    }


    public class PropChangeEventArgs : System.EventArgs
    {
      public string PropertyName { get; set; }
    }

    public WSMessenger()
    {

    }

    protected override void OnOpen()
    {
      base.OnOpen();
    }

    protected override void OnMessage(MessageEventArgs e)
    {
      RhinoDoc doc = RhinoDoc.ActiveDoc;
      UDToolsPlugin plugin = UDToolsPlugin.Instance;

      var request = JsonConvert.DeserializeObject<WsData>(e.Data);
      switch (request.action)
      {
        case "applyScenario":
          plugin.ApplyScenario();
          break;
        case "dashboardConnected":
          WsEvents.NotifyStateChange();
          break;
        // Trim removes only leading and trailing double quotes, so a WKT body wrapped in quotes is
        // stored with its inner text unchanged.
        case "setSiteBounds":
          // Sanitize the incoming data
          // WKT is enclosed in double quotes, so let's remove those first
          string boundsWKT = request.body.Trim(new char[] { '\"' });
          plugin.SiteBounds = boundsWKT;
          RhinoApp.WriteLine("Received boundary from Dashboard.");
          break;
        case "addScenario":
          // Sanitize the incoming data
          // ID is enclosed in double quotes so let's remove those first
          string scenarioName = request.body.Trim(new char[] { '\"' });
          // Adding to the scenario table raises CollectionChanged, which DashboardServer hooks to
          // rebroadcast the plugin state.
          plugin.ScenarioTable.Add(new Models.Scenario(scenarioName));

          RhinoApp.WriteLine("Added new Scenario {0}", scenarioName);
          break;
        case "generateEnvelope":
          Commands.UDGenerateEnvelope.RunBaseCommand(doc);
          RhinoApp.WriteLine("Generated new envelope for the current site/scenario.");
          break;
        case "generateMassing":
          // Uses the plugin's current site and scenario indices, so both tables must hold an entry
          // at those positions.
          Commands.UDGenerateMassing.GenerateSingleMassing(doc, plugin.SiteTable[plugin.SiteCurrent], plugin.ScenarioTable[plugin.ScenarioCurrent]);
          RhinoApp.WriteLine("Generated massing for the current site/scenario.");
          break;
        case "getRWCDS":
          string rwcds = CalcHelpers.RWCDS();
          plugin.DashboardServer.SendWsMessage("updateRWCDS", rwcds);
          RhinoApp.WriteLine("Applied all scenarios and sent to Dashboard.");
          break;


        default:
          // Unknown actions are logged and otherwise ignored.
          RhinoApp.WriteLine("Invalid action: {0}.", request.action);
          break;

      }
    }

    protected override void OnClose(CloseEventArgs e)
    {
      base.OnClose(e);
    }
  }
}
