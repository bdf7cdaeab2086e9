/*
 * Lets the user pick a feature layer of businesses and a rule for choosing which of those
 * businesses to use, then writes both into the wizard's result property sets. The layer combobox
 * drives the selector control: each dataset change hands the chosen feature layer to the selector.
 * When the selector's way changes, the page sets its inherited CurrentName to one of the four
 * option names that Init registers with hints and images. Init also gives the combobox the
 * application, and OnLoad disables Next when the combobox lists no layers.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using BAInterfaces;
using dalraRa.Common;
using dalraRa.CommonPages;
using dalraRa.Controls;
using dalraRa.Controls.Controls;
using dalraRa.Controls.GPControls;

namespace dalraRa.Reports
{
    [ComVisible(true)]
    [Guid("2DC7CEA6-A103-4ac0-94C4-8E9256D997AF")]
	public class LocatorBusinessLayerPage : BaseDynamicTextImagePage
    {
		private const string LimitClosestOptionName = "LimitClosest";
		private const string LimitNearestOptionName = "LimitNearest";
		private const string UseSelectedOptionName = "UseSelected";
		private const string LimitPercentsOptionName = "LimitPercents";

		private Label label1;
		private LayersComboboxCtrl ctlBusinessLayer;
		private GPBusinessLocationSelectorCtrl gpBusinessLocationSelectorCtrl1;
		private Label label2;
		private System.ComponentModel.Container components = null;

		#region Constructors

		public LocatorBusinessLayerPage()
		{
			Utilities.InitUICulture();

			InitializeComponent();

			// The designer defaults of all dataset types and all layers are overridden here, after
			// InitializeComponent, so only feature-class layers are offered.
			ctlBusinessLayer.DatasetType = DatasetTypes.Layers;
			((BAControls.ILayersCombobox)ctlBusinessLayer).Filter = BAControls.LayersFilterType.FeatureClassFilter;

			// This subscription is removed in Dispose through UnlinkEvents, so the two methods
			// must stay paired.
			LinkEvents();
		}

		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				UnlinkEvents();

				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(LocatorBusinessLayerPage));
            BusinessLocationSelector selector1 = new BusinessLocationSelector();
            this.label1 = new System.Windows.Forms.Label();
            this.ctlBusinessLayer = new LayersComboboxCtrl();
            this.gpBusinessLocationSelectorCtrl1 = new dalraRa.Controls.GPControls.GPBusinessLocationSelectorCtrl();
            this.label2 = new System.Windows.Forms.Label();
            this.groupBox.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.bitmapPicBox)).BeginInit();
            this.SuspendLayout();
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // ctlBusinessLayer
            // 
            this.ctlBusinessLayer.BDSOnTop = false;
            this.ctlBusinessLayer.CanOpenFromFile = false;
            this.ctlBusinessLayer.DatasetType = dalraRa.Common.DatasetTypes.All;
            this.ctlBusinessLayer.ExclusionItems = null;
            this.ctlBusinessLayer.ExpandGroupLayers = true;
            this.ctlBusinessLayer.FileType = dalraRa.Controls.Controls.OpenFileCtrl.FileOptions.None;
            this.ctlBusinessLayer.Filter = BAControls.LayersFilterType.LayersAll;
            this.ctlBusinessLayer.HelpID = 0;
            this.ctlBusinessLayer.LayerComboName = null;
            resources.ApplyResources(this.ctlBusinessLayer, "ctlBusinessLayer");
            this.ctlBusinessLayer.Name = "ctlBusinessLayer";
            this.ctlBusinessLayer.NoneItemText = null;
            this.ctlBusinessLayer.SelectedIndex = -1;
            this.ctlBusinessLayer.SelectedPath = null;
            this.ctlBusinessLayer.ShowNoneValue = false;
            this.ctlBusinessLayer.OnSelectedDatasetChanged += new dalraRa.Controls.Controls.LayersComboboxCtrl.SelectedDatasetChanged(this.ctlBusinessLayer_OnSelectedDatasetChanged);
            // 
            // gpBusinessLocationSelectorCtrl1
            // 
            this.gpBusinessLocationSelectorCtrl1.Layer = null;
            resources.ApplyResources(this.gpBusinessLocationSelectorCtrl1, "gpBusinessLocationSelectorCtrl1");
            this.gpBusinessLocationSelectorCtrl1.Name = "gpBusinessLocationSelectorCtrl1";
            selector1.Distance = 20D;
            selector1.DistanceUnit = ESRI.ArcGIS.esriSystem.esriUnits.esriMiles;
            selector1.NumberOfBusinessesToSelect = 50;
            selector1.Way = dalraRa.Common.BusinessLocationSelector.SelectionWay.LimitResultsToClosest;
            this.gpBusinessLocationSelectorCtrl1.Result = selector1;
            // 
            // label2
            // 
            resources.ApplyResources(this.label2, "label2");
            this.label2.Name = "label2";
            // 
            // LocatorBusinessLayerPage
            // 
            resources.ApplyResources(this, "$this");
            this.Controls.Add(this.label2);
            this.Controls.Add(this.gpBusinessLocationSelectorCtrl1);
            this.Controls.Add(this.ctlBusinessLayer);
            this.Controls.Add(this.label1);
            this.Name = "LocatorBusinessLayerPage";
            this.Controls.SetChildIndex(this.groupBox, 0);
            this.Controls.SetChildIndex(this.label1, 0);
            this.Controls.SetChildIndex(this.ctlBusinessLayer, 0);
            this.Controls.SetChildIndex(this.gpBusinessLocationSelectorCtrl1, 0);
            this.Controls.SetChildIndex(this.label2, 0);
            this.groupBox.ResumeLayout(false);
            this.groupBox.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.bitmapPicBox)).EndInit();
            this.ResumeLayout(false);

        }
        #endregion

		#region Public properties

        [WizardParamProperty]
		public string BusinessLayerName 
		{
			get 
			{
				return ctlBusinessLayer.SelectedName;
			}
			set 
			{
				ctlBusinessLayer.SelectedName = value;
			}
		}

        /// <summary>
        /// The setter builds a fresh selector from the text instead of changing the current one,
        /// replacing the designer default of 20 miles, 50 businesses and closest-first.
        /// </summary>
        [WizardParamProperty]
		public string BusinessLocationSelector 
		{
			get 
			{
				return gpBusinessLocationSelectorCtrl1.Result.GetAsText();
			}
            set
            {
                BusinessLocationSelector selector = new BusinessLocationSelector();
                selector.SetAsText(value);

                gpBusinessLocationSelectorCtrl1.Result = selector;
            }
		}

		#endregion

		#region Inherited methods

		public override void Init(object application, ESRI.ArcGIS.esriSystem.IPropertySet wizardParams, ESRI.ArcGIS.esriSystem.IPropertySet resultProperties)
		{
			base.Init (application, wizardParams, resultProperties);

			ctlBusinessLayer.Application = m_application;

			AssignHintsAndImagesToRadioButtons ();
		}

		public override bool OnLoad()
		{
			bool b = base.OnLoad ();

			UpdateEnabledStatus ();

            return b;
		}

		protected override void WriteResults()
		{
			base.WriteResults ();

			// The selected dataset and the selector object are stored as objects, not as text,
			// under the same two keys that the other overload writes.
			m_resultProperties.SetProperty("LocatorBusinessLayer", ctlBusinessLayer.SelectedDataset);
			m_resultProperties.SetProperty("LocatorBusinessLocationSelectior", gpBusinessLocationSelectorCtrl1.Result);
		}

		protected override void WriteResults(ESRI.ArcGIS.esriSystem.IPropertySet ps)
		{
			base.WriteResults (ps);

			// Readers of these results must use these exact key strings.
			ps.SetProperty("LocatorBusinessLayer", ctlBusinessLayer.SelectedDataset);
			ps.SetProperty("LocatorBusinessLocationSelectior", gpBusinessLocationSelectorCtrl1.Result);
		}

		#endregion

		protected virtual void UpdateEnabledStatus()
		{
			bool enable = true;
			// Next stays disabled when the combobox has no entries; for example, a map with no
			// feature-class layers gives a ListCount of 0.
			if (ctlBusinessLayer.ListCount == 0)
				enable = false;

			Wizard.EnableNext (enable);
		}

		private void AssignHintsAndImagesToRadioButtons() 
		{
			Image img = null;

			// The owner's bitmap handle is used when the owner is an IBA9ComponentInfo with a
			// nonzero handle; otherwise the embedded report bitmap is loaded.
			IBA9ComponentInfo componentInfo = Owner as IBA9ComponentInfo;
			if ((componentInfo != null) && (componentInfo.WizardBitmap != 0))
			{
				img = Image.FromHbitmap(new IntPtr(componentInfo.WizardBitmap));
			}
			else
			{
				img = new Bitmap(this.GetType().Assembly.GetManifestResourceStream("dalraRa.Reports.res.Reports_Locator_Report.bmp"));
			}

			// All four options share the same image, and each gets its own localized hint.
			SubmitRadioButtonToImage(null, LimitClosestOptionName, RMW.GetStr("IDS_LOCATOR_LIMIT_TO_CLOSEST_HINT", this), img);
			SubmitRadioButtonToImage(null, LimitNearestOptionName, RMW.GetStr("IDS_LOCATOR_LIMIT_TO_NEAREST_HINT", this), img);
			SubmitRadioButtonToImage(null, UseSelectedOptionName, RMW.GetStr("IDS_LOCATOR_USE_SELECTED_HINT", this), img);
			SubmitRadioButtonToImage(null, LimitPercentsOptionName, RMW.GetStr("IDS_LOCATOR_LIMIT_TO_PERCENTAGE_HINT", this), img);
		}

		#region Link/unlink events

		private void LinkEvents()
		{
            gpBusinessLocationSelectorCtrl1.SelectionWayChanged += new GPBusinessLocationSelectorCtrl.SelectionWayHandler(gpBusinessLocationSelectorCtrl1_SelectionWayChanged);
		}

		private void UnlinkEvents()
		{
            gpBusinessLocationSelectorCtrl1.SelectionWayChanged -= new GPBusinessLocationSelectorCtrl.SelectionWayHandler(gpBusinessLocationSelectorCtrl1_SelectionWayChanged);
		}

        private void gpBusinessLocationSelectorCtrl1_SelectionWayChanged(object sender, SelectionWayEventArgs e)
        {
            switch (e.SelectionWay)
            {
                case dalraRa.Common.BusinessLocationSelector.SelectionWay.LimitResultsToClosest:
                    CurrentName = LimitClosestOptionName;
                    break;

                case dalraRa.Common.BusinessLocationSelector.SelectionWay.LimitResultsToNearest:
                    CurrentName = LimitNearestOptionName;
                    break;

                case dalraRa.Common.BusinessLocationSelector.SelectionWay.UseSelectedRecords:
                    CurrentName = UseSelectedOptionName;
                    break;

                case dalraRa.Common.BusinessLocationSelector.SelectionWay.LimitResultsToPercent:
                    CurrentName = LimitPercentsOptionName;
                    break;

                default:
                    // Any way outside the four handled cases throws, so a new selection way needs
                    // both a case here and an option name registered above.
                    throw new BAException(res.localization.IDS_UNKNOWN_SELECTION_WAY);
            }
        }

		private void ctlBusinessLayer_OnSelectedDatasetChanged(object sender, EventArgs e)
		{
            // The as cast gives null when the selected dataset isn't a feature layer, and that
            // null is passed on to the selector.
            gpBusinessLocationSelectorCtrl1.Layer = ctlBusinessLayer.SelectedDataset as ESRI.ArcGIS.Carto.IFeatureLayer;
		}

		#endregion
    }
}
