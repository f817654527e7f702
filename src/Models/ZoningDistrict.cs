/*
 * Holds one zoning district: a name, a type tag, WKT geometry text, and the Rhino curves and
 * document object references derived from that text. PopulateGeoms parses GeomWkt into curves,
 * optionally clipped to a bounding polygon. An AddToModel overload then either adopts existing
 * object references or adds each curve to the document, and both overloads register the district
 * in the plugin's ZoneTable.
 */
using System;
using System.Collections.Generic;
using Rhino;
using Rhino.DocObjects;
using Rhino.Collections;
using Rhino.Geometry;
using Rhino.Geometry.Collections;
using Rhino.Input;
using Rhino.Input.Custom;

using UDTools.Helpers;

namespace UDTools.Models {
    public class ZoningDistrict {
        public string Name {get; set;}
        public string Type { get; set; }
        public string GeomWkt { get; set; }
        public List<Curve> Geoms { get; set; }
        public List<ObjRef> ModelGeoms {get; set;}

        public ZoningDistrict() {
            Geoms = new List<Curve>();
            ModelGeoms = new List<ObjRef>();
        }

        public ZoningDistrict(string name, string type = "zd") {
            Name = name;
            Type = type;
            Geoms = new List<Curve>();
            ModelGeoms = new List<ObjRef>();
        }
        
        /// <summary>
        /// Replaces Geoms rather than appending to it, so repeated calls do not pile up curves.
        /// wktBounds is only read when trim is true.
        /// </summary>
        public void PopulateGeoms(string wktBounds = "", bool trim = false) {
            List<Curve> geoms = WKT.MultiPolygonToRhCurveList(GeomWkt);
            if (trim == true) {
                PolylineCurve trimCurve = WKT.PolygonToRhPolyline(wktBounds).ToPolylineCurve();
                List<Curve> trimmedCurves = new List<Curve>();
                geoms.ForEach(c => {
                    trimmedCurves.AddRange(GeometryHelpers.CurveWithinCurve (c, trimCurve));
                });
                geoms = trimmedCurves;
            }
            Geoms = geoms;
        }

        // Add District Model Geoms
        public void AddToModel(ObjRef [] modelGeoms) {
            UDToolsPlugin plugin = UDToolsPlugin.Instance;
            ModelGeoms.AddRange(modelGeoms);
            plugin.ZoneTable.Add(this);
        }

        /// <summary>
        /// Geoms must be filled first, usually by PopulateGeoms; with an empty list no objects are
        /// added, but the district is still registered in ZoneTable.
        /// </summary>
        public void AddToModel(RhinoDoc doc, BaseLayer sl) {
            UDToolsPlugin plugin = UDToolsPlugin.Instance;
            string layerPath = LayerManager.GetBaseLayerProperties(sl).Item2;
            Geoms.ForEach(g => {
                Guid rhObj = LayerManager.AddObject(doc, g, layerPath, Name);
                ModelGeoms.Add(new ObjRef(rhObj));
            });
            plugin.ZoneTable.Add(this);
        }
    }
}
