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
        /// <summary>Walks the customer page (clusters or not) and the weighting page (by SALES) to the name page.</summary>
        private static BAManagedWizardImpl ToNamePage(MapFixture map, bool clusters)
        {
            BAManagedWizardImpl sheet = new BAManagedWizardImpl(new NewStoresComponent(), map.Application, new PropertySetClass());
            sheet.Show();
            MeanCenterCLPage customers = MapFixture.Page<MeanCenterCLPage>(sheet);
            MapFixture.Find<dalraRa.Controls.Controls.LayersComboboxCtrl>(customers, "cmbCustLayer").SelectedName = "customers";
            MapFixture.Find<RadioButton>(customers, clusters ? "rdBtn_MultipleMeanStoreCenter" : "rdBtn_OneMeanStoreCenter").Checked = true;
            Assert.True(sheet.Next());
            PercentageWayPage weight = MapFixture.Page<PercentageWayPage>(sheet);
            MapFixture.Find<RadioButton>(weight, "optByWeight").Checked = true;
            MapFixture.Find<dalraRa.Controls.GPControls.TVCombobox>(weight, "cmbWeightField").SelectedFieldName = "SALES";
            Assert.True(sheet.Next());
            AnalysisNamePage name = MapFixture.Page<AnalysisNamePage>(sheet);
            MapFixture.Find<TextBox>(name, "txtName").Text = "";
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
            Assert.False(sheet.CanGoNext);
            Assert.True(sheet.Finish());

            string run = dalraRa.StandInLog.Entries.Last();
            Assert.Contains("GPNewStore wrote " + Path.Combine(project.AnalysesFolder.Path, "Centers", "Centers.csv"), run);
            Assert.Contains("CustomerLayer = customers", run);
            Assert.Contains("CustomerWeightField = SALES", run);
            Assert.Contains("InMakeClusters = true", run);
            Assert.Contains("InClustersCount = 10", run);
            Assert.Contains("NeedReportOutput = false", run);
        }

        [Fact]
        public void AskedForAReportTheToolGetsTheStoresAndWritesItWithTheTitle()
        {
            MapFixture map = new MapFixture();
            dalraRa.Repository.BAProject project = map.OpenProject();
            BAManagedWizardImpl sheet = ToNamePage(map, false);
            MapFixture.Find<CheckBox>(sheet.CurrentPage, "cbCreateReports").Checked = true;
            Assert.True(sheet.Next());
            MeanCenterUnitsPage units = MapFixture.Page<MeanCenterUnitsPage>(sheet);
            Assert.Equal("stores", MapFixture.Find<dalraRa.Controls.Controls.LayersComboboxCtrl>(units, "cmbStoreLayer").SelectedName);
            Assert.True(sheet.Next());
            AdvancedReportNamePage report = MapFixture.Page<AdvancedReportNamePage>(sheet);
            MapFixture.Find<TextBox>(report, "txtReportName").Text = "Centers report";
            MapFixture.Find<TextBox>(report, "txtReportTitle").Text = "Where to open";
            MapFixture.Find<CheckBox>(report, "chView").Checked = MapFixture.Find<CheckBox>(report, "chExport").Checked = true;
            Assert.True(sheet.Finish());
            Assert.Contains(dalraRa.StandInLog.Entries, e => e.StartsWith("Renderer: exported") && e.Contains("Centers report"));

            string file = Path.Combine(project.ReportsFolder.Path, "Centers report\\" + dalraRa.GpFunctions.GPNewStore.MEAN_STORE_REPORT_FILE);
            string text = File.ReadAllText(file);
            Assert.Contains("report: Where to open", text);
            Assert.Contains("InputFeatureLayer = stores", text);
            Assert.Contains("IDField = STORE_ID", text);
            Assert.Contains("DistanceCalculateMethod = esriStraightLine", text);
        }
    }
}
