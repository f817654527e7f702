using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using RhinoHost;
using UDTools;
using UDTools.Models;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace UDTools.Tests
{
    // One plug-in per test run, loaded through the Rhino host stand-in; each test types its lines at its command line.
    public static class CommandLine
    {
        /// <summary>
        /// A fresh folder per run, given to the plug-in as XDG_CONFIG_HOME, so settings never come
        /// from an earlier run. PluginTests looks for the settings file under it.
        /// </summary>
        public static readonly string ConfigHome = Path.Combine(Path.GetTempPath(), "udtools-tests-" + Guid.NewGuid().ToString("N"));
        public static readonly string Bin = AppDomain.CurrentDomain.BaseDirectory;
        public static readonly string Data = Path.Combine(Bin, "Data");
        public static readonly string BlockModel = Path.Combine(Data, "model", "block.3dm");
        /// <summary>
        /// Created on the first Type and kept for the whole run, so plug-in state carries from test
        /// to test. That is why tests call Reset first and run one at a time.
        /// </summary>
        static Host host;

        public static UDToolsPlugin Plugin => UDToolsPlugin.Instance;

        // Types the lines (one input each; an Action among them runs when the command line reaches it)
        // and returns what the command line printed; the end of input exits.
        public static string Type(params object[] lines)
        {
            if (host == null)
            {
                // Set before the host loads the plug-in, so it holds from the first command on.
                Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", ConfigHome);
                host = new Host(typeof(UDToolsPlugin).Assembly.Location);
            }
            var output = new StringWriter();
            host.Run(new Script(lines), output);
            return output.ToString();
        }

        class Script : TextReader
        {
            readonly Queue<object> lines;

            public Script(object[] lines)
            {
                this.lines = new Queue<object>(lines);
            }

            public override string ReadLine()
            {
                // Actions run only when the command line asks for its next input. One placed after
                // a command's lines therefore runs while that command waits, and several in a row
                // run in order.
                while (lines.Count > 0 && lines.Peek() is Action action)
                {
                    lines.Dequeue();
                    action();
                }
                // Null ends the input, which exits the host. An item that is neither an Action nor
                // a string throws here.
                return lines.Count > 0 ? (string)lines.Dequeue() : null;
            }
        }

        // A new study: no scenarios, sites, lots or zoning overrides (cleared while the dashboard runs, as in a command).
        public static void Reset()
        {
            // Only an action and no lines, so the host exits right after running it.
            Type((Action)(() =>
            {
                Plugin.SiteTable.Clear();
                Plugin.ScenarioTable.Clear();
                Plugin.TaxLotTable.Clear();
                Plugin.ZoneRulesTable.Clear();
                Plugin.ScenarioCurrent = 0;
                Plugin.SiteCurrent = 0;
                Plugin.MassingGoals = new MassingGoals();
            }));
        }

        // Plays the operating system for Process.Start: Mono here runs a URL as a program path relative to the
        // current directory, so a script at each URL's path records, in the returned file, which URLs were opened.
        public static string Opener(params string[] urls)
        {
            var folder = Temp("cwd");
            var opened = Path.Combine(folder, "opened.txt");
            foreach (var url in urls)
            {
                // The URL's slashes become folders under the temporary one, and these must exist
                // before the script is written.
                var program = Path.Combine(folder, url);
                Directory.CreateDirectory(Path.GetDirectoryName(program));
                File.WriteAllText(program, $"#!/bin/sh\necho '{url}' >> '{opened}'\n");
                // Waited for so the script is executable before anything starts it.
                System.Diagnostics.Process.Start("chmod", $"+x '{program}'").WaitForExit();
            }
            // The current directory stays here for the rest of the run.
            Environment.CurrentDirectory = folder;
            return opened;
        }

        // Opens the test block (answering No to RestoreModel), then restores its lots from the PLUTO CSV.
        public static object[] OpenBlock(params object[] lines)
        {
            return new object[] { "Open", BlockModel, "No", "UDRestoreModel", "Source=Pluto", "", Path.Combine(Data, "model", "pluto.csv") }
                .Concat(lines).ToArray();
        }

        /// <summary>
        /// Fails the test when the condition does not hold within 20 seconds.
        /// </summary>
        public static void Until(Func<bool> condition) => Xunit.Assert.True(System.Threading.SpinWait.SpinUntil(condition, 20000));

        // The lines of a file that a started process writes, once there are that many.
        public static string[] Lines(string path, int count)
        {
            // Waits because the started process appends to the file on its own schedule.
            Until(() => File.Exists(path) && File.ReadAllLines(path).Length >= count);
            return File.ReadAllLines(path);
        }

        // On the R6A block: S1, the corner lots 1 and 2 (75 x 100 ft), by districts (only Existing has a district
        // layer, so all three are entered: R6A, R6A, R7A); S2, the interior lot 3 (25 x 100 ft), entered as R6A each.
        public static object[] TwoSites(params object[] lines) => OpenBlock(new object[]
        {
            "UDAddScenario", "UseDefaults",
            "UDAddSite", "S1", "", "3012340001 3012340002", "", "", "R6A", "R6A", "R7A",
            "UDAddSite", "S2", "", "3012340003", "", "Method=EnterEach", "", "R6A", "R6A", "R6A"
        }.Concat(lines).ToArray());

        /// <summary>
        /// The GUID prefix gives a new path on every call. Nothing is created.
        /// </summary>
        public static string Temp(string name) => Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + "-" + name);
    }
}
