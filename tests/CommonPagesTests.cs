/*
 * Tests the shared wizard pages one at a time, each shown through MapFixture over property sets
 * that the test supplies. Each test checks when the page enables Next and what the page writes
 * into the results once Next succeeds. A MapFixture built without arguments is relied on to hold
 * the stores and customers layers; one built with layer names is used where a test needs a
 * particular set of layers. Several tests type bad input, assert that Next stays disabled, then
 * type good input and read the stored values back, including settings kept as XML strings.
 */
using System.Windows.Forms;
using BAInterfaces;
using dalraRa.Common;
using dalraRa.CommonPages;
using ESRI.ArcGIS.Carto;
using ESRI.ArcGIS.esriSystem;
using ESRI.ArcGIS.Geometry;
using Xunit;

namespace BATests
{
    /// <summary>
    /// With the default map the page is ready at once, with stores as the layer, STORE_ID and NAME
    /// as the id and name fields, and all sites as the way.
    /// </summary>
    public class StoreLayerPageTests
    {
        [Fact]
        public void ExposesTheStoreLayerItsIdAndNameFieldsAndTheWayChosen()
        {
            MapFixture map = new MapFixture();
            PropertySetClass results = new PropertySetClass();
            StoreLayerPage page = map.Show(new StoreLayerPage(), results: results);

            Assert.True(map.NextEnabled);
            Assert.True(map.Next(page));
            Assert.Same(map.Layer("stores"), results.GetProperty("StoresLayer"));
            Assert.Equal("STORE_ID", results.GetProperty("StoresIDField"));
            Assert.Equal("NAME", results.GetProperty("StoresNameField"));
            Assert.Equal("All_Sites", results.GetProperty("StoresWay"));
        }
    }
}

namespace BATests
{
    public class StoreLayerPageRefusalTests
    {
        [Fact]
        public void RefusesWhenNoStoreLiesInTheAnalysisExtent()
        {
            // This map is given only the stores layer, and the analysis extent is moved away for
            // the scope of the using block.
            MapFixture map = new MapFixture("stores");
            using (MapFixture.FarAnalysisExtent())
            {
                map.Show(new StoreLayerPage());
                Assert.False(map.NextEnabled);
                // The refusal is reported through the fixture's messages as well as by a disabled
                // Next.
                Assert.Contains(map.Messages, m => m.Contains("no stores"));
            }
        }

        [Fact]
        public void ASingleStoreIsChosenByIdOrByName()
        {
            MapFixture map = new MapFixture();
            PropertySetClass results = new PropertySetClass();
            StoreLayerPage page = map.Show(new StoreLayerPage(), results: results);
            // In the single store way, picking "Northside" by name is stored as that store's id.
            MapFixture.Find<RadioButton>(page, "optSingleStore").Checked = true;
            dalraRa.Controls.Controls.FilterValuesCombobox byName = MapFixture.Find<dalraRa.Controls.Controls.FilterValuesCombobox>(page, "cmbStoreName");
            byName.SelectedValue = "Northside";

            Assert.True(map.Next(page));
            Assert.Equal("Single_Site", results.GetProperty("StoresWay"));
            // The id is stored as the string "2", not as a number.
            Assert.Equal("2", results.GetProperty("StoresIDValue"));
        }
    }

    public class CLAssignFieldPageTests
    {
        private static dalraRa.Controls.Controls.LayersComboboxCtrl CustomerLayers(Control page)
        {
            return MapFixture.Find<dalraRa.Controls.Controls.LayersComboboxCtrl>(page, "cmbCustLayer");
        }

        [Fact]
        public void ExposesTheCustomerPointLayerAndItsTextStoreIdField()
        {
            MapFixture map = new MapFixture();
            PropertySetClass results = new PropertySetClass();
            CLAssignFieldPage page = map.Show(new CLAssignFieldPage(), results: results);
            dalraRa.Controls.GPControls.TVCombobox fields = MapFixture.Find<dalraRa.Controls.GPControls.TVCombobox>(page, "cmbAssignField");

            // Both stores and customers are offered, stores first, before the customer layer is
            // chosen below.
            Assert.Equal(2, CustomerLayers(page).ListCount);
            Assert.Equal(new[] { "stores", "customers" }, new[] { CustomerLayers(page).GetLayer(0).Name, CustomerLayers(page).GetLayer(1).Name });
            CustomerLayers(page).SelectedName = "customers";
            // Once customers is chosen, STORE_ID is the only field offered for the assignment.
            Assert.Equal(new[] { "STORE_ID" }, fields.FieldNames);
            Assert.True(map.Next(page));
            Assert.Same(map.Layer("customers"), results.GetProperty("CustomersLayer"));
            // AssignField is kept as an XML string, so it is deserialized before its parts can be
            // checked.
            FieldNameWithCreationFlagParameter assign = (FieldNameWithCreationFlagParameter)XMLUtilities.DeserializeFromXml(
                (string)results.GetProperty("AssignField"), typeof(FieldNameWithCreationFlagParameter));
            Assert.Equal("STORE_ID", assign.FieldName);
            // An existing field was chosen, so no field is to be created, unlike the new-field
            // case on TradeAreaAssignPage, where CreateField is true.
            Assert.False(assign.CreateField);
            Assert.Equal(AssignTypes.ExistingField, results.GetProperty("AssignPageSelected"));
            // The cutoff stays off unless chkCutoff is checked.
            Assert.False(((CutoffDistance)results.GetProperty("CutoffDistance")).Cutoff);
            // The page reports a message that names the chosen field.
            Assert.Contains(map.Messages, m => m.Contains("STORE_ID"));
        }

        [Fact]
        public void ACutoffDistanceMustBeANonNegativeNumber()
        {
            MapFixture map = new MapFixture();
            PropertySetClass results = new PropertySetClass();
            CLAssignFieldPage page = map.Show(new CLAssignFieldPage(), results: results);
            MapFixture.Find<CheckBox>(page, "chkCutoff").Checked = true;
            TextBox distance = MapFixture.Find<TextBox>(page, "tbCutoffDistance");

            // Three inputs in turn: text that is no number and a negative number both keep Next
            // disabled, while 2.5 enables it.
            distance.Text = "far";
            Assert.False(map.NextEnabled);
            distance.Text = "-1";
            Assert.False(map.NextEnabled);
            distance.Text = "2.5";
            Assert.True(map.NextEnabled);
            Assert.True(map.Next(page));
            CutoffDistance cutoff = (CutoffDistance)results.GetProperty("CutoffDistance");
            Assert.Equal(2.5, cutoff.Distance);
            // The unit is miles even though the test never sets one.
            Assert.Equal(esriUnits.esriMiles, cutoff.MeasureUnit);
        }

        [Fact]
        public void ClosestStoreAndTradeAreaWaysNeedAPointLayer()
        {
            MapFixture map = new MapFixture("customers", "block_groups");
            PropertySetClass results = new PropertySetClass();
            // The option name is put into the results before the page is shown, so the page has it
            // when it loads.
            results.SetProperty("CurrentOptionName", "Desire Lines");
            CLAssignFieldPage page = map.Show(new CLAssignFieldPage(), results: results);
            // With block_groups chosen the closest location way is disabled; with customers the
            // trade area way is enabled. This matches the test name's rule that these ways need a
            // point layer.
            CustomerLayers(page).SelectedName = "block_groups";
            Assert.False(MapFixture.Find<RadioButton>(page, "closestLocationOption").Enabled);
            CustomerLayers(page).SelectedName = "customers";
            Assert.True(MapFixture.Find<RadioButton>(page, "tradeAreaOption").Enabled);
        }
    }

    public class NewFieldPagesTests
    {
        [Fact]
        public void TradeAreaAssignPageRefusesAnEmptyExistingOrInvalidNewFieldName()
        {
            MapFixture map = new MapFixture();
            PropertySetClass wizardParams = new PropertySetClass(), results = new PropertySetClass();
            // The customer layer is put into the results before the page is shown.
            results.SetProperty("CustomersLayer", map.Layer("customers"));
            TradeAreaAssignPage page = map.Show(new TradeAreaAssignPage(), wizardParams, results);
            MapFixture.Find<RadioButton>(page, "optNewField").Checked = true;
            TextBox name = MapFixture.Find<TextBox>(page, "tbNewField");

            // The test name gives the three refusals: empty, already existing, and invalid. Each
            // input is passed as the assertion message, so a failure names it.
            foreach (string refused in new[] { "", "SALES", "1ST_STORE" })
            {
                name.Text = refused;
                Assert.False(map.NextEnabled, refused);
            }
            name.Text = "ASSIGNED_STORE";
            Assert.True(map.NextEnabled);
            Assert.True(map.Next(page));
            FieldNameWithCreationFlagParameter assign = (FieldNameWithCreationFlagParameter)XMLUtilities.DeserializeFromXml(
                (string)results.GetProperty("AssignField"), typeof(FieldNameWithCreationFlagParameter));
            Assert.Equal("ASSIGNED_STORE", assign.FieldName);
            Assert.True(assign.CreateField);
            // Next also stores STORE_ID as the trade area layer's id field.
            Assert.Equal("STORE_ID", results.GetProperty("TradeAreaLayerIDField"));

            // A second page shown over the same two sets starts with Next disabled, so the earlier
            // pass does not make it ready.
            map.Show(new TradeAreaAssignPage(), wizardParams, results);
            Assert.False(map.NextEnabled);
        }
    }

    /// <summary>The common base pages that no component of the three parts adds, each shown as the wizard shows it.</summary>
    public class CommonBasePagesTests
    {
        /// <summary>
        /// A fresh fixture and fresh property sets for each test, since xUnit creates a new
        /// instance for each.
        /// </summary>
        private readonly MapFixture m_map = new MapFixture();
        private readonly PropertySetClass m_wizardParams = new PropertySetClass(), m_results = new PropertySetClass();

        [Fact]
        public void TheHullTypeChosenGivesTheAnalysisAndRingTypesAndItsHullIsShownAgain()
        {
            HullTypePage page = m_map.Show(new HullTypePage(), m_wizardParams, m_results);
            MapFixture.Find<RadioButton>(page, "optDetailed").Checked = true;
            MapFixture.Find<CheckBox>(page, "chkDonut").Checked = true;
            Assert.True(m_map.Next(page));
            Assert.Equal((int)MetadataValues.HullType.Detailed, m_results.GetProperty("AnalysisType"));
            // Checking the donut box is stored as ring type index 1.
            Assert.Equal(1, m_results.GetProperty("RingTypeIndex"));

            // Only the wizard parameters are shared with the first page and the results are new.
            // The page still shows the detailed hull and the donut, so the choice it restores does
            // not come from the results.
            HullTypePage again = m_map.Show(new HullTypePage(), m_wizardParams, new PropertySetClass());
            Assert.True(MapFixture.Find<RadioButton>(again, "optDetailed").Checked);
            Assert.True(MapFixture.Find<CheckBox>(again, "chkDonut").Checked);
        }

        [Fact]
        public void CustomerRingsMustGrowAndStayWithinAHundredPercent()
        {
            CustomersPercentagePage page = m_map.Show(new CustomersPercentagePage(), m_wizardParams, m_results);
            var rings = MapFixture.Find<dalraRa.Controls.Controls.RingRadiusesCtrl>(page, "ringPercentageControl");
            // {40, 120} passes 100 percent and {70, 30} shrinks, so both keep Next disabled. Only
            // the growing {30, 70} enables Next, and it is stored unchanged.
            rings.Radii = new System.Collections.ArrayList { 40.0, 120.0 };
            Assert.False(m_map.NextEnabled);
            rings.Radii = new System.Collections.ArrayList { 70.0, 30.0 };
            Assert.False(m_map.NextEnabled);
            rings.Radii = new System.Collections.ArrayList { 30.0, 70.0 };
            Assert.True(m_map.NextEnabled);
            Assert.True(m_map.Next(page));
            Assert.Equal(new System.Collections.ArrayList { 30.0, 70.0 }, ((RingsDefinition)m_results.GetProperty("RingsDefinition")).Rings.Rings);
        }

        /// <summary>
        /// A small subclass that gives the base creation way page two choices to pick from.
        /// </summary>
        private class CreationWayPage : dalraRa.CommonPages.BasePages.BaseCreationWayPage
        {
            public CreationWayPage()
            {
                CreateRadioButton("optRings", "Rings", "Simple rings (miles)", "Rings around the stores", null);
                CreateRadioButton("optDriveTime", "DriveTime", "Drive time", "Areas reached in a drive time", null);
            }
        }

        [Fact]
        public void TheWayChosenNamesTheItemAndItsReportAndAChangeClearsTheNamesGiven()
        {
            // A name set before the page is shown, so the test can see it cleared once a way is
            // chosen.
            m_results.SetProperty("ItemName", "Old rings");
            CreationWayPage page = m_map.Show(new CreationWayPage(), m_wizardParams, m_results);
            MapFixture.Find<RadioButton>(page, "optRings").Checked = true;
            Assert.True(m_map.Next(page));
            // The default name is the chosen button's label without its "(miles)" part, and the
            // report name adds " Report" to it.
            Assert.Equal("Simple rings", m_results.GetProperty("DefaultName"));
            Assert.Equal("Simple rings Report", m_results.GetProperty("DefaultReportName"));
            Assert.Equal("", m_results.GetProperty("ItemName"));
        }
    }
}
