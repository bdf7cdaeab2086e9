using System.Linq;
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
        private readonly MapFixture m_map = new MapFixture();
        private readonly PropertySetClass m_wizardParams = new PropertySetClass(), m_results = new PropertySetClass();

        public BenchmarkTests()
        {
            m_map.OpenProject();
            using (BenchmarkAddTALayerDlg dialog = new BenchmarkAddTALayerDlg { BLApplication = m_map.Application, BLDatasetType = dalraRa.Common.DatasetTypes.FeatureLayer })
            {
                dialog.Show();
                MapFixture.Find<dalraRa.Controls.Controls.LayersComboboxCtrl>(dialog, "cmbLayer").SelectedName = "trade_areas";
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
            Assert.Equal(new[] { "trade_areas - 1", "trade_areas - 2", "trade_areas - 3" }, areas.Items.Cast<string>());
            MapFixture.Find<CheckBox>(options, "chbEnableBenchmarking").Checked = true;
            MapFixture.Find<RadioButton>(options, "rbUseTA").Checked = true;
            areas.SelectedIndex = 1;
            Assert.True(m_map.Next(options));
            Assert.Equal("trade_areas - 2", m_results.GetProperty("BenchmarkUseTradeArea"));
            Assert.Equal(1, m_results.GetProperty("BenchmarkUseWay"));
        }

        [Fact]
        public void TheDemographicFieldsPageRefusesToGoOnWithoutAField()
        {
            BenchmarkSelectDemoFieldsPage fields = m_map.Show(new BenchmarkSelectDemoFieldsPage(), m_wizardParams, m_results);
            Assert.False(m_map.NextEnabled);
            MapFixture.Find<Button>(fields, "btnAddAll").PerformClick();
            Assert.True(m_map.NextEnabled);
        }
    }
}
