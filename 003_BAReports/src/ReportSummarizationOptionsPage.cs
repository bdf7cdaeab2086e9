/*
 * Shows a wizard page where the user picks how a report is summarized: by individual features, for
 * the whole layer, or both. In business-reports mode the user also picks the map layer that
 * supplies businesses. Values handed in through SummarizationOptions and BusinessLayerName are
 * stored and applied in OnLoad. OnLoad checks the boundary layer, enables and checks the matching
 * radio button, and passes straight through the page when the extent check returns 1. Each radio
 * change sets CurrentItemIndex, which picks the hint and bitmap the constructor stored at the same
 * index. OnNext and OnBack keep m_afterNextButton so that pass-through knows which way the user is
 * moving.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using dalraRa.CommonPages;
using System.Reflection;

using dalraRa.BAMetadata;
using ESRI.ArcGIS.Carto;
using ESRI.ArcGIS.Geoprocessing;
using ESRI.ArcGIS.Geodatabase;
using dalraRa.Common;
using dalraRa.ReportingRuntime;
using dalraRa.Controls.Controls;

namespace dalraRa.Reports
{
    public partial class ReportSummarizationOptionsPage : BaseDynamicTextImagePage
    {
        /// <summary>
        /// OnNext asks the user to confirm when the estimated number of businesses is above this
        /// count; exactly 1000 passes without a prompt.
        /// </summary>
        private const int c_maxNumberOfBusinesses = 1000;

        /// <summary>
        /// Positions in the base page's hint and bitmap lists; the radio handler assigns them to
        /// CurrentItemIndex, so they must match the insert order in the constructor.
        /// </summary>
        const int LABEL_INDIVIDUAL_FEATURE_NORMAL_MODE_INDEX = 0;
        const int LABEL_BOTH_NORMAL_MODE_INDEX = 1;
        const int LABEL_WHOLE_LAYER_NORMAL_MODE_INDEX = 2;

        /// <summary>
        /// Option handed in through the SummarizationOptions setter; OnLoad turns it into a checked
        /// radio button.
        /// </summary>
        private BAInterfaces.esriBAReportSummarizationOptions m_summOptions;
        /// <summary>
        /// True after this page was left with Next and false after Back; OnLoad reads it to decide
        /// which way to skip the page when there are no polygons.
        /// </summary>
        private bool m_afterNextButton;
        public bool BusinessReportsMode = false;
        private string m_busLayerName = "";
        /// <summary>
        /// Set in OnLoad when neither a boundary nor an input feature layer is found; the
        /// SummarizationOptions getter then returns 0.
        /// </summary>
        private bool _emptyLayer;
        private bool m_ReportForTradeArea = false;

        
        public ReportSummarizationOptionsPage()
        {
            InitializeComponent();

            if (DesignMode == false)
            {
                int i; 

                for (i = 0; i < 3; i++)
                {
                    m_Hints.Add(null);
                    m_Bitmaps.Add(null);
                    m_Names.Add("Name " + i);
                }


                // Inserting at 0, 1 and 2 pushes the three null placeholders to positions 3 to 5,
                // so the real hints and bitmaps sit at the indexes the constants name.
                m_Hints.Insert(LABEL_INDIVIDUAL_FEATURE_NORMAL_MODE_INDEX, RMW.GetStr("IDS_LABEL_INDIVIDUAL_FEATURE_NORMAL_MODE", this));
                m_Hints.Insert(LABEL_BOTH_NORMAL_MODE_INDEX, RMW.GetStr("IDS_LABEL_BOTH_NORMAL_MODE", this));
                m_Hints.Insert(LABEL_WHOLE_LAYER_NORMAL_MODE_INDEX, RMW.GetStr("IDS_LABEL_WHOLE_LAYER_NORMAL_MODE", this));

                // The bitmaps come from resources embedded in this assembly; a renamed resource
                // makes GetManifestResourceStream return null.
                System.Drawing.Bitmap bmp = new System.Drawing.Bitmap(GetType().Assembly.GetManifestResourceStream("dalraRa.Reports.res.Reports_Inividual_Features.bmp"));
                m_Bitmaps.Insert(LABEL_INDIVIDUAL_FEATURE_NORMAL_MODE_INDEX, bmp);

                bmp = new System.Drawing.Bitmap(GetType().Assembly.GetManifestResourceStream("dalraRa.Reports.res.Reports_Individual_and_Whole_Layer.bmp"));
                m_Bitmaps.Insert(LABEL_BOTH_NORMAL_MODE_INDEX, bmp);

                bmp = new System.Drawing.Bitmap(GetType().Assembly.GetManifestResourceStream("dalraRa.Reports.res.Reports_Whole_Layer.bmp"));
                m_Bitmaps.Insert(LABEL_WHOLE_LAYER_NORMAL_MODE_INDEX, bmp);
            }
        }

        #region "Overrides"

        public bool ReportForTradeArea
        {
            set { m_ReportForTradeArea = value; }
        }

        public override bool OnLoad()
        {
            bool ret = base.OnLoad();

            // For trade areas the stored option alone chooses the radio button, the extent check
            // below is skipped and the business layer panel is hidden; any value other than
            // WholeLayer or Both falls back to individual features.
            if (m_ReportForTradeArea)
            {
                int summOptions = (int)m_summOptions;
                if (summOptions == (int)BAInterfaces.esriBAReportSummarizationOptions.WholeLayer)
                    m_radioButtonWholeLayer.Checked = true;
                else if (summOptions == (int)BAInterfaces.esriBAReportSummarizationOptions.Both)
                    m_radioButtonBoth.Checked = true;
                else
                    m_radioButtonIndividual.Checked = true;

                businessLayerPanel.Visible = false;
                return ret;
            }

            if (DesignMode == false)
            {
                IFeatureLayer featLayer = null;
                // if report run for segmentation, BoundaryLayer property will contain segmentation layer
                try
                {
                    // A failing lookup is swallowed so the code can fall back to the input feature
                    // layer.
                    featLayer = GetResultProperty("BoundaryLayer") as IFeatureLayer;
                }
                catch { }

                if (featLayer == null)
                    TryGetResultProperty("InputFeatureLayer", out featLayer);

                _emptyLayer = featLayer == null;
                int result = 0;
                if (!_emptyLayer)
                {
                    bool useSelected = false;
                        useSelected = (bool) GetResultProperty("UseSelectedFeatures");
                    // result stays 0 when there is no layer; the value 1 is the case the code
                    // below treats as having no polygons.
                    ReportFrameworkUtilities.CheckBoundariesInExtent(featLayer as IDataset, useSelected, null,
                                                            true, out result);
                }

                // Individual features stay available whenever a layer exists, while whole-layer
                // and both also need the extent check not to return 1.
                m_radioButtonIndividual.Enabled = !_emptyLayer;
                m_radioButtonWholeLayer.Enabled = !_emptyLayer && result != 1;
                m_radioButtonBoth.Enabled = !_emptyLayer && result != 1;

                if (_emptyLayer || result == 1)
                {
                    m_radioButtonIndividual.Checked = true;
                    // Calling the handler directly refreshes the hint and image even when Checked
                    // was already true and so raised no event.
                    m_radioButton_CheckedChanged(m_radioButtonIndividual, EventArgs.Empty);     // otherwise text won't change
                }
                else
                {
                    RadioButton rb;
                    switch (m_summOptions)
                    {
                        case BAInterfaces.esriBAReportSummarizationOptions.Both:
                            rb = m_radioButtonBoth;
                            break;
                        case BAInterfaces.esriBAReportSummarizationOptions.IndividualFeatures:
                            rb = m_radioButtonIndividual;
                            break;
                        case BAInterfaces.esriBAReportSummarizationOptions.WholeLayer:
                            rb = m_radioButtonWholeLayer;
                            break;
                        default:
                            // Only the three known options are accepted here; any other stored
                            // value, such as an arbitrary int given to the setter, throws.
                            throw new Exception("Incorrect value");
                    }

                    rb.Checked = true;
                    m_radioButton_CheckedChanged(rb, EventArgs.Empty);     // otherwise text won't change
                }


                if (result == 1 && BusinessReportsMode == false) // warning - no polygons
                {
                    // The page takes itself out of the path: arriving forward with the flag false,
                    // it sets the flag and moves on with Next; arriving back from a later page,
                    // the flag set by OnNext is true, so it clears it and moves back. It then
                    // returns false instead of the base result.
                    if (m_afterNextButton)
                    {
                        m_afterNextButton = false;
                        GoBackInternally();
                    }
                    else
                    {
                        m_afterNextButton = true;
                        GoNextInternally();
                    }

                    return false;
                }

                businessLayerPanel.Visible = BusinessReportsMode;

                // get the list of the business layers from the curent map
                if (BusinessReportsMode)
                {
                    cmbBusinessLayer.Application = m_application;
                    cmbBusinessLayer.DatasetType = DatasetTypes.AgLayerProject;
                    cmbBusinessLayer.Filter = LayerFilter.FeatureLayer;
                    cmbBusinessLayer.ExpandGroupLayers = true;

                    // A saved name wins if the combo still contains it; when setting SelectedName
                    // leaves a different name selected, a default layer is picked instead.
                    if (m_busLayerName == "")
                        SelectDefaultBusinessLayer();
                    else
                    {
                        cmbBusinessLayer.SelectedName = m_busLayerName;

                        if (cmbBusinessLayer.SelectedName != m_busLayerName)
                            SelectDefaultBusinessLayer();
                    }
                }
            }

            return ret;
        }

        public override bool OnNext()
        {
            bool ret = base.OnNext();

            if (BusinessReportsMode)
            {
                IFeatureLayer boundLayer = GetResultProperty("BoundaryLayer") as IFeatureLayer;
                IFeatureLayer busLayer = cmbBusinessLayer.SelectedDataset as IFeatureLayer;

                // The estimate comes from the boundary layer and the selected business layer;
                // above the limit the page advances only when the base call succeeded and the user
                // answers yes.
                int numFeats = ReportUtilities.GetBusRepEstimatedNumFeat(boundLayer, busLayer);
                if (numFeats > c_maxNumberOfBusinesses)
                {
                    int result = Win32.MessageBox(Handle, RMW.GetStr("IDS_TOO_MANY_BUSINESSES", this), RMW.GetStr("IDS_BA_CAPTION", this), (int)MessageBoxAPIutils.MESSAGEBOX_TYPE.MB_YESNO);
                    return ret && result == (int)MessageBoxAPIutils.RESPONCE_CODE.RESPONCE_YES;
                }
            }
            // Reached only when no confirmation prompt was shown.
            m_afterNextButton = true;

            return ret;
        }

        public override bool OnBack()
        {
            m_afterNextButton = false;

            return base.OnBack();
        }

        #endregion


        private void SelectDefaultBusinessLayer()
        {
            // SelectSimilar is handed these candidate names to match against the project's feature
            // layers.
            string[] names = new string[] { "Business", "Businesses", "Business Listings", "Shopping Centers", "Major Malls", "Malls", "infousa", "can_bus", "bus", "biz", "ìàãàçèí", "stores", "restaurants", "factories" };

            cmbBusinessLayer.SelectSimilar(names);
        }

        #region "Result properties"

        [WizardParamProperty]
        [ResultProperty(LinkedTo="SummarizationOptions")]
        public int SummarizationOptions
        {
            get
            {
                int val = 0;

                // Returns 0 when there is no layer or when no radio button is checked.
                if (!_emptyLayer)
                {
                    if (m_radioButtonIndividual.Checked)
                        val = (int)BAInterfaces.esriBAReportSummarizationOptions.IndividualFeatures;
                    else if (m_radioButtonWholeLayer.Checked)
                        val = (int)BAInterfaces.esriBAReportSummarizationOptions.WholeLayer;
                    else if (m_radioButtonBoth.Checked)
                        val = (int)BAInterfaces.esriBAReportSummarizationOptions.Both;
                }

                return val;
            }
            set { m_summOptions = (BAInterfaces.esriBAReportSummarizationOptions)value; }
        }

        [WizardParamProperty(DefaultValue = "")]
        public string BusinessLayerName
        {
            get
            {
                // Outside business-reports mode the name is empty, even if the hidden combo holds
                // a selection.
                if (BusinessReportsMode)
                    return cmbBusinessLayer.SelectedName;
                else
                    return string.Empty;
            }
            
            // Only stored here; OnLoad applies it to the combo in business-reports mode.
            set { m_busLayerName = value; }
        }

        [ResultProperty(LinkedTo = "BusinessLayer")]
        public IFeatureLayer BusinessLayer
        {
            // Null when nothing is selected or the selection is not a feature layer.
            get { return cmbBusinessLayer.SelectedDataset as IFeatureLayer; }
        }
        #endregion

        private void m_radioButton_CheckedChanged(object sender, EventArgs e)
        {
            // m_ignoreEvents comes from the base page; while it is set, the hint and image are not
            // updated.
            if (m_ignoreEvents) return;

            // Whole layer maps to index 2 and both to index 1, following the constants rather than
            // the order of the buttons.
            if (m_radioButtonIndividual.Checked)
                CurrentItemIndex = LABEL_INDIVIDUAL_FEATURE_NORMAL_MODE_INDEX;
            else if (m_radioButtonWholeLayer.Checked)
                CurrentItemIndex = LABEL_WHOLE_LAYER_NORMAL_MODE_INDEX;
            else if (m_radioButtonBoth.Checked)
                CurrentItemIndex = LABEL_BOTH_NORMAL_MODE_INDEX;
        }
    }
}
