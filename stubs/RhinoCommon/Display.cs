// Stand-in for RhinoCommon: the one view, its viewport and the display conduits drawn into it, printed as text.
using System.Collections.Generic;
using System.Drawing;
using Rhino.Geometry;

namespace Rhino.Display
{
    public class RhinoView
    {
        public RhinoViewport MainViewport { get; } = new RhinoViewport();

        internal void Draw()
        {
            var pipeline = new DisplayPipeline(MainViewport);
            foreach (var conduit in DisplayConduit.EnabledConduits.ToArray())
            {
                conduit.DrawForegroundInternal(new DrawEventArgs(pipeline));
            }
        }
    }

    public class RhinoViewport
    {
        /// <summary>
        /// Only a line is printed and true returned here, while Rhino moves the view's camera.
        /// </summary>
        public bool ZoomExtents()
        {
            RhinoApp.WriteLine("View zoomed to extents.");
            return true;
        }

        public bool ZoomBoundingBox(BoundingBox box)
        {
            RhinoApp.WriteLine("View zoomed to ({0:F1}, {1:F1}) - ({2:F1}, {3:F1}).", box.Min.X, box.Min.Y, box.Max.X, box.Max.Y);
            return true;
        }

        // The stand-in's view looks straight down with one foot to a pixel, so client coordinates are world x and y.
        public Point2d WorldToClient(Point3d worldPoint)
        {
            return new Point2d(worldPoint.X, worldPoint.Y);
        }
    }

    public class DisplayPipeline
    {
        internal DisplayPipeline(RhinoViewport viewport)
        {
            Viewport = viewport;
        }

        public RhinoViewport Viewport { get; }

        /// <summary>
        /// Color, justification and height are ignored, and only the text and its position are
        /// printed, where Rhino draws the text.
        /// </summary>
        public void Draw2dText(string text, Color color, Point2d screenCoordinate, bool middleJustified, int height)
        {
            RhinoApp.WriteLine("Draw text '{0}' at ({1:F1}, {2:F1})", text, screenCoordinate.X, screenCoordinate.Y);
        }

        public void DrawCurve(Curve curve, Color color, int thickness)
        {
            RhinoApp.WriteLine("Draw curve of {0} points", curve.Points.Count);
        }
    }

    public class DrawEventArgs : System.EventArgs
    {
        internal DrawEventArgs(DisplayPipeline display)
        {
            Display = display;
        }

        public DisplayPipeline Display { get; }
    }

    public class DisplayConduit
    {
        internal static readonly List<DisplayConduit> EnabledConduits = new List<DisplayConduit>();

        public bool Enabled
        {
            get { return EnabledConduits.Contains(this); }
            set
            {
                EnabledConduits.Remove(this);
                if (value) EnabledConduits.Add(this);
            }
        }

        internal void DrawForegroundInternal(DrawEventArgs e) => DrawForeground(e);

        protected virtual void DrawForeground(DrawEventArgs e)
        {
        }
    }
}
