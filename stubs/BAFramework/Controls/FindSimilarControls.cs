// Stand-in for the product's own .NET framework (dalraRa.Controls): Find Similar's master site and field pickers,
// and the saved field lists.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Windows.Forms;
using BAInterfaces;
using dalraRa.Common;
using ESRI.ArcGIS.Carto;
using ESRI.ArcGIS.esriSystem;
using ESRI.ArcGIS.Geodatabase;

namespace dalraRa.Controls.GPControls
{
    /// <summary>Picks the master site among a layer's features, listed by name and object ID.</summary>
    public class GPFindSimilarMasterSiteCtrl : UserControl
    {
        private readonly ComboBox m_combo = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList, Dock = DockStyle.Fill };
        private readonly List<int> m_ids = new List<int>();
        private IFeatureLayer m_layer;

        public GPFindSimilarMasterSiteCtrl()
        {
            Height = 21;
            Controls.Add(m_combo);
        }

        public IFeatureLayer SitesLayer
        {
            get { return m_layer; }
            set
            {
                m_layer = value;
                m_ids.Clear();
                m_combo.Items.Clear();
                if (value == null || value.FeatureClass == null)
                    return;
                int name = new MetadataValues(value).FindDisplayNameField();
                foreach (IFeature f in value.FeatureClass.Features)
                {
                    m_ids.Add(f.OID);
                    m_combo.Items.Add((name >= 0 ? Convert.ToString(f.get_Value(name), CultureInfo.InvariantCulture) + " " : "") + "(" + f.OID + ")");
                }
                if (m_ids.Count > 0)
                    m_combo.SelectedIndex = 0;
            }
        }

        public int Count { get { return m_ids.Count; } }

        /// <summary>The chosen site's object ID, -1 when none.</summary>
        public int SelectedId
        {
            get { return m_combo.SelectedIndex < 0 ? -1 : m_ids[m_combo.SelectedIndex]; }
            set { m_combo.SelectedIndex = m_ids.IndexOf(value); }
        }

        /// <summary>The chosen site's feature ID as the analysis takes it ("" when none).</summary>
        public string SelectedName
        {
            get { return SelectedId < 0 ? "" : SelectedId.ToString(CultureInfo.InvariantCulture); }
        }
    }

    /// <summary>Picks the fields Find Similar's ordinary way compares sites on: the sites layer's numeric fields
    /// and the BA data's variables, each with the tolerance (percent) allowed.</summary>
    public class GPFindSimilarFieldsOrdinaryCtrl : UserControl
    {
        public delegate void OnLock();
        public delegate void OnUnlock();
        public event OnLock Lock;
        public event OnUnlock Unlock;

        private readonly CheckedListBox m_list = new CheckedListBox { Location = new Point(0, 0), Size = new Size(268, 200), CheckOnClick = true, Name = "fieldsList" };
        private readonly Label m_toleranceLabel = new Label { Location = new Point(0, 208), Size = new Size(150, 20), Text = "Tolerance (%):" };
        private readonly NumericUpDown m_tolerance = new NumericUpDown { Location = new Point(150, 206), Width = 60, Minimum = 1, Maximum = 100, Value = 10, Name = "tolerance" };
        private ArrayList m_available = new ArrayList();

        public GPFindSimilarFieldsOrdinaryCtrl()
        {
            Size = new Size(268, 232);
            Controls.AddRange(new Control[] { m_list, m_toleranceLabel, m_tolerance });
            m_list.ItemCheck += (s, e) => BeginInvokeIfCreated(RaiseLockState);
        }

        public IFeatureLayer FieldsLayer { get; set; }
        public IFeatureLayer BDSFeatureLayer { get; set; }
        public IEnumerable<Variable> Variables { get; set; }

        public int FieldsCount { get { return m_available.Count; } }

        /// <summary>Lists the fields layer's numeric fields and the variables.</summary>
        public void Init()
        {
            m_available = FieldsLayer == null ? new ArrayList() : GetLayerFields(FieldsLayer);
            foreach (Variable v in Variables ?? Enumerable.Empty<Variable>())
                m_available.Add(DemoField(v));
            m_list.Items.Clear();
            foreach (FSFields f in m_available)
                m_list.Items.Add(f);
        }

        public ArrayList SelectedFields
        {
            get
            {
                ArrayList selected = new ArrayList();
                foreach (FSFields f in m_list.CheckedItems)
                {
                    f.Prc = (double)m_tolerance.Value;
                    selected.Add(f);
                }
                return selected;
            }
        }

        /// <summary>The chosen fields, written "KIND:NAME|TOLERANCE;…".</summary>
        public string SelectedElements
        {
            get { return ConvertToString(SelectedFields); }
            set
            {
                ArrayList selected = new ArrayList();
                RestoreSelectedFiedsList(value, m_available, ref selected);
                for (int i = 0; i < m_list.Items.Count; i++)
                    m_list.SetItemChecked(i, selected.Contains(m_list.Items[i]));
                if (selected.Count > 0)
                    m_tolerance.Value = (decimal)Math.Max(1, Math.Min(100, ((FSFields)selected[0]).Prc));
                RaiseLockState();
            }
        }

        private void BeginInvokeIfCreated(Action action)
        {
            if (IsHandleCreated)
                BeginInvoke(action);
            else
                action();
        }

        /// <summary>Locks the page while no field is chosen.</summary>
        private void RaiseLockState()
        {
            if (m_list.CheckedItems.Count == 0)
            {
                if (Lock != null) Lock();
            }
            else if (Unlock != null)
                Unlock();
        }

        private static FSFields DemoField(Variable v)
        {
            return new FSFields { Name = v.Name, Alias = v.Alias, Category = v.Category, DisplayName = v.Category, IsDemoField = true, LayerType = enumLayerType.Sum };
        }

        /// <summary>The layer's numeric fields (its object ID left out); none without a layer.</summary>
        public static ArrayList GetLayerFields(IFeatureLayer layer)
        {
            ArrayList list = new ArrayList();
            if (layer == null)
                return list;
            IFields fields = layer.FeatureClass.Fields;
            for (int i = 0; i < fields.FieldCount; i++)
            {
                IField f = fields.get_Field(i);
                if (DBUtilities.IsFieldNumeric(f) && f.Type != esriFieldType.esriFieldTypeOID)
                    list.Add(new FSFields { Name = f.Name, Alias = f.AliasName, Category = layer.Name, DisplayName = layer.Name, LayerType = enumLayerType.Foreground });
            }
            return list;
        }

        /// <summary>The fields a Find Similar can use: the fields layer's and the BA data's variables.</summary>
        public static void FillAvailableFiedsList(IFeatureLayer fieldsLayer, IFeatureLayer bdsLayer, ref ArrayList list)
        {
            list = GetLayerFields(fieldsLayer);
            foreach (Variable v in DataCollectionHelper.GetVariables())
                list.Add(DemoField(v));
        }

        public static string ConvertToString(ArrayList fields)
        {
            return string.Join(";", fields.Cast<FSFields>().Select(f => f.GetKey() + "|" + f.Prc.ToString(CultureInfo.InvariantCulture)));
        }

        /// <summary>The saved selection's fields, as the available list holds them (those it lacks are left out).</summary>
        public static void RestoreSelectedFiedsList(string text, ArrayList available, ref ArrayList selected)
        {
            selected = new ArrayList();
            foreach (string[] entry in Entries(text))
            {
                FSFields f = available.Cast<FSFields>().FirstOrDefault(a => a.GetKey() == entry[0]);
                if (f == null)
                    continue;
                if (entry.Length > 1)
                    f.Prc = double.Parse(entry[1], CultureInfo.InvariantCulture);
                selected.Add(f);
            }
        }

        /// <summary>The saved selection's fields, made from the saved text alone.</summary>
        public static void RestoreSelectedFiedsList(string text, ref ArrayList selected)
        {
            selected = new ArrayList();
            foreach (string[] entry in Entries(text))
            {
                string[] key = entry[0].Split(new[] { ':' }, 2);
                bool demo = key[0] == "SUM";
                selected.Add(new FSFields
                {
                    Name = key[1], Alias = key[1], IsDemoField = demo, LayerType = demo ? enumLayerType.Sum : enumLayerType.Foreground,
                    Prc = entry.Length > 1 ? double.Parse(entry[1], CultureInfo.InvariantCulture) : 10
                });
            }
        }

        private static IEnumerable<string[]> Entries(string text)
        {
            return (text ?? "").Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries).Select(e => e.Split('|')).Where(e => e[0].Contains(":"));
        }
    }
}

namespace dalraRa.Controls.Controls
{
    /// <summary>The user's saved lists of fields: picking one selects its fields; saving keeps the fields chosen.</summary>
    public class FieldsListsControl : UserControl
    {
        public delegate void MyHandler();
        public event MyHandler onChangeIndex;
        public event MyHandler onSaveUserList;

        private class FieldList : IFieldList
        {
            public string Name { get; set; }
            public IArray ListVisibleFields { get; set; }
            public override string ToString() { return Name; }
        }

        private static FieldListManagerClass Lists
        {
            get { return (FieldListManagerClass)new FieldListManagerFactoryClass().GetFieldListManager; }
        }
        private readonly ComboBox m_combo = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList, Location = new Point(0, 0), Width = 180 };
        private readonly Button m_save = new Button { Text = "Save list", Location = new Point(186, 0), Width = 80 };

        public FieldsListsControl()
        {
            Size = new Size(268, 24);
            Controls.Add(m_combo);
            Controls.Add(m_save);
            IArray lists = Lists.GetListsFields;
            for (int i = 0; i < lists.Count; i++)
                m_combo.Items.Add(lists.get_Element(i));
            m_combo.DisplayMember = "Name";
            m_combo.SelectedIndexChanged += (s, e) => { if (onChangeIndex != null) onChangeIndex(); };
            m_save.Click += (s, e) => { if (onSaveUserList != null) onSaveUserList(); };
        }

        public IFieldList CurrentFieldList { get { return m_combo.SelectedItem as IFieldList; } }

        /// <summary>Keeps the fields as a new list of the user's.</summary>
        public IArray SetListSelectedFields
        {
            set
            {
                FieldList list = new FieldList { Name = "User list " + (Lists.GetListsFields.Count + 1), ListVisibleFields = value };
                Lists.Add(list);
                m_combo.Items.Add(list);
            }
        }
    }
}
