/*
 * Tests the template-based report paths: Fusion reports set through their parameters page, the
 * services behind the report editor's desktop connection, and Territory reports run straight
 * through TAReportsComponent. Each instance builds its own MapFixture, opens a project and copies
 * the Store Overview files from the test output's data folder into the report templates folder.
 * Every test therefore starts with that template installed. The helpers walk a shown page's
 * control tree and find the layer combo by its items rather than by a control name, and the
 * results are checked in the files the components write.
 */
using System.IO;
using System.Linq;
using System.Windows.Forms;
using dalraRa.Common;
using dalraRa.Reports;
using dalraRa.Reports.ReportTemplates;
using dalraRa.ReportTemplates;
using ESRI.ArcGIS.esriSystem;
using ESRI.ArcGIS.Geoprocessing;
using Xunit;

namespace BATests
{
    /// <summary>Template reports: Fusion reports with the template example/data ships ("Store Overview"), the
    /// report editor's desktop services, and the Territory reports. The Fusion component's first page holds a WPF
    /// control, which Mono cannot create: the test hands the parameters page the template id that page shares, then
    /// runs the component's Execute on what the parameters and report name pages gave.</summary>
    public class TemplateReportsTests
    {
        /// <summary>
        /// Names the template the constructor copies in; it is handed to the page unchanged through
        /// SelectedTemplateId.
        /// </summary>
        private const string TemplateId = "Store Overview|Custom|";
        /// <summary>
        /// xUnit makes a new instance for each test, so the map, project and copied template are
        /// fresh every time.
        /// </summary>
        private readonly MapFixture m_map = new MapFixture();
        private readonly dalraRa.Repository.BAProject m_project;

        public TemplateReportsTests()
        {
            m_project = m_map.OpenProject();
            string source = Path.Combine(System.AppDomain.CurrentDomain.BaseDirectory, "data", "Report Templates", "Store Overview");
            string target = Directory.CreateDirectory(Path.Combine(Utilities.GetReportTemplatesFolderPath(), "Store Overview")).FullName;
            // File.Copy without overwrite throws when a target file already exists, so this needs
            // a templates folder that does not yet hold these files.
            foreach (string file in Directory.GetFiles(source))
                File.Copy(file, Path.Combine(target, Path.GetFileName(file)));
        }

        private FusionReportParametersPage ShowParameters(FusionReportsComponent component, PropertySetClass results, PropertySetClass wizardParams = null)
        {
            // A caller passes its own property set to keep saved page state between showings;
            // either way the template id is set on it before the page is shown.
            wizardParams = wizardParams ?? new PropertySetClass();
            wizardParams.SetProperty("SelectedTemplateId", TemplateId);
            return m_map.Show(new FusionReportParametersPage { Owner = component }, wizardParams, results);
        }

        private static ComboBox LayerCombo(Control page)
        {
            // The layer combo is the first combo box at any depth whose items include stores;
            // First throws if there is none.
            return Descendants(page).OfType<ComboBox>().First(c => c.Items.Cast<object>().Any(i => i.ToString() == "stores"));
        }

        private static System.Collections.Generic.IEnumerable<Control> Descendants(Control c)
        {
            // Depth-first: each child comes before its own descendants, so results follow
            // control-tree order.
            return c.Controls.Cast<Control>().SelectMany(x => new[] { x }.Concat(Descendants(x)));
        }

        private static void Choose(ComboBox combo, string layer)
        {
            // The item is picked by its text because the combo holds objects; First throws if the
            // layer is not listed.
            combo.SelectedItem = combo.Items.Cast<object>().First(i => i.ToString() == layer);
        }

        [Fact]
        public void TheTemplateChosenIsRunWithTheParametersSetOnItsPage()
        {
            var component = new FusionReportsComponent();
            var results = new PropertySetClass();
            FusionReportParametersPage page = ShowParameters(component, results);
            // The page must show one ParameterControl for each of the template's four parameters,
            // in this order.
            Assert.Equal(new[] { "Stores", "StoreFields", "ShowMap", "Note" }, Descendants(page).OfType<ParameterControl>().Select(c => c.Parameter.Name));
            Choose(LayerCombo(page), "stores");
            // Both field pickers must be set for StoreFields to read STORE_ID,SALES in the report.
            var fields = Descendants(page).OfType<dalraRa.Controls.GPControls.TVCombobox>().ToArray();
            Assert.Equal(2, fields.Length);
            fields[0].SelectedFieldName = "STORE_ID";
            fields[1].SelectedFieldName = "SALES";
            Assert.True(m_map.NextEnabled);
            Assert.True(m_map.Next(page));

            // No report name page is shown here, so its results are put in by hand on the same
            // property set the parameters page filled before Execute reads it.
            results.SetProperty("ReportName", "Overview");
            results.SetProperty("ReportFormats", new[] { "pdf" });
            results.SetProperty("ReportCreationActions", ReportCreationActions.Export);
            component.Execute(results, new PropertySetClass());

            string report = File.ReadAllText(Path.Combine(m_project.ReportsFolder.Path, "Overview", "Overview.pdf"));
            Assert.Contains("Fusion report: Store Overview", report);
            Assert.Contains("Stores = stores", report);
            Assert.Contains("StoreFields = STORE_ID,SALES", report);
            // ShowMap is never set in this test, so True is the value it already had.
            Assert.Contains("ShowMap = True", report);
        }

        [Fact]
        public void AStoreLayerWithoutTheFieldTheLocatorShowsIsRefusedWithItsName()
        {
            FusionReportParametersPage page = ShowParameters(new FusionReportsComponent(), new PropertySetClass());
            // customers lacks NAME, so Next must fail and the message must quote both the layer
            // name and the field name.
            Choose(LayerCombo(page), "customers");
            Assert.False(m_map.Next(page));
            Assert.Contains(m_map.Messages, m => m.Contains("\"customers\"") && m.Contains("\"NAME\""));
        }

        [Fact]
        public void TheParametersSetAreShownAgainForTheSameTemplateOnly()
        {
            var component = new FusionReportsComponent();
            var wizardParams = new PropertySetClass();
            FusionReportParametersPage first = ShowParameters(component, new PropertySetClass(), wizardParams);
            Choose(LayerCombo(first), "stores");
            Assert.True(m_map.Next(first));
            // Reads the Stores parameter's current text from the component, or null when it has no
            // value.
            System.Func<string> stores = () => ((LayerParameter)component.Meta.Parameters.First(p => p.Name == "Stores")).Value?.Text;

            // Showing the page again with the same wizardParams brings back what the first Next
            // saved under the ParametersXml key.
            ShowParameters(component, new PropertySetClass(), wizardParams);
            Assert.Equal("stores", stores());

            string key = "FusionReportParametersPage.ParametersXml";
            // Renaming the template inside the saved XML makes it belong to another template, so
            // nothing may be restored and Stores stays empty.
            wizardParams.SetProperty(key, ((string)wizardParams.GetProperty(key)).Replace("Store Overview", "Another template"));
            ShowParameters(component, new PropertySetClass(), wizardParams);
            Assert.Null(stores());
        }

        [Fact]
        public void TheEditorsDesktopConnectionAnswersFromTheTemplatesFolder()
        {
            ReportEditorConnection connection = new ReportEditorConnectionFactory().CreateConnection(ReportEditorConnection.ReportEditorMode.Desktop);
            // In desktop mode the repository answers from the local templates folder, where the
            // constructor copied Store Overview.
            IRepositoryService templates = connection.GetRepositoryService();

            TemplateHeader header = templates.GetRunnableTemplates().Result.Single(t => t.Id.Name == "Store Overview");
            Assert.Equal("Stores", header.Category);
            Assert.True(templates.TemplateExists(header.Id).Result);
            // An id whose template was never copied in must be reported as absent.
            Assert.False(templates.TemplateExists(new dalraRa.ReportTemplates.TemplateId("None", "Custom", null)).Result);
            Assert.Contains("metadata.xml", templates.OpenTemplate(header.Id).Result.Container.Names);
            // No default template is set, so its name comes back null; the desktop connection also
            // offers no data collections service.
            Assert.Null(templates.GetDefaultTemplate().Result.Name);
            Assert.Contains(connection.GetVariablesService().GetReportVariables().Result, v => v.Key == "TOTPOP");
            Assert.Null(connection.GetDataCollectionsService());
        }

        [Fact]
        public void TheTerritoryReportsSummarizeTheTerritoryLayerTheCallerGivesWithTheTemplatesChosen()
        {
            // A Demographics template with only a title in template.xml is enough for the
            // component to find it by name.
            string template = Directory.CreateDirectory(Path.Combine(Utilities.GetReportTemplatesFolderPath(), "Demographics")).FullName;
            File.WriteAllText(Path.Combine(template, "template.xml"), "<ReportTemplateMetadata><Title>Demographics</Title></ReportTemplateMetadata>");
            // Exports go to a uniquely named temp folder, so a PDF left by another run cannot
            // satisfy the existence check.
            string exports = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "ba-exports-" + System.Guid.NewGuid().ToString("N"))).FullName;
            // The territory layer reaches the component only as an OutputFeatureClass GP parameter
            // holding the path of trade_areas' feature class.
            var output = new GPParameterClass { Name = "OutputFeatureClass", Value = new GPStringClass() };
            output.Value.SetAsText(DBUtilities.GetFeatureClassPath(m_map.Layer("trade_areas").FeatureClass));
            var parameters = new ArrayClass();
            parameters.Add(output);
            // AreaIDTag comes back as IDField in the report, and the whole-layer option as
            // SummarizationOptions = WHOLE_LAYER.
            var territory = new TAReportsComponent(true) { Application = m_map.Application, TAParams = parameters, AreaIDTag = "STORE_ID",
                SummarizationOption = BAInterfaces.esriBAReportSummarizationOptions.esriBASummarizationOptionWholeLayer };
            if (System.Environment.GetEnvironmentVariable("TEMP") == null)
                System.Environment.SetEnvironmentVariable("TEMP", Path.GetTempPath());   // as Windows always has it
            var results = new PropertySetClass();
            // The export action is stored as its int value; the format numbers below are passed as
            // they stand.
            results.SetProperty("ReportCreationActions", (int)BAInterfaces.esriBAReportCreationActions.esriBAReportCreationActionExport);
            results.SetProperty("ReportExportPath", exports);
            results.SetProperty("ReportExportFormat", 0);
            results.SetProperty("ReportExportDataFormat", -1);
            results.SetProperty("SelectedReportTemplates", new[] { "Demographics" });
            results.SetProperty("DataLayerPath", DBUtilities.GetFeatureClassPath(m_map.Layer("block_groups").FeatureClass));
            // With a single file chosen, the report type is expected to read SINGLE_REPORT.
            results.SetProperty("RepSingleFile", true);
            results.SetProperty("ReportInsertMap", false);
            results.SetProperty("ReportStyle", "Default");
            results.SetProperty("ReportFormats", new[] { "pdf" });

            territory.Execute(results, new PropertySetClass());

            // The output name joins the template and the territory layer,
            // Demographics_trade_areas, for both the .rpt folder and the exported PDF.
            string report = File.ReadAllText(Path.Combine(m_project.ReportsFolder.Path, "Demographics_trade_areas", "Demographics_trade_areas.rpt"));
            Assert.Contains("InputFeatureLayer = trade_areas", report);
            Assert.Contains("IDField = STORE_ID", report);
            Assert.Contains("ReportsOutputReportType = SINGLE_REPORT", report);
            Assert.Contains("SummarizationOptions = WHOLE_LAYER", report);
            Assert.True(File.Exists(Path.Combine(exports, "Demographics_trade_areas.pdf")));
        }
    }
}
