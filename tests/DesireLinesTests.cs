/*
 * Runs the Desire Lines wizard end to end for each of three ways of assigning customers and checks
 * the parameters handed to the script engine's last run. The pages differ by way. The trade area
 * way passes through TradeAreaAssignPage and the closest location way through NewFieldPage, each
 * given a new field named linkField. The existing field way goes straight to the distance page.
 * Finishing also writes the analysis item, whose item.xml must keep the distance field page's
 * setting.
 */
using System.Linq;
using System.Windows.Forms;
using dalraRa.Analysis;
using dalraRa.Common;
using dalraRa.CommonPages;
using dalraRa.GpFunctions;
using ESRI.ArcGIS.esriSystem;
using Xunit;

namespace BATests
{
    public class DesireLinesTests
    {
        [Theory]
        [InlineData("existingFieldOption", "BY_EXISTING_FIELD", "STORE_ID")]
        [InlineData("tradeAreaOption", "BY_TRADE_AREA", "TA_STORE")]
        [InlineData("closestLocationOption", "BY_CLOSEST_LOCATION", "NEAREST")]
        public void EachWayOfAssigningCustomersReachesTheScript(string way, string assignType, string linkField)
        {
            MapFixture map = new MapFixture();
            dalraRa.Repository.BAProject project = map.OpenProject();
            BAManagedWizardImpl sheet = new BAManagedWizardImpl(new DesireLinesComponent(), map.Application, new PropertySetClass());
            sheet.Show();
            // The store layer page gets no input; its defaults are enough to go on.
            MapFixture.Page<StoreLayerPage>(sheet);
            Assert.True(sheet.Next());
            CLAssignFieldPage assign = MapFixture.Page<CLAssignFieldPage>(sheet);
            MapFixture.Find<dalraRa.Controls.Controls.LayersComboboxCtrl>(assign, "cmbCustLayer").SelectedName = "customers";
            MapFixture.Find<RadioButton>(assign, way).Checked = true;
            Assert.True(sheet.Next());
            if (way == "tradeAreaOption")
            {
                TradeAreaAssignPage areas = MapFixture.Page<TradeAreaAssignPage>(sheet);
                MapFixture.Find<RadioButton>(areas, "optNewField").Checked = true;
                MapFixture.Find<TextBox>(areas, "tbNewField").Text = linkField;
                Assert.True(sheet.Next());
            }
            else if (way == "closestLocationOption")
            {
                NewFieldPage newField = MapFixture.Page<NewFieldPage>(sheet);
                MapFixture.Find<RadioButton>(newField, "newFieldRadio").Checked = true;
                MapFixture.Find<TextBox>(newField, "newFieldBox").Text = linkField;
                Assert.True(sheet.Next());
            }
            DesireLinesDistanceFieldPage distance = MapFixture.Page<DesireLinesDistanceFieldPage>(sheet);
            MapFixture.Find<CheckBox>(distance, "chbAddDistance").Checked = true;
            MapFixture.Find<RadioButton>(distance, "rbtNewField").Checked = true;
            MapFixture.Find<TextBox>(distance, "tbxNewDistanceField").Text = "SALES";
            // SALES is refused as a new distance field name; DIST is then accepted.
            Assert.False(sheet.CanGoNext);
            MapFixture.Find<TextBox>(distance, "tbxNewDistanceField").Text = "DIST";
            Assert.True(sheet.Next());
            MapFixture.Page<AnalysisNamePage>(sheet);
            Assert.True(sheet.Finish());

            GPScriptEngine.ScriptRun run = GPScriptEngine.Runs.Last();
            Assert.Equal("DesireLinesScript", run.Script);
            // Index 5 carries the link field: the typed name for the two new-field ways, and
            // STORE_ID, the existing field, for the first way.
            Assert.Equal("stores", run.Parameters[0]);
            Assert.Equal("STORE_ID", run.Parameters[1]);
            Assert.Equal(linkField, run.Parameters[5]);
            Assert.Equal("true", run.Parameters[10]);
            Assert.Equal("esriStraightLine", run.Parameters[11]);
            Assert.Equal("esriMiles", run.Parameters[12]);
            Assert.Equal("CREATE_NEW", run.Parameters[13]);
            Assert.Equal("DIST", run.Parameters[14]);
            Assert.Equal(assignType, run.Parameters[18]);
            // Index 19 names the trade area layer only for the trade area way and holds "#"
            // otherwise.
            Assert.Equal(way == "tradeAreaOption" ? "trade_areas" : "#", run.Parameters[19]);
            // The project must hold exactly one analysis folder after Finish.
            string item = Assert.Single(System.IO.Directory.GetDirectories(project.AnalysesFolder.Path));
            Assert.Contains("DesireLinesAnalysis.DesireLinesDistanceFieldPage.DistanceField", System.IO.File.ReadAllText(System.IO.Path.Combine(item, "item.xml")));
        }
    }
}
