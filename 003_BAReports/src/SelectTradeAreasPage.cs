/*
 * Runs a wizard page for picking trade-area polygon layers from the focus map for a report, and
 * for passing that choice on to later steps. Three lists of trade-area info objects hold the
 * state: layers on offer (left grid), layers picked (right grid), and layers added or edited
 * through the boundary dialog or restored from saved XML. OnLoad rebuilds all three from the map
 * and from the two wizard parameters, then fills the grids. The buttons, double-clicks and dialog
 * move objects between the lists and redraw the grids. WriteResults and the two parameter getters
 * turn the picked list back into property-set values and XML.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using System.Xml;
using System.Windows.Forms;
using System.Runtime.InteropServices;

using C1.Win.C1FlexGrid;

using ESRI.ArcGIS.ArcMapUI;
using ESRI.ArcGIS.Carto;
using ESRI.ArcGIS.esriSystem;
using ESRI.ArcGIS.Geodatabase;
using ESRI.ArcGIS.Geometry;
using ESRI.ArcGIS.Geoprocessing;
using ESRI.ArcGIS.Framework;

using dalraRa.Controls.GPControls;
using BAInterfaces;
using dalraRa.Common;
using dalraRa.ReportingRuntime;

namespace dalraRa.Reports
{
    /// <summary>
    /// Wizard page whose grids always mirror m_availableLayers and m_selectedLayers; every change
    /// to those lists is followed by ReloadTreeViews and usually by UpdateEnabledStatus.
    /// </summary>
    [ComVisible(true)]
    [Guid("E60B10A5-BAC4-4a9d-A3C5-695858DCA3FE")]
    public class SelectTradeAreasPage : BaseWizardPage
    {
        #region members

        /// <summary>
        /// Trade-area infos shown in the left grid; each row's UserData holds the same object.
        /// </summary>
        private ArrayList m_availableLayers = new ArrayList();
        /// <summary>
        /// Trade-area infos shown in the right grid; its count decides OneBoundarySelected and
        /// which shape WriteResults takes.
        /// </summary>
        private ArrayList m_selectedLayers = new ArrayList();
        /// <summary>
        /// Infos that came from the boundary dialog, from OtherLayers XML or from an edit; they may
        /// also sit in either list above, and they are saved through OtherLayers rather than
        /// SelectedTALayers.
        /// </summary>
        private ArrayList m_otherLayers = new ArrayList();

        private System.Windows.Forms.Label label1;
        private C1.Win.C1FlexGrid.C1FlexGrid leftTV;
        private C1.Win.C1FlexGrid.C1FlexGrid rightTV;
        private Button btnRemove;
        private Button btnRemoveAll;
        private Button btnPutAll;
        private Button btnPut;

        /// <summary>
        /// Created on the first ShowBoundaryDialog call and reused afterwards; callers read its
        /// DialogResult after that call returns.
        /// </summary>
        private GPBoundaryLayerDlg m_boundaryDlg = null;
        private System.Windows.Forms.Button addAnotherLayerButton;
        private ImageList itemsImageList;
        private System.Windows.Forms.Label label2;
        private System.ComponentModel.IContainer components;
        /// <summary>
        /// Raw XML kept by the OtherLayers setter; it is parsed only when LoadOtherLayers runs
        /// during OnLoad.
        /// </summary>
        private string m_otherLayersXml = "";
        /// <summary>
        /// Layer names from the SelectedTALayers setter; null means nothing is restored and
        /// LoadTradeAreas puts every trade area in the left list.
        /// </summary>
        private string[] m_selectedTAsToSelectList;
        /// <summary>
        /// Row icon taken from the image list in OnLoad and drawn on every grid row by
        /// LoadBoundariesToTV.
        /// </summary>
        private System.Drawing.Image m_image;

        #endregion

        #region constructures
        public SelectTradeAreasPage()
        {
            Utilities.InitUICulture();
            InitializeComponent();

            // The postal-code title is read only when a dataset is available; a missing or empty
            // value falls back to "ZIP", which is then formatted into the hint text of label1.
            string field = DatasetUtilities.IsDatasetAvailable ?
                             DatasetUtilities.ReadSegmentationUIValue("IDS_POSTAL_CODE_TITLE") : string.Empty;
            if (string.IsNullOrEmpty(field))
            {
                field = "ZIP";
            }
            label1.Text = string.Format(RMW.GetStr("IDS_CHOOSE_LAYERS_TO_SUMMARIZE_DATA_HINT", this), field);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region WinForm Designer generated code
        /// <summary>
        /// The left grid uses list-box selection, so several rows can be picked for btnPut_Click;
        /// the right grid keeps its default range selection, which btnRemove_Click walks from top
        /// row to bottom row.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SelectTradeAreasPage));
            this.label1 = new System.Windows.Forms.Label();
            this.leftTV = new C1.Win.C1FlexGrid.C1FlexGrid();
            this.rightTV = new C1.Win.C1FlexGrid.C1FlexGrid();
            this.btnRemove = new System.Windows.Forms.Button();
            this.btnRemoveAll = new System.Windows.Forms.Button();
            this.btnPutAll = new System.Windows.Forms.Button();
            this.btnPut = new System.Windows.Forms.Button();
            this.addAnotherLayerButton = new System.Windows.Forms.Button();
            this.itemsImageList = new System.Windows.Forms.ImageList(this.components);
            this.label2 = new System.Windows.Forms.Label();
            ((System.ComponentModel.ISupportInitialize)(this.leftTV)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.rightTV)).BeginInit();
            this.SuspendLayout();
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // leftTV
            // 
            this.leftTV.AllowEditing = false;
            resources.ApplyResources(this.leftTV, "leftTV");
            this.leftTV.EditOptions = ((C1.Win.C1FlexGrid.EditFlags)((C1.Win.C1FlexGrid.EditFlags.None)));
            this.leftTV.ExtendLastCol = true;
            this.leftTV.Name = "leftTV";
            this.leftTV.Rows.Count = 0;
            this.leftTV.Rows.DefaultSize = 17;
            this.leftTV.Rows.Fixed = 0;
            this.leftTV.SelectionMode = C1.Win.C1FlexGrid.SelectionModeEnum.ListBox;
            this.leftTV.ShowCellLabels = true;
            this.leftTV.StyleInfo = resources.GetString("leftTV.StyleInfo");
            this.leftTV.Tree.Column = 0;
            this.leftTV.SelChange += new System.EventHandler(this.leftTV_SelChange);
            this.leftTV.DoubleClick += new System.EventHandler(this.leftTV_DoubleClick);
            // 
            // rightTV
            // 
            this.rightTV.AllowEditing = false;
            resources.ApplyResources(this.rightTV, "rightTV");
            this.rightTV.EditOptions = ((C1.Win.C1FlexGrid.EditFlags)((C1.Win.C1FlexGrid.EditFlags.None)));
            this.rightTV.ExtendLastCol = true;
            this.rightTV.Name = "rightTV";
            this.rightTV.Rows.Count = 0;
            this.rightTV.Rows.DefaultSize = 17;
            this.rightTV.Rows.Fixed = 0;
            this.rightTV.ShowCellLabels = true;
            this.rightTV.StyleInfo = resources.GetString("rightTV.StyleInfo");
            this.rightTV.Tree.Column = 0;
            this.rightTV.SelChange += new System.EventHandler(this.rightTV_SelChange);
            this.rightTV.DoubleClick += new System.EventHandler(this.rightTV_Click);
            // 
            // btnRemove
            // 
            resources.ApplyResources(this.btnRemove, "btnRemove");
            this.btnRemove.Name = "btnRemove";
            this.btnRemove.Click += new System.EventHandler(this.btnRemove_Click);
            // 
            // btnRemoveAll
            // 
            resources.ApplyResources(this.btnRemoveAll, "btnRemoveAll");
            this.btnRemoveAll.Name = "btnRemoveAll";
            this.btnRemoveAll.Click += new System.EventHandler(this.btnRemoveAll_Click);
            // 
            // btnPutAll
            // 
            resources.ApplyResources(this.btnPutAll, "btnPutAll");
            this.btnPutAll.Name = "btnPutAll";
            this.btnPutAll.Click += new System.EventHandler(this.btnPutAll_Click);
            // 
            // btnPut
            // 
            resources.ApplyResources(this.btnPut, "btnPut");
            this.btnPut.Name = "btnPut";
            this.btnPut.Click += new System.EventHandler(this.btnPut_Click);
            // 
            // addAnotherLayerButton
            // 
            resources.ApplyResources(this.addAnotherLayerButton, "addAnotherLayerButton");
            this.addAnotherLayerButton.Name = "addAnotherLayerButton";
            this.addAnotherLayerButton.UseVisualStyleBackColor = true;
            this.addAnotherLayerButton.Click += new System.EventHandler(this.addAnotherLayerButton_Click);
            // 
            // itemsImageList
            // 
            this.itemsImageList.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("itemsImageList.ImageStream")));
            this.itemsImageList.TransparentColor = System.Drawing.Color.Transparent;
            this.itemsImageList.Images.SetKeyName(0, "BusinessTradeArea16.png");
            // 
            // label2
            // 
            resources.ApplyResources(this.label2, "label2");
            this.label2.Name = "label2";
            // 
            // SelectTradeAreasPage
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.label2);
            this.Controls.Add(this.addAnotherLayerButton);
            this.Controls.Add(this.btnRemove);
            this.Controls.Add(this.btnRemoveAll);
            this.Controls.Add(this.btnPutAll);
            this.Controls.Add(this.btnPut);
            this.Controls.Add(this.rightTV);
            this.Controls.Add(this.leftTV);
            this.Controls.Add(this.label1);
            this.Name = "SelectTradeAreasPage";
            ((System.ComponentModel.ISupportInitialize)(this.leftTV)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.rightTV)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion

     
        #endregion

        #region BaseWizard Members

        // input parameters
        [WizardParamProperty]
        public string SelectedTALayers
        {
            // Collects the names of picked layers that are not in m_otherLayers and serializes
            // them as an XML string array; other layers are saved by OtherLayers with their full
            // field settings instead.
            get
            {
                List<string> strs = new List<string>();
                foreach (GPBoundaryLayerCtrl.TradeAreaInfo taInfo in m_selectedLayers)
                {
                    if (!m_otherLayers.Contains(taInfo))
                    {
                        strs.Add(taInfo.BoundaryName);
                    }
                }
                return XMLUtilities.SerializeToXml<string[]>(strs.ToArray());
            }
            set
            {
                // A null value turns restoring off, so the next LoadTradeAreas leaves every trade
                // area unpicked.
                if (value == null)
                {
                    m_selectedTAsToSelectList = null;
                }
                else
                {
                    m_selectedTAsToSelectList = XMLUtilities.DeserializeFromXml<string[]>(value);
                }

            }
        }



        [ResultProperty(LinkedTo = "OneBoundarySelected")]
        public int OneBoundarySelected
        {
            get
            {
                // Gives 1 only for exactly one picked layer; none and several both give 0.
                if (m_selectedLayers.Count == 1) return 1;
                return 0;
            }
        }
        [WizardParamProperty]
        public string OtherLayers
        {
            // Builds a taLayerInfos root with one tdLayerInfo element per other layer, storing
            // every field name, the summarization options as an int and UseSelectedOnly as a bool
            // string. The selected attribute records whether that same object is currently picked,
            // and LoadOtherLayers reads it back lowercased.
            get
            {
                XmlDocument doc = new XmlDocument();
                XmlElement layersElement = doc.CreateElement("taLayerInfos");
                doc.AppendChild(layersElement);

                foreach (GPBoundaryLayerCtrl.TradeAreaInfo taInfo in m_otherLayers)
                {
                    XmlElement layerElement = doc.CreateElement("tdLayerInfo");
                    layersElement.AppendChild(layerElement);
                    layerElement.SetAttribute("boundaryName", taInfo.BoundaryName);
                    layerElement.SetAttribute("boundaryPath", taInfo.BoundaryPath);
                    layerElement.SetAttribute("boundaryIDField", taInfo.IDFieldName);
                    layerElement.SetAttribute("boundaryRingIDField", taInfo.RingIDFieldName);
                    layerElement.SetAttribute("boundaryStoreIDField", taInfo.StoreIDFieldName);
                    layerElement.SetAttribute("boundaryHeader1Field", taInfo.Header1FieldName);
                    layerElement.SetAttribute("boundaryHeader2Field", taInfo.Header2FieldName);
                    layerElement.SetAttribute("boundaryStoreNameField", taInfo.StoreNameFieldName);
                    layerElement.SetAttribute("boundarySumOptions", ((int)taInfo.SummarizationOptions).ToString());
                    layerElement.SetAttribute("boundaryTerritoryLevel", taInfo.TerritoryLevelName);
                    layerElement.SetAttribute("boundaryUseSelectedOnly", taInfo.UseSelectedOnly.ToString());
                    layerElement.SetAttribute("selected", m_selectedLayers.Contains(taInfo).ToString());
                }
                return doc.InnerXml;
            }
            set
            {
                // Only stores the text, because turning it into layers needs the map, which is
                // read in OnLoad.
                m_otherLayersXml = value;
            }
        }
        public override bool OnLoad()
        {
            bool inited = base.OnLoad();

            // Cleared first because LoadOtherLayers and AddBoundary add to it again; without this
            // each reload would repeat entries.
            m_otherLayers.Clear();

            // Must be set before ReloadTreeViews, which draws this image on each row.
            m_image = itemsImageList.Images[0];
            // LoadTradeAreas clears the left and right lists, so it has to run before
            // LoadOtherLayers, which appends to them.
            LoadTradeAreas();
            LoadOtherLayers();
            ReloadTreeViews();
            UpdateEnabledStatus();
            return inited;
        }
        override protected void WriteToPropertySet(IPropertySet propertySet)
        {
            // Same value as the unprefixed key in WriteResults, stored under this page's name.
            propertySet.SetProperty(PageName + ".OneBoundarySelected", OneBoundarySelected);
        }

        override protected void WriteResults(IPropertySet propertySet)
        {
            // With exactly one picked layer each of its settings goes out as its own property,
            // with null field names written as empty strings. Otherwise, zero included, the whole
            // list goes out as an array under Boundaries; for example, two picked layers give an
            // array of length 2 and no BoundaryLayer keys.
            int num = m_selectedLayers.Count;
            if (num == 1)
            {
                // The copy to an array only serves to get the single element.
                GPBoundaryLayerCtrl.TradeAreaInfo[] tradeAreaInfos = new GPBoundaryLayerCtrl.TradeAreaInfo[num];
                m_selectedLayers.CopyTo(tradeAreaInfos, 0);
                GPBoundaryLayerCtrl.TradeAreaInfo taInfo = tradeAreaInfos[0];

                propertySet.SetProperty("BoundaryLayer", taInfo.Layer);
                propertySet.SetProperty("BoundaryLayerUniqueIDField", taInfo.IDFieldName == null ? "" : taInfo.IDFieldName);
                propertySet.SetProperty("BoundaryLayerStoreIDField", taInfo.StoreIDFieldName == null ? "" : taInfo.StoreIDFieldName);
                propertySet.SetProperty("BoundaryLayerHeader1Field", taInfo.Header1FieldName == null ? "" : taInfo.Header1FieldName);
                propertySet.SetProperty("BoundaryLayerHeader2Field", taInfo.Header2FieldName == null ? "" : taInfo.Header2FieldName);
                propertySet.SetProperty("BoundaryLayerStoreNameField", taInfo.StoreNameFieldName == null ? "" : taInfo.StoreNameFieldName);
                propertySet.SetProperty("BoundaryLayerRingIDField", taInfo.RingIDFieldName == null ? "" : taInfo.RingIDFieldName);
                propertySet.SetProperty("UseSelectedFeatures", taInfo.UseSelectedOnly);
                propertySet.SetProperty("TerritoryLevel", taInfo.TerritoryLevelName == null ? "" : taInfo.TerritoryLevelName);
                propertySet.SetProperty("SummarizationOptions", taInfo.SummarizationOptions);
            }
            else
            {
                GPBoundaryLayerCtrl.TradeAreaInfo[] tradeAreaInfos = new GPBoundaryLayerCtrl.TradeAreaInfo[num];
                m_selectedLayers.CopyTo(tradeAreaInfos, 0);
                propertySet.SetProperty("Boundaries", tradeAreaInfos);
            }

            propertySet.SetProperty("OneBoundarySelected", OneBoundarySelected);

            base.WriteResults(propertySet);
        }
        #endregion
        #region FunctionTradeArea

        /// <summary>
        /// Walks every layer of the focus map, descending into groups because the recursive flag is
        /// true, and keeps feature layers with polygon shapes whose metadata marks them as trade
        /// areas. A layer goes to the right list only when its name is in m_selectedTAsToSelectList
        /// and its boundaries pass the extent check; all others go to the left list.
        /// </summary>
        private void LoadTradeAreas()
        {
            IMxDocument mxDoc = m_application.Document as IMxDocument;
            IMap activeView = mxDoc.FocusMap;
            HashSet<string> selectedTAsNameSet = null;
            if (m_selectedTAsToSelectList != null)
            {
                selectedTAsNameSet = new HashSet<string>(m_selectedTAsToSelectList);
            }

            m_availableLayers.Clear();
            m_selectedLayers.Clear();

            // Both lists were cleared above, so an empty map leaves both grids empty.
            if (activeView.LayerCount == 0) return;

            IEnumLayer enumLayer = activeView.get_Layers(null, true);
            ILayer j;
            while ((j = enumLayer.Next()) != null)
            {
                IFeatureLayer layer = j as IFeatureLayer;
                if (layer != null)
                {
                    IFeatureClass featureClass = layer.FeatureClass;
                    if (featureClass != null)
                    {
                        if (featureClass.ShapeType == ESRI.ArcGIS.Geometry.esriGeometryType.esriGeometryPolygon)
                        {
                            MetadataValues metadataValues = new MetadataValues(featureClass);
                            if (metadataValues.LayerType == MetadataValues.LayerTypes.Trade_Area)
                            {
                                GPBoundaryLayerCtrl.TradeAreaInfo taInfo = new GPBoundaryLayerCtrl.TradeAreaInfo(layer);
                                if (selectedTAsNameSet != null)
                                {
                                    if (selectedTAsNameSet.Contains(taInfo.BoundaryName))
                                    {
                                        // A restored name whose features fail the extent check is
                                        // left unpicked rather than dropped.
                                        if (ReportFrameworkUtilities.CheckBoundariesInExtent((IDataset)taInfo.Layer.FeatureClass, false, null, true))
                                        {
                                            m_selectedLayers.Add(taInfo);
                                        }
                                        else
                                        {
                                            m_availableLayers.Add(taInfo);
                                        }
                                    }
                                    else
                                    {
                                        m_availableLayers.Add(taInfo);
                                    }
                                }
                                else
                                {
                                    m_availableLayers.Add(taInfo);
                                }
                            }
                        }
                    }
                }
            }
        }


        /// <summary>
        /// Rebuilds layers saved by OtherLayers. An entry counts only when a layer of the same name
        /// exists in the focus map, is a polygon feature layer, has the same dataset file path and
        /// passes the extent check; its saved field settings are then copied onto a new info. Any
        /// exception, such as bad XML or a failed int.Parse or bool.Parse, silently stops the loop,
        /// and entries handled before it stay loaded.
        /// </summary>
        private void LoadOtherLayers()
        {
            if (m_otherLayersXml == null || m_otherLayersXml == string.Empty)
            {
                return;
            }
            try
            {
                XmlDocument doc = new XmlDocument();
                doc.InnerXml = m_otherLayersXml;
                XmlElement docElement = doc.DocumentElement;
                XmlNodeList tdList = docElement.GetElementsByTagName("tdLayerInfo");

                IMxDocument mxDoc = m_application.Document as IMxDocument;
                IMap activeView = mxDoc.FocusMap;

                foreach (XmlNode tdNode in tdList)
                {
                    XmlElement tdLayerInfo = (XmlElement)tdNode;
                    string boundaryName = tdLayerInfo.GetAttribute("boundaryName");
                    string boundaryPath = tdLayerInfo.GetAttribute("boundaryPath");
                    string boundaryIDField = tdLayerInfo.GetAttribute("boundaryIDField");
                    string boundaryRingIDField = tdLayerInfo.GetAttribute("boundaryRingIDField");
                    string boundaryStoreIDField = tdLayerInfo.GetAttribute("boundaryStoreIDField");
                    string boundaryHeader1Field = tdLayerInfo.GetAttribute("boundaryHeader1Field");
                    string boundaryHeader2Field = tdLayerInfo.GetAttribute("boundaryHeader2Field");
                    string boundaryStoreNameField = tdLayerInfo.GetAttribute("boundaryStoreNameField");
                    string boundarySumOptions = tdLayerInfo.GetAttribute("boundarySumOptions");
                    string boundaryTerritoryLevel = tdLayerInfo.GetAttribute("boundaryTerritoryLevel");
                    string boundaryUseSelectedOnly = tdLayerInfo.GetAttribute("boundaryUseSelectedOnly");
                    // Lowercased because bool.ToString in the OtherLayers getter writes "True" or
                    // "False".
                    string selected = tdLayerInfo.GetAttribute("selected").ToLower();

                    ILayer layer = Utilities.FindLayerInMapByName(boundaryName, activeView);
                    if (layer != null)
                    {
                       
                        IFeatureLayer featureLayer = layer as IFeatureLayer;
                        if (featureLayer != null)
                        {
                            IFeatureClass featureClass = featureLayer.FeatureClass;
                            if (featureClass != null &&
                                featureClass.ShapeType == esriGeometryType.esriGeometryPolygon &&
                                featureLayer.Name == boundaryName && DBUtilities.GetDatasetFilePath(featureClass as IDataset) == boundaryPath)
                            {
                                if(ReportFrameworkUtilities.CheckBoundariesInExtent((IDataset)featureClass, false, null, true))
                                {
                                    GPBoundaryLayerCtrl.TradeAreaInfo taInfo = new GPBoundaryLayerCtrl.TradeAreaInfo(featureLayer);
                                    taInfo.IDFieldName = boundaryIDField;
                                    // GetAttribute returns an empty string for a missing
                                    // attribute, so only a non-empty territory level marks the
                                    // layer as a TD layer.
                                    taInfo.IsTDLayer = boundaryTerritoryLevel != string.Empty;
                                    taInfo.RingIDFieldName = boundaryRingIDField;
                                    taInfo.StoreIDFieldName = boundaryStoreIDField;
                                    taInfo.Header1FieldName = boundaryHeader1Field;
                                    taInfo.Header2FieldName = boundaryHeader2Field;
                                    taInfo.StoreNameFieldName = boundaryStoreNameField;
                                    taInfo.SummarizationOptions = (esriBAReportSummarizationOptions)(int.Parse(boundarySumOptions));
                                    taInfo.TerritoryLevelName = boundaryTerritoryLevel;
                                    taInfo.UseSelectedOnly = bool.Parse(boundaryUseSelectedOnly);
                                    taInfo.Layer = featureLayer;

                                    if (selected == "true")
                                    {
                                        // AddBoundary also records the info in m_otherLayers and
                                        // redraws the grids; it shows a message and skips the
                                        // entry when one with the same path and name is already
                                        // picked.
                                        AddBoundary(taInfo);
                                    }
                                    else
                                    {
                                        // Unpicked entries are tracked in m_otherLayers as well,
                                        // so OtherLayers writes them back out with selected set to
                                        // false.
                                        m_availableLayers.Add(taInfo);
                                        m_otherLayers.Add(taInfo);
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch
            {
            }
        }

        private void ReloadTreeViews()
        {
            // Whenever exactly one layer is unpicked and none is picked, the two lists are swapped
            // so that layer becomes picked on its own; this also applies after a remove, so
            // removing the only layer sends it straight back to the right grid.
            if (m_availableLayers.Count == 1 && m_selectedLayers.Count == 0)
            {
                ArrayList layers = m_availableLayers;
                m_availableLayers = m_selectedLayers;
                m_selectedLayers = layers;
            }
            LoadBoundariesToTV(leftTV, m_availableLayers);
            LoadBoundariesToTV(rightTV, m_selectedLayers);

            // Rows keep the designer height of 17 at 96 DPI; on larger settings they are resized
            // to fit the text.
            if (this.CreateGraphics().DpiY > 96.0f)
            {
                leftTV.AutoSizeRows();
                rightTV.AutoSizeRows();

            }
        }

        /// <summary>
        /// Replaces all rows of the grid with one row per info, showing its boundary name and icon
        /// in column 0 and storing the info object itself in UserData, which the click handlers use
        /// to find it in the lists again. Redraw is turned off while filling and always restored in
        /// the finally block; an exception leaves the rows added so far.
        /// </summary>
        private void LoadBoundariesToTV(C1FlexGrid fg, ArrayList items)
        {
            fg.Redraw = false;
            try
            {
                fg.Rows.RemoveRange(0, fg.Rows.Count);
                RowCollection rows = fg.Rows;
                const int COL_NAME = 0;

                if (rows.Count > 0)
                    rows.RemoveRange(0, rows.Count);
                foreach (GPBoundaryLayerCtrl.TradeAreaInfo taInfo in items)
                {
                    Row r = fg.Rows.Add();
                    r.ImageAndText = true;
                    r[COL_NAME] = taInfo.BoundaryName;
                    fg.SetCellImage(r.Index, 0, m_image);
                    r.UserData = taInfo;
                }
            }
            catch
            {
            }
            finally
            {
                fg.Redraw = true;
            }
        }
        /// <summary>
        /// The two single-move buttons depend on a selection in their grid and the two bulk buttons
        /// on rows being present; Next is allowed only while at least one layer is picked.
        /// </summary>
        protected virtual void UpdateEnabledStatus()
        {
            CellRange selectionText = leftTV.Selection;
            bool itemSelected = selectionText.TopRow >= 0;
            bool itemSelectedInOutput = rightTV.Selection.TopRow >= 0;

            btnPut.Enabled = itemSelected;
            btnRemove.Enabled = itemSelectedInOutput;
            btnPutAll.Enabled = leftTV.Rows.Count > 0;
            btnRemoveAll.Enabled = rightTV.Rows.Count > 0;
            Wizard.EnableNext(rightTV.Rows.Count > 0);
        }

        /// <summary>
        /// Removes from the given list, in place, every info whose boundaries fail the extent
        /// check, then shows one warning naming them all. The removal is done in a second loop
        /// because an ArrayList cannot change while foreach runs over it. For example, with A, B
        /// and C where B and C fail, the list ends as A and the message lists "B,C".
        /// </summary>
        void CheckTradeAreaInfos(ArrayList items)
        {
            string badTAs = string.Empty;
            ArrayList badItems = new ArrayList();
            foreach (GPBoundaryLayerCtrl.TradeAreaInfo taInfo in items)
            {
                if (!ReportFrameworkUtilities.CheckBoundariesInExtent((IDataset)taInfo.Layer.FeatureClass, false, null, true))
                {
                    if (badTAs != string.Empty)
                    {
                        badTAs += ",";
                    }
                    badTAs += taInfo.BoundaryName;
                    badItems.Add(taInfo);
                }

            }
            foreach (GPBoundaryLayerCtrl.TradeAreaInfo taInfo in badItems)
            {
                items.Remove(taInfo);
            }
            if (badTAs != string.Empty)
            {
                string msg = RMW.GetStr("IDS_BAD_TAS_MESSAGE", this);
                string message = string.Format(msg, badTAs);
                MsgUtilities.ShowMessage(Handle, message, 48);
            }
        }



        /// <summary>
        /// Rejects a layer whose path and name are already picked. Otherwise an unpicked entry with
        /// the same path and name is dropped from the left list in favour of the new info, which is
        /// added to both the picked and other lists before the grids are redrawn. The buttons are
        /// not refreshed here; callers do that.
        /// </summary>
        private void AddBoundary(GPBoundaryLayerCtrl.TradeAreaInfo newTAInfo)
        {
            //add new layer to selectedlayers
            bool havebeen = false;
            foreach (GPBoundaryLayerCtrl.TradeAreaInfo taInfo in m_selectedLayers)
            {
                if (taInfo.BoundaryPath == newTAInfo.BoundaryPath && taInfo.BoundaryName == newTAInfo.BoundaryName)
                {
                    havebeen = true;
                    break;
                }
            }
            if (havebeen)
            {
                MsgUtilities.ShowMessage(Handle, RMW.GetStr("IDS_LAYER_ALREADY_EXISTS", this), 48);
                return;
            }
            else
            {
                havebeen = false;
            }

            GPBoundaryLayerCtrl.TradeAreaInfo selectedTAInfo = null;
            foreach (GPBoundaryLayerCtrl.TradeAreaInfo taInfo in m_availableLayers)
            {
                if (taInfo.BoundaryPath == newTAInfo.BoundaryPath && taInfo.BoundaryName == newTAInfo.BoundaryName)
                {
                    havebeen = true;
                    selectedTAInfo = taInfo;
                    break;
                }
            }
            if (havebeen)
            {
                m_availableLayers.Remove(selectedTAInfo);
                m_selectedLayers.Add(newTAInfo);
                m_otherLayers.Add(newTAInfo);
                ReloadTreeViews();
                return;
            }
            else
            {
                m_selectedLayers.Add(newTAInfo);
                m_otherLayers.Add(newTAInfo);
                ReloadTreeViews();
            }
        }
        #endregion



        #region EventAndClick

        /// <summary>
        /// Handler for the dialog's validate event: runs the extent check, honouring the
        /// selected-features choice, and warns when it fails. It also sets the page's Next button
        /// from the result, which UpdateEnabledStatus may later overwrite.
        /// </summary>
        private bool ValidateLayer(IFeatureLayer layer, bool UseSelectedFeatures, IntPtr handle)
        {
            bool valid = ReportFrameworkUtilities.CheckBoundariesInExtent((IDataset)layer, UseSelectedFeatures, null, true);
            if (!valid)
            {
                Utilities.ShowMessage(handle, RMW.GetStr("IDS_NO_BOUNDAIES_IN_EXTENT", this), 0);
            }

            Wizard.EnableNext(valid);

            return valid;
        }
        /// <summary>
        /// Moves every selected left row that passes the extent check to the picked list; layers
        /// that fail stay on the left after the warning.
        /// </summary>
        private void btnPut_Click(object sender, EventArgs e)
        {
            if (leftTV.Selection.IsValid)
            {
                ArrayList arrItems = new ArrayList();
                foreach (Row row in leftTV.Rows.Selected)
                {
                    GPBoundaryLayerCtrl.TradeAreaInfo taInfo = row.UserData as GPBoundaryLayerCtrl.TradeAreaInfo;
                    arrItems.Add(taInfo);
                }
                CheckTradeAreaInfos(arrItems);
                foreach (GPBoundaryLayerCtrl.TradeAreaInfo taInfo in arrItems)
                {
                    m_availableLayers.Remove(taInfo);
                    m_selectedLayers.Add(taInfo);
                }
                ReloadTreeViews();
                UpdateEnabledStatus();

            }

        }

        /// <summary>
        /// Works on a copy because CheckTradeAreaInfos removes failing items from the list it is
        /// given and the second loop removes from m_availableLayers; failing layers stay on the
        /// left.
        /// </summary>
        private void btnPutAll_Click(object sender, EventArgs e)
        {
            ArrayList arrItems = new ArrayList();
            foreach (GPBoundaryLayerCtrl.TradeAreaInfo taInfo in m_availableLayers)
            {
                arrItems.Add(taInfo);
            }
            CheckTradeAreaInfos(arrItems);

            foreach (GPBoundaryLayerCtrl.TradeAreaInfo taInfo in arrItems)
            {
                m_availableLayers.Remove(taInfo);
                m_selectedLayers.Add(taInfo);
            }

            ReloadTreeViews();
            UpdateEnabledStatus();
        }

        /// <summary>
        /// Moving back needs no extent check; m_otherLayers is left as it is, so such layers are
        /// still saved through OtherLayers with selected set to false.
        /// </summary>
        private void btnRemoveAll_Click(object sender, EventArgs e)
        {
            foreach (GPBoundaryLayerCtrl.TradeAreaInfo taInfo in m_selectedLayers)
            {
                m_availableLayers.Add(taInfo);
            }
            m_selectedLayers.Clear();
            ReloadTreeViews();
            UpdateEnabledStatus();
        }

        private void btnRemove_Click(object sender, EventArgs e)
        {
            if (rightTV.Selection.IsValid)
            {
                // Walks the contiguous range of the right grid's selection; each row's UserData is
                // the exact object held in m_selectedLayers.
                for (int i = rightTV.Selection.TopRow; i <= rightTV.Selection.BottomRow; i++)
                {
                    Row r = rightTV.Rows[i];
                    GPBoundaryLayerCtrl.TradeAreaInfo taInfo = r.UserData as GPBoundaryLayerCtrl.TradeAreaInfo;
                    m_selectedLayers.Remove(taInfo);
                    m_availableLayers.Add(taInfo);
                }

                ReloadTreeViews();
                UpdateEnabledStatus();
            }
        }

        /// <summary>
        /// Opens the dialog with no boundary so the user defines a new one; only an OK result adds
        /// it.
        /// </summary>
        private void addAnotherLayerButton_Click(object sender, EventArgs e)
        {
            GPBoundaryLayerCtrl.TradeAreaInfo taInfo=null;
            ShowBoundaryDialog(ref taInfo);
            if (m_boundaryDlg.DialogResult == System.Windows.Forms.DialogResult.OK)
            {
                AddBoundary(taInfo);
                UpdateEnabledStatus();
            }

        }
        /// <summary>
        /// Shows the shared boundary dialog with the given info preloaded and hands back whatever
        /// info the control holds afterwards, whatever the dialog result, so callers must check
        /// DialogResult. The event handler is attached only when the dialog is created, so repeated
        /// calls do not attach it again. CancelEvents is on while the control is set up and turned
        /// off before showing. The cursor is reset in finally even if the dialog throws.
        /// </summary>
        private void ShowBoundaryDialog(ref GPBoundaryLayerCtrl.TradeAreaInfo taInfo)
        {

            IMouseCursor mc = new MouseCursorClass();
            try
            {

                mc.SetCursor(2);
                if (m_boundaryDlg == null)
                {
                    m_boundaryDlg = new GPBoundaryLayerDlg();
                    m_boundaryDlg.ValidateLayerEvent += new GPBoundaryLayerDlg.ValidateLayer(ValidateLayer);
                }
                GPBoundaryLayerCtrl bLCtrl = m_boundaryDlg.BLCtrl;
                bLCtrl.CancelEvents = true;
                bLCtrl.BLApplication = m_application;
                bLCtrl.BLDatasetType = DatasetTypes.esriBAGPDTFeatureClass;
                bLCtrl.BLFilter = 4;
                bLCtrl.CanOpenFromFile = false;
                bLCtrl.Boundary = taInfo;
                bLCtrl.Init(Handle);
                bLCtrl.CancelEvents = false;
                m_boundaryDlg.ShowDialog(this);
                taInfo = bLCtrl.Boundary;
            }
            finally
            {
                mc.SetCursor(0);
            }

        }

        private void leftTV_SelChange(object sender, EventArgs e)
        {
            UpdateEnabledStatus();
        }

        private void rightTV_SelChange(object sender, EventArgs e)
        {
            UpdateEnabledStatus();
        }

        private void leftTV_DoubleClick(object sender, EventArgs e)
        {
            // A double-click on the left grid acts like the Put button, selection check included.
            btnPut_Click(null, null);
        }

        /// <summary>
        /// Runs on a double-click in the right grid: opens the dialog on the top selected row's
        /// info and, on OK, puts the returned info in place of the old one in the row and at the
        /// same index in m_selectedLayers.
        /// </summary>
        private void rightTV_Click(object sender, EventArgs e)
        {
            if (!rightTV.Selection.IsValid)
            {
                return;
            }

            Row r = rightTV.Rows[rightTV.Selection.TopRow];
            GPBoundaryLayerCtrl.TradeAreaInfo taInfo = r.UserData as GPBoundaryLayerCtrl.TradeAreaInfo;
            GPBoundaryLayerCtrl.TradeAreaInfo newTAInfo = taInfo;
            ShowBoundaryDialog(ref newTAInfo);

            if (m_boundaryDlg.DialogResult == System.Windows.Forms.DialogResult.OK)
            {
                r.UserData = newTAInfo;
                // IndexOf finds the old object because the row's UserData is the very object that
                // LoadBoundariesToTV took from this list.
                m_selectedLayers[m_selectedLayers.IndexOf(taInfo)] = newTAInfo;
                // An edited layer that came from the map is appended to m_otherLayers, so from
                // then on it is saved with its settings through OtherLayers and no longer by name
                // in SelectedTALayers.
                int i = m_otherLayers.IndexOf(taInfo);
                if (i >= 0)
                {
                    m_otherLayers[i] = newTAInfo;
                }
                else
                {
                    m_otherLayers.Add(newTAInfo);
                }
            }
        }

        #endregion

    }

}
