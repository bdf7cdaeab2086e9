/*
 * A base dialog for choosing an export folder. Derived forms put their own controls above a height
 * they pass in as top. The folder label, text box, buttons and client height are all laid out from
 * that height. OK closes the dialog only when the typed folder exists.
 */
using System.Drawing;
using System.Windows.Forms;

namespace dalraRa.Reports
{
    /// <summary>The catalog's export forms: a folder to export to (which must exist), below what the form asks first, with OK and Cancel.</summary>
    public class ExportFolderForm : Form
    {
        private readonly TextBox m_path = new TextBox { Name = "txtExportPath", Width = 300 };

        /// <summary>
        /// Example with top 60: the text box sits at y 80, the buttons at y 114, and the client
        /// height is 148.
        /// </summary>
        protected ExportFolderForm(string title, string folderPrompt, int top)
        {
            Text = title;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = MinimizeBox = false;
            m_path.Location = new Point(12, top + 20);
            var ok = new Button { Name = "btnOK", Text = "OK", Location = new Point(156, top + 54) };
            var cancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel, Location = new Point(237, top + 54) };
            // The OK button has no DialogResult of its own, so the form stays open unless this
            // handler sets one. An empty or missing path fails Directory.Exists and shows the
            // error instead.
            ok.Click += (s, e) =>
            {
                if (System.IO.Directory.Exists(ExportPath))
                    DialogResult = DialogResult.OK;
                else
                    dalraRa.Common.MsgUtilities.ShowErrorMessage(Handle, "The folder does not exist: " + ExportPath);
            };
            Controls.AddRange(new Control[] { new Label { Text = folderPrompt, Location = new Point(12, top), AutoSize = true }, m_path, ok, cancel });
            AcceptButton = ok;
            CancelButton = cancel;
            ClientSize = new Size(324, top + 88);
        }

        public string ExportPath { get { return m_path.Text; } set { m_path.Text = value; } }
    }
}
