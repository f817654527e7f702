using Rhino.Display;
using Rhino.Geometry;
using System.Drawing;
using UDTools.Models;

namespace UDTools.Display
{
    /// <summary>
    /// Draws every site's zoning lot boundary and its site ID in blue over the viewport, rebuilt
    /// from SiteTable on each redraw.
    /// </summary>
    class SiteBounds : DisplayConduit
    {
        protected override void DrawForeground(DrawEventArgs e)
        {
            var izr = UDToolsPlugin.Instance;
            // NOTES: https://developer.rhino3d.com/api/RhinoCommon/html/T_Rhino_Display_DisplayConduit.htm

            var color = Color.Blue;

            foreach (var site in izr.SiteTable)
            {
                var crv = site.ZoningLot.Boundary2D.ToNurbsCurve();
                // The boundary must be closed and planar for an area centroid, which anchors the
                // ID label.
                var center = AreaMassProperties.Compute(crv).Centroid;
                // Convert Two-D Bounds to Client
                Point2d textCoord = e.Display.Viewport.WorldToClient(center);
                // Draw Text [NOTE: this isnt sensitive to scale / bounds so I'm just drawing site id]
                e.Display.Draw2dText(site.ID, color, textCoord, true, 16);
                e.Display.DrawCurve(crv, color, thickness: 2);

            }
        }
    }
}
