/*
 * Drives the Benchmark wizard's pages through the shared MapFixture against the map's trade_areas
 * and block_groups layers. The constructor stands in for the first page: it puts one trade area
 * collection and two more settings into the results that later pages read. The single-page tests
 * show one page over the two property sets. Report walks the component's branch tree from its
 * start page to Execute, filling each page, and returns both the preview rows and the written
 * report so the tests can check that the two agree.
 */
using System.IO;
using System.Linq;
using BAInterfaces;
using dalraRa.Common;
using System.Windows.Forms;
using dalraRa.Reports;
using ESRI.ArcGIS.esriSystem;
using Xunit;

namespace BATests
{
    /// <summary>The Benchmark report's pages after the first, which holds a WPF control Mono cannot create: the test
    /// supplies the trade areas that page would, made as its "add another layer" dialog makes them.</summary>
    public class BenchmarkTests
    {
        /// <summary>
        /// xUnit builds a new instance for each test, so every test gets its own map, property sets
        /// and opened project.
        /// </summary>
        private readonly MapFixture m_map = new MapFixture();
        private readonly PropertySetClass m_wizardParams = new PropertySetClass(), m_results = new PropertySetClass();
        private readonly dalraRa.Repository.BAProject m_project;

        public BenchmarkTests()
        {
            // The project is opened first because Report later reads the written report from its
            // reports folder.
            m_project = m_map.OpenProject();
            using (BenchmarkAddTALayerDlg dialog = new BenchmarkAddTALayerDlg { BLApplication = m_map.Application, BLDatasetType = dalraRa.Common.DatasetTypes.FeatureLayer })
            {
                dialog.Show();
                // The dialog is shown before its layer is chosen, and TradeAreaData1 is read
                // inside the using block, while the dialog is still undisposed.
                MapFixture.Find<dalraRa.Controls.Controls.LayersComboboxCtrl>(dialog, "cmbLayer").SelectedName = "trade_areas";
                // A one-element array, so every test sees exactly one collection, the one at index
                // 0 that the selected-areas test changes.
                m_results.SetProperty("BenchmarkTACollections", new object[] { dialog.TradeAreaData1 });
            }
            m_results.SetProperty("UseOnlineData", false);
            m_results.SetProperty("FindSimilarBDSID", m_map.Layer("block_groups"));
        }

        [Fact]
        public void TheOptionsOfferTheTradeAreasAsBenchmarksAndKeepTheOneChosen()
        {
            BenchmarkSelectOptionsPage options = m_map.Show(new BenchmarkSelectOptionsPage(), m_wizardParams, m_results);
            ComboBox areas = MapFixture.Find<ComboBox>(options, "cmbTA");
            // Each of the layer's three features is offered as its own candidate, named after the
            // layer with a number starting at 1.
            Assert.Equal(new[] { "trade_areas - 1", "trade_areas - 2", "trade_areas - 3" }, areas.Items.Cast<string>());
            MapFixture.Find<CheckBox>(options, "chbEnableBenchmarking").Checked = true;
            MapFixture.Find<RadioButton>(options, "rbUseTA").Checked = true;
            // Index 1 is the second item, so the stored choice is "trade_areas - 2".
            areas.SelectedIndex = 1;
            Assert.True(m_map.Next(options));
            Assert.Equal("trade_areas - 2", m_results.GetProperty("BenchmarkUseTradeArea"));
            Assert.Equal(1, m_results.GetProperty("BenchmarkUseWay"));
        }

        [Fact]
        public void TheDemographicFieldsPageRefusesToGoOnWithoutAField()
        {
            BenchmarkSelectDemoFieldsPage fields = m_map.Show(new BenchmarkSelectDemoFieldsPage(), m_wizardParams, m_results);
            // With no field chosen Next is disabled; Add All picks every listed field, which is
            // enough to enable it.
            Assert.False(m_map.NextEnabled);
            MapFixture.Find<Button>(fields, "btnAddAll").PerformClick();
            Assert.True(m_map.NextEnabled);
        }

        /// <summary>The page the component's tree leads to from the page given: the branch whose value holds.</summary>
        private IBA9WizardPage After(IBA9WizardPage page)
        {
            // A lightweight delegate carries its own Branches; any other page must be a
            // BaseWizardPage or the cast throws.
            BaseWizardPage.LightWeightPageDelegate d = page as BaseWizardPage.LightWeightPageDelegate;
            var branches = d != null ? d.Branches : ((BaseWizardPage)page).Branches;
            // The first conditional branch whose condition holds over the current property sets
            // wins. When none holds there must be exactly one unconditional branch, since Single
            // throws on zero or several.
            return (branches.FirstOrDefault(b => b.IsConditional && b.Holds(m_wizardParams, m_results)) ?? branches.Single(b => !b.IsConditional)).Page;
        }

        private T Show<T>(IBA9WizardPage page) where T : BaseWizardPage
        {
            BaseWizardPage.LightWeightPageDelegate d = page as BaseWizardPage.LightWeightPageDelegate;
            // Delegates are unwrapped to the page they hold before the cast to T, which throws if
            // the tree leads to another page type than the test expects.
            return m_map.Show((T)(d != null ? d.Page : page), m_wizardParams, m_results);
        }

        /// <summary>Walks the component's pages from the demographic fields page (all of them, against the average, with the
        /// preview) to Execute; gives the preview's rows (name, SUM:TOTPOP, its index) and the report's text.</summary>
        private string Report(out string[][] preview)
        {
            BenchmarkComponent benchmark = new BenchmarkComponent();
            // Init gets a fresh property set of its own, separate from the wizard parameters and
            // results that the pages fill.
            benchmark.Init(m_map.Application, new PropertySetClass());
            // The trade area page's part: the areas, the data layer, and no trade area fields to pick.
            m_wizardParams.SetProperty("SkippingTAFieldsSelection", true);
            m_results.SetProperty("SkippingTAFieldsSelection", true);

            // The component must have exactly one start page. Its branches lead to the demographic
            // fields page, so the start page, which the constructor stands in for, is never shown.
            BenchmarkSelectDemoFieldsPage fields = Show<BenchmarkSelectDemoFieldsPage>(After(benchmark.StartPages.Single()));
            MapFixture.Find<Button>(fields, "btnAddAll").PerformClick();
            Assert.True(m_map.Next(fields));

            BenchmarkSelectOptionsPage options = Show<BenchmarkSelectOptionsPage>(After(fields));
            MapFixture.Find<CheckBox>(options, "chbEnableBenchmarking").Checked = true;
            MapFixture.Find<RadioButton>(options, "rbUseAverage").Checked = true;
            MapFixture.Find<CheckBox>(options, "m_checkBoxGeneratePreview").Checked = true;
            Assert.True(m_map.Next(options));

            BenchmarkPreviewPage page = Show<BenchmarkPreviewPage>(After(options));
            ListView table = MapFixture.Find<ListView>(page, "lvPreview");
            string[] columns = table.Columns.Cast<ColumnHeader>().Select(c => c.Text).ToArray();
            // Column 0 holds the area name; the other two are found by header text. A missing
            // header gives -1, which makes the SubItems lookup below throw.
            int[] shown = { 0, System.Array.IndexOf(columns, "SUM:TOTPOP"), System.Array.IndexOf(columns, "SUM:TOTPOP Index") };
            preview = table.Items.Cast<ListViewItem>().Select(i => shown.Select(c => i.SubItems[c].Text).ToArray()).ToArray();
            Assert.True(m_map.Next(page));

            BenchmarkOutputSettingsCRPage output = Show<BenchmarkOutputSettingsCRPage>(After(page));
            MapFixture.Find<TextBox>(output, "tbReportName").Text = "Benchmark";
            Assert.True(m_map.Next(output));

            // Execute takes the results first and the wizard parameters second, the reverse of the
            // order the pages are shown with.
            benchmark.Execute(m_results, m_wizardParams);
            // The report lands in a folder named after the name typed on the output page,
            // "Benchmark".
            return File.ReadAllText(Path.Combine(m_project.ReportsFolder.Path, "Benchmark", "ReportTemplate.rpt"));
        }

        [Fact]
        public void TheReportSetsTheTradeAreasAgainstTheirAverageAsThePreviewShowed()
        {
            string[][] rows;
            string report = Report(out rows);
            Assert.Equal(new[] { "trade_areas - 1", "3395", "147" }, rows[0]);
            // Rows 0 to 2 are the three areas in order and row 3 is the average, at index 100. Its
            // 2315 is the mean of 3395 and the 2210 and 1340 that the reports give for areas 2 and
            // 3.
            Assert.Equal(new[] { "Benchmark (Average)", "2315", "100" }, rows[3]);
            Assert.Contains("trade_areas - 2\t2\t\t\t2210\t", report);
            Assert.Contains("IN_BENCHMARK_OPTIONS = USE_AVERAGE", report);
        }

        [Fact]
        public void WithTheSelectedAreasTheReportSetsThoseAgainstTheirOwnAverageAsThePreviewShowed()
        {
            ((BenchmarkSelectTAImproved.TradeAreaData)((object[])m_results.GetProperty("BenchmarkTACollections"))[0]).UseSelectedOption =
                BenchmarkSelectTAImproved.TradeAreaData.SelectFeatures.useSelected;
            // With the collection switched to selected features, only features 1 and 3 are
            // selected, so area 2 drops out of both preview and report.
            m_map.Layer("trade_areas").SelectFeatures(1, 3);
            string[][] rows;
            string report = Report(out rows);
            // Row 0 is still area 1, so skipping it leaves area 3 and then the average.
            Assert.Equal(new[] { "trade_areas - 3", "Benchmark (Average)" }, rows.Skip(1).Select(r => r[0]));
            Assert.DoesNotContain("trade_areas - 2", report);
            Assert.Contains("trade_areas - 3\t3\t\t\t1340\t", report);
            // The average now covers only the two selected areas: (3395 + 1340) / 2 = 2367.5.
            Assert.Contains("Benchmark (Average)\t\t\t\t2367.5\t", report);
        }
    }
}
