/*
 * Runs the PCA Classes pages one after another through the fixture on shared wizardParams and
 * results sets, as the wizard would order them, then calls Execute on the component directly. Each
 * page is shown with Init, OnLoad and OnActivate, then left with Next, which saves its values into
 * the sets. The next page reads them from there. The test then checks the smart variables item
 * written to the project: the cluster definition, the statistical report and item.xml.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using dalraRa.Analysis;
using dalraRa.Common;
using ESRI.ArcGIS.esriSystem;
using Xunit;

namespace BATests
{
    /// <summary>PCA Classes: its variable page holds a WPF control, which Mono cannot create, so the wizard cannot be
    /// built here; the pages run as the wizard would run them, in order on shared property sets, and the test supplies
    /// the variables that page would.</summary>
    public class PCAClassesTests
    {
        [Fact]
        public void TheToolGetsTheAreasVariablesAndOptionsAndTheResultIsSaved()
        {
            MapFixture map = new MapFixture();
            dalraRa.Repository.BAProject project = map.OpenProject();
            PropertySetClass wizardParams = new PropertySetClass(), results = new PropertySetClass();

            SelectTablePage table = map.Show(new SelectTablePage(), wizardParams, results);
            dalraRa.Controls.Controls.LayersComboboxCtrl areas = MapFixture.Find<dalraRa.Controls.Controls.LayersComboboxCtrl>(table, "tradeAreaLayerCombobox");
            // Only the two layers the fixture tags with a LayerType are offered as areas,
            // trade_areas first, then block_groups.
            Assert.Equal(new[] { "trade_areas", "block_groups" }, Enumerable.Range(0, areas.ListCount).Select(i => areas.GetLayer(i).Name));
            areas.SelectedName = "block_groups";
            // Choosing the area layer also selects the same layer in the data layer combo.
            Assert.Equal("block_groups", MapFixture.Find<dalraRa.Controls.Controls.LayersComboboxCtrl>(table, "dataLayerCombobox").SelectedName);
            MapFixture.Find<NumericUpDown>(table, "m_numericUpDownEigenvectorsCount").Value = 1;
            Assert.True(map.Next(table));
            // Set after the table page is saved and before the list page reads it,
            // semicolon-separated as the page would save it.
            results.SetProperty("FindSimilarFields", "TOTPOP;MEDHHINC;AVGHHSZ");

            PCAClustersListParametersPage list = map.Show(new PCAClustersListParametersPage(), wizardParams, results);
            MapFixture.Find<CheckBox>(list, "chbCreateFieldList").Checked = true;
            MapFixture.Find<TextBox>(list, "tbListName").Text = "";
            // With an empty list name the page calls EnableNext(false), which the fixture stores
            // in NextEnabled.
            Assert.False(map.NextEnabled);
            MapFixture.Find<TextBox>(list, "tbListName").Text = "Income";
            Assert.True(map.Next(list));
            Assert.True(map.Next(map.Show(new PCAReportingOptionsPage(), wizardParams, results)));
            SmartVariablesNamePage name = map.Show(new SmartVariablesNamePage(), wizardParams, results);
            MapFixture.Find<TextBox>(name, "txtName").Text = "Income variables";
            Assert.True(map.Next(name));

            // Passing true lets Activator use a constructor that is not public.
            BaseComponent pca = (BaseComponent)Activator.CreateInstance(typeof(PCAClassesComponent), true);
            pca.ResultProperties = results;
            // Execute receives the same results and wizardParams the pages filled, in that order.
            pca.Execute(results, wizardParams);

            string item = Path.Combine(project.SmartVariablesFolder.Path, "Income variables");
            Assert.Contains("<Variable name=\"MEDHHINC\" />", File.ReadAllText(Path.Combine(item, "Clusters.vcd")));
            string statistics = File.ReadAllText(Path.Combine(item, "Statistical report", "Statistical report.rpt"));
            Assert.Contains("PCAEigenvectorNumber = 1", statistics);
            Assert.Contains("FieldsListName = Income", statistics);
            Assert.Contains("PCABdsLayer = block_groups", statistics);
            // The item's metadata keeps the table page's serialized parameters.
            Assert.Contains("SelectTablePage.ParametersSerialized", File.ReadAllText(Path.Combine(item, "item.xml")));
        }
    }
}
