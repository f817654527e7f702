/*
 * Checks the export commands by typing command input into the plugin and then reading back the
 * files it writes. One test exports the RWCDS workbook and inspects its sheets and cells with
 * NPOI. The other exports the scenario CSV and saves the sites, then reads both files with
 * CsvHelper and expects the same figures for S1 and S2 in each. Both tests call Reset and write
 * only to Temp paths.
 */
using System.Globalization;
using System.IO;
using System.Linq;
using CsvHelper;
using NPOI.XSSF.UserModel;
using Xunit;
using static UDTools.Tests.CommandLine;

namespace UDTools.Tests
{
    public class ExportTests
    {
        // The given columns of each row of a CSV written by CsvHelper.
        static string[][] ReadCsv(string path, params string[] columns)
        {
            using (var csv = new CsvReader(new StreamReader(path), CultureInfo.InvariantCulture))
            {
                // CsvHelper needs this first Read and then ReadHeader before GetField can find a
                // column by name. Each later Read moves to one data row, and the fields come back
                // in the order of the columns argument.
                csv.Read();
                csv.ReadHeader();
                var rows = new System.Collections.Generic.List<string[]>();
                while (csv.Read()) rows.Add(columns.Select(c => csv.GetField(c)).ToArray());
                return rows.ToArray();
            }
        }

        [Fact]
        public void ExportingTheRWCDSWorkbook()
        {
            Reset();
            var path = Temp("rwcds.xlsx");
            var output = Type(TwoSites("UDExportData", "", path, "UDExportData", "", "", "UDExportData", "Format=ScenarioCsv", "", ""));

            Assert.Contains($"Wrote study to {path}.", output);
            // Splitting on the marker gives one more piece than there are matches. Two cancelled
            // prompts give three pieces, so the count is 2.
            Assert.Equal(2, output.Split(new[] { "UDExportData finished: Cancel" }, System.StringSplitOptions.None).Length - 1);
            var wb = new XSSFWorkbook(path);
            Assert.Equal(new[] { "Existing", "NoAction", "WithAction", "Increment", "SitesLots", "Lots" },
                Enumerable.Range(0, wb.NumberOfSheets).Select(i => wb.GetSheetName(i)));
            var existing = wb.GetSheet("Existing");
            // Headers are on row 3 and data starts on row 4. Cell finds a column by its header
            // name, so the checks do not depend on column order.
            var headers = existing.GetRow(3).Cells.Select(c => c.StringCellValue).ToList();
            string Cell(int row, string header) => existing.GetRow(row).GetCell(headers.IndexOf(header)).StringCellValue;
            Assert.Equal("S1", Cell(4, "SiteID"));
            Assert.Equal("12780", Cell(4, "ResidentialGFA"));
            Assert.Equal("13", Cell(4, "ResidentialUnits"));
            Assert.Equal("2760", Cell(5, "ResidentialGFA"));
            var sitesLots = wb.GetSheet("SitesLots");
            Assert.Equal(new[] { "S1 3012340001", "S1 3012340002", "S2 3012340003" },
                Enumerable.Range(1, 3).Select(r => sitesLots.GetRow(r).GetCell(0).StringCellValue + " " + sitesLots.GetRow(r).GetCell(1).StringCellValue));
            var lots = wb.GetSheet("Lots");
            // LastRowNum is zero-based, so 6 means a header row followed by six lot rows.
            Assert.Equal(6, lots.LastRowNum);
            Assert.DoesNotContain(lots.GetRow(0).Cells, c => c.StringCellValue.Contains("Geom"));
        }

        [Fact]
        public void ExportingTheScenarioCsvAndSavingSites()
        {
            Reset();
            var scenarioCsv = Temp("scenario.csv");
            var sitesCsv = Temp("sites.csv");
            var output = Type(TwoSites("UDExportData", "Format=ScenarioCsv", "", scenarioCsv, "UDSaveSites", sitesCsv));

            Assert.Contains($"Wrote scenario CSV to {scenarioCsv}.", output);
            // UDSaveSites must write the same columns and values as the scenario CSV, so both
            // files go through one set of checks.
            foreach (var path in new[] { scenarioCsv, sitesCsv })
            {
                var rows = ReadCsv(path, "Site ID", "Lot Count", "Zoning Lot Area", "Residential GFA", "Residential ZFA");
                Assert.Equal(new[] { "S1", "2", "7500", "12780", "11118" }, rows[0]);
                Assert.Equal(new[] { "S2", "1", "2500", "2760", "2401" }, rows[1]);
            }
        }
    }
}
