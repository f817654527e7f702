/*
 * Exports the plugin's site table to a CSV file the user chooses, after first applying the current
 * scenario through the plugin. The current scenario's ID is the suggested file name, and a
 * registered class map sets the CSV columns.
 */
using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Globalization;
using CsvHelper;
using Newtonsoft.Json;
using Rhino;
using Rhino.UI;
using UDTools.Models;

namespace UDTools.Export
{
    public class Site
    {
        public static void CSV()
        {
            UDToolsPlugin plugin = UDToolsPlugin.Instance;
            Scenario scenario = plugin.ScenarioTable[plugin.ScenarioCurrent];
            ObservableCollection<UDTools.Models.Site> sites = plugin.SiteTable;

            // This runs before the dialog opens, so the scenario is applied even if the user then
            // cancels the export.
            plugin.ApplyScenario();

            // A null ID becomes an empty suggested file name instead of passing null to the
            // dialog.
            string thisScenarioName = scenario.ID ?? "";

            SaveFileDialog saveDg = new SaveFileDialog
            {
                Title = "Export Site Data",
                Filter = "CSV files (*.csv)|*.csv",
                FileName = thisScenarioName,
                DefaultExt = ".csv",
                InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.Desktop)
            };

            // Cancelling the dialog returns without creating or writing any file.
            if (!saveDg.ShowSaveDialog())
                return;

            // Opening a StreamWriter on a path overwrites any existing file there.
            using (var thisStreamWriter = new StreamWriter(saveDg.FileName))
            {
                // Invariant culture keeps number and date formatting the same whatever the
                // machine's regional settings are.
                using (var csv = new CsvWriter(thisStreamWriter, CultureInfo.InvariantCulture))
                {
                    // The map must be registered before WriteRecords so that it, and not default
                    // property discovery, decides the columns written for each site.
                    csv.Configuration.RegisterClassMap<Models.SiteCSVMap>();
                    csv.WriteRecords(sites);
                }
            }
        }
    }
}
