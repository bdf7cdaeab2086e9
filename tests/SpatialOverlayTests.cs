/*
 * Drives the spatial overlay wizard against a MapFixture map and checks both what reaches the
 * geoprocessing script and what is written to disk. The Overlay helper opens the project and fills
 * the layer, summarization and name pages in the order the wizard shows them. It returns the path
 * where the output CSV should appear, and each test then inspects GPScriptEngine.Runs, that CSV or
 * the trade_areas feature class. A third test checks that the wizard will not advance when the
 * analysis extent holds no overlay features.
 */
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
        /// <summary>Walks the wizard with trade_areas as the overlay layer (appended to, and its selection only, where asked)
        /// and all the BA data layer's variables, and Finishes; gives the output layer's file.</summary>
        private static string Overlay(MapFixture map, bool appendSelected)
        {
            dalraRa.Repository.BAProject project = map.OpenProject();
            BAManagedWizardImpl sheet = new BAManagedWizardImpl(new BA9SpatialOverlayComponent(), map.Application, new PropertySetClass());
            sheet.Show();
            SpatialOverlaySelectLayersPage layers = MapFixture.Page<SpatialOverlaySelectLayersPage>(sheet);
            MapFixture.Find<dalraRa.Controls.Controls.LayersComboboxCtrl>(layers, "cmbOverlayLayer").SelectedName = "trade_areas";
            // One flag sets both checkboxes, so appending always comes with selection-only and the
            // plain run leaves both off.
            MapFixture.Find<CheckBox>(layers, "chbAppendData").Checked = appendSelected;
            MapFixture.Find<CheckBox>(layers, "checkBox_SelectFeatures").Checked = appendSelected;
            // Next returns false when a page refuses to advance, so every page transition is
            // asserted rather than assumed.
            Assert.True(sheet.Next());
            SelectSummarizationsPage fields = MapFixture.Page<SelectSummarizationsPage>(sheet);
            MapFixture.Find<Button>(fields, "btnAddAll").PerformClick();
            Assert.True(sheet.Next());
            MapFixture.Find<TextBox>(MapFixture.Page<AnalysisNamePage>(sheet), "txtName").Text = "Overlay";
            Assert.True(sheet.Finish());
            // The path joins the analyses folder with the name typed on the last page, so it only
            // matches while that name stays "Overlay".
            return Path.Combine(project.AnalysesFolder.Path, "Overlay", "Overlay.csv");
        }

        [Fact]
        public void TheScriptGetsTheOverlayLayerAndVariablesAndWritesTheOutputLayer()
        {
            MapFixture map = new MapFixture();
            string output = Overlay(map, false);

            // Last is the call this wizard just made; parameter 0 is compared by reference to the
            // layer object, 3 holds the variables joined with semicolons, and 4 holds the output
            // path.
            GPScriptEngine.ScriptRun run = GPScriptEngine.Runs.Last();
            Assert.Equal("SpatialOverlayScript", run.Script);
            Assert.Same(map.Layer("trade_areas"), run.Parameters[0]);
            Assert.Equal("TOTPOP;TOTHH;MEDHHINC;AVGHHSZ", run.Parameters[3]);
            Assert.Equal(output, run.Parameters[4]);
            string[] rows = File.ReadAllLines(output);
            Assert.Equal("STORE_ID,RING,SHAPE,TOTPOP,TOTHH,MEDHHINC,AVGHHSZ", rows[0]);
            // Trade area 1 meets the first two block groups.
            Assert.EndsWith(",3395,1312,116050,5.16", rows[1]);
        }

        [Fact]
        public void AppendedForTheSelectedAreaOnlyTheValuesGoToTheOverlayLayerToo()
        {
            MapFixture map = new MapFixture();
            // With feature 2 selected and selection-only on, one trade area is overlaid: a header
            // plus a single row whose STORE_ID and RING begin it as 2,1.
            map.Layer("trade_areas").SelectFeatures(2);
            string[] rows = File.ReadAllLines(Overlay(map, true));

            Assert.Equal(2, rows.Length);
            Assert.StartsWith("2,1,", rows[1]);
            ESRI.ArcGIS.Geodatabase.IFeatureClass areas = map.Layer("trade_areas").FeatureClass;
            // Appending writes the summed values back onto the overlay layer, so TOTPOP is read
            // from feature 2 of trade_areas itself.
            Assert.Equal(2210.0, areas.GetFeature(2).get_Value(areas.FindField("TOTPOP")));
        }

        [Fact]
        public void AnOverlayLayerWithNoFeatureInTheAnalysisExtentIsRefused()
        {
            MapFixture map = new MapFixture(1, "trade_areas");
            map.OpenProject();
            // The far extent lasts only inside the using block, and the assertions run right after
            // Show, so the refusal has to come from the first page as it opens, not from a Next
            // call.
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
