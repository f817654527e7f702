/*
 * Models a street as a name, a width and WKT geometry, and turns that text into Rhino curves,
 * either in memory through PopulateGeoms or as document objects through AddToModel. Both
 * AddToModel overloads record object references in ModelGeoms and register the street in the
 * plugin's street table.
 */
using System.Collections.Generic;
using UDTools.Helpers;
using Rhino.Geometry;
using Rhino.DocObjects;

namespace UDTools.Models
{
    public class Street
    { 
        public string Name { get; set; }
        public string Width { get; set; }
        public string GeomWkt { get; set; }
        public List<Curve> Geoms { get; set; }
        public List<ObjRef> ModelGeoms { get; set; }

        public Street()
        {
            
            ModelGeoms = new List<ObjRef>();
        }

        /// <summary>
        /// Geoms stays null until this runs. With trim set, each curve is replaced by the pieces
        /// GeometryHelpers.CurveWithinCurve returns against the polygon parsed from wktBounds.
        /// </summary>
        public void PopulateGeoms(string wktBounds = "", bool trim = false)
        {
            List<Curve> curves = WKT.MultiPolygonToRhCurveList(this.GeomWkt);
            if (trim == true)
            {
                PolylineCurve trimCurve = WKT.PolygonToRhPolyline(wktBounds).ToPolylineCurve();
                List<Curve> trimmedCurves = new List<Curve>();
                curves.ForEach(c =>
                {
                    trimmedCurves.AddRange(GeometryHelpers.CurveWithinCurve(c, trimCurve));
                });
                curves = trimmedCurves;
            }

            this.Geoms = curves;
        }

        public void AddToModel(ObjRef[] modelGeoms)
        {
            UDToolsPlugin udToolsPlugin = UDToolsPlugin.Instance;
            ModelGeoms.AddRange(modelGeoms);
            udToolsPlugin.StreetTable.Add(this);
        }

        /// <summary>
        /// This overload reads GeomWkt as multi-line-string WKT, unlike PopulateGeoms, and adds
        /// each curve as a document object on the base layer's path, named after the street.
        /// </summary>
        public void AddToModel(Rhino.RhinoDoc doc, BaseLayer sl)
        {
            UDToolsPlugin udToolsPlugin = UDToolsPlugin.Instance;
            string layerPath = LayerManager.GetBaseLayerProperties(sl).Item2;
            WKT.MultiLineStringToRhCurveList(GeomWkt, true).ForEach(c =>
            {
                System.Guid id = LayerManager.AddObject(doc, c, layerPath, this.Name);
                ModelGeoms.Add(new ObjRef(id));
            });
            udToolsPlugin.StreetTable.Add(this);
        }
    }
}
