// Stand-in for the product's own .NET framework (dalraRa.Controls): the weight field and report format pickers.
using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using BAInterfaces;
using ESRI.ArcGIS.Carto;
using ESRI.ArcGIS.Geodatabase;

namespace dalraRa.Controls.GPControls
{
    /// <summary>Whether customers are weighted, and by which numeric field of their layer.</summary>
    public class GPUseWeightFieldCtrl : UserControl
    {
        public class WeightFieldDefinition
        {
            public bool UseWeightField { get; set; }
            public string WeightField { get; set; }
        }

        private readonly CheckBox m_use = new CheckBox { Text = "Use a weight field", Location = new Point(0, 0), Width = 200 };
        private readonly TVCombobox m_field = new TVCombobox { Location = new Point(0, 26), Width = 200, FieldsFilter = tvComboBoxFieldsFilters.tvAllNumericFields };
        private IFeatureLayer m_layer;

        public GPUseWeightFieldCtrl()
        {
            Size = new Size(268, 60);
            Controls.Add(m_use);
            Controls.Add(m_field);
            m_use.CheckedChanged += (s, e) => m_field.Enabled = m_use.Checked;
            m_field.Enabled = false;
        }

        /// <summary>The layer whose numeric fields are offered.</summary>
        public IFeatureLayer FeatureLayer
        {
            get { return m_layer; }
            set { m_layer = value; m_field.Fields = value as ITableFields; }
        }

        public WeightFieldDefinition WeightDefinition
        {
            get { return new WeightFieldDefinition { UseWeightField = m_use.Checked && m_field.SelectedFieldName != "", WeightField = m_field.SelectedFieldName }; }
            set
            {
                m_use.Checked = value != null && value.UseWeightField;
                if (value != null && !string.IsNullOrEmpty(value.WeightField))
                    m_field.SelectedFieldName = value.WeightField;
            }
        }
    }
}

namespace dalraRa.Controls.Controls
{
    /// <summary>The formats a report is made in, one check box each.</summary>
    public class ReportFormatsControl : UserControl
    {
        private static readonly string[] Known = { "pdf", "xlsx", "s.xlsx", "html" };
        private readonly CheckBox[] m_boxes;

        public ReportFormatsControl()
        {
            Size = new Size(268, 86);
            m_boxes = Known.Select((f, i) => new CheckBox { Text = f, Location = new Point(0, i * 20), Width = 120 }).ToArray();
            Controls.AddRange(m_boxes);
        }

        public bool StitchReport { get; set; }

        /// <summary>The formats ticked; setting a list ticks those (no list leaves them as they are).</summary>
        public string[] Formats
        {
            get { return m_boxes.Where(b => b.Checked).Select(b => b.Text).ToArray(); }
            set
            {
                if (value == null)
                    return;
                foreach (CheckBox b in m_boxes)
                    b.Checked = value.Contains(b.Text);
            }
        }
    }
}
