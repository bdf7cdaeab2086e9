/*
 * Runs the map layout report wizard, once for a single map and twice for a map series over a
 * boundary layer, and reads back the report file that Finish writes. Report reads the first .rpt
 * in the folder named after the report. MapSeries picks the series option, the boundary layer and
 * its ID field on the first page. The tests then check that a repeating ID field is refused and
 * that the series makes one page per boundary with the header fields chosen.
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
    public class MapLayoutTests
    {
        private static string Report(dalraRa.Repository.BAProject project, string name)
        {
            // GetFiles gives no fixed order and throws IndexOutOfRangeException when there is no
            // .rpt, so each test expects one report file in its folder.
            return File.ReadAllText(Directory.GetFiles(Path.Combine(project.ReportsFolder.Path, name), "*.rpt")[0]);
        }

        [Fact]
        public void ASingleMapLayoutGoesStraightToItsReportName()
        {
            MapFixture map = new MapFixture();
            dalraRa.Repository.BAProject project = map.OpenProject();
            BAManagedWizardImpl sheet = new BAManagedWizardImpl(new MapLayoutReportComponent(), map.Application, new PropertySetClass());
            sheet.Show();
            // Choosing a single map skips the series settings and field pages, so the next page is
            // the report name page.
            MapFixture.Find<RadioButton>(MapFixture.Page<MapSeriesPage>(sheet), "rbCreateSingleMap").Checked = true;
            Assert.True(sheet.Next());
            AdvancedReportNamePage reportName = MapFixture.Page<AdvancedReportNamePage>(sheet);
            MapFixture.Find<TextBox>(reportName, "txtReportName").Text = "";
            // The test clears the report name to check that an empty name blocks Finish, then
            // enters the real one.
            Assert.False(sheet.CanFinish);
            MapFixture.Find<TextBox>(reportName, "txtReportName").Text = "Layout";
            Assert.True(sheet.Finish());

            Assert.Contains("GPMapLayoutReport report", Report(project, "Layout"));
        }

        /// <summary>Opens the wizard on a map series over the boundary layer with its ID field.</summary>
        private static BAManagedWizardImpl MapSeries(MapFixture map, string layer, string idField)
        {
            BAManagedWizardImpl sheet = new BAManagedWizardImpl(new MapLayoutReportComponent(), map.Application, new PropertySetClass());
            sheet.Show();
            MapSeriesPage series = MapFixture.Page<MapSeriesPage>(sheet);
            MapFixture.Find<RadioButton>(series, "rbCreateMapSeries").Checked = true;
            MapFixture.Find<LayersCombo>(series, "cmbBoundaryLayer").SelectedName = layer;
            // Setting the ID field happens on the first page, so it is checked when Next leaves
            // that page, not later.
            MapFixture.Find<dalraRa.Controls.GPControls.TVCombobox>(series, "cmbIDField").SelectedFieldName = idField;
            return sheet;
        }

        [Fact]
        public void AnIDFieldThatRepeatsIsRefusedOnTheFirstNext()
        {
            MapFixture map = new MapFixture();
            map.OpenProject();
            // RING takes the same value in more than one trade area, so Next leaves the first page
            // false.
            Assert.False(MapSeries(map, "trade_areas", "RING").Next());
            // The fixture records each message box text. Exactly one message means the refusal was
            // reported once.
            Assert.Single(map.Messages);
        }

        [Fact]
        public void AMapSeriesMakesAPagePerBoundaryHeadedByTheFieldsChosen()
        {
            MapFixture map = new MapFixture();
            dalraRa.Repository.BAProject project = map.OpenProject();
            BAManagedWizardImpl sheet = MapSeries(map, "block_groups", "BG_ID");
            Assert.True(sheet.Next());
            MapFixture.Page<MapSeriesSettingsPage>(sheet);
            Assert.True(sheet.Next());
            MapSeriesSelectFieldsPage fields = MapFixture.Page<MapSeriesSelectFieldsPage>(sheet);
            MapFixture.Find<ComboBox>(fields, "cmbField0").SelectedItem = "BG_ID";
            MapFixture.Find<TextBox>(fields, "txtAlias0").Text = "Block group";
            MapFixture.Find<CheckBox>(fields, "chkHeader1").Checked = true;
            MapFixture.Find<ComboBox>(fields, "cmbField1").SelectedItem = "TOTPOP";
            // Header row 1 has a field but no alias yet, so Next stays disabled until txtAlias1 is
            // filled in.
            Assert.False(sheet.CanGoNext);
            MapFixture.Find<TextBox>(fields, "txtAlias1").Text = "Population";
            Assert.True(sheet.Next());
            MapFixture.Find<TextBox>(MapFixture.Page<AdvancedReportNamePage>(sheet), "txtReportName").Text = "Series";
            Assert.True(sheet.Finish());

            string report = Report(project, "Series");
            // The heading joins each alias and its field value, in the order of the header rows.
            Assert.Contains("Page 1: Block group 060370001001, Population 1520", report);
            // Six page lines, one per feature of block_groups. Splitting on '\n' still works with
            // CRLF, because StartsWith looks only at the start of each line.
            Assert.Equal(6, report.Split('\n').Count(l => l.StartsWith("Page ")));
        }
    }
}
