/*
 * Maps base and scenario layer kinds to layer names, paths and colors, and creates, colors and
 * queries Rhino layers in the active document. GetModelLayer is the hub: every add, query and
 * sublayer walk resolves its path through it, so asking for a path that does not exist creates the
 * whole chain of layers. UpdateLayerColors reapplies the tables' colors across all layers. The
 * site query methods combine a recursive sublayer walk with a zoning-lot boundary test to collect
 * breps.
 */
using Rhino;
using Rhino.DocObjects;
using Rhino.Geometry;
using Rhino.Render;
using System;
using System.Collections.Generic;
using System.Data.SqlTypes;
using System.Drawing;
using System.Linq;
using System.Reflection.Emit;
using UDTools.Connectors;
using UDTools.Models;

namespace UDTools
{
    public class LayerManager
    {
        /// <summary>
        /// Each entry is (source layer name, full layer path, display color). UpdateLayerColors
        /// compares the path string exactly against layer.FullPath.
        /// </summary>
        public static Dictionary<BaseLayer, (string, string, Color)> BaseLayerProperties = new Dictionary<BaseLayer, (string, string, Color)>
        {
            { BaseLayer.BuildingExisting, ("buildings",         "MODEL::BASE::3D::existingbuilding",    Color.Gainsboro) },
            { BaseLayer.Ground,           ("elevation",         "MODEL::BASE::3D::ground",              Color.Linen) },
            { BaseLayer.Boardwalk,        ("boardwalk",         "MODEL::BASE::2D::boardwalk",           Color.LightGray) },
            { BaseLayer.Hydrography,      ("hydrography",       "MODEL::BASE::2D::hydrography",         Color.PowderBlue) },
            { BaseLayer.Median,           ("median",            "MODEL::BASE::2D::median",              Color.LightGray) },
            { BaseLayer.OpenSpace,        ("openspacenopark",   "MODEL::BASE::2D::openspace",           Color.DarkOliveGreen) },
            { BaseLayer.Park,             ("park",              "MODEL::BASE::2D::park",                Color.Green) },
            { BaseLayer.ParkingLot,       ("parkinglot",        "MODEL::BASE::2D::parkinglot",          Color.DarkGray) },
            { BaseLayer.Plaza,            ("plaza",             "MODEL::BASE::2D::plaza",               Color.LightGray) },
            { BaseLayer.RetainingWall,    ("retainingwall",     "MODEL::BASE::2D::retainingwall",       Color.Gray) },
            { BaseLayer.Roadbed,          ("roadbed",           "MODEL::BASE::2D::roadbed",             Color.DarkGray) },
            { BaseLayer.Shoreline,        ("shoreline",         "MODEL::BASE::2D::shoreline",           Color.Blue) },
            { BaseLayer.Sidewalk,         ("sidewalk",          "MODEL::BASE::2D::sidewalk",            Color.LightGray) },
            { BaseLayer.StreetCenterline, ("streetcenterline",  "MODEL::BASE::2D::streetcenterline",    Color.Chocolate) },
            { BaseLayer.StreetTree,       ("streettree",        "MODEL::BASE::2D::streettree",          Color.YellowGreen) },
            { BaseLayer.StructureHydro,   ("hydrostructure",    "MODEL::BASE::2D::structurehydro",      Color.Gainsboro) },
            { BaseLayer.StructureMisc,    ("miscstructurepoly", "MODEL::BASE::2D::structuremisc",       Color.Gainsboro) },
            { BaseLayer.StructureRailroad,("railroadstructure", "MODEL::BASE::2D::structurerailroad",   Color.Gainsboro) },
            { BaseLayer.StructureTransport,("transportstructure","MODEL::BASE::2D::structuretransport", Color.Gainsboro) },
            { BaseLayer.Bounds,           (null,                "MODEL::BASE::2D::studyarea",           Color.LightSalmon) }, // bounds doesn't have a source layer
            { BaseLayer.SwimmingPool,     ("swimmingpool",      "MODEL::BASE::2D::swimmingpool",        Color.PowderBlue) },
            { BaseLayer.TaxLot,           ("taxlots",           "MODEL::BASE::2D::taxlot",              Color.Wheat) },
            { BaseLayer.Zoning,           ("zoning",            "MODEL::BASE::2D::zoningdistrict",      Color.Orange) }
        };

        /// <summary>
        /// Each entry is (path segment name, color, a double that is 0.5 for the envelope and 1.0
        /// otherwise). The name is matched against single segments of a layer path, not the whole
        /// path, so COMMERCIAL colors every layer below a COMMERCIAL segment.
        /// </summary>
        public static Dictionary<ScenarioLayer, (string, Color, double)> ScenarioLayerProperties = new Dictionary<ScenarioLayer, (string, Color, double)>
        {
            { ScenarioLayer.Envelope,           ("envelope",                        Color.NavajoWhite, 0.5) },
            { ScenarioLayer.Residential,        ("RESIDENTIAL",                     Color.Gold, 1.0) },
            { ScenarioLayer.CommunityFacility,  ("COMMUNITYFACILITY",               Color.DodgerBlue, 1.0) },
            { ScenarioLayer.Commercial,         ("COMMERCIAL", Color.Red, 1.0) },
            { ScenarioLayer.Manufacturing,      ("MANUFACTURING", Color.MediumOrchid, 1.0) },
            { ScenarioLayer.Parking,            ("parking",                         Color.LightGray, 1.0) },
            { ScenarioLayer.BikeParking,        ("bikeparking",                     Color.LightGreen, 1.0) },
            { ScenarioLayer.Loading,            ("loading",                         Color.Gray, 1.0) },
        };


        /// <summary>
        /// An enum value without a table entry falls back to a null source, the path "Default" and
        /// black, so callers get a tuple instead of an exception.
        /// </summary>
        public static (string, string, Color) GetBaseLayerProperties(BaseLayer bl)
        {
            if (!BaseLayerProperties.TryGetValue(bl, out var bd))
            {
                return (null, "Default", Color.Black);
            }
            return bd;
        }
        /// <summary>
        /// An enum value without a table entry falls back to an empty name, gray and 1.0.
        /// </summary>
        public static (string, Color, double) GetScenarioLayerProperties(ScenarioLayer sl)
        {
            if (!ScenarioLayerProperties.TryGetValue(sl, out var sd))
            {
                return ("", Color.Gray, 1.0);
            }
            return sd;
        }


        /// <summary>
        /// The layer is resolved or created first, and its index and the name go into the
        /// attributes; the Guid from doc.Objects.Add is returned. The layer lookup uses
        /// RhinoDoc.ActiveDoc, while the object goes into the doc argument.
        /// </summary>
        public static Guid AddObject(RhinoDoc doc, GeometryBase geom, string layerFullPath, string name = "", bool lockLayer = false)
        {
            Layer layer = GetModelLayer(layerFullPath);
            ObjectAttributes attributes = new ObjectAttributes { LayerIndex = layer.Index, Name = name };
            // lockLayer can only lock. An already locked layer stays locked, and passing false
            // does not unlock it.
            if (!layer.IsLocked & lockLayer) { layer.IsLocked = true; }
            return doc.Objects.Add(geom, attributes);
        }
        /// <summary>
        /// Every geometry gets the same layer, name and lock flag, and the returned Guids line up
        /// index for index with geoms.
        /// </summary>
        public static List<Guid> AddObjects(RhinoDoc doc, List<GeometryBase> geoms, string layerFullPath, string name = "", bool lockLayer = false)
        {
            List<Guid> guids = new List<Guid>();
            foreach (var geom in geoms)
            {
                var g = AddObject(doc, geom, layerFullPath, name, lockLayer);
                guids.Add(g);
            }
            return guids;
        }
        /// <summary>
        /// A found full path is returned at once. Otherwise the path is walked segment by segment,
        /// reusing existing layers and creating the missing ones. For example,
        /// MODEL::BASE::2D::park with only MODEL::BASE present finds MODEL and MODEL::BASE, creates
        /// 2D under BASE, then park under the new 2D. RemoveEmptyEntries drops blank segments, so
        /// A::::B is treated as A::B.
        /// </summary>
        public static Layer GetModelLayer(string layerFullPath)
        {
            // Locate an existing layer at full path
            int layerIndex = RhinoDoc.ActiveDoc.Layers.FindByFullPath(layerFullPath, -1);
            if (layerIndex >= 0)
            {
                return RhinoDoc.ActiveDoc.Layers.FindIndex(layerIndex);
            }

            // This would be ("MODEL","BASE","2D","TRANSPORTATION")
            string[] fullPathArray = layerFullPath.Split(new string[] { "::" }, StringSplitOptions.RemoveEmptyEntries);

            // This creates a queue of the parsed full path names, from the top layer down.
            Queue<string> layerNameHierarchy = new Queue<string>();

            // Wrapping the array in a stack twice reverses it twice, so Pop yields the segments
            // from the top level down, with MODEL first.
            Stack<string> parsedValues = new Stack<string>(new Stack<string>(fullPathArray));
            Layer existingLayer = new Layer();

            // ToArray on a stack lists items in pop order, so layerName is the same segment that
            // Pop enqueues in this pass. The test path grows by one segment per pass: MODEL, then
            // MODEL::BASE, then MODEL::BASE::2D.
            foreach (string layerName in parsedValues.ToArray())
            {
                // Test whether the current full path exists / has an index -1
                layerNameHierarchy.Enqueue(parsedValues.Pop());
                string testFullPath = String.Join("::", layerNameHierarchy);
                int testIndex = RhinoDoc.ActiveDoc.Layers.FindByFullPath(testFullPath, -1);

                // If the layer exists, save the layer with it's existing ID for further reference.
                if (testIndex >= 0)
                {
                    existingLayer = RhinoDoc.ActiveDoc.Layers.FindIndex(testIndex);
                }
                else // if it doesn't exist, create the new layer with the existing Id as a Id hierarchy.
                {
                    // The new layer hangs under the deepest layer found or created in the previous
                    // pass. Once one segment is missing, every deeper segment is created too.
                    Layer newLayer = new Layer
                    {
                        Name = layerName,
                        ParentLayerId = existingLayer.Id
                    };
                    int nextLayer = RhinoDoc.ActiveDoc.Layers.Add(newLayer);
                    existingLayer = RhinoDoc.ActiveDoc.Layers[nextLayer];
                }
            }
            return existingLayer;
        }
        /// <summary>
        /// Every layer whose full path equals a base path gets that color. Afterwards, any layer
        /// with a path segment equal to a scenario name gets the scenario color, so the scenario
        /// color wins when both match. MODEL::SCN_1::RESIDENTIAL::02_X becomes gold.
        /// MODEL::BASE::2D::parkinglot keeps its base dark gray, because the parking entry needs an
        /// exact segment match.
        /// </summary>
        public static void UpdateLayerColors()
        {
            foreach (Layer layer in RhinoDoc.ActiveDoc.Layers)
            {
                if(layer.FullPath != null)
                {
                    foreach (var baseLayer in Enum.GetValues(typeof(BaseLayer)))
                    {
                        var layerValues = GetBaseLayerProperties((BaseLayer)baseLayer);
                        if (layer.FullPath == layerValues.Item2) { layer.Color = layerValues.Item3; }
                    }
                    foreach (var scenarioLayer in Enum.GetValues(typeof(ScenarioLayer)))
                    {
                        var layerValues = GetScenarioLayerProperties((ScenarioLayer)scenarioLayer);
                        if (layer.FullPath.Split(new string[] { "::" }, StringSplitOptions.None).Contains(layerValues.Item1)) { layer.Color = layerValues.Item2; }
                    }
                }
            }
        }
        public static void UpdateLayerMaterials()
        {
            var doc = RhinoDoc.ActiveDoc;
            var layerMatValues = new List<(string, Color, double)>();
        }
        public static void CreateBaseLayers()
        {
            var layerNames = new string[]
            {
            };

            foreach (var ln in layerNames)
            {
                LayerManager.GetModelLayer(ln);
            }
        }
        public static void CreateScenarioLayers(string scenarioName)
        {
            var layerNames = new string[]
            {
            };

            foreach (var ln in layerNames)
            {
                var fullPath = new List<string> { "MODEL", $"SCN_{scenarioName}", ln };
                LayerManager.GetModelLayer(String.Join("::", fullPath));
            }
        }
        /// <summary>
        /// Walks every descendant of scenarioLayer and groups the in-site breps under each layer's
        /// short Name, not its full path.
        /// </summary>
        public static Dictionary<string, List<Brep>> GetSiteSublayerBreps(string scenarioLayer, Site site)
        {
            // Returns a dictionary with a key for every sublayer in a scenario layer and a list of brep geometry within
            var d = new Dictionary<string, List<Brep>>();
            var sublayers = GetSublayers(scenarioLayer);
            foreach (var lyr in sublayers)
            {
                var breps = GetSiteLayerBreps(lyr.FullPath, site);
                // Two descendants with the same Name at different depths share one key, so their
                // breps are concatenated and the later list does not overwrite the earlier one.
                d[lyr.Name] = d.ContainsKey(lyr.Name) ? d[lyr.Name].Concat(breps).ToList() : breps;
            }
            return d;
        }
        /// <summary>
        /// Needs site.ZoningLot.Boundary2D. A layer path that does not exist is created by
        /// GetModelLayer and yields an empty list.
        /// </summary>
        public static List<Brep> GetSiteLayerBreps(string layerFullPath, Site site)
        {
            var doc = RhinoDoc.ActiveDoc;

            // Get the layers rhinobjects BREPs
            var boundsBrep = site.ZoningLot.Boundary2D.ToNurbsCurve();
            var layer = LayerManager.GetModelLayer(layerFullPath);
            var rhinoObjs = doc.Objects.FindByLayer(layer);
            var breps = new List<Brep>();
            foreach (var rhinoObj in rhinoObjs)
            {
                // Calc whether object is inside boundary perimeter
                var centroid = rhinoObj.Geometry.GetBoundingBox(true).Center;
                // Only the center of an object's bounding box is tested, on the world XY plane
                // with tolerance 0.1. An object straddling the lot edge is judged by that center
                // alone.
                var contains = boundsBrep.Contains(centroid, Plane.WorldXY, 0.1);
                var isInside = contains == Rhino.Geometry.PointContainment.Inside;
                var isBrep = rhinoObj.Geometry.HasBrepForm;
                // Both conditions are required: points that are on the boundary or outside it are
                // dropped, and so is geometry that has no Brep form.
                if (isInside & isBrep)
                {
                    var brep = Brep.TryConvertBrep(rhinoObj.Geometry);
                    breps.Add(brep);
                }
            }
            return breps;
        }
        /// <summary>
        /// Collects all descendants, not just the direct children, by recursing on each child's
        /// full path. The HashSet keeps any layer from appearing twice, and the returned order does
        /// not follow the hierarchy.
        /// </summary>
        public static List<Layer> GetSublayers(string layerFullPath)
        {
            var sublayers = new HashSet<Rhino.DocObjects.Layer>();
            var layer = GetModelLayer(layerFullPath);
            var children = layer.GetChildren();
            // When GetChildren returns null the layer has no recursion step and contributes
            // nothing.
            if (children != null)
            {
                sublayers.UnionWith(children);
                foreach (var child in children)
                {
                    var recursion = GetSublayers(child.FullPath);
                    sublayers.UnionWith(recursion);
                }
            }
            return sublayers.ToList();
        }
        /// <summary>
        /// As with the other queries, a path that does not exist is created first, so the result is
        /// then an empty array.
        /// </summary>
        public static RhinoObject[] GetLayerObjects(RhinoDoc doc, string layerFullPath)
        {
            Layer layer = GetModelLayer(layerFullPath);
            return doc.Objects.FindByLayer(layer);
        }

    }
}
