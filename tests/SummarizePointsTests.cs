/*
 * Runs the Summarize Points wizard through all of its pages and checks the report file written for
 * it. The point layer, boundary layer and ID field are set first, and SALES is added as the only
 * field to summarize. Report creation is then turned on, and the report name page is shown to
 * block Finish while the name is empty. Crystal Reports is kept out only while the wizard runs,
 * and the .rpt text is afterwards searched for the layer, the field and a per-boundary result
 * line.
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
    public class SummarizePointsTests
    {
        [Fact]
        public void TheToolCountsAndSumsThePointsOfEachBoundary()
        {
            MapFixture map = new MapFixture();
            dalraRa.Repository.BAProject project = map.OpenProject();
            using (MapFixture.WithoutCrystalReports())
            {
                BAManagedWizardImpl sheet = new BAManagedWizardImpl(new SummarizePointsComponent(), map.Application, new PropertySetClass());
                sheet.Show();
                SummarizePointsLayersPage layers = MapFixture.Page<SummarizePointsLayersPage>(sheet);
                MapFixture.Find<LayersCombo>(layers, "ctlPointLayer").SelectedName = "customers";
                MapFixture.Find<LayersCombo>(layers, "ctlBoundaryLayer").SelectedName = "block_groups";
                MapFixture.Find<dalraRa.Controls.GPControls.TVCombobox>(layers, "ctlIDField").SelectedFieldName = "BG_ID";
                Assert.True(sheet.Next());
                SummarizePointsFieldsPage fields = MapFixture.Page<SummarizePointsFieldsPage>(sheet);
                ListBox available = MapFixture.Find<ListBox>(fields, "lstAvailable");
                // OBJECTID must not be offered for summarizing; SALES is added by selecting it and
                // clicking Add.
                Assert.DoesNotContain("OBJECTID", available.Items.Cast<string>());
                available.SelectedItem = "SALES";
                MapFixture.Find<Button>(fields, "btnAdd").PerformClick();
                Assert.True(sheet.Next());
                MapFixture.Find<CheckBox>(MapFixture.Page<ReportAnalysisNamePage>(sheet), "cbCreateReports").Checked = true;
                Assert.True(sheet.Next());
                AdvancedReportNamePage reportName = MapFixture.Page<AdvancedReportNamePage>(sheet);
                // Clearing the name first shows that Finish depends on a non-empty report name
                // before the real one is typed.
                MapFixture.Find<TextBox>(reportName, "txtReportName").Text = "";
                Assert.False(sheet.CanFinish);
                MapFixture.Find<TextBox>(reportName, "txtReportName").Text = "Points";
                Assert.True(sheet.Finish());
            }

            // The report is found by file name in any subfolder of the reports folder, and the
            // first match is taken.
            string report = File.ReadAllText(Directory.GetFiles(project.ReportsFolder.Path, "SummarizePoints.rpt", SearchOption.AllDirectories)[0]);
            Assert.Contains("InputPointLayer = customers", report);
            Assert.Contains("SummarizePointsFields = SALES", report);
            // The block group ID is matched literally, while the point count and the SALES value
            // are matched only as digits.
            Assert.Matches(@"060370001002: \d+ points, SALES \d", report);
        }
    }
}
