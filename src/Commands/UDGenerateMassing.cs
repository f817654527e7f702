/*
 * Generates building massings for the current scenario. Single mode handles only the current site;
 * StepThrough and Auto loop over every site, and StepThrough pauses at a prompt before each one.
 * Each massing reuses an existing envelope for the site and scenario or creates and adds a new
 * one. A BuildingProposed is then built from the envelope, the zoning lot and the plugin's massing
 * goals. The chosen mode lives in the static SelectedMode, which RunCommand resets to Single
 * before prompting.
 */
using Newtonsoft.Json;
using Rhino;
using Rhino.Commands;
using Rhino.Input;
using Rhino.Input.Custom;
using Rhino.Geometry;
using System;
using System.Linq;

using UDTools.Connectors;
using UDTools.Helpers;
using UDTools.Models;

namespace UDTools.Commands
{
    public class UDGenerateMassing : Command
    {
        public enum Mode
        {
            Single,
            StepThrough,
            Auto,
        }

        /// <summary>
        /// Static, so its value persists between runs and is shared with any caller of
        /// CommandLineOptions.
        /// </summary>
        public static Mode SelectedMode { get; set; }

        public override string EnglishName => "UDGenerateMassing";

        /// <summary>
        /// get mode of Massing generation
        /// </summary>
        public static Result CommandLineOptions(RhinoDoc doc)
        {
            GetOption modeGo = new GetOption();
            modeGo.SetCommandPrompt("Choose mode to generate massings:");
            modeGo.AcceptNothing(true);

            int modeOptionList = modeGo.AddOptionEnumList<Mode>(
                "Mode",
                Mode.Single);
            while (true)
            {
                var getRes = modeGo.Get();
                // Handle result
                if (modeGo.CommandResult() != Result.Success)
                    return modeGo.CommandResult();

                // Process list optionS
                if (getRes == GetResult.Option)
                {
                    // Casts the list index straight to the enum, which relies on the option list
                    // presenting values in declaration order.
                    if (modeGo.OptionIndex() == modeOptionList)
                        SelectedMode = (Mode)modeGo.Option().CurrentListOptionIndex;
                }
                else
                {
                    // No other options
                    break;
                }
            }

            return Result.Success;
        }

        public static Result GenerateSingleMassing(RhinoDoc doc,
                                                   Site site,
                                                   Scenario scenario)
        {
            UDToolsPlugin p = UDToolsPlugin.Instance;
            var zoningLot = site.ZoningLot;
            var goals = p.MassingGoals;
            
            string descr = $"site {site.ID}, scenario {scenario.ID}";

            // An existing envelope is reused without being added to the model again; only a newly
            // built envelope is added.
            if (!site.TryGetExistingEnvelope(scenario, out ZoningEnvelope env))
            {
                env = new ZoningEnvelope(site, scenario);
                env.AddToModel(doc);
                RhinoApp.WriteLine($"Successfully generated envelope for {descr}");
            }
            else
            {
                RhinoApp.WriteLine($"Using existing envelope for {descr}");
            }

            zoningLot.GetAvailableZFA(site, scenario);
            var bldg = new BuildingProposed(env, zoningLot, goals);

            bldg.AddToModel(doc);
            RhinoApp.WriteLine($"Successfully generated massing for {descr}");

            return Result.Success;
        }

        public static Result GenerateMultipleMassings(RhinoDoc doc,
                                                      Scenario scenario,
                                                      bool stepThrough)
        {
            var sites = UDToolsPlugin.Instance.SiteTable;
            foreach (var site in sites)
            {
                if (stepThrough)
                {
                    // The prompt has no options added, so in practice Enter moves on to generating
                    // this site.
                    GetOption go = new GetOption();
                    string prompt = $"Adjust parameters for Site {site.ID}";
                    go.SetCommandPrompt(prompt);
                    go.AcceptNothing(true);
                    go.AcceptEnterWhenDone(true);

                    GetResult rc;
                    do
                    {
                        rc = go.Get();
                        // Only Cancel aborts the batch. Massings already generated for earlier
                        // sites stay in the document.
                        if (go.CommandResult() == Result.Cancel)
                            return go.CommandResult();
                            
                    } while (rc == GetResult.Option);
                }
                GenerateSingleMassing(doc, site, scenario);
            }
            return Result.Success;
        }

        protected override Result RunCommand(RhinoDoc doc, RunMode mode)
        {
            //Get mode of Massing generation
            SelectedMode = Mode.Single;
            Result commandLineOptionsStatus = CommandLineOptions(doc);
            UDToolsPlugin p = UDToolsPlugin.Instance;

            var scenario = p.ScenarioTable[p.ScenarioCurrent];
            var site = p.SiteTable[p.SiteCurrent];

            // Any non-success option result is reported as Cancel.
            if (commandLineOptionsStatus != Result.Success) return Result.Cancel;
            switch (SelectedMode)
            {
                case UDGenerateMassing.Mode.Single:
                    GenerateSingleMassing(doc, site, scenario);
                    break;
                case UDGenerateMassing.Mode.StepThrough:
                    GenerateMultipleMassings(doc, scenario, stepThrough: true);
                    break;
                case UDGenerateMassing.Mode.Auto:
                    GenerateMultipleMassings(doc, scenario, stepThrough: false);
                    break;
            }
            doc.Views.Redraw();
            return Result.Success;
        }

    }
}
