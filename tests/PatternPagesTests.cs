/*
 * Drives the pattern-template wizard pages against an opened project and checks what each page
 * writes into two shared property sets. m_wizardParams holds keys of the form "PageName.Value"
 * plus the "ParentPages" stack, and m_results carries chosen values on to later pages. Each test
 * lays out template or pattern folders on disk, shows a page with m_map.Show, acts on its controls
 * and leaves it with m_map.Next, whose result tells whether the page let the wizard on. Internal
 * helper types and a non-public renaming method are reached by reflection on the reports assembly.
 */
using System;
using System.Collections;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using BAInterfaces;
using dalraRa.Common;
using dalraRa.Reports;
using ESRI.ArcGIS.esriSystem;
using Xunit;

namespace BATests
{
    /// <summary>The pages of the pattern-template wizard (pick a report pattern, name the template, group its fields),
    /// which no component of the three parts adds: each is shown as the wizard shows it, on the values its pages share.</summary>
    public class PatternPagesTests
    {
        /// <summary>
        /// xUnit builds a new instance for each test, so every test gets its own fixture and empty
        /// property sets.
        /// </summary>
        private readonly MapFixture m_map = new MapFixture();
        private readonly PropertySetClass m_wizardParams = new PropertySetClass(), m_results = new PropertySetClass();

        public PatternPagesTests()
        {
            m_map.OpenProject();
            // The info page test expects the page itself on top of this stack after a successful
            // Next, so each test starts with an empty stack in place.
            m_wizardParams.SetProperty("ParentPages", new Stack());
        }

        /// <summary>A class of the patterns' helpers, which the part keeps to itself.</summary>
        private static object Helper(string name, params object[] args)
        {
            Type type = typeof(PatternGroupFieldsPage).Assembly.GetType("dalraRa.Reports.PatternWizardUtilities." + name);
            // NonPublic lets the call reach constructors the part keeps internal. The constructor
            // is chosen by the runtime types of args, so Helper("FieldListItem", 0, "TOTPOP",
            // "Population") needs one taking an int and two strings.
            return Activator.CreateInstance(type, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, args, null);
        }

        private static void Pattern(string name, string category)
        {
            string folder = Directory.CreateDirectory(Path.Combine(Utilities.GetTemplatePatternsFolderName(), name)).FullName;
            // The title is the folder name plus " report", so Pattern("Market Profile", "Markets")
            // lists as "Market Profile report" under the category "Markets".
            File.WriteAllText(Path.Combine(folder, "template.xml"), "<ReportTemplateMetadata><Title>" + name + " report</Title><Category>" + category + "</Category></ReportTemplateMetadata>");
        }

        [Fact]
        public void ARenamedTemplateIsReadBackWithItsNewTitle()
        {
            string folder = Directory.CreateDirectory(Path.Combine(Utilities.GetReportTemplatesFolderPath(), "Stores")).FullName;
            File.WriteAllText(Path.Combine(folder, "template.xml"), "<ReportTemplateMetadata><Title>Stores report</Title></ReportTemplateMetadata>");
            // RenameItem is static and non-public, so it is invoked with a null target; its
            // arguments are the old folder name, the new name, the new title and the application.
            typeof(PatternGroupFieldsPage).Assembly.GetType("dalraRa.Reports.ReportTemplateUtilities").GetMethod("RenameItem", BindingFlags.Static | BindingFlags.NonPublic)
                .Invoke(null, new object[] { "Stores", "Shops", "Shops report", m_map.Application });

            var template = (dalraRa.Repository.BAReportTemplateItem)dalraRa.Repository.BARepository.Default.ReportTemplatesFolder.GetItem("Shops", "");
            Assert.Equal("Shops report", template.DisplayName);
        }

        [Fact]
        public void ThePatternsAreListedByCategoryAndTheOneChosenIsHandedOn()
        {
            Pattern("Demographic Summary", "Demographics");
            Pattern("Income Profile", "Demographics");
            Pattern("Market Profile", "Markets");
            Directory.CreateDirectory(Path.Combine(Utilities.GetTemplatePatternsFolderName(), "Not a pattern"));
            PatternSelectPage page = m_map.Show(new PatternSelectPage(), m_wizardParams, m_results);
            Assert.Equal(new[] { "block_groups" }, MapFixture.Find<dalraRa.Controls.Controls.LayersComboboxCtrl>(page, "cmbBDS").DatasetsList.Select(l => l.Name));

            var grid = MapFixture.Find<C1.Win.C1FlexGrid.C1FlexGrid>(page, "c1FlexGrid1");
            // Rows are compared sorted, so the check does not depend on the grid's order. There
            // are three pattern titles plus one row per category, five in all, and nothing for the
            // folder without template.xml.
            var rows = Enumerable.Range(0, grid.Rows.Count).Select(r => (string)grid.Rows[r][0]).ToList();
            Assert.Equal(new[] { "Demographic Summary report", "Demographics", "Income Profile report", "Market Profile report", "Markets" }, rows.OrderBy(r => r));
            // Selecting the "Markets" category row is expected to move the selection to its
            // pattern row.
            grid.Select(rows.IndexOf("Markets"), 0, true);
            Assert.Equal("Market Profile report", grid.Rows[grid.Selection.TopRow][0]);
            Assert.True(m_map.Next(page));

            // The pattern handed on is named by its folder, "Market Profile", not by the title
            // shown in the grid.
            var chosen = Assert.IsAssignableFrom<IBATemplatePatternItem>(m_results.GetProperty("Selected_Pattern"));
            Assert.Equal("Market Profile", chosen.DisplayName);
            Assert.Equal("Market Profile", m_wizardParams.GetProperty("PatternSelectPage.SelectedPatternName"));
        }

        [Fact]
        public void ATemplateNameMustBeNewAndHoldNoFolderSeparator()
        {
            Directory.CreateDirectory(Path.Combine(Utilities.GetReportTemplatesFolderPath(), "Stores"));
            PatternTemplateInfoPage page = m_map.Show(new PatternTemplateInfoPage(), m_wizardParams, m_results);
            TextBox name = MapFixture.Find<TextBox>(page, "txtName");

            name.Text = "North" + Path.DirectorySeparatorChar + "South";
            Assert.False(m_map.NextEnabled);
            name.Text = "";
            Assert.False(m_map.NextEnabled);
            // A taken name still enables Next, because uniqueness is only checked on leaving,
            // which then refuses with one message.
            name.Text = "Stores";
            Assert.True(m_map.NextEnabled);
            Assert.False(m_map.Next(page));
            Assert.Single(m_map.Messages);

            name.Text = "Store Summary";
            Assert.True(m_map.Next(page));
            Assert.Equal("Store Summary", m_results.GetProperty("ItemName"));
            Assert.Same(page, ((Stack)m_wizardParams.GetProperty("ParentPages")).Peek());
        }

        [Fact]
        public void FieldsArePutIntoTheGroupsAsFarAsTheirRoomGoes()
        {
            // The page is given an enumerator over the fields, not the list; each item gets an
            // index, a field name and an alias.
            m_results.SetProperty("Selected_Fields", new ArrayList
            {
                Helper("FieldListItem", 0, "TOTPOP", "Population"), Helper("FieldListItem", 1, "TOTHH", "Households"),
                Helper("FieldListItem", 2, "MEDHHINC", "Income"), Helper("FieldListItem", 3, "AVGHHSZ", "Household size")
            }.GetEnumerator());
            var groups = (IList)Helper("FieldsGroupCollection");
            // The second argument is the group's room: People takes two fields and Money one.
            groups.Add(Helper("FieldsGroup", "People", 2));
            groups.Add(Helper("FieldsGroup", "Money", 1));
            m_results.SetProperty("Template_Groups", groups);
            Pattern("Demographic Summary", "Demographics");
            m_results.SetProperty("Selected_Pattern", dalraRa.Repository.BATemplatePatternItem.Create(Path.Combine(Utilities.GetTemplatePatternsFolderName(), "Demographic Summary")));
            PatternGroupFieldsPage page = m_map.Show(new PatternGroupFieldsPage(), m_wizardParams, m_results);

            Button putAll = MapFixture.Find<Button>(page, "btnPutAll");
            Assert.True(putAll.Enabled);
            // Put all fills the groups in order and then has nothing left to put, so the button
            // turns off.
            putAll.PerformClick();
            Assert.False(putAll.Enabled);
            Assert.True(m_map.Next(page));

            // There is one line per group, joined by "\n", each giving the group name followed by
            // tab-separated field indices. People gets 0 and 1, Money gets 2, and field 3
            // (AVGHHSZ) finds no room and appears nowhere.
            Assert.Equal("People\t0\t1\nMoney\t2", m_wizardParams.GetProperty("PatternGroupFieldsPage.Groupping"));
        }
    }
}
