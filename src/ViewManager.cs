/*
 * Static helpers that zoom the main viewport of every view in the active document, either to the
 * full model extents or to a given bounding box.
 */
using Rhino;
using Rhino.DocObjects;
using Rhino.FileIO;
using Rhino.Geometry;

namespace UDTools
{
    public class ViewManager
    { 
        public ViewManager() { }
        public static void ZoomExtents()
        {
            foreach (var view in RhinoDoc.ActiveDoc.Views) 
            {
                view.MainViewport.ZoomExtents();
            }
        }
        public static void ZoomToBox(BoundingBox box)
        {
            foreach (var view in RhinoDoc.ActiveDoc.Views)
            {
                view.MainViewport.ZoomBoundingBox(box);
            }
        }
    }

}
