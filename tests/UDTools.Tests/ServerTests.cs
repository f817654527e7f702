/*
 * Tests the plugin's network side: the Dashboard WebSocket endpoint on port 4649, and model
 * downloads from a UDToolsServer started on a free local port. DashboardActions connects a
 * WebSocket client from callbacks inside the typed input. It sends JSON messages made of an action
 * and a body, and takes replies from a BlockingCollection that the socket's event handler fills.
 * DownloadingAndRestoringModels points the plugin at its own server to download and import models.
 * It then points the plugin at an address where fetches fail and checks the Failure results.
 * Bounds is a closed 180 by 220 rectangle used as the site boundary.
 */
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Newtonsoft.Json.Linq;
using Rhino;
using WebSocketSharp;
using Xunit;
using static UDTools.Tests.CommandLine;

namespace UDTools.Tests
{
    public class ServerTests
    {
        const string Bounds = "POLYGON((989990 189990, 990170 189990, 990170 190210, 989990 190210, 989990 189990))";

        static int FreePort()
        {
            // Binding to port 0 lets the operating system pick an unused port. The listener is
            // stopped at once so the server can bind the same number.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        [Fact]
        public void DashboardActions()
        {
            Reset();
            var received = new BlockingCollection<JObject>();
            var ws = new WebSocket("ws://localhost:4649/Dashboard");
            // Messages arrive through the WebSocket's OnMessage event. Each one is parsed and
            // queued so the test thread can take it in order.
            ws.OnMessage += (sender, e) => received.Add(JObject.Parse(e.Data));
            // The body is a string holding JSON text, which is why a polygon or a scenario name is
            // wrapped in extra quotes before it is sent.
            void Send(string action, string body = "") => ws.Send(new JObject { ["action"] = action, ["body"] = body }.ToString());
            // Next consumes queued messages until one has the wanted action. Messages it skips are
            // removed and lost. After 20 seconds the token cancels the wait and it throws.
            JObject Next(string action) => received.GetConsumingEnumerable(new CancellationTokenSource(20000).Token).First(m => (string)m["action"] == action);

            var output = Type(OpenBlock(
                (Action)(() =>
                {
                    ws.Connect();
                    Send("dashboardConnected");
                    // The first plugin-state message comes before any scenario exists, so its
                    // ScenarioTable is empty.
                    Assert.Contains("\"ScenarioTable\":[]", (string)Next("updatePluginState")["body"]);
                    Send("setSiteBounds", "\"" + Bounds + "\"");
                    Send("addScenario", "\"Existing\"");
                    Assert.Contains("\"ID\":\"Existing\"", (string)Next("updatePluginState")["body"]);
                    // An unknown action should only produce an "Invalid action" line, and the
                    // connection goes on working afterwards.
                    Send("bogus");
                    // Nothing is read back for setSiteBounds, so the test waits until the plugin's
                    // SiteBounds equals the sent polygon.
                    Until(() => Plugin.SiteBounds == Bounds);
                }),
                "UDAddSite", "S2", "", "3012340003", "", "Method=EnterEach", "", "R6A",
                (Action)(() =>
                {
                    Send("generateEnvelope");
                    // The test waits until the requested geometry is on its layers: one envelope,
                    // then four residential floors.
                    Until(() => LayerManager.GetLayerObjects(RhinoDoc.ActiveDoc, "MODEL::SCN_Existing::envelope").Length == 1);
                    Send("generateMassing");
                    Until(() => LayerManager.GetLayerObjects(RhinoDoc.ActiveDoc, "MODEL::SCN_Existing::RESIDENTIAL::02_unknown").Length == 4);
                    Send("applyScenario");
                    Send("getRWCDS");
                    // The RWCDS arrives as JSON text inside the body string. It is keyed by
                    // scenario name and holds an array with one entry per site.
                    var rwcds = JObject.Parse((string)Next("updateRWCDS")["body"]);
                    Assert.Equal("S2", (string)rwcds["Existing"][0]["ID"]);
                    Assert.Equal(2760, (int)rwcds["Existing"][0]["GFA"]["Residential"]);
                    ws.Close();
                })));

            Assert.Contains("Received boundary from Dashboard.", output);
            Assert.Contains("Added new Scenario Existing", output);
            Assert.Contains("Invalid action: bogus.", output);
            Assert.Contains("Applied all scenarios and sent to Dashboard.", output);
        }

        [Fact]
        public void DownloadingAndRestoringModels()
        {
            Reset();
            var port = FreePort();
            // The server uses the data folder next to the test binaries, on the port chosen above.
            var server = new UDToolsServer.Server(port, Path.Combine(Bin, "data"));
            server.Start();
            var full = Temp("full.3dm");
            var mapOnly = Temp("map.3dm");
            try
            {
                // The callback sets SiteBounds directly. The input then downloads the full model,
                // imports a map-only model, cancels a second download's save, and opens the full
                // model answering Yes to restore. Last, it switches to port 1, where every later
                // fetch fails.
                var output = Type("UDTools", "SetServerUrl", $"http://localhost:{port}", "", (Action)(() => Plugin.SiteBounds = Bounds),
                    "UDDownloadModel", "Geometry=Full", "", full, "UDImportModel", "", mapOnly, "UDDownloadModel", "", "", "Open", full, "Yes",
                    "UDTools", "SetServerUrl", "http://localhost:1", "", "UDRestoreModel", "", "UDDownloadModel", "", "UDImportModel", "");

                Assert.Contains($"Downloaded site model and saved to {full}", output);
                Assert.Contains("Restored Lot 3012340042 from database.", output);
                Assert.Contains("Restored model.", output);
                Assert.Contains("Error fetching data via GET", output);
                // A cancelled save, then the server out of reach: nothing written, no crash.
                Assert.Contains("UDDownloadModel finished: Cancel", output);
                Assert.Contains("UDDownloadModel finished: Failure", output);
                Assert.Contains("UDImportModel finished: Failure", output);
                Assert.DoesNotContain("Command failed", output);
                Assert.Equal(6, Plugin.TaxLotTable.Count);
                Assert.Equal(11520, Plugin.TaxLotTable.Single(l => l.Name == "3012340001").Total);
                // The saved model keeps its origin in the UDToolsOrigin string, here the block's
                // origin 990080,190100.
                Assert.Equal("990080,190100", (string)JObject.Parse(File.ReadAllText(full))["strings"]["UDToolsOrigin"]);
                Assert.Contains("existingbuilding", File.ReadAllText(full));
                Assert.DoesNotContain("existingbuilding", File.ReadAllText(mapOnly));
            }
            finally
            {
                server.Stop();
                // Sets the server URL back to a fixed address once this test's server is stopped,
                // because the plugin keeps the URL between commands.
                Type("UDTools", "SetServerUrl", "http://localhost:4650", "");
            }
        }
    }
}
