using Newtonsoft.Json.Linq;
using Rhino;
using Rhino.Geometry;
using System.Collections.Generic;
using System.Linq;
using UDTools.Models;

namespace UDTools.Helpers
{
    public class CalcHelpers
    {
        // Handle conversion of GFA total to ZFA based on whether g0or uppoer floor.
        public static int GFAToZFA(int area, bool isGround = false, bool isRes = false)
        {

            // Note the difference between Residential and Commercial factors.
            var izr = UDToolsPlugin.Instance;
            var factor = isRes ? izr.Assumptions.ZFAFACTORRESIDENTIAL : izr.Assumptions.ZFAFACTORCOMMERCIAL;
            // Ground floors always use the ground factor, whatever the residential flag says.
            if (isGround)
            {
                // The cast truncates toward zero, e.g. 1000 at a factor of 0.855 gives 855.
                return (int)(area * izr.Assumptions.ZFAFACTORGROUND);
            }
            else
            {
                return (int)(area * factor);
            }
        }

        // Measures Area of a Massing Model
        public static int MeasureGFA(Brep geom)
        {

            // Get top faces with normal vectors
            var iso = geom.Faces.Where(f => f.NormalAt(0.5, 0.5).Z > 0.999);

            // Collect area from the outer loop (ignores atriums)
            return (int)AreaMassProperties.Compute(iso.ToList()[0].OuterLoop.To3dCurve()).Area;
        }

        /// <summary>
        /// Each brep is truncated to an int before summing; an empty list gives 0.
        /// </summary>
        public static int MeasureGFA(List<Brep> geoms)

        {
            var gfa = 0;
            foreach (var geom in geoms)
            {
                gfa += MeasureGFA(geom);
            }
            return gfa;
        }

        // [RWCDS] GENERATE FULL RWCDS FROM A SERIES OF SCENARIOS
        //         THIS IS THE MEAT N POTATOES, making full rwcds scenarios into one jason file that forward can load.
        public static string RWCDS()
        {


            var forwardDoc = new JObject();
            var izr = UDToolsPlugin.Instance;

            // ToList copies the list of references, not the sites themselves.
            var forwardSites = izr.SiteTable.ToList();
            foreach (var scenario in izr.ScenarioTable)
            {
                // JArray.FromObject copies current values, so serializing inside the loop captures
                // the sites as left by this scenario's Apply.
                scenario.Apply();
                var siteJson = JArray.FromObject(forwardSites);
                // JObject.Add throws if two scenarios share an ID, since property names must be
                // unique.
                forwardDoc.Add(scenario.ID, siteJson);
            }

            return forwardDoc.ToString();
        }
    }
}
