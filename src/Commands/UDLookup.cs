/*
 * Opens a web page for a picked object. A curve on a layer named "taxlot" opens a lot page built
 * by splitting the object's name into three parts. An object on a layer named "existingbuilding"
 * opens a property profile page keyed by its name. The StreetView option asks for a point,
 * converts it to latitude and longitude, and opens a street-level panorama there. Objects on any
 * other layer do nothing and return Success.
 */
using Rhino;
using Rhino.Commands;
using Rhino.DocObjects;
using Rhino.Geometry;
using Rhino.Input;
using Rhino.Input.Custom;
using UDTools.Helpers;
using System;
using System.Diagnostics;


namespace UDTools.Commands
{
    public class UDLookup : Command
    {
        public override string EnglishName => "UDLookup";

        private Result OpenZola(string bbl)
        {
            // Requires a name of at least ten characters, split as 1, 5 and 4 characters; for
            // example "1000470001" gives "1", "00047" and "0001". A shorter name makes Substring
            // throw.
            string b = bbl.Substring(0, 1);
            string l = bbl.Substring(1, 5);
            string u = bbl.Substring(6, 4);
            Process.Start("https://zola.planning.nyc.gov/l/lot/" + b + "/" + l + "/" + u);
            return Result.Success;
        }
        private Result OpenBISWeb(string bin)
        {
            Process.Start("https://a810-bisweb.nyc.gov/bisweb/PropertyProfileOverviewServlet?bin=" + bin + "&go4=+GO+&requestid=0");
            return Result.Success;
        }

        private Result OpenStreetView(RhinoDoc doc, Point3d pt)
        {
            (double lat, double lon) = GeographyHelpers.LocalXYToLatLon(doc, pt.X, pt.Y);
            Process.Start($"https://www.google.com/maps/@?api=1&map_action=pano&viewpoint={lat},{lon}");
            return Result.Success;
        }

        protected override Result RunCommand(RhinoDoc doc, RunMode mode)
        {
            Result rc = Result.Failure;
            GetObject go = new GetObject();

            go.SetCommandPrompt("Select tax lot or building");
            // Accepts curves or polysurfaces.
            go.GeometryFilter = ObjectType.Curve | ObjectType.PolysrfFilter;
            // These three settings keep any preselected objects selected, both while picking and
            // afterwards.
            go.EnableClearObjectsOnEntry(false);
            go.EnableUnselectObjectsOnExit(false);
            go.DeselectAllBeforePostSelect = false;

            int optionStreetView = go.AddOption("StreetView");

            var get_res = go.Get();
            // Any option leads to the point pick before the option index is checked. StreetView is
            // the only option, so the check always passes.
            if (get_res == GetResult.Option)
            {
                // Allow unselected user input for point on map to use for Street View
                GetPoint gp = new GetPoint();
                gp.SetCommandPrompt("Pick location");
                if (gp.Get() != GetResult.Point) return Result.Cancel;
                Point3d pt = gp.Point();

                if (go.OptionIndex() == optionStreetView)
                {
                    rc = OpenStreetView(doc, pt);
                    return rc;
                }
                return rc;
            }
            else if (get_res != GetResult.Object)
                return Result.Cancel;

            // Selection as intended

            ObjRef[] objects = go.Objects();
            if (objects.Length != 0)
            {
                RhinoObject obj = objects[0].Object();
                // The object name is used as the lot key for tax lots and as the building key for
                // buildings.
                string bbl = obj.Name;
                int attrLayerIdx = obj.Attributes.LayerIndex;

                // Compares the layer's own name rather than its full path, so a nested layer with
                // the same leaf name also matches.
                string layerName = doc.Layers[attrLayerIdx].Name;
                if (layerName == "existingbuilding")
                {
                    rc = OpenBISWeb(bbl);
                    return rc;
                }
                if (layerName == "taxlot")
                {
                    rc = OpenZola(bbl);
                    return rc;
                }
                
            }
            return Result.Success;
        }
    }
}
