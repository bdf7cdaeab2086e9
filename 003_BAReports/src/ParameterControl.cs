/*
 * Builds and lays out one editing control for a single report Parameter, chosen by the parameter's
 * runtime type, and writes the user's choices back into that parameter. Init stores the parameter,
 * but the controls are only built once the control has a Parent, because the width comes from the
 * parent and the enclosing SetOfParametersControl is needed to look up other parameters by name.
 * For that reason ParentChanged runs Init again. Field, stores-filter and points-filter parameters
 * register a dependency on a named layer parameter, and a layer combo's selection change then asks
 * each dependent control to refresh. Combo and selection events write values as they happen, and
 * UpdateParameterValueUsingControlState copies the remaining control state for the fields and
 * filter kinds.
 */
#region

using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Forms;
using dalraRa.Common;
using dalraRa.Controls.Controls;
using dalraRa.Controls.GPControls;
using dalraRa.ReportTemplates;
using dalraRa.Shared;
using dalraRa.Views.BusinessLocationSelection;
using ArcMap = ESRI.ArcGIS.ArcMapUI;
using Carto = ESRI.ArcGIS.Carto;
using Geodatabase = ESRI.ArcGIS.Geodatabase;
using Geometry = ESRI.ArcGIS.Geometry;
using Point = System.Drawing.Point;
using Font = System.Drawing.Font;
using Size = System.Drawing.Size;

#endregion

namespace dalraRa.Reports
{
    public partial class ParameterControl : UserControl, IMetaPropertyListener
    {
        /// <summary>
        /// Registered in the static constructor and read as a fallback. CreateControlForBDS uses it
        /// to decide whether a hidden BDS parameter needs a control, and UpdateFieldControl uses it
        /// when the current field value does not match.
        /// </summary>
        public static readonly MetaProperty OriginalValueProperty;
        /// <summary>
        /// The parameter being edited. While it is null, no controls are built.
        /// </summary>
        protected Parameter m_parameter;
        /// <summary>
        /// Created in InitializeComponent with this control as its container. It blinks only when
        /// the error text changes.
        /// </summary>
        protected ErrorProvider errorProvider1;

        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Set by CreateMainControl. Once it is non-null, CreateControlsAndLayout returns at once,
        /// so each instance is laid out a single time. Init reports success by checking it.
        /// </summary>
        protected Control m_mainControl;

        /// <summary>
        /// Caption shown above the main control. It stays null when the caption is carried by the
        /// main control's own Text (check box or group box), and Resize then skips re-wrapping.
        /// </summary>
        protected Label m_label;
        /// <summary>
        /// Appended to the alias of optional parameters. It comes from the resource lookup in the
        /// constructor, with a literal fallback.
        /// </summary>
        protected string m_optionalParameterSuffix;
        protected Label m_tempLabel;

        /// <summary>
        /// Maps each field combo to its index in FieldsParameter.Value and its alias text box, so
        /// the event handlers know which array slot to update. Init creates it only for
        /// FieldsParameter; otherwise it stays null and every lookup finds nothing.
        /// </summary>
        protected Dictionary<Control, FieldControlInfo> m_fieldsControlToIndexOfFieldMeta;

        /// <summary>
        /// Runs once per type and registers OriginalValue with an object type and a null default.
        /// It is marked as neither serialized nor undoable.
        /// </summary>
        static ParameterControl()
        {
            Type cls = typeof (ParameterControl);
            OriginalValueProperty = MetaProperty.Register(
                "OriginalValue",
                cls,
                typeof(object),
                new MetaProperty.Metadata(null,
                    MetaPropertyOptions.NotSerializable |
                    MetaPropertyOptions.NotUndoable));
        }

        /// <summary>
        /// Does no layout by itself. Building waits for Init together with a Parent, and HideTitle
        /// is reset to false so that a label is shown by default.
        /// </summary>
        public ParameterControl()
        {
            // This call is required by the Windows Form Designer.
            InitializeComponent();

            Padding = new Padding(3);
            errorProvider1.BlinkStyle = ErrorBlinkStyle.BlinkIfDifferentError;
            // The resource lookup may throw or return null. In both cases the literal suffix is
            // used, so the field is never left null.
            try
            {
                m_optionalParameterSuffix = RMW.GetStr("IDS_CRW_SUFFIX_OF_OPTIONAL_PARAMETER_ALIAS", this);
                if (m_optionalParameterSuffix == null)
                    m_optionalParameterSuffix = "(Optional)";
            }
            catch
            {
                m_optionalParameterSuffix = "(Optional)";
            }
            m_tempLabel = new Label
                              {
                                  AutoSize = false
                              };

            HideTitle = false;
        }

        /// <summary>
        /// Designer-style setup. It wires Resize, which re-wraps the label and rescales the field
        /// rows, and ParentChanged, which triggers the deferred build.
        /// </summary>
        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources =
                new System.ComponentModel.ComponentResourceManager(typeof (ParameterControl));
            errorProvider1 = new ErrorProvider(components);
            ((System.ComponentModel.ISupportInitialize) (this.errorProvider1)).BeginInit();
            this.SuspendLayout();
            // 
            // errorProvider1
            // 
            this.errorProvider1.ContainerControl = this;
            // 
            // ParameterControl
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Name = "ParameterControl";
            this.Resize += new System.EventHandler(this.ParameterControl_Resize);
            this.ParentChanged +=
                new System.EventHandler(this.PapameterControl_ParentChanged);
            ((System.ComponentModel.ISupportInitialize) (this.errorProvider1)).EndInit();
            this.ResumeLayout(false);
        }

        /// <summary>
        /// Returns true only when a main control exists. Calling it before the control has a Parent
        /// returns false, and the build happens on the later ParentChanged call. Calls made after
        /// the first build keep the existing controls, because CreateControlsAndLayout returns
        /// early.
        /// </summary>
        public bool Init(Parameter parameter)
        {
            m_parameter = parameter;
            if (m_parameter != null)
            {
                // Created before building, because CreateControlForFields fills this map with one
                // entry per combo.
                if (m_parameter is FieldsParameter)
                    m_fieldsControlToIndexOfFieldMeta =
                        new Dictionary<Control, FieldControlInfo>();

                CreateControlsAndLayout();

                // Listens for changes to the ID and name field properties, so that
                // OnPropertyChanged can refresh the sites filter control. Dispose removes these
                // same two listeners.
                if (parameter is LocatorStoresFilterParameter)
                {
                    parameter.AddListener(LocatorStoresFilterParameter.IDFieldProperty, this);
                    parameter.AddListener(LocatorStoresFilterParameter.NameFieldProperty, this);
                }
            }

            return (m_mainControl != null);
        }

        /// <summary>
        /// Listener callback for a stores-filter parameter. It needs the enclosing
        /// SetOfParametersControl to resolve the layer parameter by name, and does nothing without
        /// one. It re-points the filter control at that layer's feature layer (null when the layer
        /// has no value) and then reapplies both field names.
        /// </summary>
        public void OnPropertyChanged(MetaElement sender, MetaProperty property)
        {
            Parameter parameter = sender as Parameter;
            if (parameter == null)
                return;

            SetOfParametersControl sopc = SetOfParametersControl;
            if (sopc == null)
                return;

            if (parameter is LocatorStoresFilterParameter)
            {
                LocatorStoresFilterParameter owner = (LocatorStoresFilterParameter) parameter;
                var c = (SitesFilterControl) m_mainControl;
                // Assumes the parameter named by owner.LayerParameter exists and is a
                // LayerParameter.
                LayerParameter layerParameter = (LayerParameter) sopc.FindParameterByName(owner.LayerParameter);
                c.FeatureLayer = layerParameter.Value != null
                    ? layerParameter.Value.GetFeatureLayer()
                    : null;

                // Each field assignment is wrapped on its own, so a failing ID field still lets
                // the name field be applied.
                try { c.IDField.FieldName = owner.IDField; }
                catch { }

                try { c.NameField.FieldName = owner.NameField; }
                catch { }
            }
        }

        /// <summary>
        /// Detaches the property listeners added in Init, so the parameter no longer calls
        /// OnPropertyChanged on a disposed control.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (m_parameter != null && m_parameter is LocatorStoresFilterParameter)
            {
                m_parameter.RemoveListener(LocatorStoresFilterParameter.IDFieldProperty, this);
                m_parameter.RemoveListener(LocatorStoresFilterParameter.NameFieldProperty, this);
            }

            base.Dispose(disposing);
        }

        #region Properties

        /// <summary>
        /// Assigning a parameter calls Init at once. If the control is already parented, this
        /// builds the controls immediately.
        /// </summary>
        public Parameter Parameter
        {
            get { return m_parameter; }
            set
            {
                m_parameter = value;
                Init(m_parameter);
            }
        }

        public Control MainControl
        {
            get { return m_mainControl; }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Building needs a Parent, so attaching the control to a container re-runs Init. Detaching
        /// it (Parent becomes null) does nothing.
        /// </summary>
        public void PapameterControl_ParentChanged(object sender, EventArgs e)
        {
            if (Parent != null && m_parameter != null)
            {
                Init(m_parameter);
            }
        }

        /// <summary>
        /// Read only while the layout is built. When it is true, no caption label is created and
        /// the main control sits at the top of the panel.
        /// </summary>
        public bool HideTitle { get; set; }

        /// <summary>
        /// Lays out, once, a Panel that holds an optional caption label above the main control. The
        /// control's width is the parent's client width minus 20, and its height shrinks to the
        /// preferred height at the end. It returns without changes if there is no Parent or
        /// parameter, or if no main control could be created.
        /// </summary>
        private void CreateControlsAndLayout()
        {
            if (m_mainControl != null)
                return;

            if (Parent == null || m_parameter == null)
                return;

            try
            {
                Width = Parent.DisplayRectangle.Width - 20;
                Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;

                CreateMainControl();
                if (m_mainControl == null)
                    return;

                Control group = null;
                var p = new Panel();
                Controls.Add(p);
                group = p;
                group.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;

                // Bool parameters use the bare alias, because the check box shows it next to the
                // box. Others get a colon, plus the suffix when optional. Example: alias "Region",
                // optional, gives "Region (Optional):".
                string labelText = m_parameter.Type == typeof(bool)
                                       ? m_parameter.Alias
                                       : m_parameter.Alias + (m_parameter.IsOptional ? " " + m_optionalParameterSuffix : "") +
                                         ":";

                group.Controls.Clear();
                group.Left = DisplayRectangle.Left;
                group.Width = group.Parent.DisplayRectangle.Width;

                // True only for a group box main control whose alias is longer than 20 characters.
                // Example: a 25-character alias gives true.
                bool use_common_header =
                    m_mainControl is GroupBox &&
                    !string.IsNullOrEmpty(m_parameter.Alias) &&
                    m_parameter.Alias.Length > 20;

                // A separate label is used for every control kind except check boxes and group
                // boxes, which show the caption in their own Text.
                if (group is Panel &&
                    (!(m_mainControl is CheckBox)) && (!(m_mainControl is GroupBox)) &&
                    !use_common_header)
                {
                    if (HideTitle)
                        m_mainControl.Top = group.DisplayRectangle.Top + 3;
                    else
                    {
                        m_label = new Label
                                      {
                                          AutoSize = false, 
                                          Text = labelText,
                                          Top = group.DisplayRectangle.Top + 3
                                      };
                        group.Controls.Add(m_label);
                        // A maximum width with height 0 lets the label wrap to the panel width and
                        // grow taller. PreferredSize then returns the wrapped size, and the main
                        // control is placed 2 px below it.
                        m_label.MaximumSize = new Size(group.DisplayRectangle.Width, 0);
                        m_label.Size = m_label.PreferredSize;
                        m_mainControl.Top = m_label.Bottom + 2;
                    }

                    if (use_common_header)
                        m_mainControl.Text = "";
                }
                else
                {
                    // The caption goes into the main control's Text, shown as the check box text
                    // or the group box title.
                    m_label = null;
                    m_mainControl.Top = group.DisplayRectangle.Top + 3;
                    m_mainControl.Text = labelText;
                }

                // The group is the Panel created above, so this offset evaluates to 0.
                int groupBoxBorderOffset = (group is GroupBox) ? 18 : 0;

                // Example: a panel client rectangle 300 wide starting at 0 gives the main control
                // a width of 300.
                m_mainControl.Width = group.DisplayRectangle.Width - group.DisplayRectangle.Left - groupBoxBorderOffset;
                m_mainControl.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;

                group.Controls.Add(m_mainControl);
                // The panel height fits the main control plus a 3 px bottom margin.
                group.Height = m_mainControl.Top + m_mainControl.PreferredSize.Height + 3;

                Controls.Add(group);
                Height = PreferredSize.Height;
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Picks a factory by parameter type. Unmatched types leave m_mainControl null, so Init
        /// returns false.
        /// </summary>
        private void CreateMainControl()
        {
            if (m_parameter == null)
                return;

            if (m_parameter is BoolParameter)
                m_mainControl = CreateControlForBool();

            // The first matching test in this chain decides. UseSelectedParameter is therefore
            // checked ahead of the general kinds.
            if (m_parameter is UseSelectedParameter)
                m_mainControl = CreateControlForUseSelectedFeatures();
            else if (m_parameter is StringParameter)
                m_mainControl = CreateControlForString();
            else if (m_parameter is IEnumParameter)
                m_mainControl = CreateControlForEnum();
            else if (m_parameter is FieldsParameter)
                m_mainControl = CreateControlForFields();
            else if (m_parameter is LayerParameter)
                m_mainControl = CreateControlForLayer();
            else if (m_parameter is BdsParameter)
                m_mainControl = CreateControlForBDS();
            else if (m_parameter is LocatorStoresFilterParameter)
                m_mainControl = CreateControlForLocatorStoresFilter();
            else if (m_parameter is LocatorPointsFilterParameter)
                m_mainControl = CreateControlForLocatorPointsFilter();
        }

        /// <summary>
        /// Walks up the ancestors to the enclosing parameter set, and is null until the control is
        /// placed inside one. CreateControlForFields and AddDependencyOfParameterFromLayerParameter
        /// use the result without a null check, so they require that host.
        /// </summary>
        private SetOfParametersControl SetOfParametersControl
        {
            get { return WizardUtilities.FindParentControlOfType<SetOfParametersControl>(this); }
        }

        /// <summary>
        /// Adds one item per enum member that has a non-empty alias, so members without an alias
        /// are hidden. The item equal to the current parameter value is preselected. The handler is
        /// attached only afterwards, so the preselection does not write back.
        /// </summary>
        private Control CreateControlForEnum()
        {
            var cbEnumValues = new ComboBox();
            cbEnumValues.DropDownStyle = ComboBoxStyle.DropDownList;
            cbEnumValues.Items.Clear();
            EnumValueItem selectedItem = null;

            foreach (string name in Enum.GetNames(m_parameter.Type))
            {
                object value = Enum.Parse(m_parameter.Type, name);
                string valueAlias = ((IEnumParameter) m_parameter).GetValueAlias(value);
                if (!string.IsNullOrEmpty(valueAlias))
                {
                    var item = new EnumValueItem(value, valueAlias);
                    cbEnumValues.Items.Add(item);

                    if (value.Equals(m_parameter.Value))
                        selectedItem = item;
                }
            }
            if (selectedItem != null)
                cbEnumValues.SelectedItem = selectedItem;

            cbEnumValues.SelectedIndexChanged +=
                cbEnumNames_SelectedIndexChanged;

            return cbEnumValues;
        }

        /// <summary>
        /// Holds an enum value and its display alias. ToString returns the alias, so the combo
        /// shows the alias while the item keeps the value.
        /// </summary>
        protected class EnumValueItem
        {
            public object Value;
            public string Alias;

            public EnumValueItem(object value, string alias)
            {
                Value = value;
                Alias = alias;
            }

            public override string ToString()
            {
                return Alias;
            }
        }

        /// <summary>
        /// Builds either a group box with one alias text box and field combo per entry (when Count
        /// &gt; 1 or UseAlias) or a single bare combo (when Count == 1). Count 0 without alias
        /// returns null. The field list comes from the layer parameter named by p.LayerParameter,
        /// which must exist as a LayerParameter. An unresolvable layer leaves the combos without
        /// fields.
        /// </summary>
        private Control CreateControlForFields()
        {
            if (!(m_parameter is FieldsParameter))
                return null;

            Control group = null;
            if (m_fieldsControlToIndexOfFieldMeta != null)
                m_fieldsControlToIndexOfFieldMeta.Clear();

            var p = (FieldsParameter) m_parameter;
            SetOfParametersControl soc = SetOfParametersControl;
            string layerName = p.LayerParameter;
            var layerParam = (soc.FindParameterByName(layerName)) as LayerParameter;
            Carto.IFeatureLayer layer = UnpackLayer(layerParam.Value);

            if (p.Count > 1 || p.UseAlias)
            {
                var groupBox = new GroupBox();
                groupBox.Text = m_parameter.Alias + " " + (m_parameter.IsOptional ? m_optionalParameterSuffix : "") + ":";
                groupBox.Padding = new Padding(3);
                var texts = new List<TextBox>();
                var combos = new List<TVCombobox>();
                int maxAliasWidth = 0;
                int marginBetweenData = 7;
                Control lastInsertedItem = null;
                for (int i = 0; i < p.Count; ++i)
                {
                    // Value may be null, and then each row starts empty. Otherwise row i reads
                    // Value[i].
                    FieldParameterValue item = p.Value != null ? p.Value[i] : null;

                    var textField = new TextBox
                                        {
                                            Text = item != null && item.Alias != null
                                                       ? item.Alias
                                                       : "",
                                            MinimumSize = new Size(80, 0)
                                        };
                    textField.Size = textField.PreferredSize;
                    // Rows are stacked: the first row sits 3 px below the group box top (7/2 in
                    // integer math), and each later row sits 7 px below the previous combo.
                    textField.Top = lastInsertedItem != null
                                        ? lastInsertedItem.Bottom + marginBetweenData
                                        : groupBox.DisplayRectangle.Top + marginBetweenData/2;
                    textField.Left = groupBox.DisplayRectangle.Left;
                    textField.TextAlignChanged += textControlFieldAlias_TextAlignChanged;
                    groupBox.Controls.Add(textField);
                    texts.Add(textField);

                    TVCombobox fieldsControl = CreateFieldsCombobox(p);
                    if (layer != null)
                        fieldsControl.Fields = (Geodatabase.ITableFields) layer;
                    fieldsControl.SelectedFieldName = item != null ? item.Name : null;
                    if (textField.Width > maxAliasWidth)
                        maxAliasWidth = textField.Width;

                    fieldsControl.Top = textField.Top;
                    fieldsControl.Height = fieldsControl.PreferredSize.Height;

                    groupBox.Controls.Add(fieldsControl);
                    combos.Add(fieldsControl);

                    lastInsertedItem = fieldsControl;

                    fieldsControl.OnSelectedFieldChanged += fieldsControl_OnSelectedFieldChanged;
                    // Runs before the map entry below is added, so this call finds no index and
                    // only refreshes the Next button state.
                    fieldsControl_OnSelectedFieldChanged(fieldsControl, new EventArgs());

                    // Records the slot index and alias box, which the selection handler and
                    // UpdateParameterValueUsingControlState read later.
                    if (m_fieldsControlToIndexOfFieldMeta != null && !m_fieldsControlToIndexOfFieldMeta.ContainsKey(fieldsControl))
                        m_fieldsControlToIndexOfFieldMeta.Add(fieldsControl, new FieldControlInfo(i, textField));
                }

                // The alias column takes the widest alias box, capped at 60% of the client width.
                // Example: widest 120, client 300 gives min(120, 180) = 120.
                int aliasWidthThreshold = Math.Min(maxAliasWidth, (int)(0.6 * groupBox.DisplayRectangle.Width));
                for (int i = 0; i < p.Count; ++i)
                {
                    texts[i].Width = aliasWidthThreshold;

                    // Each combo starts 3 px right of its text box and fills the rest of the row.
                    combos[i].Left = texts[i].Right + 3;
                    combos[i].Width = groupBox.DisplayRectangle.Width - combos[i].Left;

                    // Centres the text box vertically on its combo, 1 px higher. Example: combo
                    // top 10 and height 21, text height 20, gives 10 + 10 - 10 - 1 = 9.
                    texts[i].Top = combos[i].Top + (int)(0.5*combos[i].Height) - (int)(0.5*texts[i].Height) - 1;

                    // Stores the alias width as a fraction of the client width for
                    // ParameterControl_Resize. Example: 120 / 300 = 0.4.
                    texts[i].Tag = (double)texts[i].Width / groupBox.DisplayRectangle.Width;
                }

                if (combos.Count > 0)
                    groupBox.Height = combos[combos.Count - 1].Bottom + 3;

                group = groupBox;
            }
            else if (p.Count == 1)
            {
                TVCombobox fieldsControl = CreateFieldsCombobox(p);
                if (layer != null)
                    fieldsControl.Fields = (Geodatabase.ITableFields) layer;
                // The single-combo layout maps to slot 0 and has no alias box, so the alias is
                // never written from it.
                if (m_fieldsControlToIndexOfFieldMeta != null && !m_fieldsControlToIndexOfFieldMeta.ContainsKey(fieldsControl))
                    m_fieldsControlToIndexOfFieldMeta.Add(fieldsControl, new FieldControlInfo(0, null));
                fieldsControl.OnSelectedFieldChanged += fieldsControl_OnSelectedFieldChanged;

                if (p.Value != null)
                {
                    var item = p.Value[0];
                    fieldsControl.SelectedFieldName = item != null ? item.Name : null;
                }

                group = fieldsControl;
            }

            // Registers this parameter as dependent on its layer parameter, so a new layer
            // selection refreshes these combos.
            AddDependencyOfParameterFromLayerParameter(m_parameter, ((FieldsParameter)m_parameter).LayerParameter);

            return group;
        }

        /// <summary>
        /// Offers a None entry only for optional parameters. Integer, String and Double restrict
        /// the listed fields by type, and any other FieldTypes value keeps the combo's default
        /// filter.
        /// </summary>
        private static TVCombobox CreateFieldsCombobox(FieldsParameter p)
        {
            var fieldsControl = new TVCombobox
            {
                NoneFieldPresent = p.IsOptional
            };
            switch (p.Types)
            {
                case FieldTypes.Integer:
                    fieldsControl.FieldsFilter = BAInterfaces.tvComboBoxFieldsFilters.tvComboBoxFieldsFilterNumeric;
                    break;
                case FieldTypes.String:
                    fieldsControl.FieldsFilter = BAInterfaces.tvComboBoxFieldsFilters.tvComboBoxFieldsFilterString;
                    break;
                case FieldTypes.Double:
                    fieldsControl.FieldsFilter =
                        BAInterfaces.tvComboBoxFieldsFilters.tvComboBoxFieldsFilterFloatingPoint;
                    break;
            }
            fieldsControl.MinimumSize = new Size(70, 22);

            return fieldsControl;
        }

        /// <summary>
        /// Point and Polygon map to their geometry types. Every other shape type maps to
        /// esriGeometryAny, which is used as the geometry type when finding layers.
        /// </summary>
        public static Geometry.esriGeometryType GetGeometryTypeForShapeType(ShapeType shapeType)
        {
            switch (shapeType)
            {
                case ShapeType.Point:
                    return Geometry.esriGeometryType.esriGeometryPoint;
                case ShapeType.Polygon:
                    return Geometry.esriGeometryType.esriGeometryPolygon;
                default:
                    return Geometry.esriGeometryType.esriGeometryAny;
            }              
        }

        /// <summary>
        /// Wraps a feature layer for a combo. ToString shows the layer name, or a placeholder when
        /// the layer is null.
        /// </summary>
        protected class LayerItem
        {
            public Carto.IFeatureLayer FeatureLayer;

            public LayerItem(Carto.IFeatureLayer featureLayer)
            {
                FeatureLayer = featureLayer;
            }

            public override string ToString()
            {
                if (FeatureLayer == null)
                    return "<Bad object>";
                return FeatureLayer.Name;
            }
        }

        /// <summary>
        /// Lists every non-null layer of the focus map with the matching geometry type. It returns
        /// null when there is no ArcMap document or focus map, which leaves no main control.
        /// </summary>
        private Control CreateControlForLayer()
        {
            if (m_parameter == null)
                return null;

            var cbLayers = new ComboBox();
            cbLayers.DropDownStyle = ComboBoxStyle.DropDownList;
            m_mainControl = cbLayers;

            ArcMap.IMxDocument doc = UtilitiesDesktop.GetDocument();
            if (doc == null || doc.FocusMap == null)
                return null;

            var p = (LayerParameter) m_parameter;
            Geometry.esriGeometryType geomType = GetGeometryTypeForShapeType(p.ShapeType);
            
            var layers = new List<LayerItem>();
            LayerItem selectedItem = null;
            // Every layer found becomes an item. Only those whose metadata layer type matches
            // p.LayerType go into the list of default candidates.
            foreach (Carto.IFeatureLayer l in UtilitiesDesktop.FindLayers(doc.FocusMap, geomType))
            {
                if (l != null)
                {
                    var li = new LayerItem(l);
                    cbLayers.Items.Add(li);
                    Carto.IFeatureLayer rq = UnpackLayer(p.Value);
                    // Marks the layer currently referenced by the parameter value, if it is still
                    // in the map.
                    if (rq != null && rq.Equals(l))
                        selectedItem = li;
                    var metadataValues = new MetadataValues(l);

                    if (p.LayerType == LayerType.AreaLayer &&
                        metadataValues.LayerType == MetadataValues.LayerTypes.Area
                        || p.LayerType == LayerType.BusinessLayer &&
                        metadataValues.LayerType == MetadataValues.LayerTypes.Business
                        || p.LayerType == LayerType.LocatorLayer &&
                        metadataValues.LayerType == MetadataValues.LayerTypes.BusinessLocation)
                        layers.Add(li);
                }
            }

            // Selection priority: the current value, then the first layer whose metadata matches,
            // then the only item. Example: no current value and two point layers, the second a
            // Business layer, with p.LayerType BusinessLayer, selects the second.
            if (selectedItem != null)
                cbLayers.SelectedItem = selectedItem;
            else if (layers.Count > 0)
                cbLayers.SelectedItem = layers[0];
            else if (cbLayers.Items.Count == 1)
                cbLayers.SelectedItem = cbLayers.Items[0];

            // The handler is attached after the initial selection and then invoked by hand, so the
            // parameter value and any dependent controls match the shown selection.
            cbLayers.SelectedIndexChanged += cbLayers_SelectedIndexChanged;
            cbLayers_SelectedIndexChanged(cbLayers, new EventArgs());

            return cbLayers;
        }

        /// <summary>
        /// Returns null for a null reference, and also when resolving the reference throws, so
        /// callers only test for null.
        /// </summary>
        private static Carto.IFeatureLayer UnpackLayer(ILayerReference r)
        {
            if (r == null)
                return null;

            try
            {
                return r.GetFeatureLayer();
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// A hidden BDS parameter whose original value still resolves to a valid reference gets no
        /// control, and Init then returns false. Otherwise a layer combo is built, and its handler
        /// is invoked once so the parameter takes the initial selection.
        /// </summary>
        private Control CreateControlForBDS()
        {
            var p = (BdsParameter) m_parameter;
            if(p.Visibility == ParameterVisibility.Hidden)
            {
                IBdsReference br = p.GetValue(OriginalValueProperty) as IBdsReference;
                if(br != null && br.GetDesktopReference().IsValid)
                    return null;
            }

            var ctrlLayersCombo = new LayersComboboxCtrl
                              {
                                  Application = ArcGIS.Application, 
                                  DatasetType = DatasetTypes.Layer,
                                  Filter = 16384,
                                  ShowNoneValue = p.IsOptional,
                                  ExpandGroupLayers = true,
                              };
            ctrlLayersCombo.OnSelectedDatasetChanged += bdsComboBox_OnSelectedDatasetChanged;

            bdsComboBox_OnSelectedDatasetChanged(ctrlLayersCombo, EventArgs.Empty);

            return ctrlLayersCombo;
        }

        /// <summary>
        /// Restores ID and name field names and the saved filter. The stored filter value goes to
        /// the ID or the name field depending on the filter type. Field-name failures are ignored,
        /// as in OnPropertyChanged.
        /// </summary>
        private Control CreateControlForLocatorStoresFilter()
        {
            var ctrl = new SitesFilterControl();

            var p = (LocatorStoresFilterParameter) m_parameter;
            try { ctrl.IDField.FieldName = p.IDField; }
            catch { }
            try { ctrl.NameField.FieldName = p.NameField; }
            catch { }
            LocatorStoresFilter filter = p.Value;
            if (filter != null)
            {
                ctrl.FilterType = EnumConverter.ToSitesFilterType(filter.Type);
                if (filter.Type == LocatorStoresFilterType.ID)
                    ctrl.IDField.SelectedValue = filter.Value;
                else if (filter.Type == LocatorStoresFilterType.Name)
                    ctrl.NameField.SelectedValue = filter.Value;
            }

            AddDependencyOfParameterFromLayerParameter(m_parameter, ((LocatorStoresFilterParameter)m_parameter).LayerParameter);

            return ctrl;
        }

        /// <summary>
        /// Restores the selection way and the distance or count. The count is cast to int, and the
        /// units are copied whenever a saved filter exists.
        /// </summary>
        private Control CreateControlForLocatorPointsFilter()
        {
            var ctrl = new BusinessLocationFilterControl();

            var p = (LocatorPointsFilterParameter) m_parameter;
            LocatorPointsFilter filter = p.Value;
            if (filter != null)
            {
                ctrl.SelectionWay = EnumConverter.ToBusinessLocationSelectorWay(filter.Type);
                if (filter.Type == LocatorPointsFilterType.Distance)
                    ctrl.Distance = filter.Value;
                else if (filter.Type == LocatorPointsFilterType.Count)
                    ctrl.NumberOfBusinesses = (int) filter.Value;
                ctrl.DistanceUnit = filter.Units;
            }

            AddDependencyOfParameterFromLayerParameter(m_parameter, ((LocatorPointsFilterParameter)m_parameter).LayerParameter);

            return ctrl;
        }

        /// <summary>
        /// Looks up the layer parameter by name and registers m_parameter under its name. Nothing
        /// happens when the name does not resolve to a LayerParameter or the dependency already
        /// exists, so repeated builds add no duplicates.
        /// </summary>
        private void AddDependencyOfParameterFromLayerParameter(Parameter param, string layerParameterName)
        {
            SetOfParametersControl sopc = SetOfParametersControl;
            var layerParameter = (sopc.FindParameterByName(layerParameterName)) as LayerParameter;
            if (layerParameter != null && !sopc.DoesDependencyExist(layerParameter.Name, m_parameter))
            {
                sopc.AddDependency(layerParameter.Name, m_parameter);
            }
        }

        /// <summary>
        /// Copies the current control state into the parameter for the fields, stores-filter and
        /// points-filter kinds. Other kinds are already written by their own event handlers.
        /// </summary>
        public void UpdateParameterValueUsingControlState()
        {
            if (m_parameter is FieldsParameter)
            {
                var fp = (FieldsParameter) m_parameter;
                FieldParameterValue[] value = fp.Value;
                // Creates an array of Count empty slots when there is no value yet, so indexes
                // from the map always have a slot.
                if (value == null)
                {
                    value = new FieldParameterValue[fp.Count];
                    fp.Value = value;
                }

                foreach (TVCombobox c in WizardUtilities.GetSiblingControlsOfType<TVCombobox>(this))
                {
                    FieldControlInfo fieldControlInfo = null;
                    // Only combos found in the map with an index inside 0..Count-1 are written.
                    // Any other sibling combo is skipped.
                    if (m_fieldsControlToIndexOfFieldMeta.TryGetValue(c, out fieldControlInfo)
                        && fieldControlInfo != null
                        && fieldControlInfo.IndexOfFieldMeta >= 0 && fieldControlInfo.IndexOfFieldMeta < fp.Count)
                    {
                        FieldParameterValue v = value[fieldControlInfo.IndexOfFieldMeta];
                        if (v == null)
                        {
                            v = new FieldParameterValue();
                            value[fieldControlInfo.IndexOfFieldMeta] = v;
                        }
                        v.Name = c.SelectedFieldName;
                        // Rows without an alias box keep their existing alias.
                        if (fieldControlInfo.TextControl != null)
                            v.Alias = fieldControlInfo.TextControl.Text;
                    }
                }
            }
            else if (m_parameter is LocatorStoresFilterParameter)
            {
                var p = (LocatorStoresFilterParameter) m_parameter;
                var c = (SitesFilterControl) m_mainControl;
                p.IDField = c.IDField.FieldName;
                p.NameField = c.NameField.FieldName;
                // The filter value is the selected ID or name matching the filter type. Any other
                // filter type stores null.
                p.Value = new LocatorStoresFilter
                              {
                                  Type = EnumConverter.ToLocatorStoresFilterType(c.FilterType),
                                  Value = c.FilterType == SitesFilterType.InputIDField ? c.IDField.SelectedValue :
                                          c.FilterType == SitesFilterType.InputNameField ? c.NameField.SelectedValue :
                                          null
                              };
            }
            else if (m_parameter is LocatorPointsFilterParameter)
            {
                var p = (LocatorPointsFilterParameter) m_parameter;
                var c = (BusinessLocationFilterControl) m_mainControl;
                // Stores the distance or the business count according to the selection way, or -1
                // for any other way.
                p.Value = new LocatorPointsFilter
                              {
                                  Type = EnumConverter.ToLocatorPointsFilterType(c.SelectionWay),
                                  Value = c.SelectionWay == BusinessLocationSelector.SelectionWay.ByDistance ? c.Distance :
                                          c.SelectionWay == BusinessLocationSelector.SelectionWay.ByNumber ? c.NumberOfBusinesses :
                                          -1,
                                  Units = c.DistanceUnit
                              };
            }
        }

        #endregion

        #region Control events

        /// <summary>
        /// Re-evaluates the Next button whenever this alias box event fires.
        /// </summary>
        private void textControlFieldAlias_TextAlignChanged(object sender, EventArgs e)
        {
            UpdateStateOfNextButton();
        }

        /// <summary>
        /// Does nothing outside a SetOfParametersControl.
        /// </summary>
        private void UpdateStateOfNextButton()
        {
            SetOfParametersControl soc = SetOfParametersControl;
            if (soc == null)
                return;

            soc.UpdateStateOfNextButton();
        }

        /// <summary>
        /// Writes the chosen enum value straight into the parameter on each selection change.
        /// </summary>
        private void cbEnumNames_SelectedIndexChanged(object sender, EventArgs e)
        {
            var cb = (ComboBox) sender;
            if (cb.SelectedItem is EnumValueItem)
                m_parameter.Value = ((EnumValueItem) cb.SelectedItem).Value;
        }

        /// <summary>
        /// Updates one slot of the fields value from a combo. It copies the current array into a
        /// new array of Count entries, filling null or missing slots with empty values, and then
        /// sets the name at the mapped index. Example: Count 3, Value null, index 1 gives [empty,
        /// {Name = selected}, empty]. The alias box then shows the field's alias, or is cleared
        /// when no field is chosen.
        /// </summary>
        private void fieldsControl_OnSelectedFieldChanged(object sender, EventArgs e)
        {
            if (!(sender is TVCombobox))
                return;

            if (!(m_parameter is FieldsParameter))
                return;

            var cb = (TVCombobox) sender;

            FieldControlInfo fieldControlInfo = null;
            if (m_fieldsControlToIndexOfFieldMeta != null)
                m_fieldsControlToIndexOfFieldMeta.TryGetValue(cb, out fieldControlInfo);

            var fields = (FieldsParameter) m_parameter;
            if (fieldControlInfo != null)
            {
                int index = fieldControlInfo.IndexOfFieldMeta;
                if (index >= 0 && index < fields.Count)
                {
                    int count = fields.Count;
                    var value = fields.Value;
                    var newValue = new FieldParameterValue[count];
                    for (int i = 0; i < count; i++)
                    {
                        if (value != null && value[i] != null)
                            newValue[i] = value[i];
                        else
                            newValue[i] = new FieldParameterValue();
                    }
                    newValue[index].Name = cb.SelectedFieldName;
                    fields.Value = newValue;

                    if (fieldControlInfo.TextControl != null)
                        fieldControlInfo.TextControl.Text = !string.IsNullOrEmpty(cb.SelectedFieldName)
                                                                ? cb.SelectedFieldAlias
                                                                : "";
                }
            }

            UpdateStateOfNextButton();
        }

        /// <summary>
        /// Sets the BDS value to a reference to the selected layer's feature class. The value is
        /// null when the selection is not a feature layer or has no feature class.
        /// </summary>
        private void bdsComboBox_OnSelectedDatasetChanged(object sender, EventArgs e)
        {
            var ctrl = (LayersComboboxCtrl) sender;
            DesktopBdsReference bdsRef = null;
            var fl = ctrl.SelectedLayer as Carto.IFeatureLayer;
            if (fl != null)
            {
                Geodatabase.IFeatureClass fc = fl.FeatureClass;
                if (fc != null)
                    bdsRef = new DesktopBdsReference
                                 {
                                     FeatureClass = fc
                                 };
            }
            ((BdsParameter) m_parameter).Value = bdsRef;

            UpdateStateOfNextButton();
        }

        /// <summary>
        /// Fills a field combo from the layer, then picks a field from the current value, then from
        /// the original value, and finally from the metadata field name. The combo must be in the
        /// map, because its entry is read without a null check.
        /// </summary>
        private void UpdateFieldControl(TVCombobox combobox, FieldsParameter parameter, int index, Carto.IFeatureLayer layer, string fieldFromMetadata)
        {
            combobox.Fields = (Geodatabase.ITableFields) layer;

            FieldControlInfo fieldControlInfo = null;
            Control textControl = null;
            if (m_fieldsControlToIndexOfFieldMeta != null)
                m_fieldsControlToIndexOfFieldMeta.TryGetValue(combobox, out fieldControlInfo);
            textControl = fieldControlInfo.TextControl;
            var t = parameter.Value;
            if (t != null && SetFieldValue(combobox, textControl, t[index]))
                return;

            t = parameter.GetValue(OriginalValueProperty) as FieldParameterValue[];
            if (t != null && SetFieldValue(combobox, textControl, t[index]))
                return;

            combobox.SelectedFieldName = fieldFromMetadata;
            if (textControl != null)
                textControl.Text = combobox.SelectedFieldAlias;
        }

        /// <summary>
        /// Returns true when a field similar to the stored name is selected. The alias box then
        /// gets the stored alias, or the field's own alias when the stored one is empty. Returning
        /// false lets the caller try the next source.
        /// </summary>
        private bool SetFieldValue(TVCombobox combobox, Control textControl, FieldParameterValue value)
        {
            if (combobox.SelectSimilarFieldName(value.Name, false, false))
            {
                if (textControl != null)
                {
                    string s = value.Alias;
                    if (string.IsNullOrEmpty(s))
                        s = combobox.SelectedFieldAlias;
                    textControl.Text = s;
                }

                return true;
            }
            return false;
        }

        /// <summary>
        /// The Area and Store roles prefer their specific ID field and fall back to the generic ID
        /// field. Example: AreaIDField empty and IDField "ID" gives "ID". Other roles return their
        /// field directly, and an unmatched role or null metadata gives null.
        /// </summary>
        public static string GetFieldFromMetadata(
            MetadataValues metadataValues,
            FieldRole fieldRole)
        {
            if (metadataValues == null)
                return null;

            switch (fieldRole)
            {
                case FieldRole.Area:
                    if (!string.IsNullOrEmpty(metadataValues.AreaIDField))
                        return metadataValues.AreaIDField;
                    if (!string.IsNullOrEmpty(metadataValues.IDField))
                        return metadataValues.IDField;
                    break;
                case FieldRole.Store:
                    if (!string.IsNullOrEmpty(metadataValues.StoreIDField))
                        return metadataValues.StoreIDField;
                    if (!string.IsNullOrEmpty(metadataValues.IDField))
                        return metadataValues.IDField;
                    break;
                case FieldRole.Name:
                    return metadataValues.NameField;
                case FieldRole.Link:
                    return metadataValues.LinkField;
                case FieldRole.RingID:
                    return metadataValues.RingIDField;
                case FieldRole.RingDef:
                    return metadataValues.RingDefField;
                case FieldRole.RingDesc:
                    return metadataValues.RingDescField;
            }

            return null;
        }

        /// <summary>
        /// Copies the selected layer into the layer parameter's value, creating the reference first
        /// when it is null. Then every control registered as depending on this parameter's name
        /// (see AddDependencyOfParameterFromLayerParameter) is asked to refresh. When no item is
        /// selected, the value is left as it was but the dependents are still refreshed.
        /// </summary>
        private void cbLayers_SelectedIndexChanged(object sender, EventArgs e)
        {
            ComboBox cb = null;
            LayerItem li = null;
            SetOfParametersControl sopc = null;

            if (sender is ComboBox)
            {
                sopc = SetOfParametersControl;
                if (sopc != null)
                {
                    cb = (ComboBox) sender;
                    li = cb.SelectedItem as LayerItem;

                    if (m_parameter is LayerParameter)
                    {
                        var lp = ((LayerParameter)m_parameter);
                        if (li != null)
                        {
                            if (lp.Value == null)
                                lp.Value = new LayerReference();
                            lp.Value.Text = new LayerReference {FeatureLayer=li.FeatureLayer}.Text;
                            lp.Value = lp.Value; //To raise OnChange event for Parameter<ILayerReference>
                        }
                        var paramControlsList = new List<ParameterControl>();
                        foreach (ParameterControl pc in sopc.GetDependentControls(m_parameter.Name))
                        {
                            paramControlsList.Add(pc);
                        }
                        foreach (ParameterControl pc in paramControlsList)
                        {
                            if (pc.Parameter != null)
                                pc.UpdateControlAtChangingParameterItDependsFrom();
                        }
                    }
                }
            }

            UpdateStateOfNextButton();
        }

        /// <summary>
        /// Rescales the field rows using the width ratio stored in each alias box Tag. Text boxes
        /// and combos are paired by their order among the group box children, and only when their
        /// counts match. Example: ratio 0.4 and client width 400 give an alias width of 160, a
        /// combo at 163 and a combo width of 237.
        /// </summary>
        private void ParameterControl_Resize(object sender, EventArgs e)
        {
            if (m_parameter is FieldsParameter &&
                m_mainControl is GroupBox)
            {
                var textControls = new List<Control>();
                var comboControls = new List<Control>();
                foreach (Control c in m_mainControl.Controls)
                {
                    if (c is TextBox)
                        textControls.Add(c);
                    else if (c is TVCombobox)
                        comboControls.Add(c);
                }
                if (textControls.Count == comboControls.Count)
                {
                    for (int i = 0; i < textControls.Count; i++)
                    {
                        Control aliasTextControl = textControls[i];
                        Control comboControl = comboControls[i];

                        if (aliasTextControl.Tag is double)
                        {
                            double ratio = (double) aliasTextControl.Tag;
                            aliasTextControl.Width = (int)
                                                     (aliasTextControl.Parent.DisplayRectangle.Width * ratio);
                            comboControl.Left = aliasTextControl.Right + 3;
                            comboControl.Width = aliasTextControl.Parent.DisplayRectangle.Width -
                                                 comboControl.Left;
                        }
                    }
                }
            }

            // Re-wraps the caption to the new width. The main control is moved only when the
            // label's bottom edge actually changes.
            if (m_label != null &&
                m_label.Parent != null)
            {
                SetOfParametersControl soc = SetOfParametersControl;
                if (soc != null)
                {
                    int hBeforeResize = m_label.Bottom;
                    SuspendLayout();
                    m_label.MaximumSize = new Size(m_label.Parent.DisplayRectangle.Width, 0);
                    m_label.Size = m_label.PreferredSize;
                    if (m_label.Bottom != hBeforeResize)
                    {
                        m_mainControl.Top = m_label.Bottom + 2;
                    }
                    ResumeLayout();
                }
            }
        }

        #endregion

        #region Nested class

        /// <summary>
        /// Slot index into FieldsParameter.Value plus the alias text box for that slot. The text
        /// box is null in the single-combo layout.
        /// </summary>
        protected class FieldControlInfo
        {
            public int IndexOfFieldMeta;
            public Control TextControl;

            public FieldControlInfo(int indexOfFieldMeta, Control textControl)
            {
                IndexOfFieldMeta = indexOfFieldMeta;
                TextControl = textControl;
            }
        }

        #endregion        
    }
}
