/*
 * Keeps the chosen field names in m_selected, which is the only record of the choice. Setting
 * Fields, FieldsFilter or FieldsList, or clicking an arrow button, calls Reload. Reload rebuilds
 * both lists from the fields the filter allows and the current choice. The available column shows
 * the allowed fields not yet chosen. The captions are formatted with the count each column holds
 * and the count the filter allows. The arrow buttons raise onChangeState only after that rebuild.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using ESRI.ArcGIS.Geodatabase;

namespace dalraRa.Reports
{
    /// <summary>
    /// Two columns of fields: those of the layer still available (as the filter allows) and those chosen,
    /// moved between them with the arrow buttons. The chosen fields are kept as "FIELD;FIELD".
    /// </summary>
    public class FieldsColumnsControl : UserControl
    {
        public enum FCFieldsFilters { fcffNonSystemFields, fcffNumericFields }

        public delegate void myHandler();
        public event myHandler onChangeState;

        private readonly Label lblAvailable = new Label { Location = new Point(0, 0), Size = new Size(200, 16) };
        private readonly Label lblSelected = new Label { Location = new Point(250, 0), Size = new Size(200, 16) };
        private readonly ListBox lstAvailable = new ListBox { Name = "lstAvailable", Location = new Point(0, 18), Size = new Size(200, 200), SelectionMode = SelectionMode.MultiExtended };
        private readonly ListBox lstSelected = new ListBox { Name = "lstSelected", Location = new Point(250, 18), Size = new Size(200, 200), SelectionMode = SelectionMode.MultiExtended };
        private readonly Button btnAdd = new Button { Name = "btnAdd", Text = ">", Location = new Point(207, 80), Size = new Size(36, 24) };
        private readonly Button btnRemove = new Button { Name = "btnRemove", Text = "<", Location = new Point(207, 110), Size = new Size(36, 24) };
        /// <summary>
        /// When this is null, no field is allowed and the choice is not pruned.
        /// </summary>
        private ITableFields m_fields;
        private FCFieldsFilters m_filter;
        /// <summary>
        /// Names keep the order in which they were added, and FieldsList joins them in that order.
        /// </summary>
        private List<string> m_selected = new List<string>();

        public FieldsColumnsControl()
        {
            Controls.AddRange(new Control[] { lblAvailable, lblSelected, lstAvailable, lstSelected, btnAdd, btnRemove });
            btnAdd.Click += (s, e) => Move(lstAvailable, true);
            btnRemove.Click += (s, e) => Move(lstSelected, false);
            Prompt1 = Prompt2 = "({0}/{1})";
        }

        /// <summary>The captions of the columns: {0} the fields listed, {1} all the fields the filter allows.</summary>
        public string Prompt1 { get; set; }
        public string Prompt2 { get; set; }
        public string DefaultCategoryName { get; set; }
        public bool DisplayTreeView { get; set; }

        public ITableFields Fields
        {
            get { return m_fields; }
            set { m_fields = value; Reload(); }
        }

        public FCFieldsFilters FieldsFilter
        {
            get { return m_filter; }
            set { m_filter = value; Reload(); }
        }

        public string FieldsList
        {
            get { return string.Join(";", m_selected); }
            // For example, "POP;;INCOME" becomes POP and INCOME, and null becomes an empty choice.
            set { m_selected = (value ?? "").Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries).ToList(); Reload(); }
        }

        private IEnumerable<string> AllowedFields()
        {
            for (int i = 0; m_fields != null && i < m_fields.FieldCount; i++)
            {
                IField f = m_fields.get_Field(i);
                // OID and geometry fields are never listed, whichever filter is set.
                bool system = f.Type == esriFieldType.esriFieldTypeOID || f.Type == esriFieldType.esriFieldTypeGeometry;
                bool numeric = f.Type == esriFieldType.esriFieldTypeInteger || f.Type == esriFieldType.esriFieldTypeSmallInteger
                    || f.Type == esriFieldType.esriFieldTypeDouble || f.Type == esriFieldType.esriFieldTypeSingle;
                // The numeric filter also requires one of the four numeric types. A text field is
                // therefore shown only under the non-system filter.
                if (!system && (m_filter == FCFieldsFilters.fcffNonSystemFields || numeric))
                    yield return f.Name;
            }
        }

        private void Reload()
        {
            List<string> allowed = AllowedFields().ToList();
            // The choice is pruned only once fields are known. A FieldsList set before Fields is
            // therefore kept until Fields arrives, and then names the layer lacks are dropped.
            if (m_fields != null)
                m_selected = m_selected.Where(allowed.Contains).ToList();
            lstAvailable.Items.Clear();
            // Available fields are the allowed ones minus the chosen ones, in the layer's field
            // order.
            lstAvailable.Items.AddRange(allowed.Where(f => !m_selected.Contains(f)).ToArray<object>());
            lstSelected.Items.Clear();
            lstSelected.Items.AddRange(m_selected.ToArray<object>());
            // For example, with 10 allowed fields and 3 chosen, the default captions read "(7/10)"
            // and "(3/10)".
            lblAvailable.Text = string.Format(Prompt1 ?? "", lstAvailable.Items.Count, allowed.Count);
            lblSelected.Text = string.Format(Prompt2 ?? "", lstSelected.Items.Count, allowed.Count);
        }

        private void Move(ListBox from, bool add)
        {
            // The add button works only on the available list, which never shows a chosen field,
            // so adding creates no duplicates. Remove drops the first match.
            foreach (string field in from.SelectedItems.Cast<string>().ToList())
            {
                if (add)
                    m_selected.Add(field);
                else
                    m_selected.Remove(field);
            }
            Reload();
            // The event fires after Reload, so handlers read the updated FieldsList and lists.
            if (onChangeState != null)
                onChangeState();
        }
    }
}
