/*
 * Runs the new stores wizard from the customer page through weighting to naming, then checks the
 * run's log line, the output CSV or the report. ToNamePage takes every test to the name page,
 * choosing clusters or one center, SALES weighting and an optional store ID field. Each test then
 * finishes at once or goes on to the report pages. The results are read from the project's
 * Analyses or Reports folder and from the log entries the run leaves.
 */
using System.Globalization;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using dalraRa.Analysis;
using dalraRa.Common;
using dalraRa.Reports;
using ESRI.ArcGIS.esriSystem;
using Xunit;

namespace BATests
{
    public class NewStoresTests
    {
        /// <summary>Walks the customer page (clusters or not) and the weighting page (by SALES, per store where a store ID
        /// field is given) to the name page.</summary>
        private static BAManagedWizardImpl ToNamePage(MapFixture map, bool clusters, string storeID = null)
        {
            BAManagedWizardImpl sheet = new BAManagedWizardImpl(new NewStoresComponent(), map.Application, new PropertySetClass());
            sheet.Show();
            MeanCenterCLPage customers = MapFixture.Page<MeanCenterCLPage>(sheet);
            MapFixture.Find<dalraRa.Controls.Controls.LayersComboboxCtrl>(customers, "cmbCustLayer").SelectedName = "customers";
            // Only one of the two radio buttons is set, which chooses between clusters and a
            // single mean center.
            MapFixture.Find<RadioButton>(customers, clusters ? "rdBtn_MultipleMeanStoreCenter" : "rdBtn_OneMeanStoreCenter").Checked = true;
            Assert.True(sheet.Next());
            PercentageWayPage weight = MapFixture.Page<PercentageWayPage>(sheet);
            MapFixture.Find<RadioButton>(weight, "optByWeight").Checked = true;
            MapFixture.Find<dalraRa.Controls.GPControls.TVCombobox>(weight, "cmbWeightField").SelectedFieldName = "SALES";
            // Without a store ID field the weighting page is left at its default, so the run is
            // not grouped by store.
            if (storeID != null)
                MapFixture.Find<dalraRa.Controls.GPControls.TVCombobox>(weight, "cmbStoreID").SelectedFieldName = storeID;
            Assert.True(sheet.Next());
            AnalysisNamePage name = MapFixture.Page<AnalysisNamePage>(sheet);
            MapFixture.Find<TextBox>(name, "txtName").Text = "";
            // With an empty analysis name the wizard can neither finish nor go on. Callers get a
            // sheet whose name is already set back to Centers.
            Assert.False(sheet.CanFinish || sheet.CanGoNext);
            MapFixture.Find<TextBox>(name, "txtName").Text = "Centers";
            return sheet;
        }

        [Fact]
        public void TheToolGetsTheCustomersWeightAndClusters()
        {
            MapFixture map = new MapFixture();
            dalraRa.Repository.BAProject project = map.OpenProject();
            BAManagedWizardImpl sheet = ToNamePage(map, true);
            // Reports were not asked for, so the name page is the last page.
            Assert.False(sheet.CanGoNext);
            Assert.True(sheet.Finish());

            // The run adds the last log entry, and the checks below look for each parameter inside
            // that one line.
            string run = dalraRa.StandInLog.Entries.Last();
            Assert.Contains("GPNewStore wrote " + Path.Combine(project.AnalysesFolder.Path, "Centers", "Centers.csv"), run);
            Assert.Contains("CustomerLayer = customers", run);
            Assert.Contains("CustomerWeightField = SALES", run);
            Assert.Contains("InMakeClusters = true", run);
            // The test never sets a cluster count, so 10 comes from the page's default.
            Assert.Contains("InClustersCount = 10", run);
            Assert.Contains("NeedReportOutput = false", run);
        }

        [Fact]
        public void TheOutputLayerHoldsEachStoresCenterOfItsCustomersWeightedBySales()
        {
            MapFixture map = new MapFixture();
            dalraRa.Repository.BAProject project = map.OpenProject();
            Assert.True(ToNamePage(map, false, "STORE_ID").Finish());

            // One line per output row; the store 2 row is traced below.
            string[] centers = File.ReadAllLines(Path.Combine(project.AnalysesFolder.Path, "Centers", "Centers.csv"));
            // Store 2's customers: (9, 14) with sales 180, (12, 11) 60, (8, 9) 220, (4, 6) 55.
            string x = (4320 / 515.0).ToString(CultureInfo.InvariantCulture), y = (5490 / 515.0).ToString(CultureInfo.InvariantCulture);
            Assert.Equal(4, centers.Length);
            // After the coordinates, the row holds 4, the number of store 2's customers, and 515,
            // their summed sales.
            Assert.Contains("2," + x + "," + y + ",4,515", centers);
        }

        [Fact]
        public void AskedForAReportTheToolGetsTheStoresAndWritesItWithTheTitle()
        {
            MapFixture map = new MapFixture();
            dalraRa.Repository.BAProject project = map.OpenProject();
            // A report folder that already exists must still be there after the new report is
            // written (checked below).
            string earlier = Directory.CreateDirectory(Path.Combine(project.ReportsFolder.Path, "Earlier report")).FullName;
            BAManagedWizardImpl sheet = ToNamePage(map, false);
            // The current page is still the name page; checking cbCreateReports is what adds the
            // report pages after it.
            MapFixture.Find<CheckBox>(sheet.CurrentPage, "cbCreateReports").Checked = true;
            Assert.True(sheet.Next());
            MeanCenterUnitsPage units = MapFixture.Page<MeanCenterUnitsPage>(sheet);
            // The store layer combo must already have stores selected before the user touches it.
            Assert.Equal("stores", MapFixture.Find<dalraRa.Controls.Controls.LayersComboboxCtrl>(units, "cmbStoreLayer").SelectedName);
            Assert.True(sheet.Next());
            AdvancedReportNamePage report = MapFixture.Page<AdvancedReportNamePage>(sheet);
            MapFixture.Find<TextBox>(report, "txtReportName").Text = "Centers report";
            MapFixture.Find<TextBox>(report, "txtReportTitle").Text = "Where to open";
            // The chained assignment sets both chExport and chView to true.
            MapFixture.Find<CheckBox>(report, "chView").Checked = MapFixture.Find<CheckBox>(report, "chExport").Checked = true;
            Assert.True(sheet.Finish());
            // Exporting shows up only as a log entry that names the report.
            Assert.Contains(dalraRa.StandInLog.Entries, e => e.StartsWith("Renderer: exported") && e.Contains("Centers report"));

            // The file name comes from the constant on GPNewStore, not from the report name.
            string file = Path.Combine(project.ReportsFolder.Path, "Centers report", dalraRa.GpFunctions.GPNewStore.MEAN_STORE_REPORT_FILE);
            Assert.True(Directory.Exists(earlier));
            string text = File.ReadAllText(file);
            Assert.Contains("report: Where to open", text);
            Assert.Contains("InputFeatureLayer = stores", text);
            Assert.Contains("IDField = STORE_ID", text);
            Assert.Contains("DistanceCalculateMethod = esriStraightLine", text);
            // Store 1's row must begin with the quotient 16640.5 / 2045.5, written in invariant
            // culture.
            Assert.Contains("1," + (16640.5 / 2045.5).ToString(CultureInfo.InvariantCulture), text);
            // View opens the report through the metadata written beside it.
            Assert.Contains("Report viewer: opened " + file + " (GPNewStore - Where to open)", dalraRa.StandInLog.Entries);
        }
    }
}
