/*
 * Shows single report-wizard pages, each on a fresh MapFixture, and checks whether Next is
 * enabled, what messages appear and which keys the page writes into results. The wizard parameters
 * are passed as null, or left out, where a test reads none.
 */
using System.IO;
using System.Windows.Forms;
using dalraRa.Reports;
using ESRI.ArcGIS.esriSystem;
using Xunit;
using LayersCombo = dalraRa.Controls.Controls.LayersComboboxCtrl;

namespace BATests
{
    public class ReportPagesTests
    {
        [Fact]
        public void TheBoundaryLayerPageHandsOnTheLayerAndItsStoreField()
        {
            MapFixture map = new MapFixture();
            PropertySetClass results = new PropertySetClass();
            BoundaryLayerPage page = map.Show(new BoundaryLayerPage(), null, results);
            MapFixture.Find<LayersCombo>(page, "cmbBoundaryLayer").SelectedName = "trade_areas";
            Assert.True(map.Next(page));
            // The layer object itself is handed on, together with its store ID and ring field
            // names.
            Assert.Same(map.Layer("trade_areas"), results.GetProperty("BoundaryLayer"));
            Assert.Equal("STORE_ID", results.GetProperty("BoundaryLayerStoreIDField"));
            Assert.Equal("RING", results.GetProperty("BoundaryLayerRingIDField"));
        }

        [Fact]
        public void ABoundaryLayerOutsideTheAnalysisExtentIsRefused()
        {
            MapFixture map = new MapFixture();
            BoundaryLayerPage page = map.Show(new BoundaryLayerPage());
            // Only the selection happens inside the far-extent scope; the refusal and its one
            // message are checked after the scope ends.
            using (MapFixture.FarAnalysisExtent())
                MapFixture.Find<LayersCombo>(page, "cmbBoundaryLayer").SelectedName = "trade_areas";
            Assert.False(map.NextEnabled);
            Assert.Single(map.Messages);
        }

        [Fact]
        public void TheSummarizationPageOffersTheWholeLayerOnlyForSeveralBoundaries()
        {
            MapFixture map = new MapFixture();
            PropertySetClass results = new PropertySetClass();
            results.SetProperty("BoundaryLayer", map.Layer("trade_areas"));
            results.SetProperty("UseSelectedFeatures", false);
            ReportSummarizationOptionsPage page = map.Show(new ReportSummarizationOptionsPage(), null, results);
            // With a boundary layer given and UseSelectedFeatures false, the whole-layer choice is
            // allowed, and it is written as the enum's int value.
            MapFixture.Find<RadioButton>(page, "m_radioButtonWholeLayer").Checked = true;
            Assert.True(map.Next(page));
            Assert.Equal((int)BAInterfaces.esriBAReportSummarizationOptions.WholeLayer, results.GetProperty("SummarizationOptions"));

            // A page shown with no results has no boundary layer, so whole layer is off and
            // individual features stays the default.
            ReportSummarizationOptionsPage noLayer = new MapFixture().Show(new ReportSummarizationOptionsPage());
            Assert.False(MapFixture.Find<RadioButton>(noLayer, "m_radioButtonWholeLayer").Enabled);
            Assert.True(MapFixture.Find<RadioButton>(noLayer, "m_radioButtonIndividual").Checked);
        }

        [Fact]
        public void TheReportActionsPageRefusesABadTaskNameAndWritesTheActionsChosen()
        {
            MapFixture map = new MapFixture();
            // The project is opened before the template folder is written and the page reads the
            // templates.
            map.OpenProject();
            string template = Path.Combine(dalraRa.Common.Utilities.GetReportTemplatesFolderPath(), "Demographics");
            Directory.CreateDirectory(template);
            File.WriteAllText(Path.Combine(template, "template.xml"), "<ReportTemplateMetadata><Title>Demographics</Title></ReportTemplateMetadata>");
            PropertySetClass wizardParams = new PropertySetClass(), results = new PropertySetClass();
            results.SetProperty("SelectedReportTemplates", new[] { "Demographics" });
            QuickReportActionsPage page = map.Show(new QuickReportActionsPage(), wizardParams, results);
            MapFixture.Find<CheckBox>(page, "chkDeferTask").Checked = true;
            // A name with a space disables Next, while the same name without it passes.
            MapFixture.Find<TextBox>(page, "txtDeferredName").Text = "my task";
            Assert.False(map.NextEnabled);
            MapFixture.Find<TextBox>(page, "txtDeferredName").Text = "mytask";
            Assert.True(map.Next(page));
            Assert.Equal(true, results.GetProperty("DeferTask"));
            // The key contains spaces as written, and the name goes through unchanged.
            Assert.Equal("mytask", results.GetProperty("Deferred Task Name"));
        }
    }
}
