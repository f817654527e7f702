/*
 * Talks to the UDTools web service over HTTP and restores tax lots in the Rhino document from its
 * data. GetRequest and PostRequest both go through Request, which builds the URL from the plugin's
 * server URL and sets up an optional proxy. Request returns the response text, or an empty string
 * after logging any failure. RestoreLayer walks the objects on a base layer and, for tax lots,
 * fetches each lot by the object's name through GetLot and attaches the object to it.
 */
using Newtonsoft.Json;
using Rhino;
using System;
using System.Linq;
using System.Net;
using UDTools.Connectors;
using UDTools.Helpers;
using UDTools.Models;

namespace UDTools.Connectors
{
  public class SiteModelResponse
  {
    public byte[] data { get; set; }
  }

  public class UDToolsServer
  {
    /// <summary>
    /// Ignoring missing members lets responses carry fields that TaxLot lacks, and null values are
    /// skipped when serialising.
    /// </summary>
    public static JsonSerializerSettings DefaultJsonSettings = new JsonSerializerSettings()
    {
      NullValueHandling = NullValueHandling.Ignore,
      MissingMemberHandling = MissingMemberHandling.Ignore
    };

    public static string GetRequest(string endpoint, string queryParams)
    {
      return Request(endpoint, queryParams, "");
    }

    public static string PostRequest(string endpoint, string body, string queryParams = "")
    {
      return Request(endpoint, queryParams, body);
    }

    private static string Request(string endpoint, string queryParams = "", string body = "")
    {
      string ret = "";
      UDToolsPlugin plugin = UDToolsPlugin.Instance;
      string udtoolsServerUrl = plugin.UDToolsServerUrl;
      // The parts are concatenated exactly as given, so base + "/lot" + "?bbl=123" becomes base +
      // "/lot?bbl=123". This means queryParams must include its own "?".
      string uri = string.Format("{0}{1}{2}",
                                  udtoolsServerUrl,
                                  endpoint,
                                  queryParams);

      // Default to a basic WebClient
      WebClient client = new WebClient();
      client.Headers.Add("Content-Type", "application/json");

      // If we are inside a corporate environment (behind a proxy server), use additional setup
      if (plugin.UseProxy)
      {
        WebProxy proxy = new WebProxy(plugin.ProxyUrl, plugin.ProxyPort);
        proxy.Credentials = new NetworkCredential(plugin.ProxyUser, plugin.ProxyPass);
        proxy.UseDefaultCredentials = false;
        proxy.BypassProxyOnLocal = true;

        // Route the client through the proxy
        // as we know there's additional layers between local and target
        client.Proxy = proxy;
      }


      // The method is chosen by the body alone: any non-empty body is posted with UploadString. An
      // empty body turns even a PostRequest into a GET.
      if (body.Length > 0)
      {
        try
        {
          ret = client.UploadString(uri, body);
        }
        catch (Exception ex)
        {
          RhinoApp.WriteLine("Error fetching data via POST: {0}", ex.Message);
        }
      }
      else
      {
        try
        {
          ret = client.DownloadString(uri);
        }
        catch (Exception ex)
        {
          RhinoApp.WriteLine("Error fetching data via GET: {0}", ex.Message);
        }
      }
      client.Dispose();
      return ret;
    }

    public static void RestoreModel(RhinoDoc doc)
    {
      RestoreLayer(doc, BaseLayer.TaxLot);
    }

    public static void RestoreLayer(RhinoDoc doc, BaseLayer sl)
    {
      var (name, layer, color) = LayerManager.GetBaseLayerProperties(sl);
      var objects = LayerManager.GetLayerObjects(doc, layer);

      foreach (var o in objects)
      {
        // Each object is wrapped in a one-element ObjRef array, the form AddToModel takes.
        var modelGeoms = new Rhino.DocObjects.ObjRef[1] { new Rhino.DocObjects.ObjRef(doc, o.Id) };

        switch (sl)
        {
          case BaseLayer.TaxLot:
            var bbl = o.Name;
            var lot = GetLot(bbl);
            // Objects whose lot comes back null are skipped without any message.
            if (lot == null) continue;
            lot.AddToModel(modelGeoms);
            RhinoApp.WriteLine("Restored Lot {0} from database.", bbl);
            break;
          default:
            break;
        }
      }
    }

    public static TaxLot GetLot(string bbl)
    {
      string queryParams = string.Format("?bbl={0}", bbl);
      string resp = GetRequest("/lot", queryParams);
      TaxLot l = new TaxLot();

      try
      {
        // If parsing fails, the default TaxLot created above is returned instead.
        l = JsonConvert.DeserializeObject<TaxLot>(resp, DefaultJsonSettings);
      }
      catch (JsonReaderException ije)
      {
        RhinoApp.WriteLine("Invalid Tax Lot: {0}", ije.Message);
      }
      return l;
    }
  }
}
