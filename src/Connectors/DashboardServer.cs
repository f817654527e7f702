/*
 * Serves the dashboard's web files from resources embedded in the assembly and pushes plugin state
 * to connected browsers over a WebSocket at /Dashboard. The constructor binds the HTTP server to
 * the plugin's DashboardPort. Initialize then installs the GET handler, registers the WSMessenger
 * service and hooks plugin and Rhino document events, and Start begins listening. Every hooked
 * event goes to WsEvents.NotifyStateChange, which broadcasts through SendWsMessage, so a change to
 * any watched table or document object reaches every open dashboard session.
 */
using Rhino;
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Collections.Generic;
using WebSocketSharp.Server;
using System.ComponentModel;
using WebSocketSharp.Net;
using Newtonsoft.Json;
using System.Collections.Specialized;
using Rhino.DocObjects;

namespace UDTools.Connectors
{
  public class DashboardServer
  {
    HttpServer httpsv;
    public DashboardServer()
    {
      UDToolsPlugin plugin = UDToolsPlugin.Instance;
      httpsv = new HttpServer(plugin.DashboardPort);
    }

    // Attach listeners to events that require the Dashboard being notified
    public void AddListeners()
    {
      UDToolsPlugin plugin = UDToolsPlugin.Instance;

      // Each subscription is added again on every call, so running AddListeners twice would
      // deliver each notification twice.
      plugin.TaxLotTable.CollectionChanged += new NotifyCollectionChangedEventHandler(WsEvents.NotifyStateChange);
      plugin.ZoneRulesTable.CollectionChanged += new NotifyCollectionChangedEventHandler(WsEvents.NotifyStateChange);
      plugin.PropertyChanged += new PropertyChangedEventHandler(WsEvents.NotifyStateChange);
      plugin.SiteTable.CollectionChanged += new NotifyCollectionChangedEventHandler(WsEvents.NotifyStateChange);
      plugin.ScenarioTable.CollectionChanged += new NotifyCollectionChangedEventHandler(WsEvents.NotifyStateChange);

      // Attach Rhino-specific events
      RhinoDoc.DeselectAllObjects += new EventHandler<RhinoDeselectAllObjectsEventArgs>(WsEvents.NotifyStateChange);
      RhinoDoc.AddRhinoObject += new EventHandler<RhinoObjectEventArgs>(WsEvents.NotifyStateChange);
      RhinoDoc.DeleteRhinoObject += new EventHandler<RhinoObjectEventArgs>(WsEvents.NotifyStateChange);
      RhinoDoc.ModifyObjectAttributes += new EventHandler<RhinoModifyObjectAttributesEventArgs>(WsEvents.NotifyStateChange);
    }

    public void Initialize()
    {
      var assembly = Assembly.GetExecutingAssembly();
      var resources = assembly.GetManifestResourceNames();
      // Only resources whose manifest names start with the dashboard prefix can ever be served.
      var servedResources = resources.Where(s => s.StartsWith("UDTools.Connectors.Dashboard"));

      this.httpsv.OnGet += (object sender, HttpRequestEventArgs e) =>
      {
        var req = e.Request;
        var res = e.Response;

        var path = req.RawUrl;
        if (path == "/")
          path += "index.html";

        byte[] contents;

        var contentTypes = new Dictionary<string, string>()
        {
          { ".html", "text/html" },
          { ".css", "text/css" },
          { ".js", "application/javascript" },
          { ".json", "application/json" },
          { ".txt", "text/plain" },
          { ".png", "image/png" },
          { ".ico", "image/x-icon" }
        };

        // A URL path maps to a resource by turning slashes into dots and matching the end of the
        // resource name. For example, "/css/app.css" becomes ".css.app.css" and matches a
        // dashboard resource ending that way. The path "/" was already rewritten to "/index.html".
        var matchedResources = servedResources.Where(r => r.EndsWith(path.Replace('/', '.')));
        var pathMatch = matchedResources.FirstOrDefault();

        if (pathMatch != null)
        {
          using BinaryReader stream = new BinaryReader(assembly.GetManifestResourceStream(pathMatch));
          var matchedContentTypes = contentTypes.Where(t => pathMatch.EndsWith(t.Key)).Select(t => t.Value);
          // First needs the resource name to end with one of the listed extensions, and the
          // content type comes from that extension.
          res.ContentType = matchedContentTypes.First();
          res.ContentEncoding = Encoding.UTF8;
          contents = stream.ReadBytes((int)stream.BaseStream.Length);
        }

        else
        {
          string output = "THERE WAS AN ERROR";
          contents = System.Text.Encoding.UTF8.GetBytes(output);
        }

        // The length is set from whichever bytes were chosen, the resource or the fixed error
        // text, before Close sends them.
        res.ContentLength64 = contents.LongLength;

        res.Close(contents, true);

        return;
      };

      this.httpsv.AddWebSocketService<WSMessenger>("/Dashboard");
      AddListeners();

    }

    public bool IsRunning()
    {
      return this.httpsv.IsListening;
    }

    public void SendWsMessage(string action, string body)
    {
      string data = JsonConvert.SerializeObject(new Dictionary<string, string>()
      {
        { "action", action },
        { "body", body }
      });
      // Broadcasts to every session of the /Dashboard service only while the server is listening;
      // otherwise the message is dropped.
      if (IsRunning())
        this.httpsv.WebSocketServices["/Dashboard"].Sessions.Broadcast(data);
    }

    public void Start()
    {
      this.httpsv.Start();
      if (this.httpsv.IsListening)
      {
        RhinoApp.WriteLine("Started the Dashboard server.");
      }
    }

    public void Stop()
    {
      this.httpsv.Stop();
      if (!this.httpsv.IsListening)
      {
        RhinoApp.WriteLine("Stopped the Dashboard server.");
      }
    }

  }
}
