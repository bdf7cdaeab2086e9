// Stand-in for the product's own .NET framework (dalraRa.Controls): the layer and field pickers of the pages.
// A layer picker lists the focus map's layers of the asked kind; a field picker lists a layer's fields.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using BAInterfaces;
using dalraRa.Common;
using dalraRa.Controls.Controls;
using dalraRa.Controls.GPControls;
using ESRI.ArcGIS.ArcMapUI;
using ESRI.ArcGIS.Carto;
using IApplication = ESRI.ArcGIS.Framework.IApplication;
using ESRI.ArcGIS.Geodatabase;
using ESRI.ArcGIS.Geometry;

namespace dalraRa.Controls
{
    /// <summary>Layer filters by state: none, or the layers with selected features first.</summary>
    [Flags]
    public enum FilterFlags { feaNone = 0, feaSelected = 32768 }

    public static class ControlsFileTypes
    {
        public const FileTypes ftNone = FileTypes.NotSet;
    }

    /// <summary>A picker of one dataset among a list, with an optional "none" entry.</summary>
    public class SourceGroup : UserControl
    {
        protected readonly ComboBox m_combo = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList, Dock = DockStyle.Fill };

        public SourceGroup()
        {
            Height = 21;
            Controls.Add(m_combo);
        }

        public object ExclusionItems { get; set; }
        public string NoneItemText { get; set; }
        public bool ShowNoneValue { get; set; }
        public bool NoneValue { get; set; }
        public string SelectedPath { get; set; }

        public virtual int SelectedIndex
        {
            get { return m_combo.SelectedIndex; }
            set { if (value < m_combo.Items.Count) m_combo.SelectedIndex = value; }
        }

        public int ListCount { get { return m_combo.Items.Count; } }
    }

    /// <summary>Wide WPF combo box that shows its full text as a tool tip.</summary>
    public class ComboBoxWithAutoToolTip : System.Windows.Controls.ComboBox
    {
    }

    public static class ControlUtilities
    {
        /// <summary>Fits a grid's scrolling to the Windows theme: the stand-in grid has no theme to fit.</summary>
        public static void NormalizeC1FlexGrid(C1.Win.C1FlexGrid.C1FlexGrid grid) { }

        /// <summary>The icon of a kind of repository item (a blank 16x16 placeholder: the product's icons are not here).</summary>
        public static System.Windows.Media.ImageSource GetRepositoryItemIcon(string resourceName)
        {
            return System.Windows.Media.Imaging.BitmapSource.Create(16, 16, 96, 96, System.Windows.Media.PixelFormats.Bgra32, null, new byte[16 * 16 * 4], 16 * 4);
        }

        /// <summary>Selects the first layer whose BA metadata gives it the asked role, else the first layer.</summary>
        public static void SelectFirstLayer(LayersComboboxCtrl combo, object application, MetadataValues.LayerTypes layerType)
        {
            for (int i = 0; i < combo.ListCount; i++)
            {
                IFeatureLayer layer = combo.GetLayer(i) as IFeatureLayer;
                if (layer != null && (new MetadataValues(layer).LayerType & layerType) != 0)
                {
                    combo.SelectedIndex = i;
                    return;
                }
            }
            if (combo.ListCount > 0)
                combo.SelectedIndex = 0;
        }

        /// <summary>Selects the first layer of the list.</summary>
        public static void SelectFirstLayer(LayersComboboxCtrl combo, object application)
        {
            if (combo.ListCount > 0)
                combo.SelectedIndex = 0;
        }

        /// <summary>Selects the field that names the features (NAME, or one ending in NAME).</summary>
        public static void SelectNameField(TVCombobox combo)
        {
            SelectField(combo, n => n == "NAME", n => n.EndsWith("NAME"));
        }

        public static void SelectIDField(TVCombobox combo)
        {
            SelectField(combo, n => n == "ID" || n.EndsWith("_ID") || n.EndsWith("ID"));
        }

        public static void SelectStoreIDField(TVCombobox combo)
        {
            SelectField(combo, n => n.Contains("STORE") && n.Contains("ID"), n => n == "ID" || n.EndsWith("ID"));
        }

        public static void SelectLinkField(TVCombobox combo)
        {
            SelectField(combo, n => n.Contains("STORE") && n.Contains("ID"), n => n.EndsWith("ID") && n != "ID");
        }

        /// <summary>Selects, in the list or in the tree, the fields whose names the field list holds; returns them.</summary>
        public static List<FSFields> SelectVisibleFields(ESRI.ArcGIS.esriSystem.IArray listFields, bool listMode, ListView list, C1.Win.C1FlexGrid.C1FlexGrid tree)
        {
            HashSet<string> names = new HashSet<string>(Enumerable.Range(0, listFields.Count).Select(i => Convert.ToString(listFields.get_Element(i))), StringComparer.OrdinalIgnoreCase);
            List<FSFields> selected = new List<FSFields>();
            if (listMode)
            {
                foreach (ListViewItem item in list.Items)
                {
                    FSFields f = item.Tag as FSFields;
                    item.Selected = f != null && names.Contains(f.Name);
                    if (item.Selected)
                        selected.Add(f);
                }
            }
            else
            {
                for (int i = 0; i < tree.Rows.Count; i++)
                {
                    FSFields f = tree.Rows[i].UserData as FSFields;
                    tree.Rows[i].Selected = f != null && names.Contains(f.Name);
                    if (tree.Rows[i].Selected)
                        selected.Add(f);
                }
            }
            return selected;
        }

        /// <summary>Selects the first field whose upper-case name passes the first test that any field passes, else the first field.</summary>
        private static void SelectField(TVCombobox combo, params Func<string, bool>[] tests)
        {
            foreach (Func<string, bool> test in tests)
                foreach (string name in combo.FieldNames)
                    if (test(name.ToUpperInvariant()))
                    {
                        combo.SelectedFieldName = name;
                        return;
                    }
            if (combo.FieldsCount > 0)
                combo.SelectedIndex = 0;
        }
    }
}

namespace dalraRa.Controls.Controls
{
    public class LayersComboboxCtrl : SourceGroup, BAControls.ILayersCombobox
    {
        BAControls.LayersFilterType BAControls.ILayersCombobox.Filter
        {
            get { return (BAControls.LayersFilterType)(int)Filter; }
            set { Filter = value; }
        }

        public delegate void SelectedDatasetChanged(object sender, EventArgs e);
        public event SelectedDatasetChanged OnSelectedDatasetChanged;

        /// <summary>Which layers are listed: geometry bits (MetadataValues.LayerTypes Point, Line, Polygon; none leaves it to
        /// DatasetType), BA layer type bits (Target, esriAnalysisLayer, Trade_Area), enumBALayersFilter.AsBDS.</summary>
        public struct FilterType
        {
            public const int POLYGONFEATURELAYER = (int)(MetadataValues.LayerTypes.Polygon | MetadataValues.LayerTypes.Feature);
            private int m_value;
            public static implicit operator FilterType(int value) { return new FilterType { m_value = value }; }
            public static implicit operator FilterType(MetadataValues.LayerTypes value) { return (int)value; }
            public static implicit operator FilterType(Filters value) { return (int)value; }
            public static implicit operator FilterType(LayerComboFilters value) { return (int)value; }
            public static implicit operator FilterType(GPValueFilter value) { return (int)value; }
            public static implicit operator FilterType(BAEnumAscDesc value) { return (int)value; }
            public static implicit operator FilterType(LayersComboFilter value) { return (int)value; }
            public static implicit operator FilterType(dalraRa.Controls.FilterFlags value) { return (int)value; }
            public static implicit operator FilterType(LayerFilter value) { return (int)value; }
            public static implicit operator FilterType(FilterOptions value) { return (int)value; }
            public static implicit operator FilterType(enumFilter value) { return (int)value; }
            public static implicit operator FilterType(BAControls.LayersFilterType value) { return (int)value; }
            public static implicit operator FilterType(BaseCheckboxFilterLayerCombobox.LayerFilter value) { return (int)value; }
            public static implicit operator int(FilterType value) { return value.m_value; }
            public static bool operator ==(FilterType a, FilterType b) { return a.m_value == b.m_value; }
            public static bool operator !=(FilterType a, FilterType b) { return a.m_value != b.m_value; }
            public override bool Equals(object obj) { return obj is FilterType && ((FilterType)obj).m_value == m_value; }
            public override int GetHashCode() { return m_value; }
        }

        /// <summary>Layers the picker keeps to besides their geometry: those that can be edited, in the map's coordinate system.</summary>
        [Flags]
        public enum LayerComboFilters { flEditable = 256, flCompatible = 512 }

        /// <summary>Kinds of layer listed (no geometry bits: the dataset type decides).</summary>
        public enum FilterOptions { IncludeFeatureLayers = 16 }

        /// <summary>Layers listed by geometry, as the older pages name them.</summary>
        public enum enumFilter { fPointLayers = MetadataValues.LayerTypes.Point, fPolygonLayers = MetadataValues.LayerTypes.Polygon }

        public static class FileTypes
        {
            public const dalraRa.Common.FileTypes Esri = dalraRa.Common.FileTypes.Esri;
        }

        private readonly List<ILayer> m_layers = new List<ILayer>();
        private readonly List<ILayer> m_added = new List<ILayer>();
        private IApplication m_application;
        private DatasetTypes m_datasetType;
        private FilterType m_filter;
        private ILayer m_selected;
        private bool m_reloading;

        public LayersComboboxCtrl()
        {
            m_combo.SelectedIndexChanged += (s, e) => Select(m_combo.SelectedIndex >= 0 ? m_layers[m_combo.SelectedIndex] : null);
        }

        public bool BDSOnTop { get; set; }
        public bool CanOpenFromFile { get; set; }
        public bool ExpandGroupLayers { get; set; }
        public dalraRa.Common.FileTypes FileType { get; set; }
        public uint HelpID { get; set; }
        public string LayerComboName { get; set; }

        public IApplication Application
        {
            get { return m_application; }
            set { m_application = value; Reload(); }
        }

        public DatasetTypes DatasetType
        {
            get { return m_datasetType; }
            set { m_datasetType = value; Reload(); }
        }

        public FilterType Filter
        {
            get { return m_filter; }
            set { m_filter = value; Reload(); }
        }

        public IDataset SelectedDataset { get { return m_selected as IDataset; } }
        public ILayer SelectedLayer { get { return m_selected; } }

        public string SelectedName
        {
            get { return m_selected == null ? "" : m_selected.Name; }
            set
            {
                int i = m_layers.FindIndex(l => l != null && l.Name == value);
                if (i >= 0)
                    m_combo.SelectedIndex = i;
            }
        }

        public ILayer GetLayer(int index) { return m_layers[index]; }

        /// <summary>The layers listed (the "none" entry left out).</summary>
        public IList<ILayer> DatasetsList { get { return m_layers.Where(l => l != null).ToList(); } }

        /// <summary>Selects the BA data layer (the map's BA data store layer), where the list holds it.</summary>
        public void SelectDefaultHierarchy()
        {
            int i = m_layers.FindIndex(l => l != null && Utilities.IsLayerBDS(l));
            if (i >= 0)
                m_combo.SelectedIndex = i;
        }

        /// <summary>Selects the first layer whose name holds one of the names, tried in their order.</summary>
        public void SelectSimilar(string[] names)
        {
            foreach (string name in names)
            {
                int i = m_layers.FindIndex(l => l != null && l.Name.IndexOf(name, StringComparison.OrdinalIgnoreCase) >= 0);
                if (i >= 0)
                {
                    m_combo.SelectedIndex = i;
                    return;
                }
            }
        }

        /// <summary>Adds a layer that is not in the map to the list.</summary>
        public void AddLayer(ILayer layer)
        {
            m_added.Add(layer);
            Reload();
        }

        /// <summary>Whether the layer passes the filter: its BA layer type (stores, customers, trade areas) where the filter
        /// names one, the BA data layer where it asks for it, and its geometry.</summary>
        private bool Accepts(ILayer layer)
        {
            IFeatureLayer fl = layer as IFeatureLayer;
            if (fl == null || fl.FeatureClass == null)
                return false;
            int baTypes = (int)m_filter & (int)(MetadataValues.LayerTypes.Target | MetadataValues.LayerTypes.esriAnalysisLayer | MetadataValues.LayerTypes.Trade_Area);
            if (baTypes != 0 && ((int)new MetadataValues(fl).LayerType & baTypes) == 0)
                return false;
            if (((int)m_filter & (int)enumBALayersFilter.AsBDS) != 0 && !Utilities.IsLayerBDS(layer))
                return false;
            int geometry = (int)m_filter & (int)(MetadataValues.LayerTypes.Point | MetadataValues.LayerTypes.Line | MetadataValues.LayerTypes.Polygon);
            if (geometry == 0)
            {
                if (m_datasetType == DatasetTypes.Point || m_datasetType == DatasetTypes.POINT)
                    geometry = (int)MetadataValues.LayerTypes.Point;
                else if (m_datasetType == DatasetTypes.Polygon)
                    geometry = (int)MetadataValues.LayerTypes.Polygon;
                else if (m_datasetType == DatasetTypes.PointOrPolygon)
                    geometry = (int)(MetadataValues.LayerTypes.Point | MetadataValues.LayerTypes.Polygon);
                else
                    return true;
            }
            switch (fl.FeatureClass.ShapeType)
            {
                case esriGeometryType.esriGeometryPoint:
                case esriGeometryType.esriGeometryMultipoint: return (geometry & (int)MetadataValues.LayerTypes.Point) != 0;
                case esriGeometryType.esriGeometryPolyline: return (geometry & (int)MetadataValues.LayerTypes.Line) != 0;
                case esriGeometryType.esriGeometryPolygon: return (geometry & (int)MetadataValues.LayerTypes.Polygon) != 0;
                default: return false;
            }
        }

        private void Reload()
        {
            ILayer previous = m_selected;
            m_layers.Clear();
            IMxDocument doc = m_application == null ? null : m_application.Document as IMxDocument;
            IEnumerable<ILayer> layers = m_added.AsEnumerable();
            if (doc != null)
                layers = layers.Concat(Enumerable.Range(0, doc.FocusMap.LayerCount).Select(doc.FocusMap.get_Layer));
            if (ShowNoneValue)
                m_layers.Add(null);
            m_layers.AddRange(layers.Where(Accepts));
            m_combo.BeginUpdate();
            m_combo.Items.Clear();
            foreach (ILayer l in m_layers)
                m_combo.Items.Add(l == null ? NoneItemText ?? "<None>" : l.Name);
            m_combo.EndUpdate();
            // The list keeps the layer chosen before, else takes the first; reloading raises no change event.
            int keep = m_layers.IndexOf(previous);
            if (keep < 0 && m_layers.Count > 0)
                keep = 0;
            m_reloading = true;
            try
            {
                m_selected = null;
                m_combo.SelectedIndex = keep;
                if (keep < 0)
                    Select(null);
            }
            finally
            {
                m_reloading = false;
            }
        }

        private void Select(ILayer layer)
        {
            bool changed = layer != m_selected;
            m_selected = layer;
            FeatureClassCsv fc = layer is IFeatureLayer ? ((IFeatureLayer)layer).FeatureClass as FeatureClassCsv : null;
            SelectedPath = fc == null ? null : fc.Path;
            if (changed && !m_reloading && OnSelectedDatasetChanged != null)
                OnSelectedDatasetChanged(this, EventArgs.Empty);
        }
    }

    /// <summary>A layer picker whose filter a check box can widen (the parts kept checked and unchecked).</summary>
    public class BaseCheckboxFilterLayerCombobox : LayersComboboxCtrl
    {
        public enum LayerFilter { LF_POLYGON = MetadataValues.LayerTypes.Polygon }

        public int CheckedFilterPart { get; set; }
        public int UncheckedFilterPart { get; set; }
        public bool UseCheckboxFilter { get; set; }
        public bool UseBDSLayersOnly { get; set; }
    }

    /// <summary>The layer picker of the ranking report's layer page.</summary>
    public class AdvancedLayersControl : BaseCheckboxFilterLayerCombobox { }
}

namespace dalraRa.Controls.GPControls
{
    /// <summary>A picker of one field of a layer or table, of the kinds FieldsFilter allows.</summary>
    public class TVCombobox : UserControl
    {
        public delegate void SelectedFieldChanged(object sender, EventArgs e);
        public delegate void SelectedIndexChanged();
        public event SelectedFieldChanged OnSelectedFieldChanged;
        public event SelectedIndexChanged OnSelectedIndexChanged;

        private const string NONE = "<None>";
        private readonly ComboBox m_combo = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList, Dock = DockStyle.Fill };
        private readonly List<string> m_names = new List<string>();
        private ITableFields m_fields;
        private tvComboBoxFieldsFilters m_filter;
        private bool m_none;

        public TVCombobox()
        {
            Height = 21;
            Controls.Add(m_combo);
            m_combo.SelectedIndexChanged += (s, e) =>
            {
                if (OnSelectedFieldChanged != null) OnSelectedFieldChanged(this, EventArgs.Empty);
                if (OnSelectedIndexChanged != null) OnSelectedIndexChanged();
            };
        }

        public bool ShowBDSSummarizations { get; set; }
        public bool ShowSummarizations { get; set; }

        /// <summary>The BA variables listed besides the fields (none here).</summary>
        public object Variables { get; set; }

        public ITableFields Fields
        {
            get { return m_fields; }
            set { m_fields = value; Reload(); }
        }

        public tvComboBoxFieldsFilters FieldsFilter
        {
            get { return m_filter; }
            set { m_filter = value; Reload(); }
        }

        public bool NoneFieldPresent
        {
            get { return m_none; }
            set { m_none = value; Reload(); }
        }

        /// <summary>The fields listed (the "none" entry left out).</summary>
        public IEnumerable<string> FieldNames { get { return m_names.Where(n => n != NONE); } }

        public int FieldsCount { get { return FieldNames.Count(); } }

        public int SelectedIndex
        {
            get { return m_combo.SelectedIndex; }
            set { if (value < m_combo.Items.Count) m_combo.SelectedIndex = value; }
        }

        /// <summary>The chosen field's name, "" when none; setting a name the list lacks leaves the choice as it is.</summary>
        /// <summary>Selects the first field whose name holds the text (or equals it, where asked).</summary>
        public bool SelectSimilarFieldName(string name, bool ignoreCase, bool wholeName)
        {
            StringComparison c = ignoreCase ? StringComparison.OrdinalIgnoreCase : StringComparison.Ordinal;
            string field = name == null ? null : FieldNames.FirstOrDefault(n => wholeName ? string.Equals(n, name, c) : n.IndexOf(name, c) >= 0);
            if (field != null)
                SelectedFieldName = field;
            return field != null;
        }

        /// <summary>The chosen field's alias, "" when none.</summary>
        public string SelectedFieldAlias { get { return SelectedFieldName.Length == 0 ? "" : SelectedName; } }

        public string SelectedFieldName
        {
            get
            {
                int i = m_combo.SelectedIndex;
                return i < 0 || m_names[i] == NONE ? "" : m_names[i];
            }
            set
            {
                int i = m_names.FindIndex(n => string.Equals(n, value, StringComparison.OrdinalIgnoreCase));
                if (i >= 0)
                    m_combo.SelectedIndex = i;
            }
        }

        /// <summary>The chosen field as shown (its alias).</summary>
        public string SelectedName
        {
            get { return m_combo.SelectedIndex < 0 ? "" : (string)m_combo.Items[m_combo.SelectedIndex]; }
            set { m_combo.SelectedIndex = m_combo.Items.IndexOf(value ?? ""); }
        }

        private bool Accepts(IField field)
        {
            esriFieldType t = field.Type;
            bool integer = t == esriFieldType.esriFieldTypeInteger || t == esriFieldType.esriFieldTypeSmallInteger;
            bool numeric = integer || t == esriFieldType.esriFieldTypeDouble || t == esriFieldType.esriFieldTypeSingle;
            switch (m_filter)
            {
                case tvComboBoxFieldsFilters.tvAllIntegerFields: return integer;
                case tvComboBoxFieldsFilters.tvStringFields: return t == esriFieldType.esriFieldTypeString;
                case tvComboBoxFieldsFilters.tvComboFilterStringAndNumeric: return numeric || t == esriFieldType.esriFieldTypeString;
                case tvComboBoxFieldsFilters.tvAllNumericFields: return numeric;
                case tvComboBoxFieldsFilters.DOUBLE_FIELDS: return t == esriFieldType.esriFieldTypeDouble || t == esriFieldType.esriFieldTypeSingle;
                case tvComboBoxFieldsFilters.tvfIDFiledOnly: return integer || t == esriFieldType.esriFieldTypeString;
                default: return t != esriFieldType.esriFieldTypeGeometry && t != esriFieldType.esriFieldTypeBlob;
            }
        }

        private void Reload()
        {
            string previous = SelectedFieldName;
            m_combo.SelectedIndex = -1;
            m_names.Clear();
            m_combo.Items.Clear();
            if (m_none)
            {
                m_names.Add(NONE);
                m_combo.Items.Add(NONE);
            }
            if (m_fields != null)
                for (int i = 0; i < m_fields.FieldCount; i++)
                {
                    IField f = m_fields.get_Field(i);
                    if (!Accepts(f))
                        continue;
                    m_names.Add(f.Name);
                    m_combo.Items.Add(f.AliasName);
                }
            // Keeps the field chosen before where the new list has it, else takes the first.
            SelectedFieldName = previous;
            if (m_combo.SelectedIndex < 0 && m_combo.Items.Count > 0)
                m_combo.SelectedIndex = 0;
        }
    }
}

namespace dalraRa.Controls.Controls
{
    /// <summary>The file picker's options, as the layer pickers name them.</summary>
    public static class OpenFileCtrl
    {
        public static class FileOptions
        {
            public const dalraRa.Common.FileTypes None = dalraRa.Common.FileTypes.NotSet;
        }
    }
}

namespace BAControls
{
    /// <summary>Which layers a layer picker lists, as the product's COM controls name it (no geometry restriction).</summary>
    public enum LayersFilterType { LayersAll = 0, FeatureClassFilter = 16 }

    public interface ILayersCombobox
    {
        LayersFilterType Filter { get; set; }
    }
}
