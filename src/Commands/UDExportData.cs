/*
 * Exports study data in one of two formats chosen on the command line: an RWCDS Excel workbook
 * (the default) or a CSV of the current scenario. Both paths propose a timestamped file name in
 * the current document's folder and return Cancel if the save dialog is dismissed.
 */
using System;
using System.IO;
using Rhino;
using Rhino.Commands;
using Rhino.Input;
using Rhino.Input.Custom;
using Rhino.UI;
using UDTools.Connectors;


namespace UDTools.Commands
{
    public class UDExportData : Command
    {
        public override string EnglishName => "UDExportData";

        private Result ExportScenarioCSV(UDToolsPlugin p, RhinoDoc doc)
        {
            RhinoApp.WriteLine("Exporting the current scenario...");
            // The current scenario's ID is used only to build the proposed file name.
            string scenarioID = p.ScenarioTable[p.ScenarioCurrent].ID;


            string modelDir = Path.GetDirectoryName(doc.Path);
            // The timestamp has minute resolution, so two exports within the same minute propose
            // the same file name.
            string timestamp = DateTime.Now.ToString("yyyy-MM-dd_HH-mm");

            SaveFileDialog saveDg = new SaveFileDialog
            {
                DefaultExt = ".csv",
                FileName = $"{timestamp}_SCN-{scenarioID}.csv",
                Filter = "CSV files (*.csv)|*.csv",
                Title = "Export Scenario as CSV",
                InitialDirectory = modelDir
            };

            if (!saveDg.ShowSaveDialog())
                return Result.Cancel;

            // Create the output file based on Scenario data
            CSV.ExportScenarioCSV(saveDg.FileName);

            return Result.Success;
        }
        private Result ExportStudyXLSX(UDToolsPlugin p, RhinoDoc doc)
        {
            // The workbook is generated before the dialog opens, so it is built even when the user
            // then cancels.
            var workbook = Excel.GenerateRWCDSWorkbook();

            string timestamp = DateTime.Now.ToString("yyyy-MM-dd_HH-mm");
            string modelDir = Path.GetDirectoryName(doc.Path);

            SaveFileDialog saveDg = new SaveFileDialog
            {
                DefaultExt = ".xlsx",
                FileName = $"{timestamp}_rwcds.xlsx",
                Filter = "Excel workbooks (*.xlsx)|*.xlsx",
                InitialDirectory = modelDir,
                Title = "Export RWCDS Workbook"
            };

            if (!saveDg.ShowSaveDialog())
                return Result.Cancel;

            string outpath = saveDg.FileName;
            // FileMode.Create overwrites an existing file of the same name, and the using block
            // closes the stream after writing.
            FileStream fout = new FileStream(outpath, FileMode.Create, FileAccess.Write);

            using (fout)
            {
                workbook.Write(fout);
            }
            RhinoApp.WriteLine("Wrote study to {0}.", outpath);

            return Result.Success;

        }

        protected override Result RunCommand(RhinoDoc doc, RunMode mode)
        {
            UDToolsPlugin p = UDToolsPlugin.Instance;

            GetOption go = new GetOption();
            go.SetCommandPrompt("Export:");
            go.AcceptNothing(true);

            var listStrategy = new[] { "Excel", "ScenarioCsv" };
            int listStrategyIndex = 0;
            int listStrategyIndexOption = go.AddOptionList("Format", listStrategy, listStrategyIndex);
            while (true)
            {
                var get_rc = go.Get();
                if (go.CommandResult() != Result.Success)
                    return go.CommandResult();

                if (get_rc == GetResult.Option)
                {
                    if (go.OptionIndex() == listStrategyIndexOption)
                    {
                        listStrategyIndex = go.Option().CurrentListOptionIndex;
                    }
                    continue;
                }

                break;
            }

            // The index follows the order of listStrategy, so 0 is Excel and 1 is ScenarioCsv.
            switch (listStrategyIndex)
            {
                case 0:
                    return ExportStudyXLSX(p, doc);

                case 1:
                    return ExportScenarioCSV(p, doc);

                default:
                    return Result.Failure;

            }
        }
    }
}
