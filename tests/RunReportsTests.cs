/*
 * Runs run-reports components through BAManagedWizardImpl sheets, which are shown and then moved
 * on with Next and Finish, or shows single pages on a MapFixture. Each test then checks the .rpt
 * text under the project's reports folder, the exported files or the keys the pages write. Tests
 * that build a MapFixture from layer names use a map lacking the layer a page needs. The last test
 * calls RunReportsComponent.Init, which is expected to throw partway, and then walks the page tree
 * it had built.
 */
using System.IO;
using System.Linq;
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
            // Each sheet is given its own empty property set.
            BAManagedWizardImpl sheet = new BAManagedWizardImpl(new GeographicCustomerSummaryComponent(), map.Application, new PropertySetClass());
            sheet.Show();
            // Page<T> finds the sheet's page of that type so that its controls can be set before
            // Next.
            MapFixture.Find<LayersCombo>(MapFixture.Page<CustGeoSummary1Page>(sheet), "cbCustomers").SelectedName = "customers";
            Assert.True(sheet.Next());
            MapFixture.Find<TextBox>(MapFixture.Page<AdvancedReportNamePage>(sheet), "txtReportName").Text = "Customers";
            Assert.True(sheet.Finish());

            // This component's report file is Report.rpt, inside a folder named after the report,
            // and the customer layer is used whole rather than its selection.
            string report = File.ReadAllText(Path.Combine(project.ReportsFolder.Path, "Customers", "Report.rpt"));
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
            LayersCombo areas = MapFixture.Find<LayersCombo>(MapFixture.Page<SelectTAPage>(sheet), "cmbTALayer");
            // The only trade area layer is listed and already selected, so Next works without a
            // choice being made.
            Assert.Equal(new[] { "trade_areas" }, areas.DatasetsList.Select(l => l.Name));
            Assert.Equal("trade_areas", areas.SelectedName);
            Assert.True(sheet.Next());
            StoreLayerAndDTUnitsPage units = MapFixture.Page<StoreLayerAndDTUnitsPage>(sheet);
            ComboBox unitsList = MapFixture.Find<ComboBox>(units, "cmbDTUnits");
            // "Hours" is expected to come out as esriHours in the report.
            unitsList.SelectedItem = "Hours";
            MapFixture.Find<CheckBox>(units, "checkBox1").Checked = true;
            Assert.True(sheet.Next());
            MapFixture.Find<TextBox>(MapFixture.Page<AdvancedReportNamePage>(sheet), "txtReportName").Text = "Drive";
            // Export puts report.pdf beside report.rpt in the report's folder.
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
            // The fixture's one layer is then deleted, leaving a map with no trade area layer.
            MapFixture map = new MapFixture("stores");
            map.Map.DeleteLayer(map.Layer("stores"));
            map.Show(new SelectTAPage());
            Assert.False(map.NextEnabled);
        }

        [Fact]
        public void TheReportTypePageWritesTheWayTheRunReportsBranchesRead()
        {
            MapFixture map = new MapFixture();
            PropertySetClass wizardParams = new PropertySetClass(), results = new PropertySetClass();
            ReportTypePage page = map.Show(new ReportTypePage(), wizardParams, results);
            MapFixture.Find<RadioButton>(page, "optSpecialReports").Checked = true;
            Assert.True(map.Next(page));
            // The choice is written twice as the enum's int value: page-keyed into the wizard
            // parameters and plainly into results.
            Assert.Equal((int)ReportType.SpecialReports, wizardParams.GetProperty(page.PageName + ".ReportType"));
            Assert.Equal((int)ReportType.SpecialReports, results.GetProperty("ReportType"));
        }

        [Fact]
        public void TheBoundaryPageTakesTheOnlyTradeAreaLayerAndRefusesAnEmptyChoice()
        {
            MapFixture map = new MapFixture();
            PropertySetClass wizardParams = new PropertySetClass(), results = new PropertySetClass();
            SelectTradeAreasPage page = map.Show(new SelectTradeAreasPage(), wizardParams, results);
            // With one trade area layer, Next is on at once, and the page takes that layer and its
            // STORE_ID field.
            Assert.True(map.NextEnabled);
            Assert.True(map.Next(page));
            // 1 is written for a single boundary layer, under the page's own name.
            Assert.Equal(1, wizardParams.GetProperty(page.PageName + ".OneBoundarySelected"));
            Assert.Same(map.Layer("trade_areas"), results.GetProperty("BoundaryLayer"));
            Assert.Equal("STORE_ID", results.GetProperty("BoundaryLayerStoreIDField"));

            MapFixture noAreas = new MapFixture("stores", "customers");
            noAreas.Show(new SelectTradeAreasPage());
            Assert.False(noAreas.NextEnabled);
        }

        [Fact]
        public void TheCustomerDemographicComparisonComesFromTheRegistryWritesItsReportExportsAndOpensIt()
        {
            MapFixture map = new MapFixture();
            dalraRa.Repository.BAProject project = map.OpenProject();
            // The component is made from its ProgID through dalraRa.ComRegistry and cast to
            // BaseComponent so that a sheet can run it.
            BaseComponent component = (BaseComponent)System.Activator.CreateInstance(dalraRa.ComRegistry.GetTypeFromProgID("dalraRa.Analysis.HighestQUalityReportComponent"));
            BAManagedWizardImpl sheet = new BAManagedWizardImpl(component, map.Application, new PropertySetClass());
            sheet.Show();
            MapFixture.Find<LayersCombo>(MapFixture.Page<CustGeoSummary1Page>(sheet), "cbCustomers").SelectedName = "customers";
            Assert.True(sheet.Next());
            MapFixture.Find<TextBox>(MapFixture.Page<AdvancedReportNamePage>(sheet), "txtReportName").Text = "Best customers";
            MapFixture.Find<CheckBox>(MapFixture.Page<AdvancedReportNamePage>(sheet), "chExport").Checked = true;
            Assert.True(sheet.Finish());

            // The report file is named after the report, and the export is a .pdf beside it whose
            // text begins "Exported as ". The last log entry records the viewer opening that .rpt
            // path.
            string report = Path.Combine(project.ReportsFolder.Path, "Best customers", "Best customers.rpt");
            Assert.Contains("CustomerLayer = customers", File.ReadAllText(report));
            Assert.StartsWith("Exported as ", File.ReadAllText(Path.ChangeExtension(report, ".pdf")));
            Assert.StartsWith("Report viewer: opened " + report, dalraRa.StandInLog.Entries.Last());
        }

        /// <summary>The page a branch of the page leads to for the value.</summary>
        private static BAInterfaces.IBA9WizardPage Branch(BAInterfaces.IBA9WizardPage page, object value)
        {
            BaseWizardPage.LightWeightPageDelegate d = page as BaseWizardPage.LightWeightPageDelegate;
            // Picks the branch whose value equals the one given. object.Equals compares boxed ints
            // by value, so (int)ReportType.LoadReport matches a branch value of the same number,
            // and Single throws unless exactly one branch matches.
            return (d != null ? d.Branches : ((BaseWizardPage)page).Branches).Single(b => Equals(b.Value, value)).Page;
        }

        /// <summary>Init joins the components' wizards under the report type page until it reaches the Batch reports,
        /// whose templates page holds a WPF control that Mono cannot load.</summary>
        [Fact, Trait("Process", "RunReports")]
        public void TheRunReportsBranchesLeadToTheQuickReportsUpToTheBatchReportsPage()
        {
            MapFixture map = new MapFixture();
            map.OpenProject();
            RunReportsComponent run = new RunReportsComponent();
            // Init is expected to throw a TypeLoadException or a subclass of it, yet the start
            // pages it built remain for the walk below.
            Assert.ThrowsAny<System.TypeLoadException>(() => run.Init(map.Application, new PropertySetClass()));

            ReportTypePage type = Assert.IsType<ReportTypePage>(run.StartPages.Single());
            // The LoadReport branch leads to the trade area page, and that page's branch for the
            // value 1 (one boundary) leads to a delegate for the summarization options page.
            SelectTradeAreasPage areas = Assert.IsType<SelectTradeAreasPage>(Branch(type, (int)ReportType.LoadReport));
            BaseWizardPage.LightWeightPageDelegate quick = Assert.IsType<BaseWizardPage.LightWeightPageDelegate>(Branch(areas, 1));
            Assert.Equal(typeof(ReportSummarizationOptionsPage), quick.PageType);
            Assert.Single(areas.Branches);
            Assert.Single(type.Branches);
        }
    }
}
