/*
 * Runs the PCA comparison report wizard over two smart variables items created in a temporary
 * project. It chooses the second item on the options page, names and titles the report, and
 * finishes. It then reads the PDF file to check which two .vcd paths and which title reached the
 * report.
 */
using System;
using System.IO;
using System.Windows.Forms;
using dalraRa.Analysis;
using dalraRa.Common;
using dalraRa.Reports;
using ESRI.ArcGIS.esriSystem;
using Xunit;

namespace BATests
{
    public class PCAComparisonTests
    {
        [Fact]
        public void TheReportComparesTheTwoSmartVariablesChosen()
        {
            MapFixture map = new MapFixture();
            dalraRa.Repository.BAProject project = map.OpenProject();
            // Both items must exist before the wizard opens, so its combos can list them.
            project.SmartVariablesFolder.CreateItem("Income", "Income");
            project.SmartVariablesFolder.CreateItem("Housing", "Housing");
            BAManagedWizardImpl sheet = new BAManagedWizardImpl((BaseComponent)Activator.CreateInstance(typeof(PCAComparisonReportsComponent), true),
                map.Application, new PropertySetClass());
            sheet.Show();
            PCAComparisonReportOptionsPage options = MapFixture.Page<PCAComparisonReportOptionsPage>(sheet);
            ComboBox second = MapFixture.Find<ComboBox>(options, "m_comboBoxSecondSV");
            second.SelectedIndex = 0;
            // The report lists Housing first and Income second, so index 1 of this combo is
            // Income; index 0 leaves CanGoNext false.
            Assert.False(sheet.CanGoNext);
            second.SelectedIndex = 1;
            Assert.True(sheet.Next());
            AdvancedReportNamePage name = MapFixture.Page<AdvancedReportNamePage>(sheet);
            MapFixture.Find<TextBox>(name, "txtReportName").Text = "Income vs housing";
            MapFixture.Find<TextBox>(name, "txtReportTitle").Text = "Income vs housing";
            Assert.True(sheet.Finish());

            // The report is written as a PDF named after the report, inside a folder of the same
            // name.
            string report = File.ReadAllText(Path.Combine(project.ReportsFolder.Path, "Income vs housing", "Income vs housing.pdf"));
            Assert.Contains("PCA_ComparisonReport_FirstVcdPath = " + Path.Combine(project.SmartVariablesFolder.Path, "Housing", "Clusters.vcd"), report);
            Assert.Contains("PCA_ComparisonReport_SecondVcdPath = " + Path.Combine(project.SmartVariablesFolder.Path, "Income", "Clusters.vcd"), report);
            Assert.Contains("PCA_ComparisonReportTitle = Income vs housing", report);
        }
    }
}
