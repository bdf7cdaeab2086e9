/*
 * Lists the names of the reports whose data will be copied, above the folder part of the base
 * form. It uses top 112 so the list box, which spans y 28 to 108, fits above the folder prompt.
 * One setter lists several catalog objects, the other a single one.
 */
using System.Drawing;
using System.Windows.Forms;
using ESRI.ArcGIS.Catalog;

namespace dalraRa.Reports
{
    /// <summary>Asks the catalog's data export for the folder the reports' data tables are copied to, listing the reports chosen.</summary>
    public class ExportReportsDataForm : ExportFolderForm
    {
        private readonly ListBox m_reports = new ListBox { Name = "lstReports", Location = new Point(12, 28), Size = new Size(300, 80) };

        /// <summary>
        /// With top 112, the text box sits at y 132, the buttons at y 166, and the client height is
        /// 200.
        /// </summary>
        public ExportReportsDataForm() : base("Export report data", "Copy their data tables to folder:", 112)
        {
            Controls.AddRange(new Control[] { new Label { Text = "Reports:", Location = new Point(12, 8), AutoSize = true }, m_reports });
        }

        public IEnumGxObject SelectedObjects
        {
            set
            {
                m_reports.Items.Clear();
                // Reset starts the enumeration from the first object even if it was read before.
                // The loop ends when Next returns null.
                value.Reset();
                for (IGxObject o = value.Next(); o != null; o = value.Next())
                    m_reports.Items.Add(o.Name);
            }
        }

        public IGxObject SelectedObject
        {
            set
            {
                m_reports.Items.Clear();
                m_reports.Items.Add(value.Name);
            }
        }
    }
}
