/*
 * Drives the Wind Rose wizard through three ways of tying customers to stores: an existing store
 * ID field, the trade area each customer lies in, and the closest store. The first test fills
 * every page and checks the parameters written to the .rpt report. It also checks that the report
 * name survives Back and Next and that export produces a PDF. The other two tests keep most page
 * defaults and check the store IDs written into a new field of the customers feature class. Report
 * reads the text from a folder named after the report under the project's reports folder.
 */
using System.IO;
using System.Linq;
using System.Windows.Forms;
using dalraRa.Common;
using dalraRa.CommonPages;
using dalraRa.Reports;
using ESRI.ArcGIS.esriSystem;
using Xunit;

namespace BATests
{
    public class WindRoseTests
    {
        private static string Report(dalraRa.Repository.BAProject project, string name)
        {
            return File.ReadAllText(Path.Combine(project.ReportsFolder.Path, name, name + ".rpt"));
        }

        [Fact]
        public void TheWizardHandsTheToolTheLayersFieldsSectorsAndNameChosen()
        {
            MapFixture map = new MapFixture();
            dalraRa.Repository.BAProject project = map.OpenProject();
            BAManagedWizardImpl sheet = new BAManagedWizardImpl(new WindRoseComponent(), map.Application, new PropertySetClass());
            sheet.Show();

            // The store layer page is only checked to be current; its defaults, stores with
            // STORE_ID, are what the report later shows.
            MapFixture.Page<StoreLayerPage>(sheet);
            Assert.True(sheet.Next());
            MapFixture.Find<dalraRa.Controls.Controls.LayersComboboxCtrl>(MapFixture.Page<CLAssignFieldPage>(sheet), "cmbCustLayer").SelectedName = "customers";
            Assert.True(sheet.Next());
            WindRoseParametersPage parameters = MapFixture.Page<WindRoseParametersPage>(sheet);
            // The sector count is typed as text, and the report must echo it as NumberOfSectors =
            // 8.
            MapFixture.Find<TextBox>(parameters, "tbSectorsNumber").Text = "8";
            dalraRa.Controls.GPControls.GPUseWeightFieldCtrl weight = MapFixture.Find<dalraRa.Controls.GPControls.GPUseWeightFieldCtrl>(parameters, "weightFieldCtrl");
            // The weight control must hold exactly one checkbox and one field picker, or Single
            // throws; once the box is ticked, SALES must be offered.
            weight.Controls.OfType<CheckBox>().Single().Checked = true;
            dalraRa.Controls.GPControls.TVCombobox weightField = weight.Controls.OfType<dalraRa.Controls.GPControls.TVCombobox>().Single();
            Assert.Contains("SALES", weightField.FieldNames);
            weightField.SelectedFieldName = "SALES";
            Assert.True(sheet.Next());
            AdvancedReportNamePage namePage = MapFixture.Page<AdvancedReportNamePage>(sheet);
            // An empty name must block Finish before the real name is typed.
            MapFixture.Find<TextBox>(namePage, "txtReportName").Text = "";
            Assert.False(sheet.CanFinish);
            MapFixture.Find<TextBox>(namePage, "txtReportName").Text = "Rose";
            // Going back and forward again must keep the name already typed on the page.
            Assert.True(sheet.Back() && sheet.Next());
            Assert.Equal("Rose", MapFixture.Find<TextBox>(namePage, "txtReportName").Text);
            // With export on, the wizard also writes Rose.pdf next to the report.
            MapFixture.Find<CheckBox>(namePage, "chExport").Checked = true;
            Assert.True(sheet.Finish());

            string report = Report(project, "Rose");
            Assert.Contains("InputFeatureLayer = stores", report);
            Assert.Contains("IDField = STORE_ID", report);
            Assert.Contains("SitesFilter = All_Sites", report);
            Assert.Contains("CustomerLayer = customers", report);
            Assert.Contains("InCustomerStoreIDField = STORE_ID", report);
            Assert.Contains("CustomerWeightField = SALES", report);
            Assert.Contains("NumberOfSectors = 8", report);
            Assert.Contains("OutputFolder = " + project.ReportsFolder.Path, report);
            Assert.True(File.Exists(Path.Combine(project.ReportsFolder.Path, "Rose", "Rose.pdf")));
        }

        [Fact]
        public void ByTradeAreasCustomersGetTheStoreOfTheAreaTheyLieIn()
        {
            MapFixture map = new MapFixture();
            dalraRa.Repository.BAProject project = map.OpenProject();
            BAManagedWizardImpl sheet = new BAManagedWizardImpl(new WindRoseComponent(), map.Application, new PropertySetClass());
            sheet.Show();
            Assert.True(sheet.Next());
            CLAssignFieldPage assign = MapFixture.Page<CLAssignFieldPage>(sheet);
            MapFixture.Find<dalraRa.Controls.Controls.LayersComboboxCtrl>(assign, "cmbCustLayer").SelectedName = "customers";
            // Choosing trade areas brings up TradeAreaAssignPage, where trade_areas must already
            // be the selected layer.
            MapFixture.Find<RadioButton>(assign, "tradeAreaOption").Checked = true;
            Assert.True(sheet.Next());
            TradeAreaAssignPage areas = MapFixture.Page<TradeAreaAssignPage>(sheet);
            Assert.Equal("trade_areas", MapFixture.Find<dalraRa.Controls.Controls.LayersComboboxCtrl>(areas, "cmbTALayer").SelectedName);
            MapFixture.Find<RadioButton>(areas, "optNewField").Checked = true;
            // The new field is added to the customers layer and becomes the store ID field the
            // report names.
            MapFixture.Find<TextBox>(areas, "tbNewField").Text = "TA_STORE";
            Assert.True(sheet.Next());
            // The parameter and name pages keep their defaults, so the report gets the default
            // name Wind Rose report.
            MapFixture.Page<WindRoseParametersPage>(sheet);
            Assert.True(sheet.Next());
            Assert.True(sheet.Finish());

            Assert.Contains("InCustomerStoreIDField = TA_STORE", Report(project, "Wind Rose report"));
            ESRI.ArcGIS.Geodatabase.IFeatureClass customers = map.Layer("customers").FeatureClass;
            int assigned = customers.FindField("TA_STORE");
            // Twelve customers in feature order; the last two fall in no trade area, so they hold
            // DBNull, which is mapped to null for the comparison.
            Assert.Equal(new object[] { "1", "1", "1", "1", "2", "2", "2", "3", "3", "3", null, null },
                customers.Features.Select(c => c.get_Value(assigned) is System.DBNull ? null : c.get_Value(assigned)).ToArray());
        }

        [Fact]
        public void ByClosestStoreTheNewFieldGetsTheNearestStoresId()
        {
            MapFixture map = new MapFixture();
            map.OpenProject();
            BAManagedWizardImpl sheet = new BAManagedWizardImpl(new WindRoseComponent(), map.Application, new PropertySetClass());
            sheet.Show();
            Assert.True(sheet.Next());
            CLAssignFieldPage assign = MapFixture.Page<CLAssignFieldPage>(sheet);
            MapFixture.Find<dalraRa.Controls.Controls.LayersComboboxCtrl>(assign, "cmbCustLayer").SelectedName = "customers";
            MapFixture.Find<RadioButton>(assign, "closestLocationOption").Checked = true;
            Assert.True(sheet.Next());
            // Closest-store assignment leads to NewFieldPage instead of the trade area page.
            NewFieldPage newField = MapFixture.Page<NewFieldPage>(sheet);
            MapFixture.Find<RadioButton>(newField, "newFieldRadio").Checked = true;
            MapFixture.Find<TextBox>(newField, "newFieldBox").Text = "NEAREST";
            Assert.True(sheet.Next());
            // Two more Next calls pass the parameters page and the name page with their defaults.
            Assert.True(sheet.Next());
            Assert.True(sheet.Finish());

            ESRI.ArcGIS.Geodatabase.IFeatureClass customers = map.Layer("customers").FeatureClass;
            int nearest = customers.FindField("NEAREST");
            // Unlike the trade area case, all twelve customers get an ID; the last two, left empty
            // by trade area, go to stores 1 and 3.
            Assert.Equal(new[] { "1", "1", "1", "1", "2", "2", "2", "3", "3", "3", "1", "3" },
                customers.Features.Select(c => c.get_Value(nearest)).ToArray());
        }
    }
}
