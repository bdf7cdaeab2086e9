using System.Drawing;
using System.Windows.Forms;
using dalraRa.ReportingRuntime;

namespace dalraRa.Reports
{
    /// <summary>Asks the catalog's report export for the folder and the format the reports are exported to.</summary>
    public class ReportExportOptionsForm : Form
    {
        private readonly TextBox m_path = new TextBox { Name = "txtExportPath", Location = new Point(12, 28), Width = 300 };
        private readonly ComboBox m_format = new ComboBox { Name = "cmbExportFormat", Location = new Point(12, 76), Width = 300, DropDownStyle = ComboBoxStyle.DropDownList };

        public ReportExportOptionsForm()
        {
            Text = "Export reports";
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = MinimizeBox = false;
            for (int i = 0; i < ReportFrameworkUtilities.SUPPORTED_FORMATS_COUNT; i++)
                m_format.Items.Add(ReportFrameworkUtilities.IndexToFormat(i));
            m_format.SelectedIndex = 0;
            var ok = new Button { Name = "btnOK", Text = "OK", Location = new Point(156, 112) };
            var cancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel, Location = new Point(237, 112) };
            ok.Click += (s, e) =>
            {
                if (System.IO.Directory.Exists(ExportPath))
                    DialogResult = DialogResult.OK;
                else
                    dalraRa.Common.MsgUtilities.ShowErrorMessage(Handle, "The folder does not exist: " + ExportPath);
            };
            Controls.AddRange(new Control[] { new Label { Text = "Export to folder:", Location = new Point(12, 8), AutoSize = true }, m_path,
                new Label { Text = "Format:", Location = new Point(12, 56), AutoSize = true }, m_format, ok, cancel });
            AcceptButton = ok;
            CancelButton = cancel;
            ClientSize = new Size(324, 146);
        }

        public string ExportPath { get { return m_path.Text; } set { m_path.Text = value; } }
        public ExportFormatDescription ExportFormat { get { return (ExportFormatDescription)m_format.SelectedItem; } }
    }
}
