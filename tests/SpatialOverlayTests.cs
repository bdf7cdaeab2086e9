using System.IO;
using System.Linq;
using System.Windows.Forms;
using dalraRa.Analysis;
using dalraRa.Common;
using dalraRa.GpFunctions;
using ESRI.ArcGIS.esriSystem;
using Xunit;

namespace BATests
{
    public class SpatialOverlayTests
    {
        [Fact]
        public void TheScriptGetsTheOverlayLayerAndVariablesAndWritesTheOutputLayer()
        {
            MapFixture map = new MapFixture();
            dalraRa.Repository.BAProject project = map.OpenProject();
            BAManagedWizardImpl sheet = new BAManagedWizardImpl(new BA9SpatialOverlayComponent(), map.Application, new PropertySetClass());
            sheet.Show();
            SpatialOverlaySelectLayersPage layers = MapFixture.Page<SpatialOverlaySelectLayersPage>(sheet);
            MapFixture.Find<dalraRa.Controls.Controls.LayersComboboxCtrl>(layers, "cmbOverlayLayer").SelectedName = "trade_areas";
            Assert.True(sheet.Next());
            SelectSummarizationsPage fields = MapFixture.Page<SelectSummarizationsPage>(sheet);
            MapFixture.Find<Button>(fields, "btnAddAll").PerformClick();
            Assert.True(sheet.Next());
            MapFixture.Find<TextBox>(MapFixture.Page<AnalysisNamePage>(sheet), "txtName").Text = "Overlay";
            Assert.True(sheet.Finish());

            GPScriptEngine.ScriptRun run = GPScriptEngine.Runs.Last();
            Assert.Equal("SpatialOverlayScript", run.Script);
            Assert.Same(map.Layer("trade_areas"), run.Parameters[0]);
            Assert.Equal("TOTPOP;TOTHH;MEDHHINC;AVGHHSZ", run.Parameters[3]);
            string output = Path.Combine(project.AnalysesFolder.Path, "Overlay", "Overlay.csv");
            Assert.Equal(output, run.Parameters[4]);
            Assert.StartsWith("STORE_ID,RING,SHAPE,TOTPOP,TOTHH,MEDHHINC,AVGHHSZ", File.ReadAllText(output));
        }

        [Fact]
        public void AnOverlayLayerWithNoFeatureInTheAnalysisExtentIsRefused()
        {
            MapFixture map = new MapFixture(1, "trade_areas");
            map.OpenProject();
            using (MapFixture.FarAnalysisExtent())
            {
                BAManagedWizardImpl sheet = new BAManagedWizardImpl(new BA9SpatialOverlayComponent(), map.Application, new PropertySetClass());
                sheet.Show();
                Assert.False(sheet.CanGoNext);
                Assert.Contains(map.Messages, m => m.Contains("extent"));
            }
        }
    }
}
