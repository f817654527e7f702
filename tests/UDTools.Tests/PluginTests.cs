/*
 * Tests the plugin's own commands and stored settings: opening and saving a model, the UDTools
 * options, the Dashboard server, scenarios, floor uses and zoning rules. Most tests pass command
 * lines to Type and then search the text it returns. Action callbacks are placed among those lines
 * so they can look at state between commands. ServerUrlIsKeptAcrossARestart instead starts the
 * host twice as separate processes through RunHost, with one config directory shared between them.
 * Tests that read plugin tables call Reset first.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using Newtonsoft.Json.Linq;
using UDTools.Models;
using Xunit;
using static UDTools.Tests.CommandLine;

namespace UDTools.Tests
{
    public class PluginTests
    {
        /// <summary>
        /// The path is built from ConfigHome, so finding this file after a run shows the plugin
        /// wrote its settings under that directory.
        /// </summary>
        static readonly string SettingsFile = Path.Combine(ConfigHome, "Rhino", "UDTools.settings.json");

        [Fact]
        public void OpeningSavingAndClosingADocument()
        {
            var copy = Temp("block.3dm");
            File.Copy(BlockModel, copy);
            // The file is deleted first, so the later File.Exists check can pass only if this run
            // wrote it. File.Delete does nothing when the file is already absent.
            File.Delete(SettingsFile);

            // "No" answers the RestoreModel prompt, which is why "Restored model." must not
            // appear.
            var output = Type("Open", copy, "No", "Save");

            Assert.Contains("Model units set to Feet.", output);
            Assert.Contains("Started the Dashboard server.", output);
            Assert.Contains("Restore Model: Model created with UDTools, run RestoreModel? ( Yes No )", output);
            Assert.DoesNotContain("Restored model.", output);
            Assert.Contains("Stopped the Dashboard server.", output);
            Assert.True(File.Exists(SettingsFile));
            // The saved .3dm is parsed as JSON, and its objects array must hold 13 entries after
            // the save.
            Assert.Equal(13, ((JArray)JObject.Parse(File.ReadAllText(copy))["objects"]).Count);
        }

        [Fact]
        public void UDToolsOptions()
        {
            // The first UDTools pass prints info, gives an empty server URL and toggles
            // ZoomToSite, DesktopMode and Enabled. The second pass toggles the same three options
            // back, so each appears below in both states.
            var output = Type("UDTools", "PrintInfo", "SetServerUrl", "", "ZoomToSite", "DesktopMode", "Enabled", "", "UDTools", "ZoomToSite", "DesktopMode", "Enabled", "");

            Assert.Contains("UDTools version: 1.0.0.0", output);
            Assert.Contains("Failed to set server URL, please try again.", output);
            Assert.Contains("Zoom to Site is OFF", output);
            Assert.Contains("Desktop Mode is ON, sending requests as proxy.example.", output);
            Assert.Contains("UDTools is off", output);
            Assert.Contains("Zoom to Site is ON", output);
            Assert.Contains("Desktop Mode is OFF.", output);
            Assert.Contains("UDTools is on", output);
        }

        [Fact]
        public void DashboardServerToggleAndLaunch()
        {
            // Opener is given the one URL that LaunchDashboard should open. The last assertion
            // compares what was recorded against it.
            var opened = Opener("http://localhost:4649");
            string page = null;
            Exception stopped = null;
            Reset();
            // The first callback runs after the server is switched off and records the failed
            // download instead of throwing. The second runs after the server is switched on again
            // and keeps the page text.
            var output = Type("UDTools", "DashboardServer",
                (Action)(() => stopped = Record.Exception(() => new WebClient().DownloadString("http://localhost:4649/"))),
                "", "UDAddScenario", "UseDefaults", "UDTools", "DashboardServer",
                (Action)(() => page = new WebClient().DownloadString("http://localhost:4649/")),
                "LaunchDashboard");

            Assert.Contains("Dashboard Server is OFF.", output);
            // A request to the stopped server must fail with WebException, which shows the
            // listener on port 4649 really closed.
            Assert.IsType<WebException>(stopped);
            Assert.Contains("Current Scenarios: Existing, NoAction, WithAction", output);
            Assert.DoesNotContain("Command failed", output);
            Assert.Contains("Dashboard Server is ON.", output);
            Assert.Contains("/Dashboard", page);
            Assert.Contains("Opened UDTools dashboard", output);
            Assert.Equal(new[] { "http://localhost:4649" }, Lines(opened, 1));
        }

        [Fact]
        public void ServerUrlIsKeptAcrossARestart()
        {
            var config = Temp("config");
            // Both runs share one config directory. The first saves a new model, so it ends with
            // the URL stored; the second only prints the info it loaded at start.
            var first = RunHost(config, "UDTools", "SetServerUrl", "http://localhost:4999", "", "Save", Temp("new.3dm"));
            var second = RunHost(config, "UDTools", "PrintInfo", "");

            Assert.Contains("Server is set to http://localhost:4999.", first);
            Assert.Contains("Server: http://localhost:4999", second);
        }

        static string RunHost(string configHome, params string[] lines)
        {
            // Runs the host under mono with the plugin path as its argument. Both paths are quoted
            // so that spaces in them survive.
            var start = new ProcessStartInfo("mono", $"\"{Path.Combine(Bin, "Rhino.exe")}\" \"{Path.Combine(Bin, "UDTools.dll")}\"")
            {
                RedirectStandardInput = true,
                RedirectStandardOutput = true,
                UseShellExecute = false
            };
            // XDG_CONFIG_HOME sends the child's configuration, and so its settings file, to the
            // given directory.
            start.EnvironmentVariables["XDG_CONFIG_HOME"] = configHome;
            using (var process = Process.Start(start))
            {
                // All input is written at once and standard input is then closed, so the host
                // reaches end of input after the last line instead of waiting for more.
                process.StandardInput.Write(string.Join("\n", lines) + "\n");
                process.StandardInput.Close();
                // Output is read to the end before WaitForExit. Waiting first could block for ever
                // once the child fills the redirected output pipe.
                var output = process.StandardOutput.ReadToEnd();
                process.WaitForExit();
                return output;
            }
        }

        [Fact]
        public void AddingAndSettingScenarios()
        {
            var model = Temp("parking.3dm");
            // A minimal model with one layer, a black parkinglot layer. After UDCheckLayers, the
            // callback expects that layer to be DarkGray.
            File.WriteAllText(model, "{\"layers\":[{\"path\":\"MODEL::BASE::2D::parkinglot\",\"color\":\"#000000\"}]}");
            Reset();
            // Study1 is added by name and UseDefaults adds the three standard scenarios. The empty
            // answer to the third UDAddScenario ends it with Cancel.
            var output = Type("Open", model, "UDAddScenario", "Study1", "UDAddScenario", "UseDefaults", "UDAddScenario", "",
                "UDSetScenario", "NoAction", "UDSetScenario", "Nope", "UDCheckLayers",
                (Action)(() => Assert.Equal(System.Drawing.Color.DarkGray, LayerManager.GetModelLayer("MODEL::BASE::2D::parkinglot").Color)));

            Assert.Contains("Current Scenarios: Study1, Existing, NoAction, WithAction", output);
            Assert.Contains("UDAddScenario finished: Cancel", output);
            Assert.Equal(4, Plugin.ScenarioTable.Count);
            Assert.Contains("Scenario NoAction is now current.", output);
            Assert.Contains("Scenario Nope not found, please try again.", output);
            Assert.Contains("UDCheckLayers finished: Success", output);
            // ScenarioCurrent is an index into the table. In the order Study1, Existing, NoAction,
            // WithAction, NoAction sits at 2, and the failed attempt to set Nope leaves it there.
            Assert.Equal(2, Plugin.ScenarioCurrent);
        }

        [Fact]
        public void SettingUses()
        {
            Reset();
            // ClearTable empties the floor table before two uses are added, each given as floor,
            // use name and height. apt gets no height and is shown with 10'. The empty answers
            // leave the prompts.
            var output = Type("UDSetUses", "ClearTable", "AddUse", "6", "retail", "15", "AddUse", "2", "apt", "", "");

            Assert.Contains("Floor 2: Group2, apt, 10'", output);
            Assert.Equal(2, Plugin.MassingGoals.FloorGoalsTable.Count);
            // The use named retail is expected to fall in the Commercial category.
            Assert.Equal(UseCategory.Commercial, Plugin.MassingGoals.FloorGoalsTable[0].Use.Category);

            // Clearing the table and leaving it empty makes the command restore the two default
            // floors, the first a generic community facility.
            output = Type("UDSetUses", "ClearTable", "");
            Assert.Contains("Use table is empty, restoring defaults.", output);
            Assert.Equal(2, Plugin.MassingGoals.FloorGoalsTable.Count);
            Assert.Equal(ZoningUse.GenericCommunityFacility, Plugin.MassingGoals.FloorGoalsTable[0].Use);
        }

        [Fact]
        public void LoadedZoneRulesOverrideTheCalculator()
        {
            Reset();
            // The second UDLoadZoneRules gets an empty path and cancels, which leaves the rules
            // from the first load in force.
            var output = Type("UDLoadZoneRules", Path.Combine(Data, "zoning", "rules.csv"), "UDLoadZoneRules", "");
            Assert.Contains("Added Custom Zone: R6A", output);
            Assert.Contains("UDLoadZoneRules finished: Cancel", output);

            // These lookups happen before Reset because Reset drops the loaded rules. original,
            // taken after Reset, shows the built-in R6A values, and R7A keeps its built-in FAR
            // even while the file is loaded.
            var loaded = new ZoningCalculator().Lookup("R6A");
            var builtIn = new ZoningCalculator().Lookup("R7A");
            Reset();
            var original = new ZoningCalculator().Lookup("R6A");

            Assert.Equal(3.9f, loaded.ResidentialFAR);
            Assert.Equal(85f, loaded.BldgHeightMax);
            Assert.Equal(3f, original.ResidentialFAR);
            Assert.Equal(70f, original.BldgHeightMax);
            Assert.Equal(4f, builtIn.ResidentialFAR);
        }

        [Fact]
        public void BuiltInRulesWithHousingAndQualityGroundFloor()
        {
            Reset();
            // Each calculator uses a different mix of the MIH, QGF and StreetType flags. The
            // expected heights are the built-in limits under those flags.
            var r7x = new ZoningCalculator { MIH = true, QGF = true }.Lookup("R7X");
            var r8b = new ZoningCalculator { MIH = true }.Lookup("R8B");
            var r10 = new ZoningCalculator { QGF = true, StreetType = true }.Lookup("R10");

            Assert.Equal(145f, r7x.BldgHeightMax);
            Assert.Equal(65f, r8b.BaseHeightMax);
            Assert.Equal(75f, r8b.BldgHeightMax);
            Assert.Equal(215f, r10.BldgHeightMax);
        }

        [Fact]
        public void MassingGoalsTableText()
        {
            var goals = new MassingGoals();
            // ToString separates lines with Environment.NewLine, so splitting on it gives the
            // three lines of the default table: the repeating floor first, then the floors from
            // the top down.
            var lines = goals.ToString().Split(new[] { Environment.NewLine }, StringSplitOptions.None);
            Assert.Equal(new[] { "Floor 2 will repeat", "Floor 2: Group2, unknown, 10'", "Floor 1: Group3, unknown, 15'" }, lines);
        }
    }
}
