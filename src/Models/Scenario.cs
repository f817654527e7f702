/*
 * Names a model scenario, maps it to the layer MODEL::SCN_{ID}, whose lock and visibility it
 * changes, and when applied makes itself the plugin's current scenario before every site
 * recomputes from it.
 */
using System;
using Rhino;
using Rhino.Collections;
using Rhino.DocObjects;
using Rhino.Geometry;

namespace UDTools.Models
{
    public class Scenario
    {
        public string ID;

        public Scenario(string id)
        {
            ID = id;
        }

        public override string ToString()
        {
            return ID;
        }

        public string GetLayerName()
        {
            return $"MODEL::SCN_{ID}";
        }

        /// <summary>
        /// Without toggle it always locks the layer; with toggle it flips the lock state.
        /// </summary>
        public void SetLocked(bool toggle = false)
        {
            Layer scn = LayerManager.GetModelLayer(GetLayerName());
            if (toggle) scn.IsLocked = !scn.IsLocked;
            else scn.IsLocked = true;
        }

        /// <summary>
        /// Without toggle it always hides the layer; with toggle it flips visibility.
        /// </summary>
        public void SetVisible(bool toggle = false)
        {
            Layer scn = LayerManager.GetModelLayer(GetLayerName());
            if (toggle) scn.IsVisible = !scn.IsVisible;
            else scn.IsVisible = false;
        }

        public void MakeCurrent()
        {
			UDToolsPlugin p = UDToolsPlugin.Instance;
            // IndexOf compares references here because Scenario does not override Equals, so this
            // must be the very instance held in ScenarioTable; any other gives -1.
            int index = p.ScenarioTable.IndexOf(this);
            p.ScenarioCurrent = index;
        }

        public void Apply()
        {
			UDToolsPlugin p = UDToolsPlugin.Instance;
            // The current index is set first, so a later argument-free Site.ApplyScenario picks
            // this scenario.
            MakeCurrent();
            foreach (Site s in p.SiteTable)
            {
                s.ApplyScenario(this);
            }
        }
    }
}
