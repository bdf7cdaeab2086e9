/*
 * Tests the market ranking wizard with its fields page cut out of the page graph, and the details
 * page's feature limit on its own. RankingWithoutItsFieldsPage rewires the graph after the base
 * Init has built it. The main test then walks layer, details, selecting and name pages, and puts
 * the values the fields page would have saved straight into ResultProperties. The second test
 * shows the details page through the fixture, outside any wizard, with a results set holding
 * RankLayer. It checks what SavePage stores there.
 */
using System.IO;
using System.Linq;
using System.Windows.Forms;
using dalraRa.Common;
using dalraRa.Reports;
using ESRI.ArcGIS.esriSystem;
using Xunit;

namespace BATests
{
    public class MarketRankingTests
    {
        /// <summary>The report as the wizard joins it, less its fields page, which holds a WPF control Mono cannot create:
        /// the details page leads to the selecting page, and the test supplies the fields that page would.</summary>
        private class RankingWithoutItsFieldsPage : MarketRankingComponent
        {
            public override int Init(object application, IPropertySet propertySet)
            {
                int result = base.Init(application, propertySet);
                // Single throws unless there is exactly one start page and one branch at each
                // step, so a change to the graph's shape fails here instead of giving a wrong
                // sequence.
                var layerPage = (BaseWizardPage.LightWeightPageDelegate)StartPages.Single();
                var detailsPage = (BaseWizardPage.LightWeightPageDelegate)layerPage.Branches.Single().Page;
                var fieldsPage = (BaseWizardPage.LightWeightPageDelegate)detailsPage.Branches.Single().Page;
                // The details page's branch now points to the page that came after the fields
                // page, the selecting page, so the wizard never reaches the fields page.
                detailsPage.Branches.Single().Page = fieldsPage.Branches.Single().Page;
                return result;
            }
        }

        [Fact]
        public void TheToolRanksTheMarketsChosenByTheFieldsChosen()
        {
            MapFixture map = new MapFixture();
            dalraRa.Repository.BAProject project = map.OpenProject();
            using (MapFixture.WithoutCrystalReports())
            {
                BAManagedWizardImpl sheet = new BAManagedWizardImpl(new RankingWithoutItsFieldsPage(), map.Application, new PropertySetClass());
                sheet.Show();
                MarketRankingLayerPage layer = MapFixture.Page<MarketRankingLayerPage>(sheet);
                MapFixture.Find<dalraRa.Controls.Controls.LayersComboboxCtrl>(layer, "ctlRankLayer").SelectedName = "block_groups";
                Assert.True(sheet.Next());
                MarketRankingDetailsPage details = MapFixture.Page<MarketRankingDetailsPage>(sheet);
                MapFixture.Find<dalraRa.Controls.GPControls.TVCombobox>(details, "ctlRankField").SelectedFieldName = "BG_ID";
                // These are set before Next leaves the details page, so they are already in the
                // results when the later pages and Execute read them.
                sheet.ResultProperties.SetProperty("RankAdditionalFields", "TOTPOP,MEDHHINC");
                sheet.ResultProperties.SetProperty("RankUseSumOfRank", true);
                Assert.True(sheet.Next());
                MarketRankingSelectingPage selecting = MapFixture.Page<MarketRankingSelectingPage>(sheet);
                CheckedListBox markets = MapFixture.Find<CheckedListBox>(selecting, "lstFeatures");
                // All six block groups start out checked.
                Assert.Equal(6, markets.CheckedItems.Count);
                // Unchecking the last item leaves five markets, which gives the five rank lines
                // below.
                markets.SetItemChecked(5, false);
                Assert.True(sheet.Next());
                MapFixture.Find<CheckBox>(MapFixture.Page<ReportAnalysisNamePage>(sheet), "cbCreateReports").Checked = true;
                Assert.True(sheet.Next());
                MapFixture.Find<TextBox>(MapFixture.Page<AdvancedReportNamePage>(sheet), "txtReportName").Text = "Ranking";
                Assert.True(sheet.Finish());
            }

            string report = File.ReadAllText(Path.Combine(project.ReportsFolder.Path, "Ranking", "ReportTemplate.rpt"));
            Assert.Equal(5, report.Split('\n').Count(l => l.StartsWith("Rank ")));
            Assert.Contains("Rank 1: 060370002001", report);
            // This block group must be missing, which shows the item unchecked at index 5 was left
            // out of the ranking.
            Assert.DoesNotContain("060370004002", report);
        }

        [Fact]
        public void TheFeatureLimitShownIsTheOneKeptWhenItIsTurnedOffAndOnAgain()
        {
            MapFixture map = new MapFixture();
            PropertySetClass results = new PropertySetClass();
            results.SetProperty("RankLayer", map.Layer("block_groups"));
            // RankLayer is put into the results first, because the page reads its layer from there
            // instead of from an earlier page.
            MarketRankingDetailsPage details = map.Show(new MarketRankingDetailsPage(), null, results);
            CheckBox limit = MapFixture.Find<CheckBox>(details, "cbNumLimit");
            limit.Checked = true;
            MapFixture.Find<NumericUpDown>(details, "tbNumLimit").Value = 3;
            // Turning the limit off and on again must not reset the value of 3 entered in the
            // field.
            limit.Checked = false;
            limit.Checked = true;
            // The fixture's Next calls OnNext and, if it succeeds, SavePage, which writes into the
            // results set.
            Assert.True(map.Next(details));
            // The comparison is made as an object, so the stored value must be a boxed int equal
            // to 3.
            Assert.Equal(3, results.GetProperty("RankNumFeatures"));
        }
    }
}
