/*
 * Each time ReportItem is set, the list is cleared and refilled. Name, comments and report file
 * are always shown. Title, template and data tables are added only when the item's metadata is
 * IReportMetadata. Missing values appear as empty cells.
 */
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using BAInterfaces;
using dalraRa.ReportingRuntime;

namespace dalraRa.Reports
{
    /// <summary>Shows a report item's properties: its name, title, template, report file and data tables.</summary>
    public class ReportItemPropertiesForm : Form
    {
        private readonly ListView m_properties = new ListView { Name = "lvProperties", View = View.Details, Dock = DockStyle.Fill, FullRowSelect = true };
        private IBAReportItem m_item;

        public ReportItemPropertiesForm()
        {
            Text = "Report properties";
            m_properties.Columns.Add("Property", 120);
            m_properties.Columns.Add("Value", 280);
            var close = new Button { Text = "Close", DialogResult = DialogResult.Cancel, Dock = DockStyle.Bottom };
            Controls.AddRange(new Control[] { m_properties, close });
            CancelButton = close;
            ClientSize = new Size(420, 220);
        }

        public IBAReportItem ReportItem
        {
            get { return m_item; }
            set
            {
                m_item = value;
                m_properties.Items.Clear();
                // The direct cast throws InvalidCastException if the item is not an
                // IBAPersistentItem. The as cast gives null for any other metadata type.
                var metadata = ((IBAPersistentItem)value).Metadata as IReportMetadata;
                Add("Name", value.Name);
                Add("Comments", value.Comments);
                Add("Report file", value.ReportFilename);
                if (metadata == null)
                    return;
                Add("Title", metadata.Report.Title);
                Add("Template", metadata.Report.TemplateName);
                // For example, tables a.dbf and b.dbf are shown as "a.dbf, b.dbf". With no tables,
                // the cell is empty.
                Add("Data tables", string.Join(", ", Enumerable.Range(0, metadata.Tables.Count).Select(i => metadata.Tables.get_item(i).FileName)));
            }
        }

        private void Add(string name, string value)
        {
            // A null value becomes an empty string, so every row has both cells.
            m_properties.Items.Add(new ListViewItem(new[] { name, value ?? "" }));
        }
    }
}
