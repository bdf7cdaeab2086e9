// Stand-in for the product's own .NET framework (dalraRa.Controls): the weight field and report format pickers.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using BAInterfaces;
using dalraRa.Common;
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
    public delegate void FormatsChanged();

    public class ReportFormatsControl : UserControl
    {
        private static readonly string[] Known = { "pdf", "xlsx", "s.xlsx", "html" };
        private readonly List<CheckBox> m_boxes = new List<CheckBox>();

        public ReportFormatsControl()
        {
            Size = new Size(268, 86);
            foreach (string f in Known)
                AddFormat(f);
        }

        private void AddFormat(string extension)
        {
            CheckBox b = new CheckBox { Text = extension, Location = new Point(m_boxes.Count / 4 * 130, m_boxes.Count % 4 * 20), Width = 120 };
            b.CheckedChanged += (s, e) => { if (OnFormatsChanged != null) OnFormatsChanged(); };
            m_boxes.Add(b);
            Controls.Add(b);
        }

        private dalraRa.ReportingRuntime.FormatDescription[] m_additional = new dalraRa.ReportingRuntime.FormatDescription[0];

        /// <summary>Formats offered besides the standard ones (by their extension).</summary>
        public dalraRa.ReportingRuntime.FormatDescription[] AdditionalFormats
        {
            get { return m_additional; }
            set
            {
                m_additional = value ?? new dalraRa.ReportingRuntime.FormatDescription[0];
                foreach (dalraRa.ReportingRuntime.FormatDescription f in m_additional.Where(f => m_boxes.All(b => b.Text != f.HtmlExtType)))
                    AddFormat(f.HtmlExtType);
            }
        }

        public bool StitchReport { get; set; }

        public event FormatsChanged OnFormatsChanged;

        /// <summary>The formats that can be chosen (null: all); the others are unticked and disabled.</summary>
        public string[] AvailableFormats
        {
            get { return m_available; }
            set
            {
                m_available = value;
                foreach (CheckBox b in m_boxes)
                {
                    b.Enabled = value == null || value.Contains(b.Text);
                    b.Checked &= b.Enabled;
                }
            }
        }
        private string[] m_available;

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

namespace dalraRa.Controls
{
    /// <summary>The report styles a report can be made in; Selected is the style's name.</summary>
    public class ReportStylesComboBox : ComboBox
    {
        public ReportStylesComboBox()
        {
            DropDownStyle = ComboBoxStyle.DropDownList;
            Items.Add("Default");
            SelectedIndex = 0;
        }

        public string Selected
        {
            get { return SelectedItem as string; }
            set { if (value != null && Items.Contains(value)) SelectedItem = value; }
        }
    }
}

namespace dalraRa.Controls.GPControls
{
    /// <summary>A boundary (trade area) layer to report on and the fields that describe its features.</summary>
    public class GPBoundaryLayerCtrl : UserControl
    {
        /// <summary>A boundary layer as a report takes it: the layer, its describing fields and how it is summarized.</summary>
        public class TradeAreaInfo
        {
            public TradeAreaInfo() { }

            /// <summary>The layer with the fields its BA metadata names (store ID, ring ID).</summary>
            public TradeAreaInfo(IFeatureLayer layer)
            {
                Layer = layer;
                BoundaryName = layer == null ? "" : layer.Name;
                BoundaryPath = layer == null ? "" : DBUtilities.GetDatasetFilePath(layer.FeatureClass as IDataset);
                MetadataValues metadata = new MetadataValues(layer);
                StoreIDFieldName = layer == null ? "" : metadata.IDField;
                RingIDFieldName = layer != null && layer.FeatureClass.FindField("RING") >= 0 ? "RING" : "";
            }

            public IFeatureLayer Layer { get; set; }
            public int BoundaryIndex { get; set; }
            public string BoundaryName { get; set; }
            public string BoundaryPath { get; set; }
            public string IDFieldName { get; set; }
            public string RingIDFieldName { get; set; }
            public string StoreIDFieldName { get; set; }
            public string Header1FieldName { get; set; }
            public string Header2FieldName { get; set; }
            public string StoreNameFieldName { get; set; }
            public esriBAReportSummarizationOptions SummarizationOptions { get; set; }
            public string TerritoryLevelName { get; set; }
            public bool UseSelectedOnly { get; set; }
            public bool IsTDLayer { get; set; }
        }

        private readonly dalraRa.Controls.Controls.LayersComboboxCtrl m_layer = new dalraRa.Controls.Controls.LayersComboboxCtrl { Name = "cmbBoundaryLayer", Location = new Point(100, 0), Width = 180 };
        private readonly TVCombobox[] m_fields = new TVCombobox[6];
        private static readonly string[] FieldLabels = { "ID field:", "Store ID field:", "Ring ID field:", "Header 1 field:", "Header 2 field:", "Store name field:" };
        private readonly CheckBox m_useSelected = new CheckBox { Text = "Use selected features only", Location = new Point(0, 184), Width = 280 };
        private readonly Label m_summarizationLabel = new Label { Text = "Summarize:", Location = new Point(0, 213), Width = 98 };
        private readonly ComboBox m_summarization = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList, Location = new Point(100, 210), Width = 180 };
        private TradeAreaInfo m_boundary;

        public delegate bool ValidateLayer(IFeatureLayer layer, bool useSelectedFeatures, IntPtr handle);

        /// <summary>Asks the page whether the layer the user picks can be a boundary layer.</summary>
        public event ValidateLayer ValidateLayerEvent;

        public delegate void BlockControl();

        /// <summary>Raised when there is no layer to pick, so the page holds the wizard.</summary>
        public static event BlockControl Block;

        public GPBoundaryLayerCtrl()
        {
            Size = new Size(282, 240);
            Controls.Add(new Label { Text = "Boundary layer:", Location = new Point(0, 3), Width = 98 });
            Controls.Add(m_layer);
            for (int i = 0; i < m_fields.Length; i++)
            {
                Controls.Add(new Label { Text = FieldLabels[i], Location = new Point(0, 31 + i * 25), Width = 98 });
                Controls.Add(m_fields[i] = new TVCombobox { Location = new Point(100, 28 + i * 25), Width = 180, NoneFieldPresent = i != 0 });
            }
            Controls.Add(m_useSelected);
            Controls.Add(m_summarizationLabel);
            m_summarization.Items.AddRange(new object[] { "Individual features", "Whole layer", "Both" });
            Controls.Add(m_summarization);
            m_layer.OnSelectedDatasetChanged += (s, e) => { if (!CancelEvents) cmbBoundaryLayer_OnSelectedDatasetChanged(s, e); };
            m_useSelected.CheckedChanged += (s, e) => { if (!CancelEvents) Validate(); };
        }

        /// <summary>Fills the field lists from the layer picked and has the page validate it.</summary>
        public void cmbBoundaryLayer_OnSelectedDatasetChanged(object sender, EventArgs e)
        {
            Show(new TradeAreaInfo(SelectedFeatureLayer));
            Validate();
        }

        private void Validate()
        {
            if (SelectedFeatureLayer != null && ValidateLayerEvent != null)
                ValidateLayerEvent(SelectedFeatureLayer, m_useSelected.Checked, Handle);
        }

        public IFeatureLayer SelectedFeatureLayer { get { return m_layer.SelectedDataset as IFeatureLayer; } }
        public bool FirstRun { get; set; }
        public bool IsTDLayer { get; set; }
        public string TerritoryLevel { get; set; }
        public bool UseTradeAreaLayersOnly { get; set; }
        public string NoneItemText { get { return m_layer.NoneItemText; } set { m_layer.NoneItemText = value; } }
        public bool ShowNoneValue { get { return m_layer.ShowNoneValue; } set { m_layer.ShowNoneValue = value; } }
        public bool UseSelected { get { return m_useSelected.Checked; } set { m_useSelected.Checked = value; } }

        public bool ShowSummarizationOptions
        {
            get { return m_summarization.Visible; }
            set { m_summarization.Visible = m_summarizationLabel.Visible = value; }
        }

        /// <summary>Ends editing in the control before its values are read.</summary>
        public void CloseControl()
        {
            m_layer.Focus();
        }

        public bool CancelEvents { get; set; }
        public ESRI.ArcGIS.Framework.IApplication BLApplication { get; set; }
        public DatasetTypes BLDatasetType { get; set; }
        public dalraRa.Controls.Controls.LayersComboboxCtrl.FilterType BLFilter { get; set; }
        public bool CanOpenFromFile { get; set; }

        /// <summary>The boundary shown, as the user has set it.</summary>
        public TradeAreaInfo Boundary
        {
            get
            {
                IFeatureLayer layer = m_layer.SelectedDataset as IFeatureLayer;
                if (layer == null)
                    return m_boundary;
                TradeAreaInfo info = new TradeAreaInfo(layer)
                {
                    BoundaryIndex = m_layer.SelectedIndex,
                    IDFieldName = m_fields[0].SelectedFieldName,
                    StoreIDFieldName = m_fields[1].SelectedFieldName,
                    RingIDFieldName = m_fields[2].SelectedFieldName,
                    Header1FieldName = m_fields[3].SelectedFieldName,
                    Header2FieldName = m_fields[4].SelectedFieldName,
                    StoreNameFieldName = m_fields[5].SelectedFieldName,
                    UseSelectedOnly = m_useSelected.Checked,
                    SummarizationOptions = (esriBAReportSummarizationOptions)Math.Max(0, m_summarization.SelectedIndex),
                    TerritoryLevelName = m_boundary == null ? null : m_boundary.TerritoryLevelName
                };
                return info;
            }
            set
            {
                m_boundary = value;
                if (value != null)
                    m_useSelected.Checked = value.UseSelectedOnly;
            }
        }

        /// <summary>Lists the application's layers and shows the boundary set.</summary>
        public void Init(IntPtr owner)
        {
            bool cancel = CancelEvents;
            CancelEvents = true;
            m_layer.CanOpenFromFile = CanOpenFromFile;
            m_layer.DatasetType = BLDatasetType;
            m_layer.Filter = BLFilter;
            m_layer.Application = BLApplication;
            if (m_boundary != null && !string.IsNullOrEmpty(m_boundary.BoundaryName))
                m_layer.SelectedName = m_boundary.BoundaryName;
            else if (m_layer.ListCount > 0)
                m_layer.SelectedIndex = 0;
            Show(m_boundary != null && m_boundary.BoundaryName == m_layer.SelectedName ? m_boundary : new TradeAreaInfo(SelectedFeatureLayer));
            CancelEvents = cancel;
            if (m_layer.ListCount == 0 && Block != null)
                Block();
        }

        private void Show(TradeAreaInfo info)
        {
            string[] names = { info.IDFieldName, info.StoreIDFieldName, info.RingIDFieldName, info.Header1FieldName, info.Header2FieldName, info.StoreNameFieldName };
            for (int i = 0; i < m_fields.Length; i++)
            {
                m_fields[i].Fields = info.Layer as ITableFields;
                if (!string.IsNullOrEmpty(names[i]))
                    m_fields[i].SelectedFieldName = names[i];
            }
            m_summarization.SelectedIndex = (int)info.SummarizationOptions;
        }
    }

    /// <summary>The dialog that edits one boundary layer; OK asks the page to validate the layer first.</summary>
    public class GPBoundaryLayerDlg : Form
    {
        public delegate bool ValidateLayer(IFeatureLayer layer, bool useSelectedFeatures, IntPtr handle);
        public event ValidateLayer ValidateLayerEvent;

        public GPBoundaryLayerDlg()
        {
            Text = "Boundary Layer";
            ClientSize = new Size(302, 290);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            BLCtrl.Location = new Point(10, 10);
            Controls.Add(BLCtrl);
            Button ok = new Button { Text = "OK", Location = new Point(132, 256) };
            Button cancel = new Button { Text = "Cancel", Location = new Point(217, 256), DialogResult = DialogResult.Cancel };
            ok.Click += (s, e) =>
            {
                GPBoundaryLayerCtrl.TradeAreaInfo info = BLCtrl.Boundary;
                if (info != null && info.Layer != null && (ValidateLayerEvent == null || ValidateLayerEvent(info.Layer, info.UseSelectedOnly, Handle)))
                    DialogResult = DialogResult.OK;
            };
            Controls.Add(ok);
            Controls.Add(cancel);
            AcceptButton = ok;
            CancelButton = cancel;
        }

        public GPBoundaryLayerCtrl BLCtrl { get; } = new GPBoundaryLayerCtrl();
    }
}

namespace dalraRa.Common
{
    /// <summary>Which business locations a locator report lists around each store: those within a distance, the nearest
    /// ones (a number, or a percentage of all), or the selected ones.</summary>
    public class BusinessLocationSelector
    {
        public enum SelectionWay
        {
            LimitWithinDistance = 0, LimitByNumber = 1, UseSelected = 2, LimitByPercentage = 3,
            LimitResultsToClosest = LimitWithinDistance, LimitResultsToNearest = LimitByNumber,
            UseSelectedRecords = UseSelected, LimitResultsToPercent = LimitByPercentage,
            ByDistance = LimitWithinDistance, ByNumber = LimitByNumber, ByAddress = 4, ByRectangle = 5, All = 6
        }

        public SelectionWay Way { get; set; }
        public double Distance { get; set; } = 1;
        public ESRI.ArcGIS.esriSystem.esriUnits DistanceUnit { get; set; } = ESRI.ArcGIS.esriSystem.esriUnits.esriMiles;
        public int NumberOfBusinessesToSelect { get; set; } = 10;
        public int PercentsToSelect { get; set; } = 10;

        /// <summary>"way;distance;unit;number;percents".</summary>
        public string GetAsText()
        {
            return string.Join(";", Way, Distance.ToString(System.Globalization.CultureInfo.InvariantCulture), DistanceUnit, NumberOfBusinessesToSelect, PercentsToSelect);
        }

        public void SetAsText(string text)
        {
            string[] p = (text ?? "").Split(';');
            if (p.Length < 5)
                return;
            Way = (SelectionWay)Enum.Parse(typeof(SelectionWay), p[0]);
            Distance = double.Parse(p[1], System.Globalization.CultureInfo.InvariantCulture);
            DistanceUnit = (ESRI.ArcGIS.esriSystem.esriUnits)Enum.Parse(typeof(ESRI.ArcGIS.esriSystem.esriUnits), p[2]);
            NumberOfBusinessesToSelect = int.Parse(p[3]);
            PercentsToSelect = int.Parse(p[4]);
        }
    }

    public class SelectionWayEventArgs : EventArgs
    {
        public SelectionWayEventArgs(BusinessLocationSelector.SelectionWay way) { SelectionWay = way; }
        public BusinessLocationSelector.SelectionWay SelectionWay { get; private set; }
    }

    /// <summary>The fields of the business layer a locator report shows, in order.</summary>
    public class LocatorReportFields
    {
        public List<string> Fields { get; } = new List<string>();

        public string GetAsText() { return string.Join(";", Fields); }

        public void SetAsText(string text)
        {
            Fields.Clear();
            Fields.AddRange((text ?? "").Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries));
        }
    }
}

namespace dalraRa.Controls.GPControls
{
    /// <summary>Which stores a report works on: all, the selected ones, or one (Result "All_Sites", "Selected_Sites", "Single_Site").</summary>
    public class GPPointsFilterCtrl : UserControl
    {
        private readonly RadioButton m_all = new RadioButton { Name = "rbAll", Text = "All stores", Location = new Point(0, 0), Width = 260, Checked = true };
        private readonly RadioButton m_selected = new RadioButton { Name = "rbSelected", Text = "Selected stores", Location = new Point(0, 22), Width = 260 };
        private readonly RadioButton m_single = new RadioButton { Name = "rbSingle", Text = "One store:", Location = new Point(0, 44), Width = 90 };
        private readonly ComboBox m_ids = new ComboBox { Name = "cmbSingle", DropDownStyle = ComboBoxStyle.DropDownList, Location = new Point(92, 44), Width = 168 };
        private IFeatureLayer m_layer;
        private string m_idField;

        public GPPointsFilterCtrl()
        {
            Size = new Size(262, 70);
            Controls.AddRange(new Control[] { m_all, m_selected, m_single, m_ids });
        }

        /// <summary>The store layer's ID field, whose values the "one store" list offers.</summary>
        public string IDFieldName
        {
            get { return m_idField; }
            set { m_idField = value; FillIDs(); }
        }

        /// <summary>The store layer: its selection decides whether "selected stores" can be chosen.</summary>
        public IFeatureLayer Layer
        {
            get { return m_layer; }
            set
            {
                m_layer = value;
                ISelectionSet selection = value == null ? null : ((IFeatureSelection)value).SelectionSet;
                m_selected.Enabled = selection != null && selection.Count > 0;
                if (!m_selected.Enabled && m_selected.Checked)
                    m_all.Checked = true;
                FillIDs();
            }
        }

        /// <summary>The ID of the store picked for "one store" (the first listed until one is picked).</summary>
        public string IDValue { get { return (string)m_ids.SelectedItem; } }

        private void FillIDs()
        {
            m_ids.Items.Clear();
            int id = m_layer == null || string.IsNullOrEmpty(m_idField) ? -1 : m_layer.FeatureClass.FindField(m_idField);
            if (id >= 0)
                m_ids.Items.AddRange(m_layer.FeatureClass.Features.Select(f => (object)Convert.ToString(f.get_Value(id))).ToArray());
            m_ids.SelectedIndex = m_ids.Items.Count > 0 ? 0 : -1;
        }

        public string Result
        {
            get { return m_single.Checked ? "Single_Site" : m_selected.Checked ? "Selected_Sites" : "All_Sites"; }
            set
            {
                m_single.Checked = value == "Single_Site";
                m_selected.Checked = value == "Selected_Sites";
                m_all.Checked = !m_single.Checked && !m_selected.Checked;
            }
        }
    }

    /// <summary>How many business locations are listed around each store (BusinessLocationSelector).</summary>
    public class GPBusinessLocationSelectorCtrl : UserControl
    {
        public delegate void SelectionWayHandler(object sender, SelectionWayEventArgs e);
        public event SelectionWayHandler SelectionWayChanged;

        private readonly RadioButton[] m_ways =
        {
            new RadioButton { Name = "rbClosest", Text = "Within a distance:", Location = new Point(0, 0), Width = 140 },
            new RadioButton { Name = "rbNearest", Text = "The nearest:", Location = new Point(0, 26), Width = 140 },
            new RadioButton { Name = "rbSelected", Text = "The selected ones", Location = new Point(0, 52), Width = 260 },
            new RadioButton { Name = "rbPercent", Text = "The nearest percent:", Location = new Point(0, 78), Width = 140 }
        };
        private readonly NumericUpDown m_distance = new NumericUpDown { Name = "numDistance", Location = new Point(142, 0), Width = 60, DecimalPlaces = 1, Maximum = 10000 };
        private readonly ComboBox m_unit = new ComboBox { Name = "cmbUnit", DropDownStyle = ComboBoxStyle.DropDownList, Location = new Point(204, 0), Width = 70 };
        private readonly NumericUpDown m_number = new NumericUpDown { Name = "numNumber", Location = new Point(142, 26), Width = 60, Minimum = 1, Maximum = 100000 };
        private readonly NumericUpDown m_percent = new NumericUpDown { Name = "numPercent", Location = new Point(142, 78), Width = 60, Minimum = 1, Maximum = 100 };

        public GPBusinessLocationSelectorCtrl()
        {
            Size = new Size(280, 104);
            Controls.AddRange(m_ways);
            Controls.AddRange(new Control[] { m_distance, m_unit, m_number, m_percent });
            m_unit.Items.AddRange(new object[] { ESRI.ArcGIS.esriSystem.esriUnits.esriMiles, ESRI.ArcGIS.esriSystem.esriUnits.esriKilometers });
            m_unit.SelectedIndex = 0;
            for (int i = 0; i < m_ways.Length; i++)
            {
                BusinessLocationSelector.SelectionWay way = (BusinessLocationSelector.SelectionWay)i;
                RadioButton b = m_ways[i];
                b.CheckedChanged += (s, e) => { if (b.Checked && SelectionWayChanged != null) SelectionWayChanged(this, new SelectionWayEventArgs(way)); };
            }
        }

        public IFeatureLayer Layer { get; set; }

        public BusinessLocationSelector Result
        {
            get
            {
                return new BusinessLocationSelector
                {
                    Way = (BusinessLocationSelector.SelectionWay)Math.Max(0, Array.FindIndex(m_ways, b => b.Checked)),
                    Distance = (double)m_distance.Value,
                    DistanceUnit = (ESRI.ArcGIS.esriSystem.esriUnits)m_unit.SelectedItem,
                    NumberOfBusinessesToSelect = (int)m_number.Value,
                    PercentsToSelect = (int)m_percent.Value
                };
            }
            set
            {
                if (value == null)
                    return;
                m_distance.Value = (decimal)value.Distance;
                if (!m_unit.Items.Contains(value.DistanceUnit))
                    m_unit.Items.Add(value.DistanceUnit);
                m_unit.SelectedItem = value.DistanceUnit;
                m_number.Value = Math.Max(1, value.NumberOfBusinessesToSelect);
                m_percent.Value = Math.Min(100, Math.Max(1, value.PercentsToSelect));
                m_ways[(int)value.Way].Checked = true;
            }
        }
    }

    /// <summary>The fields of a table shown in a report, picked in order; Portrait says how the report is laid out.</summary>
    public class GPReportFieldsCtrl : UserControl
    {
        private readonly CheckedListBox m_fields = new CheckedListBox { Name = "lbFields", Dock = DockStyle.Fill, CheckOnClick = true };
        private ITableFields m_table;
        private LocatorReportFields m_result = new LocatorReportFields();

        public GPReportFieldsCtrl()
        {
            Size = new Size(270, 120);
            Controls.Add(m_fields);
        }

        public bool Portrait { get; set; }

        /// <summary>The table whose fields are offered; the fields already chosen stay ticked.</summary>
        public ITableFields TableFields
        {
            get { return m_table; }
            set
            {
                m_table = value;
                m_fields.Items.Clear();
                if (value == null)
                    return;
                for (int i = 0; i < value.FieldCount; i++)
                {
                    string name = value.get_Field(i).Name;
                    m_fields.Items.Add(name, m_result.Fields.Contains(name));
                }
            }
        }

        public LocatorReportFields Result
        {
            get
            {
                if (m_table != null)
                {
                    m_result = new LocatorReportFields();
                    m_result.Fields.AddRange(m_fields.CheckedItems.Cast<string>());
                }
                return m_result;
            }
            set
            {
                m_result = value ?? new LocatorReportFields();
                for (int i = 0; i < m_fields.Items.Count; i++)
                    m_fields.SetItemChecked(i, m_result.Fields.Contains((string)m_fields.Items[i]));
            }
        }
    }
}

namespace dalraRa.Controls.GPControls
{
    /// <summary>The markets to rank: the rank layer's features (the selected ones, or all), listed by their ID field and
    /// name, each checked to be ranked; the IDs checked are kept as text (SelectedValues, "id;id") and as XML.</summary>
    public class GPRankFieldsCtrl : UserControl
    {
        private readonly CheckedListBox m_list = new CheckedListBox { Name = "lstFeatures", Dock = DockStyle.Fill, CheckOnClick = true };
        private readonly List<string> m_ids = new List<string>();
        private string m_selected = "";

        public GPRankFieldsCtrl()
        {
            Controls.Add(m_list);
        }

        public FeatureLayerWrap RankLayer { get; set; }
        public ESRI.ArcGIS.Geometry.IGeometry CurrentExtent { get; set; }
        public ESRI.ArcGIS.ArcMapUI.IMxDocument MxDocument { get; set; }
        public string PrimaryField { get; set; }
        public string NameField { get; set; }
        public string PercentageFieldName { get; set; }
        public string NamesOfAdditionalFields { get; set; }
        public int NumFeatures { get; set; }
        public bool LimitFeatures { get; set; }
        public bool UseAllFeatures { get; set; }
        public bool UseSelectedFeatures { get; set; }
        public bool UseRankPercentage { get; set; }
        public bool UseSumOfRank { get; set; }
        public bool FluentChanges { get; set; }

        /// <summary>The IDs checked; set before the list is filled, the IDs to check (none: all).</summary>
        public string SelectedValues
        {
            get { return m_list.Items.Count == 0 ? m_selected : string.Join(";", m_list.CheckedIndices.Cast<int>().Select(i => m_ids[i])); }
            set { m_selected = value ?? ""; }
        }

        public int SelectedCount { get { return m_list.CheckedItems.Count; } }

        public string SelectedValuesXMLSerialized
        {
            get { return XMLUtilities.SerializeToXml(SelectedValues.Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries), typeof(string[])); }
        }

        /// <summary>Lists the rank layer's features (the selected ones where asked), checking those kept before.</summary>
        public void InitCtrl()
        {
            CleanUp();
            IFeatureClass fc = RankLayer.Layer.FeatureClass;
            int id = fc.FindField(PrimaryField), name = fc.FindField(NameField ?? "");
            string[] kept = m_selected.Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries);
            foreach (IFeature f in RankLayer.Layer.FeaturesOf(UseSelectedFeatures))
            {
                string value = Convert.ToString(f.get_Value(id), System.Globalization.CultureInfo.InvariantCulture);
                m_ids.Add(value);
                m_list.Items.Add(name >= 0 ? value + " " + f.get_Value(name) : value, kept.Length == 0 || kept.Contains(value));
            }
        }

        /// <summary>Empties the list, keeping the IDs checked.</summary>
        public void CleanUp()
        {
            m_selected = SelectedValues;
            m_ids.Clear();
            m_list.Items.Clear();
        }
    }
}

namespace dalraRa.Common
{
    /// <summary>A feature layer as the ranking pages read it.</summary>
    public class FeatureLayerWrap
    {
        public FeatureLayerWrap(IFeatureLayer layer) { Layer = layer; }

        public IFeatureLayer Layer { get; private set; }
        public bool IsValid { get { return Layer != null && Layer.FeatureClass != null; } }
        public int FeatureCount() { return Layer.FeatureClass.FeatureCount(null); }
    }
}

namespace dalraRa.Controls.Controls
{
    public enum SitesFilterType { All, ByCategory, ByNameAddress, ByGeography, InputIDField, InputNameField }

    /// <summary>Which stores of a layer a report takes: all, or one given by the value of its ID or name field.</summary>
    public class SitesFilterControl : UserControl
    {
        /// <summary>A field of the layer and the value chosen among those its features hold.</summary>
        public class FieldValueCombo : ComboBox
        {
            private string m_field;
            internal IFeatureLayer Layer { get; set; }

            public string FieldName
            {
                get { return m_field; }
                set
                {
                    m_field = value;
                    Items.Clear();
                    int i = Layer == null || value == null ? -1 : Layer.FeatureClass.FindField(value);
                    if (i >= 0)
                        Items.AddRange(Layer.FeatureClass.Features.Select(f => f.get_Value(i)).Distinct().ToArray());
                }
            }

            public new object SelectedValue { get { return SelectedItem; } set { SelectedItem = value; } }
        }

        private readonly ComboBox m_type = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList, Width = 200 };
        private IFeatureLayer m_layer;

        public SitesFilterControl()
        {
            m_type.Items.AddRange(Enum.GetNames(typeof(SitesFilterType)));
            m_type.SelectedIndex = 0;
            IDField.Top = m_type.Bottom + 3;
            NameField.Top = IDField.Bottom + 3;
            Controls.AddRange(new Control[] { m_type, IDField, NameField });
            Height = NameField.Bottom + 3;
        }

        public FieldValueCombo IDField { get; } = new FieldValueCombo();
        public FieldValueCombo NameField { get; } = new FieldValueCombo();

        public IFeatureLayer FeatureLayer
        {
            get { return m_layer; }
            set
            {
                m_layer = IDField.Layer = NameField.Layer = value;
                IDField.FieldName = IDField.FieldName;
                NameField.FieldName = NameField.FieldName;
            }
        }

        public SitesFilterType FilterType
        {
            get { return (SitesFilterType)m_type.SelectedIndex; }
            set { m_type.SelectedIndex = (int)value; }
        }
    }
}

namespace dalraRa.Views.BusinessLocationSelection
{
    /// <summary>Which businesses around the stores a locator lists: a way, a distance and its unit, or a number.</summary>
    public class BusinessLocationFilterControl : UserControl
    {
        private readonly ComboBox m_way = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList, Width = 200 };
        private readonly NumericUpDown m_value = new NumericUpDown { Maximum = 100000, DecimalPlaces = 2, Top = 27 };

        public BusinessLocationFilterControl()
        {
            m_way.Items.AddRange(Enum.GetNames(typeof(dalraRa.Common.BusinessLocationSelector.SelectionWay)));
            m_way.SelectedIndex = 0;
            Controls.AddRange(new Control[] { m_way, m_value });
            Height = m_value.Bottom + 3;
        }

        public dalraRa.Common.BusinessLocationSelector.SelectionWay SelectionWay
        {
            get { return (dalraRa.Common.BusinessLocationSelector.SelectionWay)Enum.Parse(typeof(dalraRa.Common.BusinessLocationSelector.SelectionWay), (string)m_way.SelectedItem); }
            set { m_way.SelectedItem = value.ToString(); }
        }

        public double Distance { get { return (double)m_value.Value; } set { m_value.Value = (decimal)value; } }
        public int NumberOfBusinesses { get { return (int)m_value.Value; } set { m_value.Value = value; } }
        public ESRI.ArcGIS.esriSystem.esriUnits DistanceUnit { get; set; } = ESRI.ArcGIS.esriSystem.esriUnits.esriMiles;
    }
}
