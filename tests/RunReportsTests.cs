using System.IO;
using System.Windows.Forms;
using dalraRa.Common;
using dalraRa.Reports;
using ESRI.ArcGIS.esriSystem;
using Xunit;
using LayersCombo = dalraRa.Controls.Controls.LayersComboboxCtrl;

namespace BATests
{
    public class RunReportsTests
    {
        [Fact]
        public void TheGeographicCustomerSummaryGoesToTheReportFileWithTheCustomersChosen()
        {
            MapFixture map = new MapFixture();
            dalraRa.Repository.BAProject project = map.OpenProject();
            BAManagedWizardImpl sheet = new BAManagedWizardImpl(new GeographicCustomerSummaryComponent(), map.Application, new PropertySetClass());
            sheet.Show();
            MapFixture.Find<LayersCombo>(MapFixture.Page<CustGeoSummary1Page>(sheet), "cbCustomers").SelectedName = "customers";
            Assert.True(sheet.Next());
            MapFixture.Find<TextBox>(MapFixture.Page<AdvancedReportNamePage>(sheet), "txtReportName").Text = "Customers";
            Assert.True(sheet.Finish());

            string report = File.ReadAllText(Path.Combine(project.ReportsFolder.Path, "Customers" + @"\report.pdf"));
            Assert.Contains("CustomerLayer = customers", report);
            Assert.Contains("UseSelectedFeatures = false", report);
            Assert.Contains("ReportTitle = Customers", report);
        }

        [Fact]
        public void WithoutACustomerLayerTheCustomerPageLetsNoOneOn()
        {
            MapFixture map = new MapFixture("trade_areas", "block_groups");
            map.Show(new CustGeoSummary1Page());
            Assert.False(map.NextEnabled);
        }

        [Fact]
        public void TheAverageDriveTimeReportGetsTheTradeAreasStoresAndUnitsChosen()
        {
            MapFixture map = new MapFixture();
            dalraRa.Repository.BAProject project = map.OpenProject();
            BAManagedWizardImpl sheet = new BAManagedWizardImpl(new AverageDriveTimeComponent(), map.Application, new PropertySetClass());
            sheet.Show();
            SelectTAPage areas = MapFixture.Page<SelectTAPage>(sheet);
            MapFixture.Find<LayersCombo>(areas, "cmbTALayer").SelectedName = "trade_areas";
            Assert.True(sheet.Next());
            StoreLayerAndDTUnitsPage units = MapFixture.Page<StoreLayerAndDTUnitsPage>(sheet);
            ComboBox unitsList = MapFixture.Find<ComboBox>(units, "cmbDTUnits");
            unitsList.SelectedItem = "Hours";
            MapFixture.Find<CheckBox>(units, "checkBox1").Checked = true;
            Assert.True(sheet.Next());
            MapFixture.Find<TextBox>(MapFixture.Page<AdvancedReportNamePage>(sheet), "txtReportName").Text = "Drive";
            MapFixture.Find<CheckBox>(MapFixture.Page<AdvancedReportNamePage>(sheet), "chExport").Checked = true;
            Assert.True(sheet.Finish());

            string folder = Path.Combine(project.ReportsFolder.Path, "Drive");
            string report = File.ReadAllText(Path.Combine(folder, "report.rpt"));
            Assert.Contains("InputFeatureLayer = trade_areas", report);
            Assert.Contains("StoreIDField = STORE_ID", report);
            Assert.Contains("StoreLayer = stores", report);
            Assert.Contains("MeasureUnits = esriHours", report);
            Assert.True(File.Exists(Path.Combine(folder, "report.pdf")));
        }

        [Fact]
        public void WithoutATradeAreaLayerTheTradeAreaPageLetsNoOneOn()
        {
            MapFixture map = new MapFixture("stores");
            map.Map.DeleteLayer(map.Layer("stores"));
            map.Show(new SelectTAPage());
            Assert.False(map.NextEnabled);
        }
    }
}
