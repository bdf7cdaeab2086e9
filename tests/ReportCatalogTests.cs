/*
 * Builds two report items, "North" and "South", in the opened project's reports folder and calls
 * BAReportsCatalogUI's export, data-export and properties commands on them. These commands show
 * forms, so each test first arms WhenShown. Its WinForms timer ticks on the UI message loop, finds
 * the form once it is visible, and fills it in or closes it. Outcomes are read from the files
 * written under a per-instance temporary export folder and from the fixture's messages.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using dalraRa.Reports;
using dalraRa.ReportingRuntime;
using dalraRa.Repository;
using ESRI.ArcGIS.Catalog;
using Xunit;

namespace BATests
{
    /// <summary>What the product's catalog asks of the reports' part for report items of the project: export the reports,
    /// copy their data tables, show their properties. The part's forms are answered as a user would, once shown.</summary>
    public class ReportCatalogTests
    {
        private readonly MapFixture m_map = new MapFixture();
        /// <summary>
        /// The "N" format gives the Guid as 32 hex digits with no hyphens, so each test instance
        /// exports into its own new, empty folder; the refusal test relies on that emptiness.
        /// </summary>
        private readonly string m_exports = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "ba-catalog-" + Guid.NewGuid().ToString("N"))).FullName;
        private readonly BAProject m_project;
        private readonly BAReportItem[] m_reports;

        public ReportCatalogTests()
        {
            // The chained assignment keeps the project both in a local that the lambda captures
            // and in the field that later tests use.
            BAProject project = m_project = m_map.OpenProject();
            m_reports = new[] { "North", "South" }.Select(name =>
            {
                string folder = Directory.CreateDirectory(Path.Combine(project.ReportsFolder.Path, name)).FullName;
                // Each .rpt holds "North report" or "South report", the text that the export test
                // looks for in the exported file.
                File.WriteAllText(Path.Combine(folder, name + ".rpt"), name + " report");
                File.WriteAllText(Path.Combine(folder, "Data.csv"), "ID,TOTPOP\n1,100\n");
                var metadata = new ReportMetadata();
                metadata.Report.Title = name + " stores";
                metadata.Report.FileName = name + ".rpt";
                metadata.DataTables.Add(new ReportTableFile { FileName = "Data.csv" });
                // The metadata is serialized into the folder before BAReportItem.Create turns the
                // folder into an item.
                metadata.Serialize(folder);
                return BAReportItem.Create(folder);
            }).ToArray();
        }

        /// <summary>
        /// Hands the catalog a fixed list of items in order: Next returns null past the end, which
        /// ends the walk, and Reset rewinds.
        /// </summary>
        private sealed class Selection : IEnumGxObject
        {
            private readonly IGxObject[] m_items;
            private int m_next;
            /// <summary>
            /// m_reports is a BAReportItem array that is accepted as IGxObject[] by array
            /// covariance, so that same array is kept.
            /// </summary>
            public Selection(params IGxObject[] items) { m_items = items; }
            public void Reset() { m_next = 0; }
            public IGxObject Next() { return m_next < m_items.Length ? m_items[m_next++] : null; }
        }

        /// <summary>Once a form of the type is shown, does to it what a user would.</summary>
        private static void WhenShown<T>(Action<T> answer) where T : Form
        {
            var timer = new Timer { Interval = 50 };
            timer.Tick += (s, e) =>
            {
                // Only a visible form counts; until one is shown, each tick returns and polling
                // goes on every 50 ms.
                T form = Application.OpenForms.OfType<T>().FirstOrDefault(f => f.Visible);
                if (form == null)
                    return;
                // The timer stops before the answer runs, so a form that stays open afterwards, as
                // in the refusal test, is not answered twice.
                timer.Stop();
                answer(form);
            };
            timer.Start();
        }

        private static void Ok(Form form, string exportPath)
        {
            form.Controls.Find("txtExportPath", true).OfType<TextBox>().Single().Text = exportPath;
            form.Controls.Find("btnOK", true).OfType<Button>().Single().PerformClick();
        }

        /// <summary>Has the catalog UI export the selection to the export folder as Excel files.</summary>
        private void ExportAsExcel(Selection selection)
        {
            WhenShown<ReportExportOptionsForm>(form =>
            {
                // Index 1 is the format these tests expect as Excel, since the files come out as
                // .xls.
                form.Controls.Find("cmbExportFormat", true).OfType<ComboBox>().Single().SelectedIndex = 1;
                Ok(form, m_exports);
            });
            new BAReportsCatalogUI().ExportReports(selection, 0);
        }

        [Fact]
        public void TheReportsChosenAreExportedInTheFormatChosenUnderTheirNamesNumberedWhereTaken()
        {
            ExportAsExcel(new Selection(m_reports));
            ExportAsExcel(new Selection(m_reports[0]));

            // The first export writes North.xls and South.xls. Exporting North again finds
            // North.xls taken and writes North_1.xls, whose text is the North .rpt content.
            Assert.Equal(new[] { "North.xls", "North_1.xls", "South.xls" }, Directory.GetFiles(m_exports).Select(Path.GetFileName).OrderBy(f => f));
            Assert.Contains("North report", File.ReadAllText(Path.Combine(m_exports, "North_1.xls")));
        }

        [Fact]
        public void AFusionReportOfTheProjectsReportsFolderIsExported()
        {
            var results = new ESRI.ArcGIS.esriSystem.PropertySetClass();
            results.SetProperty("ReportName", "Overview");
            results.SetProperty("ReportFormats", new[] { "pdf" });
            results.SetProperty("ReportCreationActions", ReportCreationActions.Export);
            // The fusion component writes a report named "Overview" into the project's reports
            // folder with an export action; the report is then fetched by name and exported like
            // any other item.
            new FusionReportsComponent { Meta = new dalraRa.ReportTemplates.FusionReportMeta { Title = "Store Overview" } }.Execute(results, null);
            ExportAsExcel(new Selection((IGxObject)m_project.ReportsFolder.GetItem("Overview", null)));

            Assert.Contains("Fusion report: Store Overview", File.ReadAllText(Path.Combine(m_exports, "Overview.xls")));
        }

        [Fact]
        public void AnExportFolderThatDoesNotExistIsRefusedAndNothingIsWritten()
        {
            string missing = Path.Combine(m_exports, "missing");
            bool stayed = false;
            WhenShown<ReportExportOptionsForm>(form =>
            {
                Ok(form, missing);
                // DialogResult still being None after OK means the form refused to close; setting
                // Cancel then closes it so that ExportReports can return.
                stayed = form.DialogResult == DialogResult.None;
                form.DialogResult = DialogResult.Cancel;
            });
            new BAReportsCatalogUI().ExportReports(m_reports[0], 0);

            Assert.True(stayed);
            Assert.Contains(m_map.Messages, m => m.Contains(missing));
            // The export folder stays empty, so neither the missing folder nor any file was
            // created.
            Assert.Empty(Directory.GetFileSystemEntries(m_exports));
        }

        [Fact]
        public void TheDataTableOfAReportTheToolMadeIsCopiedToAFolderOfItsName()
        {
            // The summarize-points wizard runs inside the MapFixture.WithoutCrystalReports scope
            // to make a report of the project, and the scope ends before the data export.
            using (MapFixture.WithoutCrystalReports())
            {
                var sheet = new dalraRa.Common.BAManagedWizardImpl(new SummarizePointsComponent(), m_map.Application, new ESRI.ArcGIS.esriSystem.PropertySetClass());
                sheet.Show();
                SummarizePointsLayersPage layers = MapFixture.Page<SummarizePointsLayersPage>(sheet);
                MapFixture.Find<dalraRa.Controls.Controls.LayersComboboxCtrl>(layers, "ctlBoundaryLayer").SelectedName = "block_groups";
                MapFixture.Find<dalraRa.Controls.GPControls.TVCombobox>(layers, "ctlIDField").SelectedFieldName = "BG_ID";
                // Two Next calls pass the layers page and the page after it, reaching the page
                // with the create-reports box.
                Assert.True(sheet.Next() && sheet.Next());
                MapFixture.Find<CheckBox>(MapFixture.Page<ReportAnalysisNamePage>(sheet), "cbCreateReports").Checked = true;
                Assert.True(sheet.Next());
                MapFixture.Find<TextBox>(sheet.CurrentPage, "txtReportName").Text = "Points in BGs";
                Assert.True(sheet.Finish());
            }
            WhenShown<ExportReportsDataForm>(form => Ok(form, m_exports));
            new BAReportsCatalogUI().ExportReportsData(BAReportItem.Create(Path.Combine(m_project.ReportsFolder.Path, "Points in BGs")), 0);

            string[] copied = Directory.GetFiles(Path.Combine(m_exports, "Points in BGs"));
            // Exactly one file is copied, into a subfolder named after the report. Its lines must
            // include one with that ID and a count of at least 1, since [1-9]\d* rules out 0 and
            // leading zeros.
            Assert.Matches(@"(?m)^060370001002: [1-9]\d* points$", File.ReadAllText(Assert.Single(copied)));
        }

        [Fact]
        public void TheReportsPropertiesShowItsTitleAndDataTables()
        {
            string[] shown = null;
            WhenShown<ReportItemPropertiesForm>(form =>
            {
                shown = form.Controls.Find("lvProperties", true).OfType<ListView>().Single().Items.Cast<ListViewItem>()
                    .Select(i => i.SubItems[0].Text + "=" + i.SubItems[1].Text).ToArray();
                // The form is closed once it has been read, so DisplayProperties can return and
                // the assertions run.
                form.Close();
            });
            new BAReportsCatalogUI().DisplayProperties(m_reports[0], 0);

            Assert.Contains("Title=North stores", shown);
            Assert.Contains("Data tables=Data.csv", shown);
        }
    }
}
