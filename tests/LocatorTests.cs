/*
 * Drives the Locator wizard from start to finish on the fixture's map and a temporary project,
 * then checks what reached the script engine and what was written to disk. Each test builds a
 * BAManagedWizardImpl on a LocatorComponent and sets controls, found by name, on the current page.
 * It then moves on with Next, asserting the page type at each step, and Finish runs the script.
 * The latest run recorded for that script is read back by name and its parameters are checked by
 * index. Which pages follow the header page depends on whether Crystal Reports is enabled.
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
    public class LocatorTests
    {
        [Fact]
        public void TheScriptGetsTheOneStorePickedByItsIDWithItsBusinessesAndTheReportLandsInTheProject()
        {
            MapFixture map = new MapFixture();
            dalraRa.Repository.BAProject project = map.OpenProject();
            // Stores 11-15, whose IDs are not their OIDs (1-5).
            string shops = Path.Combine(project.ReportsFolder.Path, "..", "shops.csv");
            File.WriteAllLines(shops, new[] { "STORE_ID,NAME,X,Y", "11,A,0,0", "12,B,18,-2", "13,C,-3,0", "14,D,10,12", "15,E,1,1" });
            map.Map.AddLayer(new ESRI.ArcGIS.Carto.FeatureLayerClass { FeatureClass = new ESRI.ArcGIS.Geodatabase.FeatureClassCsv(shops) });
            // The Crystal Reports output page hands Execute no report formats; the report formats' pages do.
            using (MapFixture.WithoutCrystalReports())
            {
                BAManagedWizardImpl sheet = new BAManagedWizardImpl(new LocatorComponent(), map.Application, new PropertySetClass());
                sheet.Show();
                LocatorStoreLayerPage stores = MapFixture.Page<LocatorStoreLayerPage>(sheet);
                MapFixture.Find<LayersCombo>(stores, "ctlStoreLayer").SelectedName = "shops";
                MapFixture.Find<dalraRa.Controls.GPControls.TVCombobox>(stores, "ctlStoreIDField").SelectedFieldName = "STORE_ID";
                MapFixture.Find<RadioButton>(stores, "rbSingle").Checked = true;
                // The item chosen is the STORE_ID value 14, not the OID 4, so the check on run[11]
                // shows which of the two the page passes on.
                MapFixture.Find<ComboBox>(stores, "cmbSingle").SelectedItem = "14";
                Assert.True(sheet.Next());
                // Polygon businesses: each block group is located at its polygon's centre.
                LocatorBusinessLayerPage businesses = MapFixture.Page<LocatorBusinessLayerPage>(sheet);
                MapFixture.Find<LayersCombo>(businesses, "ctlBusinessLayer").SelectedName = "block_groups";
                MapFixture.Find<RadioButton>(businesses, "rbNearest").Checked = true;
                MapFixture.Find<NumericUpDown>(businesses, "numNumber").Value = 2;
                Assert.True(sheet.Next());
                MapFixture.Page<LocatorDistanceOptionsPage>(sheet);
                Assert.True(sheet.Next());
                MapFixture.Page<LocatorReportHeaderPage>(sheet);
                Assert.True(sheet.Next());
                ReportAnalysisNamePage name = MapFixture.Page<ReportAnalysisNamePage>(sheet);
                MapFixture.Find<CheckBox>(name, "cbCreateReports").Checked = true;
                Assert.True(sheet.Next());
                AdvancedReportNamePage reportName = MapFixture.Page<AdvancedReportNamePage>(sheet);
                // With an empty report name the wizard must refuse to finish; the real name is
                // entered only after that is checked.
                MapFixture.Find<TextBox>(reportName, "txtReportName").Text = "";
                Assert.False(sheet.CanFinish);
                MapFixture.Find<TextBox>(reportName, "txtReportName").Text = "Nearby";
                Assert.True(sheet.Finish());
            }

            // Runs can build up across tests, which run one at a time, so Last takes this test's
            // run. The parameters are positional, so each index below is tied to the script's
            // argument order.
            object[] run = dalraRa.GpFunctions.GPScriptEngine.Runs.Last(r => r.Script == "LocatorReportScript").Parameters;
            Assert.Equal("shops", ((ESRI.ArcGIS.Carto.IFeatureLayer)run[0]).Name);
            Assert.Equal("STORE_ID", run[1]);
            // Values go out as strings, the count included: the 2 from numNumber arrives as "2".
            Assert.Equal(new object[] { "SINGLE", "14", "LIMIT_TO_NEAREST_LOCATIONS", "2", "STRAIGHT_LINE_DISTANCE" }, new[] { run[9], run[11], run[12], run[15], run[16] });
            string file = Path.Combine(project.ReportsFolder.Path, "Nearby", "Report.rpt");
            // Only one store heading may appear, because only store 14 was picked.
            Assert.Equal(new[] { "Store 14:" }, File.ReadAllLines(file).Where(l => l.StartsWith("Store ")));
            // Store 14 at (10, 12): block group 3 is centred at (11, 12), block group 6 at (21, 12).
            Assert.Contains(string.Join(System.Environment.NewLine, "Store 14:", "  3\t1", "  6\t11"), File.ReadAllText(file));
            // What View does: the report opens through the metadata written beside it.
            ReportUtilities.OpenReportFile(file, map.Application);
            // The log line joins the file path, the script name and the analysis title, which
            // shows that the metadata beside the report was read.
            Assert.Contains("Report viewer: opened " + file + " (LocatorReportScript - Locator analysis)", dalraRa.StandInLog.Entries);
        }

        [Fact]
        public void WithCrystalReportsTheOutputPageMakesTheAnalysisLayer()
        {
            MapFixture map = new MapFixture();
            dalraRa.Repository.BAProject project = map.OpenProject();
            // Crystal Reports keeps its default here, so an OutputPage comes after the header page
            // instead of the report name pages.
            BAManagedWizardImpl sheet = new BAManagedWizardImpl(new LocatorComponent(), map.Application, new PropertySetClass());
            sheet.Show();
            MapFixture.Find<LayersCombo>(MapFixture.Page<LocatorStoreLayerPage>(sheet), "ctlStoreLayer").SelectedName = "stores";
            Assert.True(sheet.Next());
            MapFixture.Find<LayersCombo>(MapFixture.Page<LocatorBusinessLayerPage>(sheet), "ctlBusinessLayer").SelectedName = "customers";
            // && stops at the first Next that fails, so any page that refuses to advance fails the
            // assert.
            Assert.True(sheet.Next() && sheet.Next() && sheet.Next());
            MapFixture.Find<CheckBox>(MapFixture.Page<OutputPage>(sheet), "cbAnalysis").Checked = true;
            Assert.True(sheet.Finish());

            object[] run = dalraRa.GpFunctions.GPScriptEngine.Runs.Last(r => r.Script == "LocatorReportScript").Parameters;
            // After cbAnalysis is checked, index 20 must be "False" and index 23 "True". Both are
            // passed as strings.
            Assert.Equal(new object[] { "False", "True" }, new[] { run[20], run[23] });
            // Index 24 must hold the path of a file that the run created.
            Assert.True(File.Exists((string)run[24]));
        }
    }
}
