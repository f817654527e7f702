/*
 * Imports sites with CSV.Sites and returns Cancel when that call reports false. Otherwise it
 * enables its own bounds conduit, redraws the views and reports the site table's count.
 */
using Rhino;
using Rhino.Commands;
using UDTools.Connectors;
using UDTools.Display;

namespace UDTools.Commands
{
    public class UDLoadSites : Command
    {
        static readonly SiteBounds BoundsOverlayConduit = new SiteBounds();
        public override string EnglishName => "UDLoadSites";

        protected override Result RunCommand(RhinoDoc doc, RunMode mode)
        {
            if (!CSV.Sites()) return Result.Cancel;
            BoundsOverlayConduit.Enabled = true;
            doc.Views.Redraw();
            RhinoApp.WriteLine($"Successfully imported {UDToolsPlugin.Instance.SiteTable.Count} sites from file");
            return Result.Success;
        }
    }
}
