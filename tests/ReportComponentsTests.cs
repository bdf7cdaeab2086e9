using System.IO;
using System.Linq;
using System.Windows.Forms;
using BAInterfaces;
using dalraRa.Common;
using dalraRa.Reports;
using ESRI.ArcGIS.esriSystem;
using Xunit;
using LayersCombo = dalraRa.Controls.Controls.LayersComboboxCtrl;

namespace BATests
{
    /// <summary>Quick, Batch and Business reports: their template page holds a WPF control, which Mono cannot create;
    /// the components' own pages run in the wizard's order on shared property sets, the test supplies the templates
    /// that page would, and the component's Execute runs.</summary>
    public class ReportComponentsTests
    {
        private readonly MapFixture m_map = new MapFixture();
        private readonly dalraRa.Repository.BAProject m_project;
        private readonly PropertySetClass m_wizardParams = new PropertySetClass(), m_results = new PropertySetClass();

        public ReportComponentsTests()
        {
            m_project = m_map.OpenProject();
            string template = Path.Combine(Utilities.GetReportTemplatesFolderPath(), "Demographics");
            Directory.CreateDirectory(template);
            File.WriteAllText(Path.Combine(template, "template.xml"), "<ReportTemplateMetadata><Title>Demographics</Title></ReportTemplateMetadata>");
        }

        /// <summary>The page the component's tree leads to from the page given (its one branch).</summary>
        private static IBA9WizardPage After(IBA9WizardPage page)
        {
            BaseWizardPage.LightWeightPageDelegate d = page as BaseWizardPage.LightWeightPageDelegate;
            return (d != null ? d.Branches : ((BaseWizardPage)page).Branches).Single().Page;
        }

        /// <summary>Shows the page and leaves it forward, as the wizard does.</summary>
        private T Walk<T>(IBA9WizardPage page) where T : BaseWizardPage
        {
            T shown = m_map.Show((T)page, m_wizardParams, m_results);
            Assert.True(m_map.Next(shown));
            return shown;
        }

        /// <summary>The template page's part: the templates chosen.</summary>
        private IBA9WizardPage ChooseTemplates(IBA9WizardPage templatesPage)
        {
            Assert.Equal("SelectTemplatesPage", ((BaseWizardPage.LightWeightPageDelegate)templatesPage).PageType.Name);
            m_results.SetProperty("SelectedReportTemplates", new[] { "Demographics" });
            return After(templatesPage);
        }

        private string Report(string name)
        {
            return File.ReadAllText(Path.Combine(m_project.ReportsFolder.Path, name, name + ".rpt"));
        }

        [Fact]
        public void BusinessReportsListTheBusinessLayerInsideTheBoundariesChosen()
        {
            BusinessReportsComponent business = new BusinessReportsComponent();
            business.Init(m_map.Application, new PropertySetClass());
            BoundaryLayerPage boundary = (BoundaryLayerPage)business.StartPages.Single();
            m_map.Show(boundary, m_wizardParams, m_results);
            MapFixture.Find<LayersCombo>(boundary, "cmbBoundaryLayer").SelectedName = "trade_areas";
            Assert.True(m_map.Next(boundary));
            ReportSummarizationOptionsPage options = Walk<ReportSummarizationOptionsPage>(After(boundary));
            Assert.Same(m_map.Layer("stores"), m_results.GetProperty("BusinessLayer"));
            Walk<QuickReportActionsPageCR>(ChooseTemplates(After(options)));

            business.Execute(m_results, m_wizardParams);

            string report = Report("Demographics_trade_areas");
            Assert.Contains("BusinessLayer = stores", report);
            Assert.Contains("InputFeatureLayer = trade_areas", report);
            Assert.Contains("ReportTemplates = Demographics", report);
        }
    }
}
