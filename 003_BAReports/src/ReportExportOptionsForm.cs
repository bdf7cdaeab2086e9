/*
 * Adds a format choice above the folder part of the base form, using top 60. The combo holds one
 * entry for each supported format index, and the first entry is selected.
 */
using System.Drawing;
using System.Windows.Forms;
using dalraRa.ReportingRuntime;

namespace dalraRa.Reports
{
    /// <summary>Asks the catalog's report export for the format and the folder the reports are exported to.</summary>
    public class ReportExportOptionsForm : ExportFolderForm
    {
        private readonly ComboBox m_format = new ComboBox { Name = "cmbExportFormat", Location = new Point(12, 28), Width = 300, DropDownStyle = ComboBoxStyle.DropDownList };

        public ReportExportOptionsForm() : base("Export reports", "Export to folder:", 60)
        {
            // ExportFormat casts the selected item back to ExportFormatDescription, so every item
            // added here must be of that type.
            for (int i = 0; i < ReportFrameworkUtilities.SUPPORTED_FORMATS_COUNT; i++)
                m_format.Items.Add(ReportFrameworkUtilities.IndexToFormat(i));
            // If no format is supported, there is no item at index 0 and setting it throws.
            m_format.SelectedIndex = 0;
            Controls.AddRange(new Control[] { new Label { Text = "Format:", Location = new Point(12, 8), AutoSize = true }, m_format });
        }

        public ExportFormatDescription ExportFormat { get { return (ExportFormatDescription)m_format.SelectedItem; } }
    }
}
