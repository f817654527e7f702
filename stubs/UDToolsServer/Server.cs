// Replacement for the UDTools server: answers /model and /lot over HTTP from sample shapefiles in EPSG:2263.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using NetTopologySuite.Algorithm;
using NetTopologySuite.Features;
using NetTopologySuite.Geometries;
using NetTopologySuite.IO;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace UDToolsServer
{
    public class Server
    {
        public const string Version = "1.0.0";

        private readonly HttpListener listener = new HttpListener();
        private readonly Feature[] taxLots;
        private readonly Feature[] zoning;
        private readonly Feature[] buildings;

        public Server(int port, string dataDir)
        {
            taxLots = NetTopologySuite.IO.Esri.Shapefile.ReadAllFeatures(Path.Combine(dataDir, "taxlots.shp"));
            zoning = NetTopologySuite.IO.Esri.Shapefile.ReadAllFeatures(Path.Combine(dataDir, "zoning.shp"));
            buildings = NetTopologySuite.IO.Esri.Shapefile.ReadAllFeatures(Path.Combine(dataDir, "buildings.shp"));
            listener.Prefixes.Add(string.Format("http://127.0.0.1:{0}/", port));
            listener.Prefixes.Add(string.Format("http://localhost:{0}/", port));
        }

        public void Start()
        {
            listener.Start();
            new Thread(Listen) { IsBackground = true }.Start();
        }

        public void Stop()
        {
            listener.Close();
        }

        private void Listen()
        {
            while (listener.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    context = listener.GetContext();
                }
                catch (Exception)
                {
                    return;
                }
                Handle(context);
            }
        }

        private void Handle(HttpListenerContext context)
        {
            var request = context.Request;
            string body = null;
            int status = 404;
            if (request.Url.AbsolutePath == "/model" && request.HttpMethod == "POST")
            {
                body = Model(new StreamReader(request.InputStream).ReadToEnd());
                status = body == null ? 400 : 200;
            }
            else if (request.Url.AbsolutePath == "/lot")
            {
                body = Lot(request.QueryString["bbl"]);
                status = body == null ? 404 : 200;
            }
            var bytes = Encoding.UTF8.GetBytes(body ?? "");
            context.Response.StatusCode = status;
            context.Response.ContentType = "application/json";
            context.Response.ContentLength64 = bytes.Length;
            context.Response.OutputStream.Write(bytes, 0, bytes.Length);
            context.Response.Close();
        }

        // The model of the features that meet the bounds, as {"data": bytes of the stand-in .3dm JSON}; null for bad bounds.
        private string Model(string json)
        {
            Geometry bounds;
            string[] exclude;
            bool flatten;
            try
            {
                var query = JObject.Parse(json);
                var wkt = (string)query["bounds"];
                bounds = new WKTReader().Read(wkt.Substring(wkt.IndexOf(';') + 1));
                exclude = ((string)query["exclude"] ?? "").Split(',');
                flatten = string.Equals((string)query["flatten"], "true", StringComparison.OrdinalIgnoreCase);
            }
            catch (Exception)
            {
                return null;
            }
            var origin = bounds.EnvelopeInternal.Centre;
            var layers = new List<object>();
            var objects = new List<object>();

            void AddLayer(string path, string color, Feature[] features, Func<Feature, string> name, Func<Feature, Polygon, object> geometry)
            {
                if (exclude.Contains(path.Substring(path.LastIndexOf(':') + 1)))
                    return;
                layers.Add(new { path, color });
                foreach (var f in features.Where(f => f.Geometry.Intersects(bounds)))
                {
                    foreach (var polygon in Polygons(f.Geometry))
                        objects.Add(new { id = Guid.NewGuid(), name = name(f), layer = path, geometry = geometry(f, polygon) });
                }
            }

            object Curve(Feature f, Polygon p) => new
            {
                curve = Ring(p.Shell, true).Select(c => new[] { c.X - origin.X, c.Y - origin.Y, flatten || double.IsNaN(c.Z) ? 0 : c.Z })
            };

            object Slabs(Feature f, Polygon p) => new
            {
                slabs = new[]
                {
                    new
                    {
                        bottom = 0.0,
                        top = Convert.ToDouble(f.Attributes["HeightRoof"]),
                        rings = new[] { Ring(p.Shell, true) }.Concat(p.Holes.Select(h => Ring(h, false)))
                            .Select(r => r.Select(c => new[] { c.X - origin.X, c.Y - origin.Y }))
                    }
                }
            };

            AddLayer("MODEL::BASE::2D::taxlot", "#F5DEB3", taxLots, Bbl, Curve);
            AddLayer("MODEL::BASE::2D::zoningdistrict", "#FFA500", zoning, f => Convert.ToString(f.Attributes["ZoneDist"]), Curve);
            AddLayer("MODEL::BASE::3D::existingbuilding", "#DCDCDC", buildings, f => Convert.ToInt64(f.Attributes["BIN"]).ToString(), Slabs);

            var model = new
            {
                strings = new Dictionary<string, string>
                {
                    { "UDToolsVersion", Version },
                    { "UDToolsOrigin", string.Format(CultureInfo.InvariantCulture, "{0},{1}", origin.X, origin.Y) }
                },
                layers,
                objects
            };
            var data = Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(model));
            return JsonConvert.SerializeObject(new { data });
        }

        // The tax lot with that BBL as the plug-in's TaxLot JSON; null when there is none.
        private string Lot(string bbl)
        {
            var f = taxLots.FirstOrDefault(t => Bbl(t) == bbl);
            if (f == null)
                return null;
            int Number(string field) => Convert.ToInt32(f.Attributes[field]);
            string Text(string field) => Convert.ToString(f.Attributes[field]);
            return JsonConvert.SerializeObject(new
            {
                Name = bbl,
                TaxLotArea = f.Geometry.Area,
                Commercial = Number("OfficeArea") + Number("GarageArea") + Number("RetailArea"),
                CommercialOther = Number("GarageArea"),
                Industrial = Number("FactryArea"),
                LocalRetail = Number("RetailArea"),
                Manufacturing = Number("StrgeArea") + Number("FactryArea"),
                Office = Number("OfficeArea"),
                Residential = Number("ResArea"),
                ResidentialUnits = Number("UnitsRes"),
                Block = Number("Block"),
                Lot = Number("Lot"),
                Total = Number("BldgArea"),
                Warehouse = Number("StrgeArea"),
                Address = Text("Address"),
                BldgClass = Text("BldgClass"),
                GeomWkt = f.Geometry.AsText(),
                Landmark = Text("Landmark"),
                LandUseCode = Text("LandUse"),
                OwnerName = Text("OwnerName"),
                ZonesExisting = string.Join(", ", Text("ZoneDist1"), Text("ZoneDist2"), Text("ZoneDist3"), Text("ZoneDist4"))
            });
        }

        private static string Bbl(Feature f)
        {
            return Convert.ToDouble(f.Attributes["BBL"]).ToString("F0", CultureInfo.InvariantCulture);
        }

        private static IEnumerable<Polygon> Polygons(Geometry g)
        {
            return Enumerable.Range(0, g.NumGeometries).Select(g.GetGeometryN).OfType<Polygon>();
        }

        // The ring's points, closed, counter-clockwise or clockwise as asked.
        private static Coordinate[] Ring(LineString ring, bool counterClockwise)
        {
            var points = ring.Coordinates;
            return Orientation.IsCCW(points) == counterClockwise ? points : ring.Reverse().Coordinates;
        }
    }
}
