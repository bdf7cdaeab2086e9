using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using ESRI.ArcGIS.Catalog;

namespace dalraRa.Reports
{
    /// <summary>Asks the catalog's data export for the folder the reports' data tables are copied to, listing the reports chosen.</summary>
    public class ExportReportsDataForm : Form
    {
        private readonly ListBox m_reports = new ListBox { Name = "lstReports", Location = new Point(12, 28), Size = new Size(300, 80) };
        private readonly TextBox m_path = new TextBox { Name = "txtExportPath", Location = new Point(12, 132), Width = 300 };

        public ExportReportsDataForm()
        {
            Text = "Export report data";
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = MinimizeBox = false;
            var ok = new Button { Name = "btnOK", Text = "OK", Location = new Point(156, 166) };
            var cancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel, Location = new Point(237, 166) };
            ok.Click += (s, e) =>
            {
                if (System.IO.Directory.Exists(ExportPath))
                    DialogResult = DialogResult.OK;
                else
                    dalraRa.Common.MsgUtilities.ShowErrorMessage(Handle, "The folder does not exist: " + ExportPath);
            };
            Controls.AddRange(new Control[] { new Label { Text = "Reports:", Location = new Point(12, 8), AutoSize = true }, m_reports,
                new Label { Text = "Copy their data tables to folder:", Location = new Point(12, 112), AutoSize = true }, m_path, ok, cancel });
            AcceptButton = ok;
            CancelButton = cancel;
            ClientSize = new Size(324, 200);
        }

        public string ExportPath { get { return m_path.Text; } set { m_path.Text = value; } }

        public IEnumGxObject SelectedObjects
        {
            set
            {
                m_reports.Items.Clear();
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
