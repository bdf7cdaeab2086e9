/*
 * Lets the user pick a point or database layer as the customer layer and optionally restrict the
 * work to its currently selected features. OnLoad configures the layer combobox, restores the
 * previous choice or falls back to the first point layer, and then refreshes the checkbox and the
 * wizard's Next button. ReadFromPropertySet and WriteToPropertySet persist the layer name, index
 * and checkbox state under keys prefixed with PageName, and WriteResults publishes the chosen
 * layer and flag. WriteResults reads the fields rather than the controls, so the flag it writes is
 * whatever the last read or write of the property set left in m_useSelected.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Runtime.InteropServices;

using Microsoft.Win32;

using ESRI.ArcGIS.esriSystem;
using ESRI.ArcGIS.Geometry;
using ESRI.ArcGIS.Carto;
using ESRI.ArcGIS.Geodatabase;

using dalraRa.Common;
using dalraRa.Shared;
using dalraRa.Controls;
using dalraRa.Controls.Controls;
using Utilities = dalraRa.Common.Utilities;

namespace dalraRa.CommonPages
{
	[ClassInterface(ClassInterfaceType.None)]
	[Guid("3CE8D1D3-17EF-46af-B586-FC4940170806")]
	public partial class CLPage : BaseStaticTextImagePage
	{
        protected string m_custLayerName = "";
        protected int m_custLayerIndex = -1;
        protected IGeoFeatureLayer m_custLayer;
        protected bool m_useSelected;

		public CLPage()
		{
            Utilities.InitUICulture();
			InitializeComponent();		
		}

        #region IWizardPage Members
        public override bool OnLoad()
        {
            bool retVal = base.OnLoad();

            cmbCustLayer.Application = m_application;
            // These settings replace the designer's GeoFeatureLayer dataset type and Unknown
            // filter, so the list holds point and database layers.
            cmbCustLayer.DatasetType = DatasetTypes.Table;
            cmbCustLayer.Filter = MetadataValues.LayerTypes.Point | MetadataValues.LayerTypes.Database;
            cmbCustLayer.ExpandGroupLayers = true;

            // The saved index is applied first, and the saved name then overrides it if the index
            // now points at a differently named entry, so the name wins when layers have been
            // reordered.
            if (m_custLayerName != "" && m_custLayerName != null && m_custLayerIndex >= 0)
            {
                cmbCustLayer.SelectedIndex = m_custLayerIndex;
                if (cmbCustLayer.SelectedName != m_custLayerName)
                    cmbCustLayer.SelectedName = m_custLayerName;
            }
            else
            {
                ControlUtilities.SelectFirstLayer(cmbCustLayer, m_application, MetadataValues.LayerTypes.Point);
            }
            // The 'as' cast yields null when the selection is not a geo feature layer, and
            // UpdateSelectedOption then disables the checkbox.
            m_custLayer = cmbCustLayer.SelectedDataset as IGeoFeatureLayer;
            UpdateSelectedOption();
            // The stored flag is applied only when the checkbox is enabled, so a layer without
            // selected features never starts with the option checked.
            if (chkUseSelectedOnly.Enabled)
                chkUseSelectedOnly.Checked = m_useSelected;

            UpdateEnabledStatus();
            return retVal;
        }

        /// <summary>
        /// Each key is read in its own try block, so a missing or wrongly typed value resets only
        /// that field to its default of empty, -1 or false.
        /// </summary>
        protected override void ReadFromPropertySet(IPropertySet propertySet)
        {
            if (propertySet == null)
                return;

            try
            {
                m_custLayerName = (string)propertySet.GetProperty(PageName + ".CustomerLayerName");
            }
            catch
            {
                m_custLayerName = "";
            }
            try
            {
                m_custLayerIndex = (int)propertySet.GetProperty(PageName + ".CustomerLayerIndex");
            }
            catch
            {
                m_custLayerIndex = -1;
            }
            try
            {
                m_useSelected = (bool)propertySet.GetProperty(PageName + ".UseSelectedCustomers");
            }
            catch
            {
                m_useSelected = false;
            }
        }

        protected override void WriteToPropertySet(IPropertySet propertySet)
        {
            if (propertySet == null)
                return;
            // The fields are refreshed from the controls before writing, so the saved state
            // matches what is on screen.
            m_custLayerName = cmbCustLayer.SelectedName;
            m_custLayerIndex = cmbCustLayer.SelectedIndex;
            m_useSelected = chkUseSelectedOnly.Checked;

            propertySet.SetProperty(PageName + ".CustomerLayerName", m_custLayerName);
            propertySet.SetProperty(PageName + ".CustomerLayerIndex", m_custLayerIndex);
            propertySet.SetProperty(PageName + ".UseSelectedCustomers", m_useSelected);
        }

        protected override void WriteResults(IPropertySet propertySet)
        {
            if (propertySet == null)
                return;

            propertySet.SetProperty("CustomersLayer", m_custLayer);
            propertySet.SetProperty("UseSelectedCustomers", m_useSelected);
        }
        #endregion

        #region old implementation
        /// <summary>
        /// Keeps m_custLayer in step with the combobox; Next is not re-evaluated here, since it
        /// depends only on the list count.
        /// </summary>
        private void cmbCustLayer_OnSelectedDatasetChanged(object sender, EventArgs e)
        {
            m_custLayer = cmbCustLayer.SelectedDataset as IGeoFeatureLayer;

            UpdateSelectedOption();
        }
                
        protected void UpdateEnabledStatus()
        {
            // Next is enabled whenever the list has any entry, even if the selected entry is not a
            // geo feature layer.
            bool enable = cmbCustLayer.ListCount > 0;
            if (Wizard != null)
                Wizard.EnableNext(enable);
        }

        protected void UpdateSelectedOption()
        {
            if (m_custLayer != null)
            {
                // The explicit cast relies on the feature layer also implementing
                // IFeatureSelection; the checkbox is enabled only when the selection set holds at
                // least one feature.
                IFeatureSelection name = (IFeatureSelection)m_custLayer;
                chkUseSelectedOnly.Enabled = ((name.SelectionSet != null) && (name.SelectionSet.Count > 0));
            }
            else
                chkUseSelectedOnly.Enabled = false;
        }
	
        #endregion
	}
}
