/*
 * Builds five header rows from parallel arrays indexed by row. Each row's check box enables its
 * field box and alias box. A row's chosen field is stored in m_headerFields, not just in its
 * combo, so it survives Init refilling the combos. Toggling a check or typing an alias records
 * that row as current and raises HeaderAliasChanged. Init must run after BoundaryLayer is set to
 * list that layer's fields.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using ESRI.ArcGIS.Carto;
using ESRI.ArcGIS.Geodatabase;

namespace dalraRa.Reports
{
    /// <summary>
    /// The header lines of a map series page: five rows, each a check box (the first always on), a field of the
    /// boundary layer whose value the header shows, and the alias written before it.
    /// </summary>
    public class MapSeriesSelectHeadersCtrl : UserControl
    {
        private const int ROWS = 5;
        private readonly CheckBox[] m_checks = new CheckBox[ROWS];
        private readonly ComboBox[] m_fields = new ComboBox[ROWS];
        private readonly TextBox[] m_aliases = new TextBox[ROWS];
        /// <summary>
        /// Lets HeaderFields be set before the combos have items. Init then reselects the stored
        /// fields.
        /// </summary>
        private string[] m_headerFields = new string[ROWS];
        private int m_current;

        public event EventHandler HeaderAliasChanged;

        public MapSeriesSelectHeadersCtrl()
        {
            for (int i = 0; i < ROWS; i++)
            {
                // Every handler in a for loop would otherwise capture the same loop variable. They
                // would all see 5 and index past the arrays.
                int row = i;
                // The first check box is disabled and checked below, so row 0 stays on.
                m_checks[i] = new CheckBox { Name = "chkHeader" + i, Location = new Point(0, 4 + i * 28), Size = new Size(20, 20), Enabled = i > 0 };
                m_fields[i] = new ComboBox { Name = "cmbField" + i, Location = new Point(24, 2 + i * 28), Size = new Size(130, 24), DropDownStyle = ComboBoxStyle.DropDownList };
                m_aliases[i] = new TextBox { Name = "txtAlias" + i, Location = new Point(160, 2 + i * 28), Size = new Size(110, 24) };
                m_checks[i].CheckedChanged += (s, e) => { UpdateRow(row); OnAliasChanged(row); };
                // A SelectedIndex of -1 leaves the stored field as it was, so emptying a combo
                // does not lose the choice.
                m_fields[i].SelectedIndexChanged += (s, e) => { if (m_fields[row].SelectedIndex >= 0) m_headerFields[row] = (string)m_fields[row].SelectedItem; };
                m_aliases[i].TextChanged += (s, e) => OnAliasChanged(row);
                Controls.AddRange(new Control[] { m_checks[i], m_fields[i], m_aliases[i] });
            }
            // Checking row 0 fires its CheckedChanged handler. That enables the row's controls and
            // raises HeaderAliasChanged for row 0.
            m_checks[0].Checked = true;
        }

        public IFeatureLayer BoundaryLayer { get; set; }

        /// <summary>Lists the boundary layer's fields in each row, keeping the fields chosen before.</summary>
        public void Init()
        {
            // With no layer, there are no names. Each combo is left empty and gets index
            // Math.Min(i, -1), which is -1.
            IFields fields = BoundaryLayer == null ? null : BoundaryLayer.FeatureClass.Fields;
            string[] names = Enumerable.Range(0, fields == null ? 0 : fields.FieldCount).Select(i => fields.get_Field(i))
                .Where(f => f.Type != esriFieldType.esriFieldTypeGeometry).Select(f => f.Name).ToArray();
            // The copy is taken first, because setting SelectedIndex below rewrites m_headerFields
            // through the combo handler.
            string[] kept = (string[])m_headerFields.Clone();
            for (int i = 0; i < ROWS; i++)
            {
                m_fields[i].Items.Clear();
                m_fields[i].Items.AddRange(names);
                // Example with names [NAME, ID, POP]: a stored POP in row 1 selects index 2. A
                // stored field missing from row 3 falls back to Math.Min(3, 2), which is 2, the
                // last field. Without a stored match, row i gets field i when it exists.
                m_fields[i].SelectedIndex = Array.IndexOf(names, kept[i]) >= 0 ? Array.IndexOf(names, kept[i]) : Math.Min(i, names.Length - 1);
                UpdateRow(i);
            }
        }

        private void UpdateRow(int row)
        {
            m_fields[row].Enabled = m_aliases[row].Enabled = m_checks[row].Checked;
        }

        private void OnAliasChanged(int row)
        {
            m_current = row;
            if (HeaderAliasChanged != null)
                HeaderAliasChanged(this, EventArgs.Empty);
        }

        public string[] HeaderFields
        {
            // Both accessors copy the array, so callers never share the stored array. A null value
            // is ignored.
            get { return (string[])m_headerFields.Clone(); }
            set { if (value != null) m_headerFields = (string[])value.Clone(); }
        }

        public string[] HeaderAliases
        {
            get { return m_aliases.Select(t => t.Text).ToArray(); }
            // Values past the fifth are ignored. A shorter array sets only the leading rows.
            set { for (int i = 0; value != null && i < ROWS && i < value.Length; i++) m_aliases[i].Text = value[i]; }
        }

        public bool[] FieldsCheckState
        {
            get { return m_checks.Select(c => c.Checked).ToArray(); }
            set { for (int i = 0; value != null && i < ROWS && i < value.Length; i++) m_checks[i].Checked = value[i]; }
        }

        /// <summary>The row last edited.</summary>
        public int GetCurrentIndex() { return m_current; }
        /// <summary>
        /// The index must be between 0 and 4, the row range.
        /// </summary>
        public bool IsHeaderEnabled(int index) { return m_checks[index].Checked; }
        public string GetHeaderAliasByIdx(int index) { return m_aliases[index].Text; }
    }
}
