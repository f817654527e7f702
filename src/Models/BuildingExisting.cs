/*
 * Represents an existing building whose Rhino objects are tracked as ObjRefs. Either AddToModel
 * overload appends those references and adds the instance to the plug-in's BuildingTable, so each
 * call adds one more table entry.
 */
using System.Collections.Generic;
using UDTools.Helpers;
using Rhino.DocObjects;
using Rhino;

namespace UDTools.Models
{
    public class BuildingExisting
    {
        public string ID { get; set; }
        public List<ObjRef> ModelGeoms { get; set; }
        public string GeomWkt { get; set; } = null;
        public BuildingExisting()
        {
            ID = "unknown";
            ModelGeoms = new List<ObjRef>();
        }
        /// <summary>
        /// Takes objects already in the document, so no geometry is created here.
        /// </summary>
        public void AddToModel(ObjRef[] modelGeoms)
        {
            var udTools = UDToolsPlugin.Instance;
            ModelGeoms.AddRange(modelGeoms);
            udTools.BuildingTable.Add(this);
        }
        /// <summary>
        /// Builds a Brep from GeomWkt, merges coplanar faces at the document's absolute tolerance
        /// and, when onGroundPlane is set, passes it to SetBrepOnWorldXYPlane. The Brep is then
        /// added with ID as its name. An empty layerFullPath selects the existing-building base
        /// layer path.
        /// </summary>
        public void AddToModel(RhinoDoc doc, string layerFullPath = "", bool onGroundPlane = false)
        {
            if(layerFullPath.Length == 0)
            {
                layerFullPath = LayerManager.GetBaseLayerProperties(BaseLayer.BuildingExisting).Item2;
            }
            var udTools = UDToolsPlugin.Instance;
            var geom = WKT.PolyhedralSurfaceZToBrep(GeomWkt);
            geom.MergeCoplanarFaces(doc.ModelAbsoluteTolerance);
            if (onGroundPlane) { GeometryHelpers.SetBrepOnWorldXYPlane(geom); }

            var geomId = LayerManager.AddObject(doc, geom, layerFullPath, ID, false);
            ModelGeoms.Add(new ObjRef(geomId));
            udTools.BuildingTable.Add(this);
        }
        public void Hide()
        {

        }
        public void Show()
        {

        }
    }
}
