/*
 * Runs the Find Similar wizard through its master and way pages and then one of two paths,
 * principal components or the ordinary way. It then checks the parameters of the script engine's
 * last run. Start fills the shared first pages and returns the wizard on the next page. Finish
 * names the analysis, checks that its item.xml was written, and returns the run's parameters by
 * index. Across paths, principal components fills p[8] and leaves p[7] empty, the ordinary way
 * does the reverse, and p[6] tells the two apart.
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
    public class FindSimilarTests
    {
        /// <summary>Walks the master page (stores, a 2 mile radius, the first store; or customers' sites with a store as
        /// master site) and the way page.</summary>
        private static BAManagedWizardImpl Start(MapFixture map, bool principalComponents, bool storeAsMaster = false)
        {
            // The project is opened before the wizard is built; the tests later look it up by the
            // name "Test Project".
            map.OpenProject();
            BAManagedWizardImpl sheet = new BAManagedWizardImpl(new FindSimilarComponent(), map.Application, new PropertySetClass());
            sheet.Show();
            FindSimilarMasterPage master = MapFixture.Page<FindSimilarMasterPage>(sheet);
            // Customers become the point layer and stores the separate master site layer, the
            // set-up that leads to the match fields page.
            if (storeAsMaster)
            {
                MapFixture.Find<dalraRa.Controls.Controls.LayersComboboxCtrl>(master, "cbPointLayers").SelectedName = "customers";
                MapFixture.Find<CheckBox>(master, "useDifferentMSLayerChk").Checked = true;
                MapFixture.Find<dalraRa.Controls.Controls.LayersComboboxCtrl>(master, "cbDifferentMSLayers").SelectedName = "stores";
            }
            TextBox radius = MapFixture.Find<TextBox>(master, "tbRadius");
            // A zero radius keeps Next disabled; 2 is accepted and reaches the script as 2.0.
            radius.Text = "0";
            Assert.False(sheet.CanGoNext);
            radius.Text = "2";
            Assert.True(sheet.Next());
            FindSimilarWayPage way = MapFixture.Page<FindSimilarWayPage>(sheet);
            MapFixture.Find<RadioButton>(way, principalComponents ? "rbPCA" : "rbOrd").Checked = true;
            TextBox sites = MapFixture.Find<TextBox>(way, "numOfSitesTextBox");
            // Two sites are enough for the ordinary way but not for principal components, and
            // three passes both.
            sites.Text = "2";
            Assert.Equal(!principalComponents, sheet.CanGoNext);
            sites.Text = "3";
            Assert.True(sheet.Next());
            return sheet;
        }

        private static object[] Finish(BAManagedWizardImpl sheet, dalraRa.Repository.BAProject project)
        {
            AnalysisNamePage name = MapFixture.Page<AnalysisNamePage>(sheet);
            MapFixture.Find<TextBox>(name, "txtName").Text = "Similar";
            Assert.True(sheet.Finish());
            Assert.True(File.Exists(Path.Combine(project.AnalysesFolder.Path, "Similar", "item.xml")));
            GPScriptEngine.ScriptRun run = GPScriptEngine.Runs.Last();
            Assert.Equal("FindSimilarScript", run.Script);
            return run.Parameters;
        }

        [Fact]
        public void ByPrincipalComponentsTheScriptGetsTheSitesMasterRadiusAndFieldsTable()
        {
            MapFixture map = new MapFixture();
            BAManagedWizardImpl sheet = Start(map, true);
            SelectSummarizationsPage fields = MapFixture.Page<SelectSummarizationsPage>(sheet);
            // Next stays disabled until at least one field is added.
            Assert.False(sheet.CanGoNext);
            MapFixture.Find<Button>(fields, "btnAddAll").PerformClick();
            Assert.True(sheet.Next());
            object[] p = Finish(sheet, dalraRa.Repository.BARepository.Default.GetProject("Test Project"));

            // Layers reach the script as their feature class's file path.
            string stores = ((ESRI.ArcGIS.Geodatabase.FeatureClassCsv)map.Layer("stores").FeatureClass).Path;
            Assert.Equal(stores, p[0]);
            Assert.Equal("1", p[1]);
            Assert.Equal(2.0, p[3]);
            Assert.Equal("Miles", p[4]);
            Assert.Equal("False", p[6]);
            Assert.Equal("", p[7]);
            // p[8] is a semicolon-separated list of path|field|kind entries: SALES comes under the
            // stores path with FOREGROUND, and TOTPOP under * with SUM.
            Assert.Contains(stores + "|SALES|FOREGROUND", ((string)p[8]).Split(';'));
            Assert.Contains("*|TOTPOP|SUM", ((string)p[8]).Split(';'));
            // p[3] and p[10] are numbers, the 2.0 radius and the 3 sites, while the other checked
            // slots are strings.
            Assert.Equal(3, p[10]);
        }

        [Fact]
        public void FieldsTheMasterSitesLackAreMatchedToTheirsAndTheMapHandedOn()
        {
            MapFixture map = new MapFixture();
            BAManagedWizardImpl sheet = Start(map, true, storeAsMaster: true);
            MapFixture.Find<Button>(MapFixture.Page<SelectSummarizationsPage>(sheet), "btnAddAll").PerformClick();
            Assert.True(sheet.Next());
            MatchFieldsPage match = MapFixture.Page<MatchFieldsPage>(sheet);
            C1.Win.C1FlexGrid.C1FlexGrid left = MapFixture.Find<C1.Win.C1FlexGrid.C1FlexGrid>(match, "leftFG");
            C1.Win.C1FlexGrid.C1FlexGrid right = MapFixture.Find<C1.Win.C1FlexGrid.C1FlexGrid>(match, "rightFG");
            // The single left row whose UserData is an int is the unmatched field; Single throws
            // if there is none or several.
            int unmatched = Enumerable.Range(0, left.Rows.Count).Single(i => left.Rows[i].UserData is int);
            Assert.Equal("CUST_ID", left.Rows[unmatched][0]);
            left.Select(unmatched, 0);
            // Selecting a left row and a right row and clicking link pairs CUST_ID with STORE_ID.
            right.Select(Enumerable.Range(0, right.Rows.Count).Single(i => "STORE_ID".Equals(right.Rows[i][0])), 0);
            MapFixture.Find<Button>(match, "linkButton").PerformClick();
            Assert.True(sheet.Next());
            object[] p = Finish(sheet, dalraRa.Repository.BARepository.Default.GetProject("Test Project"));

            Assert.Equal("True", p[11]);
            Assert.Equal(((ESRI.ArcGIS.Geodatabase.FeatureClassCsv)map.Layer("stores").FeatureClass).Path, p[12]);
            // p[13] is the path to a file whose text is the pairing written as left=right.
            Assert.Equal("CUST_ID=STORE_ID", File.ReadAllText((string)p[13]).Trim());
        }

        [Fact]
        public void TheOrdinaryWayHandsTheFieldsWithTheirTolerance()
        {
            MapFixture map = new MapFixture();
            BAManagedWizardImpl sheet = Start(map, false);
            FindSimilarOrdinaryPage ordinary = MapFixture.Page<FindSimilarOrdinaryPage>(sheet);
            CheckedListBox list = MapFixture.Find<CheckedListBox>(ordinary, "fieldsList");
            Assert.False(sheet.CanGoNext);
            // The items are FSFields, so each index to check is found by field name.
            list.SetItemChecked(list.Items.Cast<FSFields>().ToList().FindIndex(f => f.Name == "SALES"), true);
            list.SetItemChecked(list.Items.Cast<FSFields>().ToList().FindIndex(f => f.Name == "MEDHHINC"), true);
            MapFixture.Find<NumericUpDown>(ordinary, "tolerance").Value = 15;
            // Lets queued window messages run, so the page takes in the checks and the tolerance
            // before Next.
            Application.DoEvents();
            Assert.True(sheet.Next());
            object[] p = Finish(sheet, dalraRa.Repository.BARepository.Default.GetProject("Test Project"));

            string stores = ((ESRI.ArcGIS.Geodatabase.FeatureClassCsv)map.Layer("stores").FeatureClass).Path;
            Assert.Equal("True", p[6]);
            // Each entry has the tolerance, 15, between the field and the kind, and p[8] stays
            // empty on this path.
            Assert.Equal(stores + "|SALES|15|FOREGROUND;*|MEDHHINC|15|SUM", p[7]);
            Assert.Equal("", p[8]);
        }
    }
}
