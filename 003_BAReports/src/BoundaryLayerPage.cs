using System;
using System.Windows.Forms;
using System.Runtime.InteropServices;

using dalraRa.Common;
using dalraRa.Controls;
using dalraRa.Controls.GPControls;
using dalraRa.Controls.Controls;
using System.Reflection;

namespace dalraRa.Reports
{
    [Guid("D98503DF-A140-4edc-8AD8-5B35C67011EE")]
    [ComVisible(true)]
    public partial class BoundaryLayerPage : Common.BaseStaticTextImagePage
    {
        GPBoundaryLayerCtrl blCtrl;
        bool m_useTradeAreaLayersOnly;
        bool m_firstRun;

        public bool BusinessReportsMode;

        // use the big interface of the control (Breaks strict 3-tier model, but who cares at this point?)
        GPBoundaryLayerCtrl.TradeAreaInfo m_bd = new GPBoundaryLayerCtrl.TradeAreaInfo();

        public BoundaryLayerPage()
        {
            Utilities.InitUICulture();
            InitializeComponent();
        }

        #region IPage Members

        public override void Init(object application, ESRI.ArcGIS.esriSystem.IPropertySet wizardParams, ESRI.ArcGIS.esriSystem.IPropertySet resultProperties)
        {
            base.Init(application, wizardParams, resultProperties);
            GPBoundaryLayerCtrl.Block += new GPBoundaryLayerCtrl.BlockControl(BlockPage);
            blCtrl.CancelEvents = true;
            blCtrl.BLApplication = m_application;
           
            blCtrl.BLDatasetType = DatasetTypes.FeatureLayer;
            blCtrl.BLFilter = LayersComboboxCtrl.FilterOptions.IncludeFeatureLayers;

            blCtrl.CancelEvents = false;
            if (this.BusinessReportsMode == true)
            {
                blCtrl.ShowNoneValue = true;
                blCtrl.NoneItemText = RMW.GetStr("IDS_CREATE_REPORT_FOR_ALL_RECORDS", this);
            }

        }

        public override bool OnLoad()
        {
            bool bSuccess = base.OnLoad();

            try
            {
                // normal load
                blCtrl.CancelEvents = true;
                blCtrl.UseTradeAreaLayersOnly = m_useTradeAreaLayersOnly;
                if (m_bd.BoundaryName != "" && m_bd.BoundaryName != null)
                    blCtrl.Boundary = m_bd;

                blCtrl.UseSelected = m_bd.UseSelectedOnly;
                blCtrl.FirstRun = m_firstRun;
                blCtrl.Init(base.Handle);
                blCtrl.IsTDLayer = m_bd.IsTDLayer;
                blCtrl.CancelEvents = false;
                blCtrl.ShowSummarizationOptions = false;

                if (m_bd.IsTDLayer == true)
                {
                    blCtrl.cmbBoundaryLayer_OnSelectedDatasetChanged(null, null);  // fillin fields
                    blCtrl.TerritoryLevel = m_bd.TerritoryLevelName;  // what the user had chosen
                }
            }
            catch
            {
#if DEBUG
                dalraRa.Common.Utilities.ShowException(0, MethodBase.GetCurrentMethod());
#endif
            }

            return bSuccess;
        }

        protected override void ReadFromPropertySet(ESRI.ArcGIS.esriSystem.IPropertySet propertySet)
        {
            if (propertySet == null)
                return;

            try
            {
                m_bd.BoundaryName = (string)propertySet.GetProperty(PageName + ".BoundaryLayerName");
            }
            catch
            {
                m_bd.BoundaryName = "";
                m_firstRun = true;
            }

            try
            {
                m_bd.BoundaryIndex = System.Int32.Parse(propertySet.GetProperty(PageName + ".BoundaryLayerIndex").ToString());
            }
            catch
            {
                m_bd.BoundaryIndex = 0;
                m_firstRun = true;
            }

            try
            {
                m_bd.IDFieldName = (string)propertySet.GetProperty(PageName + ".IDField");
            }
            catch
            {
                m_bd.IDFieldName = "";
            }

            try
            {
                m_bd.StoreIDFieldName = (string)propertySet.GetProperty(PageName + ".StoreIDField");
            }
            catch
            {
                m_bd.StoreIDFieldName = "";
            }

            try
            {
                m_bd.StoreNameFieldName = (string)propertySet.GetProperty(PageName + ".StoreNameField");
            }
            catch
            {
                m_bd.StoreNameFieldName = "";
            }

            try
            {
                m_bd.RingIDFieldName = (string)propertySet.GetProperty(PageName + ".RingIDField");
            }
            catch
            {
                m_bd.RingIDFieldName = "";
            }

            try
            {
                m_bd.UseSelectedOnly = (propertySet.GetProperty(PageName + ".UseSelectedOnly").ToString() == "true") ? true : false;
            }
            catch
            {
                m_bd.UseSelectedOnly = false;
            }

            try
            {
                m_useTradeAreaLayersOnly = (bool)propertySet.GetProperty(PageName + ".UseTradeAreaLayersOnly");
            }
            catch
            {
                m_useTradeAreaLayersOnly = false;
            }

            try
            {
                m_bd.TerritoryLevelName = (string)propertySet.GetProperty(PageName + ".TerritoryLevel");
            }
            catch
            {
                m_bd.TerritoryLevelName = "";
            }

            try
            {
                m_bd.IsTDLayer = (bool)propertySet.GetProperty(PageName + ".IsTDLayer");
            }
            catch
            {
                m_bd.IsTDLayer = false;
            }

            try
            {
                m_bd.Header1FieldName = (string)propertySet.GetProperty(PageName + ".Header1Field");
            }
            catch
            {
            }

            try
            {
                m_bd.Header2FieldName = (string)propertySet.GetProperty(PageName + ".Header2Field");
            }
            catch
            {
            }
        }

        protected override void WriteToPropertySet(ESRI.ArcGIS.esriSystem.IPropertySet propertySet)
        {
            if ((propertySet == null) || (blCtrl == null))
                return;

            blCtrl.CloseControl();

            propertySet.SetProperty(PageName + ".BoundaryLayerName", blCtrl.Boundary.BoundaryName);
            propertySet.SetProperty(PageName + ".BoundaryLayerIndex", blCtrl.Boundary.BoundaryIndex);
            propertySet.SetProperty(PageName + ".IDField", blCtrl.Boundary.IDFieldName);
            propertySet.SetProperty(PageName + ".StoreIDField", blCtrl.Boundary.StoreIDFieldName);
            propertySet.SetProperty(PageName + ".StoreNameField", blCtrl.Boundary.StoreNameFieldName);
            propertySet.SetProperty(PageName + ".RingIDField", blCtrl.Boundary.RingIDFieldName);
            propertySet.SetProperty(PageName + ".UseSelectedOnly", (blCtrl.Boundary.UseSelectedOnly == true) ? "true" : "false");
            propertySet.SetProperty(PageName + ".UseTradeAreaLayersOnly", blCtrl.UseTradeAreaLayersOnly);
            propertySet.SetProperty(PageName + ".TerritoryLevel", blCtrl.TerritoryLevel);
            propertySet.SetProperty(PageName + ".IsTDLayer", blCtrl.IsTDLayer);
            // set by BR wizards
            propertySet.SetProperty(PageName + ".Header1Field", blCtrl.Boundary.Header1FieldName);
            propertySet.SetProperty(PageName + ".Header2Field", blCtrl.Boundary.Header2FieldName);
            m_firstRun = false;
        }

        protected override void WriteResults(ESRI.ArcGIS.esriSystem.IPropertySet propertySet)
        {
            if ((propertySet == null) || (blCtrl == null))
                return;

            GPBoundaryLayerCtrl.TradeAreaInfo bd = blCtrl.Boundary;
            propertySet.SetProperty("BoundaryLayer", blCtrl.SelectedFeatureLayer);
            propertySet.SetProperty("UseSelectedFeatures", bd.UseSelectedOnly);
            propertySet.SetProperty("BoundaryLayerUniqueIDField", bd.IDFieldName);
            propertySet.SetProperty("BoundaryLayerStoreIDField", bd.StoreIDFieldName);
            propertySet.SetProperty("BoundaryLayerHeader1Field", bd.Header1FieldName);
            propertySet.SetProperty("BoundaryLayerHeader2Field", bd.Header2FieldName);
            propertySet.SetProperty("BoundaryLayerRingIDField", bd.RingIDFieldName);
            propertySet.SetProperty("BoundaryLayerStoreNameField", bd.StoreNameFieldName);

            propertySet.SetProperty("TerritoryLevel", blCtrl.TerritoryLevel);
            propertySet.SetProperty("IsTDLayer", blCtrl.IsTDLayer);
        }
        #endregion
        
        public void BlockPage()
        {
            this.Wizard.EnableNext(false);
        }

        //This event is raised when the user attempts to select a feature layer as a boundary, 
        //and allows us to verify that the selected layer meets the criteria for a boundary layer for reporting
        private bool blCtrl_ValidateLayerEvent(ESRI.ArcGIS.Carto.IFeatureLayer layer, bool UseSelectedFeatures, IntPtr handle)
        {
            bool bIsValid = dalraRa.ReportingRuntime.ReportFrameworkUtilities.CheckBoundariesInExtent(layer as ESRI.ArcGIS.Geodatabase.IDataset, UseSelectedFeatures, null, true);
            if (!bIsValid)
            {
                Utilities.ShowMessage(handle, RMW.GetStr("IDS_NO_BOUNDAIES_IN_EXTENT", this), MessageType.Warning);
            }

            this.Wizard.EnableNext(bIsValid);

            return bIsValid;
        }
    }
}
