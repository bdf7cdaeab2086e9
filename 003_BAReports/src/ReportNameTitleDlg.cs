/*
 * Places OK and Cancel below a name-and-title control and aligns them to its right edge. The
 * client size follows those bounds. The given name and title are loaded into the control and read
 * back through the two properties.
 */
using System.Drawing;
using System.Windows.Forms;

namespace dalraRa.Reports
{
    /// <summary>Asks for a report template's new name and title (a ReportNameTitleControl with OK and Cancel).</summary>
    public class ReportNameTitleDlg : Form
    {
        private readonly ReportNameTitleControl m_nameTitle = new ReportNameTitleControl { Location = new Point(8, 8) };

        public ReportNameTitleDlg(string name, string title)
        {
            Text = dalraRa.Common.RMW.GetStr("IDS_RENAME_OR_EDIT", this);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = MinimizeBox = false;
            // OK carries DialogResult.OK, so it closes the form without checking the entries. If
            // the control's right edge is at 400, OK sits at x 240 and Cancel at x 325.
            var ok = new Button { Text = "OK", DialogResult = DialogResult.OK, Location = new Point(m_nameTitle.Right - 160, m_nameTitle.Bottom + 8) };
            var cancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel, Location = new Point(m_nameTitle.Right - 75, ok.Top) };
            Controls.AddRange(new Control[] { m_nameTitle, ok, cancel });
            AcceptButton = ok;
            CancelButton = cancel;
            ClientSize = new Size(m_nameTitle.Right + 8, ok.Bottom + 8);
            // Values are set after layout, so they do not affect the size.
            m_nameTitle.ReportName = name;
            m_nameTitle.ReportTitle = title;
        }

        public string ReportName { get { return m_nameTitle.ReportName; } }
        public string ReportTitle { get { return m_nameTitle.ReportTitle; } }
    }
}
