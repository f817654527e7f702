/*
 * Builds an in-memory XLSX workbook summarising the plugin's scenarios, sites and tax lots. For
 * each scenario it makes that scenario current and applies it, then writes one sheet of per-site
 * values read by reflection from SiteRWCDSMap. After those come an empty Increment sheet, a
 * SitesLots sheet pairing each site with its lot IDs, and a Lots sheet listing TaxLot property
 * values. The scenario loop leaves ScenarioCurrent at the last scenario's index, and the workbook
 * is returned unsaved.
 */
using NPOI.SS.UserModel;
using NPOI.XSSF.UserModel;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using UDTools.Helpers;
using UDTools.Models;

namespace UDTools.Connectors
{
    public class Excel
    {
        public static XSSFWorkbook GenerateRWCDSWorkbook()
        {
            UDToolsPlugin plugin = UDToolsPlugin.Instance;
            XSSFWorkbook wb = new XSSFWorkbook();

            // Generate the SCENARIOS tab
            foreach (var (scenario, i) in plugin.ScenarioTable.Select((item, i) => (item, i)))
            {
                // Site values depend on the applied scenario, so each scenario has to be current
                // and applied before its sheet is filled.
                plugin.ScenarioCurrent = i;
                plugin.ApplyScenario();
                ISheet currentSheet = wb.CreateSheet(scenario.ID);

                // Create and style rows/cells for headers
                int currentRow = 3;
                // Headers and data cells both come from GetProperties in the same order, so column
                // i always holds property i.
                string[] headerNames = typeof(SiteRWCDSMap).GetProperties().
                    Select(prop => prop.Name).ToArray();

                var headerRow = currentSheet.CreateRow(currentRow);
                foreach (var (name, i2) in headerNames.Select((name, i2) => (name, i2)))
                {
                    headerRow.CreateCell(i2).SetCellValue(name);
                }
                currentRow++;

                // Populate data for each Site
                foreach (var (site, i3) in plugin.SiteTable.Select((item, i3) => (item, i3)))
                {
                    // Rows start just below the header: with the header at row index 3, sites 0
                    // and 1 go to rows 4 and 5.
                    var siteRow = currentSheet.CreateRow(currentRow + i3);
                    SiteRWCDSMap siteRWCDS = new SiteRWCDSMap(site);
                    foreach (var (pi, i4) in typeof(SiteRWCDSMap).GetProperties().Select((item, i4) => (item, i4)))
                    {
                        object value = pi.GetValue(siteRWCDS);
                        // A null property value becomes an empty cell, and every value is written
                        // as text.
                        string valueToSet = value != null ? value.ToString() : "";
                        siteRow.CreateCell(i4).SetCellValue(valueToSet);
                    }
                }
            }

            // Generate the INCREMENT tab
            wb.CreateSheet("Increment");

            // Generate the SITES/LOTS tab
            ISheet lotsSheet = wb.CreateSheet("SitesLots");

            int lotsSheetCurrentRow = 0;
            var slHeaderRow = lotsSheet.CreateRow(lotsSheetCurrentRow);
            List<string> slHeaderNames = new List<string>() { "Site", "Lots" };
            foreach (var (name, i) in slHeaderNames.Select((name, i) => (name, i)))
            {
                slHeaderRow.CreateCell(i).SetCellValue(name);
            }
            lotsSheetCurrentRow++;

            foreach (var (site, i) in plugin.SiteTable.Select((item, i) => (item, i)))
            {
                // A site with no lot IDs adds no row, while a site with three lots adds three rows
                // that repeat its ID.
                foreach (var lot in site.LotIDs)
                {
                    var siteRow = lotsSheet.CreateRow(lotsSheetCurrentRow);
                    siteRow.CreateCell(0).SetCellValue(site.ID);
                    siteRow.CreateCell(1).SetCellValue(lot);
                    lotsSheetCurrentRow++;
                }
            }

            // Generate the LOTS tab
            ISheet tlSheet = wb.CreateSheet("Lots");
            int tlSheetCurrentRow = 0;
            var tlHeaderRow = tlSheet.CreateRow(tlSheetCurrentRow);

            // Properties whose names contain "Geom" are left out, and this same filtered sequence
            // orders both the header and every lot row.
            IEnumerable<System.Reflection.PropertyInfo> pTaxlot = typeof(TaxLot).GetProperties().Where(p => !p.Name.Contains("Geom"));

            foreach (var (item, i) in pTaxlot.Select((item, i) => (item, i)))
            {
                tlHeaderRow.CreateCell(i).SetCellValue(item.Name);
            }
            tlSheetCurrentRow++;

            foreach (var lot in plugin.TaxLotTable)
            {
                var lotRow = tlSheet.CreateRow(tlSheetCurrentRow);
                foreach (var (item, i) in pTaxlot.Select((item, i) => (item, i)))
                {
                    object lotValue = item.GetValue(lot);
                    lotRow.CreateCell(i).SetCellValue(lotValue != null ? lotValue.ToString() : "");
                }
                tlSheetCurrentRow++;
            }

            return wb;
        }
    }
}
