// Stand-in for the product's own .NET framework (dalraRa.Controls): a report's options (create, title, formats,
// view), and the WPF variable picker of the smart variables page (compiled; WPF does not run under Mono).
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using ESRI.ArcGIS.Geodatabase;

namespace dalraRa.Controls.Controls
{
    public class ReportOptionsControl : UserControl
    {
        private readonly CheckBox m_create = new CheckBox { Location = new Point(0, 0), Width = 290, Name = "createReport" };
        private readonly Label m_title = new Label { Location = new Point(0, 0), Width = 290, Visible = false };
        private readonly Label m_titleLabel = new Label { Text = "Title:", Location = new Point(16, 26), Width = 50 };
        private readonly TextBox m_reportTitle = new TextBox { Location = new Point(70, 24), Width = 220, Name = "reportTitle" };
        private readonly ReportFormatsControl m_formats = new ReportFormatsControl { Location = new Point(16, 50), Size = new Size(150, 50) };
        private readonly CheckBox m_view = new CheckBox { Text = "View the report", Location = new Point(170, 50), Width = 120, Name = "viewReport" };

        public ReportOptionsControl()
        {
            Size = new Size(300, 104);
            Controls.AddRange(new Control[] { m_create, m_title, m_titleLabel, m_reportTitle, m_formats, m_view });
            m_create.CheckedChanged += (s, e) => UpdateState();
        }

        public string ControlTitle
        {
            get { return m_create.Text; }
            set { m_create.Text = m_title.Text = value; }
        }

        /// <summary>Shows the title as a label (the report is always made) instead of a check box.</summary>
        public bool UseLabelInsteadOfCheckbox
        {
            get { return m_title.Visible; }
            set
            {
                m_title.Visible = value;
                m_create.Visible = !value;
                if (value)
                    m_create.Checked = true;
            }
        }

        public bool CreateReport
        {
            get { return m_create.Checked; }
            set { m_create.Checked = value; UpdateState(); }
        }

        public string ReportTitle
        {
            get { return m_reportTitle.Text; }
            set { m_reportTitle.Text = value; }
        }

        public string[] ReportFormats
        {
            get { return m_formats.Formats; }
            set { m_formats.Formats = value; }
        }

        public bool ViewReport
        {
            get { return m_view.Checked; }
            set { m_view.Checked = value; }
        }

        private void UpdateState()
        {
            m_reportTitle.Enabled = m_formats.Enabled = m_view.Enabled = m_create.Checked;
        }
    }
}

namespace dalraRa.Controls
{
    /// <summary>Picks variables (fields of layers) into a selected list: a WPF control, compiled here, not run.</summary>
    public class VariableMultiSelector : System.Windows.Controls.UserControl
    {
        private readonly List<string> m_available = new List<string>();
        private string[] m_selected = new string[0];

        public event EventHandler SelectedNamesChanged;
        public dalraRa.SharedControls.CategorizedViewMode LeftMode { get; set; }

        public bool AllowReorder { get; set; }
        public dalraRa.SharedControls.CategorizedViewMode RightMode { get; set; }

        public void Clear()
        {
            m_available.Clear();
            SelectedNames = new string[0];
        }

        /// <summary>Offers the fields of the given types (all when none are given).</summary>
        public void AddItems(ITableFields fields, bool demographic, esriFieldType[] fieldTypes, object category)
        {
            if (fields == null)
                return;
            for (int i = 0; i < fields.FieldCount; i++)
                if (fieldTypes == null || fieldTypes.Contains(fields.get_Field(i).Type))
                    m_available.Add(fields.get_Field(i).Name);
        }

        /// <summary>The names chosen, of those offered.</summary>
        public string[] SelectedNames
        {
            get { return m_selected; }
            set
            {
                m_selected = (value ?? new string[0]).Where(m_available.Contains).ToArray();
                if (SelectedNamesChanged != null)
                    SelectedNamesChanged(this, EventArgs.Empty);
            }
        }
    }
}
