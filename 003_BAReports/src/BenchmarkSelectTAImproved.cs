/*
 * A wizard page where the user picks one or more trade areas, an optional feature layer to
 * summarize, and whether to use online data. Trade areas come from the project repository's trade
 * area folder, or from a separate add-layer dialog. The multiSelector holds the picks as
 * TradeAreaData objects. Those objects are built from repository names by a factory and mapped
 * back to names by a key selector. The selection is published as a shared result array and saved
 * as an XML wizard parameter. Next stays enabled only while something is selected, and
 * GetUniqueFields computes the fields common to every selected layer so the wizard can decide
 * whether to skip the fields page.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using System.Runtime.InteropServices;

using dalraRa.Common;
using dalraRa.Controls;
using dalraRa.Controls.Controls;
using System.Xml.Serialization;
using ESRI.ArcGIS.Geodatabase;
using ESRI.ArcGIS.Carto;

namespace dalraRa.Reports
{
    [Guid("B6D6B3BD-6BD3-4714-B9BF-4FB41FCD1C2D")]
    [ComVisible(true)]
    public partial class BenchmarkSelectTAImproved : BaseWizardPage
    {
        public BenchmarkSelectTAImproved()
        {
            InitializeComponent();

            // With these two delegates set, the selector's entries are TradeAreaData objects keyed
            // by their repository item name: CreateTradeAreaData turns a picked name into an
            // object, and GetRepositoryItem turns an object back into its name.
            multiSelector.SelectedItemKeySelector = GetRepositoryItem;
            multiSelector.SelectedItemFactory = CreateTradeAreaData;
            multiSelector.Icon = ControlUtilities.GetRepositoryItemIcon("dalraRa.Repository.res.BusinessTradeArea16.png");
            multiSelector.SelectionChanged += multiSelector_SelectionChanged;
        }

        void multiSelector_SelectionChanged(object sender, EventArgs e)
        {
            UpdateEnabledStateOfNextButton();
        }

        void UpdateEnabledStateOfNextButton()
        {
            // Called on every selection change and again at the end of OnLoad, so a selection
            // restored during loading also enables Next.
            Wizard.EnableNext(multiSelector.SelectedItems.Count > 0);
        }

        /// <summary>
        /// Builds a TradeAreaData for a repository item name and fills its field names from the
        /// layer's metadata. A layer with a relationship class that is also an IGeoFeatureLayer is
        /// treated as a table join layer; any other layer takes the metadata names directly.
        /// </summary>
        private static object CreateTradeAreaData(object repositoryItem) // create a data object that can be serialized into XML
        {
            TradeAreaData tradeAreaData = new TradeAreaData();
            tradeAreaData.RepositoryItem = (string)repositoryItem;
            // Reading Layer resolves and caches the layer through the repository using
            // RepositoryItem, so RepositoryItem has to be assigned first.
            IFeatureClass featureClass = tradeAreaData.Layer.FeatureClass; // the underlying data set

            MetadataValues mv = new MetadataValues(featureClass);

            ILayer layer = tradeAreaData.Layer;
            IDisplayRelationshipClass drc = layer as IDisplayRelationshipClass;
            IGeoFeatureLayer gfl = layer as IGeoFeatureLayer;
            if (drc.RelationshipClass != null && gfl != null) // special case "table join layer"
            {
                // table join layers can take any field name; we use the pick from the layer
                // if the table join layer translates one of the "official" field names to a different name, we use that.
                int fieldIndex = featureClass.Fields.FindField(mv.IDField);
                if (fieldIndex != -1)
                {
                    // On a freshly created object AreaID is still null, so the joined name is
                    // taken whenever the metadata field exists.
                    if (tradeAreaData.AreaID == null || featureClass.FindField(tradeAreaData.AreaID) == -1)
                        tradeAreaData.AreaID = gfl.DisplayFeatureClass.Fields.get_Field(fieldIndex).Name;
                }
                fieldIndex = featureClass.Fields.FindField(mv.NameField);
                if (fieldIndex != -1)
                {
                    if (tradeAreaData.StoreName == null || tradeAreaData.StoreName == "")
                        tradeAreaData.StoreName = gfl.DisplayFeatureClass.Fields.get_Field(fieldIndex).Name;
                }
                fieldIndex = featureClass.Fields.FindField(mv.RingDescField);
                if (fieldIndex != -1)
                {
                    tradeAreaData.AreaDesc = gfl.DisplayFeatureClass.Fields.get_Field(fieldIndex).Name;
                }
            }
            else
            {
                tradeAreaData.AreaID = mv.IDField;
                // If the metadata ID field is missing or absent from the feature class, the object
                // ID field is used, so AreaID always names a real field in this branch.
                if (tradeAreaData.AreaID == null || featureClass.FindField(tradeAreaData.AreaID) == -1)
                    tradeAreaData.AreaID = featureClass.OIDFieldName;
                if (tradeAreaData.StoreName == null || tradeAreaData.StoreName == "")
                    tradeAreaData.StoreName = mv.NameField;
                tradeAreaData.AreaDesc = mv.RingDescField;
            }
            // New entries start with all features used and no single feature chosen.
            tradeAreaData.UseSelectedOption = BenchmarkSelectTAImproved.TradeAreaData.SelectFeatures.useAll;
            tradeAreaData.SingleFeatureID = "";
            tradeAreaData.SingleFeatureStr = "";

            return tradeAreaData;
        }

        private static object GetRepositoryItem(object tradeAreaData)
        {
            TradeAreaData tradeAreaDataCasted = (TradeAreaData)tradeAreaData;

            return tradeAreaDataCasted.RepositoryItem;
        }

        /// <summary>
        /// The getter copies the selection into a new array, so callers get a snapshot. The setter
        /// replaces the whole selection, and null leaves it empty.
        /// </summary>
        [SharedResultProperty(LinkedTo="BenchmarkTACollections")]
        public TradeAreaData[] SelectedTradeAreaDatas
        {
            get
            {
                var selTAData = new TradeAreaData[multiSelector.SelectedItems.Count];

                multiSelector.SelectedItems.CopyTo(selTAData, 0);

                return selTAData;
            }
            set
            {
                multiSelector.SelectedItems.Clear();

                if (value != null)
                {
                    foreach (TradeAreaData taData in value)
                        multiSelector.SelectedItems.Add(taData);
                }
            }
        }

        /// <summary>
        /// Only the XmlAttribute members of TradeAreaData go into the XML. Layer is rebuilt lazily
        /// after deserializing, from RepositoryItem or from the MapLayer URI.
        /// </summary>
        [WizardParamProperty]
        public string SelectedTradeAreaDatasXml
        {
            get
            {
                return XMLUtilities.SerializeToXml(SelectedTradeAreaDatas);
            }
            set
            {
                if (value == null)
                    SelectedTradeAreaDatas = null;
                else
                    SelectedTradeAreaDatas = XMLUtilities.DeserializeFromXml<TradeAreaData[]>(value);
            }
        }

        [SharedResultProperty(LinkedTo = "FindSimilarBDSID")]
        public IGeoFeatureLayer SummarizeLayer
        {
            get
            {
                // Null when nothing is selected or the selected dataset is not an
                // IGeoFeatureLayer.
                return cmbInputLayer.SelectedDataset as IGeoFeatureLayer;
            }
        }
        //This is only for the name of the selected feature layer (the significant area) in the wizard.
        [WizardParamProperty(DefaultValue = null)]
        public string SummarizeLayerName
        {
            get
            {
                return cmbInputLayer.SelectedName;
            }
            set
            {
                if (value != null || value != "")
                {
                    cmbInputLayer.SelectedName = value;
                }
            }
        }

        [SharedResultProperty(LinkedTo="SkippingTAFieldsSelection")]
        [WizardParamProperty(CustomName="SkippingTAFieldsSelection",DefaultValue=false)]
        public bool SkipTAFieldsPage
        {
            // Read-only result: true when the selected layers share no usable fields, or share
            // only "FID". For example, two layers whose only common eligible field is FID cause
            // the fields page to be skipped.
            get
            {
                var fields = GetUniqueFields(this.SelectedTradeAreaDatas);
                if (fields.Count == 0)
                    return true;
                
                // if the list is this short, there must be a joined string 
                // coming in to block this page, and screwing up the field count
                if (fields.Count == 1 && fields.Contains("FID"))
                    return true;

                return false;
            }
        }

        [SharedResultProperty(LinkedTo = "UseOnlineData")]
        [WizardParamProperty(CustomName = "UseOnlineData", DefaultValue = false)]
        public bool UseOnlineData
        {
            get { return chkUseOnlineData.Checked; }
            set { chkUseOnlineData.Checked = value; }
        }

        /// <summary>
        /// Order matters here: layers are put on the map and the trade area names are loaded before
        /// base.OnLoad, and enabled states are set after it.
        /// </summary>
        public override bool OnLoad()
        {
            dalraRa.Common.UtilitiesDesktop.AddAllBDSLayersOnMap();

            chkUseOnlineData.CheckedChanged += (s, e) =>
            {
                // The layer combobox and its label are usable only when online data is off, the
                // combobox has entries and a local dataset is available.
                this.cmbInputLayer.Enabled =
                    this.label3.Enabled = ((this.chkUseOnlineData.Checked == false) && (this.cmbInputLayer.ListCount > 0) && DatasetUtilities.IsDatasetAvailable) ;
            };

            label2.SizeChanged += (s, e) =>
                {
                    // Keeps the add button 5 pixels to the right of label2 whenever the label's
                    // size changes, for example after a text change.
                    btAddOther.Left = label2.Right + 5;
                };

            // The available list holds the item names from the current project's trade area
            // folder, copied from the COM array into a string array.
            BAInterfaces.IBAFolder tafolder = Repository.BARepository.Default.GetProject(Utilities.GetProjectProperty()).TradeAreasFolder;
            ESRI.ArcGIS.esriSystem.IArray taNames = tafolder.GetItemsNames(null);
            string[] strArrTaNames = new string[taNames.Count];
            for (int i = 0; i < strArrTaNames.Length; i++)
                strArrTaNames[i] = (string)taNames.get_Element(i);
            multiSelector.AvailableItems = strArrTaNames;

            var onLoadResult = base.OnLoad();

            // disable "use online data" checkbox when no org account has been signed in
            bool usingOrgAccount = AGOUtilities.SignedInWithOrganizationalAccount;
            chkUseOnlineData.Enabled = usingOrgAccount;
            // Without a local dataset, online data is forced on exactly when an organizational
            // account is signed in, and both the checkbox and the combobox are locked. For
            // example, no dataset and no org account leaves online data off and both controls
            // disabled.
            if (!DatasetUtilities.IsDatasetAvailable)
            {
                UseOnlineData = usingOrgAccount;
                chkUseOnlineData.Enabled = false;
                cmbInputLayer.Enabled = false;
            }

            // Set up the layer selection stuff
            if (cmbInputLayer.Enabled)
            {
                cmbInputLayer.Application = m_application;
                cmbInputLayer.DatasetType = DatasetTypes.FeatureLayer;
                cmbInputLayer.Filter = 16405;

                cmbInputLayer.ExpandGroupLayers = true;
                cmbInputLayer.SelectDefaultHierarchy();
            }

            UpdateEnabledStateOfNextButton();
            return onLoadResult;
        }

        /// <summary>
        /// Adds a layer chosen in the dialog straight to the selection as a ready TradeAreaData,
        /// without going through CreateTradeAreaData; nothing changes unless the dialog returns OK.
        /// </summary>
        private void btAddOther_Click(object sender, EventArgs e)
        {
            BenchmarkAddTALayerDlg adlg = new BenchmarkAddTALayerDlg();

            BAInterfaces.IBA9AppRefProvider batools = new BA9UnmanagedTools.BA9AppRefProviderClass();

            adlg.BLApplication = batools.application as ESRI.ArcGIS.Framework.IApplication;
            adlg.BLFilter = LayersComboboxCtrl.FilterOptions.IncludeFeatureLayers;
            adlg.BLDatasetType = DatasetTypes.FeatureLayer;
            adlg.ShowDialog(this);

            if (adlg.DialogResult == DialogResult.OK)
            {
                multiSelector.SelectedItems.Add(adlg.TradeAreaData1);
            }
        }

        #region "Users of this class expect this as a static function in here, not referring to some class in AC"

        /// <summary>
        /// returns the names of the string, numeric and object ID fields that are present in every given trade area layer
        /// </summary>
        /// <param name="taData"></param>
        /// <returns>the common field names, as spelled in the last layer</returns>
        public static List<string> GetUniqueFields(TradeAreaData[] taData)
        {
            // A null input gives an empty list, as does an empty array.
            List<string> result = new List<string>();
            if (taData == null)
                return result;

            // One dictionary per layer holds that layer's lower-cased field names that also occur
            // in every earlier layer, so each dictionary is the running intersection.
            Dictionary<string, int>[] allFields = new Dictionary<string, int>[taData.Length];

            // for every layer in the selection
            for (int i = 0; i < taData.Length; i++)
            {
                TradeAreaData curLayer = taData.GetValue(i) as TradeAreaData;
                IFields ifields = curLayer.Layer.FeatureClass.Fields;
                allFields[i] = new Dictionary<string, int>(ifields.FieldCount);

                // gather all suitable fields in the layer into a dictionary
                for (int j = 0; j < ifields.FieldCount; j++)
                {
                    IField field = ifields.get_Field(j);
                    // Only string, single, double, integer, small integer and object ID fields
                    // count; geometry and other types are ignored.
                    if (field.Type == esriFieldType.esriFieldTypeString ||
                        field.Type == esriFieldType.esriFieldTypeSingle ||
                        field.Type == esriFieldType.esriFieldTypeDouble ||
                        field.Type == esriFieldType.esriFieldTypeInteger ||
                        field.Type == esriFieldType.esriFieldTypeSmallInteger ||
                        field.Type == esriFieldType.esriFieldTypeOID)
                    {
                        // check previous layers to see if this field name was present in all of them
                        bool presentInAll = true;
                        // Matching is case-insensitive against the lower-cased keys of all earlier
                        // layers. For example, with layers A {ID, Name} and B {id, Sales}, "id"
                        // survives and "Sales" is dropped.
                        for (int curLayer2index = i - 1; curLayer2index >= 0; curLayer2index--)
                        {
                            if (!allFields[curLayer2index].ContainsKey(field.Name.ToLower()))
                            {
                                presentInAll = false;
                                break;
                            }
                        }
                        if (!presentInAll)
                            continue;

                        // the common fields are the ones that make it into the last layer
                        if (i != taData.Length - 1)
                            allFields[i].Add(field.Name.ToLower(), 0);
                        else
                            result.Add(field.Name);

                    }
                }
            }

            return result;

        }

        #endregion

        /// <summary>
        /// XML-serializable description of one selected trade area: where its layer comes from,
        /// which fields hold the ID, name and description, and which features to use.
        /// </summary>
        public sealed class TradeAreaData
        {
            public enum SelectFeatures
            {
                useAll = 1,
                useSelected = 2,
                useSingle = 3
            }

            /// <summary>
            /// Cache for the resolved layer; not serialized, filled on first access of Layer.
            /// </summary>
            private IFeatureLayer m_layer;
            private SelectFeatures m_useSelectedOption = SelectFeatures.useAll;
            private string m_singleFeatureID = "";
            private string m_singleFeatureStr = "";

            public TradeAreaData()
            {
            }

            [XmlIgnore]
            public IFeatureLayer Layer
            {
                get
                {
                    // The repository item takes precedence over the map layer reference; with
                    // neither set, Layer stays null.
                    if (m_layer == null)
                    {
                        if (RepositoryItem != null)
                        {
                            BAInterfaces.IBAFolder tafolder = Repository.BARepository.Default.GetProject(Utilities.GetProjectProperty()).TradeAreasFolder;
                            BAInterfaces.IBAMultiLayerItem item = (BAInterfaces.IBAMultiLayerItem)tafolder.GetItem(RepositoryItem, null);
                            m_layer = (IFeatureLayer)MultiLayerItemUtilities.GetItemMainLayer(item);
                        }
                        else if (MapLayer != null)
                        {
                            m_layer = MapLayer.FeatureLayer;
                        }
                    }
                    return m_layer;
                }
            }

            [XmlIgnore]
            internal LayerReference MapLayer { get; set; }

            [XmlAttribute("MapLayer")]
            public string MapLayerUri
            {
                get
                {
                    if (MapLayer == null)
                        return null;
                    return MapLayer.Uri;
                }
                set
                {
                    if (value == null)
                        MapLayer = null;
                    else
                        MapLayer = new LayerReference() { Uri = value };
                }
            }

            [XmlAttribute]
            public string AreaID { get; set; }

            [XmlAttribute]
            public string StoreName { get; set; }

            [XmlAttribute]
            public string RepositoryItem { get; set; }

            [XmlAttribute]
            public string AreaDesc { get; set; }

            [XmlAttribute]
            public SelectFeatures UseSelectedOption
            {
                get { return m_useSelectedOption; }
                set { m_useSelectedOption = value; }
            }

            [XmlAttribute]
            public string SingleFeatureID
            {
                // Returns an empty string unless the option is useSingle, so the serialized
                // attribute is empty for the other options even if a value is stored.
                get
                {
                    if (m_useSelectedOption != SelectFeatures.useSingle)
                        return "";
                    return m_singleFeatureID;
                }
                set { m_singleFeatureID = value; }
            }

            [XmlAttribute]
            public string SingleFeatureStr
            {
                get
                {
                    if (m_useSelectedOption != SelectFeatures.useSingle)
                        return "";
                    return m_singleFeatureStr;
                }
                set { m_singleFeatureStr = value; }
            }

            [XmlIgnore]
            public ISelectionSet SelectionSet
            {
                // Non-null only for useSelected on a layer that implements IFeatureSelection;
                // otherwise null.
                get
                {
                    if (m_useSelectedOption == SelectFeatures.useSelected)
                    {
                        IFeatureSelection featureSelection = Layer as IFeatureSelection;
                        if (featureSelection != null)
                            return featureSelection.SelectionSet;
                    }
                    return null;
                }
            }

            /// <summary>
            /// Needs Layer to resolve, since it reads the name from the layer itself.
            /// </summary>
            public override string ToString()
            {
                return Layer.Name;
            }
        }

    }
}
