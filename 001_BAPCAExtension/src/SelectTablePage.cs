/*
 * A wizard page where the user picks a trade-area polygon feature layer and a data layer, and sets
 * three numeric analysis parameters in a panel shown only in advanced mode. Layer names restored
 * from wizard parameters are only stored when set, and are applied to the comboboxes in OnLoad.
 * Each trade-area selection change, and each OnActivate, re-reads the selected layer into
 * m_TradeAreaLayer and then refreshes the "use selected features" checkbox from that layer's
 * selection. OnNext checks the number of features used against the eigenvector count before
 * letting the wizard advance.
 */
using System;
using System.Windows.Forms;
using ESRI.ArcGIS.Carto;
using ESRI.ArcGIS.Catalog;
using ESRI.ArcGIS.Framework;
using ESRI.ArcGIS.Geodatabase;
using ESRI.ArcGIS.Geometry;
using dalraRa.CommonPages;
using dalraRa.Controls;
using dalraRa.GpFunctions;
using dalraRa.Common;
using dalraRa.Controls.Controls;
using dalraRa.Analysis.res;
using ESRI.ArcGIS.ArcMapUI;

namespace dalraRa.Analysis
{
    public partial class SelectTablePage : BaseStaticTextImagePage
    {
        /// <summary>
        /// Cached trade-area layer, re-read from the combobox on load, activation and selection
        /// change; it is null when the selection is not an IGeoFeatureLayer, because it is set with
        /// an as-cast.
        /// </summary>
        protected IGeoFeatureLayer m_TradeAreaLayer = null;

        public SelectTablePage()
        {
            InitializeComponent();
            this.tradeAreaLayerCombobox.OnSelectedDatasetChanged += new LayersComboboxCtrl.SelectedDatasetChanged(m_layersComboboxCtrl_OnSelectedDatasetChanged);
            // Called directly with null arguments, which the handler ignores, so panel visibility
            // and checkbox text match the checkbox's initial state before the page is shown.
            advancedCheckBox_CheckedChanged(null, null);
            Hint = RMW.GetStr("IDS_SMART_VARIABLES_SELECT_TRADEAREA_FOR_ANALYSIS_HINT", this);
        }

        public override bool OnLoad()
        {
            bool res = base.OnLoad();
            this.tradeAreaLayerCombobox.Application = this.m_application;
            // Overrides the designer's raster-or-feature-layer type, so only polygon feature
            // layers are offered here.
            this.tradeAreaLayerCombobox.DatasetType = DatasetTypes.FeatureLayer;
            this.tradeAreaLayerCombobox.Filter = BAEnumAscDesc.Polygon;
            this.tradeAreaLayerCombobox.ExpandGroupLayers = true;

            dataLayerCombobox.Application = m_application;
            dataLayerCombobox.DatasetType = DatasetTypes.FeatureLayer;
            dataLayerCombobox.Filter = BAEnumAscDesc.DataAttribute;
            dataLayerCombobox.ShowNoneValue = true;
            dataLayerCombobox.ExpandGroupLayers = true;
            dataLayerCombobox.SelectDefaultHierarchy();

            // A restored name is applied only when non-empty; otherwise the combobox keeps
            // whatever it selected by default.
            if (!string.IsNullOrEmpty(m_tradeAreaLayerNameFromWizardParams))
            {
                tradeAreaLayerCombobox.SelectedName = m_tradeAreaLayerNameFromWizardParams;
            }
            if (!string.IsNullOrEmpty(m_dataLayerNameFromWizardParams))
            {
                dataLayerCombobox.SelectedName = m_dataLayerNameFromWizardParams;
            }
            m_TradeAreaLayer = tradeAreaLayerCombobox.SelectedDataset as IGeoFeatureLayer;
            // Must run after m_TradeAreaLayer is set, since it reads that field to enable or clear
            // the selection checkbox.
            UpdateSelectedOption();
            // Wraps hint text by splitting it with SplitStr on spaces for the given line size and
            // joining the pieces with newlines; each label uses 70.
            System.Action<Control, string, int> createTooltip = new System.Action<Control, string, int>((ctrl, text, lineSize) => {
                var tooltipText = string.Join(Environment.NewLine, text.SplitStr(lineSize, ' '));
                this.m_toolTipGroups.SetToolTip(ctrl, tooltipText);
            });
            createTooltip(this.labelCorrelation, RMW.GetStr("IDS_CORRELATION_LABEL_HINT", this), 70);
            createTooltip(this.labelTolerance, RMW.GetStr("IDS_TOLERANCE_LABEL_HINT", this), 70);
            createTooltip(this.labelEigensNum, RMW.GetStr("IDS_CORRELATION_LABEL_HINT", this), 70);
            return res;
        }

        /// <summary>
        /// With EigenCount 10 the minimum is 50: with 8 features used, an error is shown and the
        /// page stays; with 30, a Yes/No warning lets the user go on; with 50 or more, it advances
        /// silently. No check runs if no layer or feature class is selected.
        /// </summary>
        public override bool OnNext()
        {
            IFeatureLayer featureLayer = (IFeatureLayer)AnalysedDataset;
            if (featureLayer != null && featureLayer.FeatureClass != null)
            {
                var eigens = this.Parameters.EigenCount;
                var minFeaturesNumber = eigens * 5;
                // Counts only the selected features when UseSelectedFeatures is checked, so the
                // checks apply to what will actually be analysed.
                var usingFeaturesCount = featureLayer.GetUsingFeaturesCount(this.UseSelectedFeatures);
                if (usingFeaturesCount < eigens)
                {
                    MessageBox.Show(this, string.Format(localization.IDS_PCA_ERROR_NUMBER_OF_FEATURES_IS_LESS_THAN_N_OF_VECTORS, eigens), localization.IDS_BA,
                        MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return false;
                }
                if (usingFeaturesCount < minFeaturesNumber)
                {
                    var dialogResult = MessageBox.Show(this, String.Format(localization.IDS_PCA_WARNING_NUMBER_OF_FEATURES_IS_RATHER_LOW, minFeaturesNumber), localization.IDS_BA,
                        MessageBoxButtons.YesNo, MessageBoxIcon.Warning);
                    if (dialogResult == DialogResult.No)
                    {
                        return false;
                    }
                }
            }

            return base.OnNext();
        }

        /// <summary>
        /// Read live from the combobox on each access, so it always reflects the current selection.
        /// </summary>
        [ResultProperty(LinkedTo = "FindSimilarSitesLayer")]
        public ESRI.ArcGIS.Geodatabase.IDataset AnalysedDataset
        {
            get
            {
                return tradeAreaLayerCombobox.SelectedDataset;
            }

        }

        [WizardParamProperty]
        public string TradeAreaLayerName
        {
            get
            {
                return tradeAreaLayerCombobox.SelectedName;
            }
            // Only stores the name; it takes effect on the combobox during the next OnLoad.
            set
            {
                m_tradeAreaLayerNameFromWizardParams = value;
            }
        }

        [ResultProperty(LinkedTo = "FindSimilarBDSID")]
        public ESRI.ArcGIS.Geodatabase.IDataset DataLayer
        {
            get
            {
                return dataLayerCombobox.SelectedDataset;
            }

        }

        [WizardParamProperty]
        public string DataLayerName
        {
            get
            {
                return dataLayerCombobox.SelectedName;
            }
            set
            {
                m_dataLayerNameFromWizardParams = value;
            }
        }

        /// <summary>
        /// Builds a new object from the three spinners on every read, so edits made after a read
        /// are not reflected in an earlier copy.
        /// </summary>
        [ResultProperty]
        public ClusterParameters Parameters
        {
            get
            {
                return new ClusterParameters()
                {
                    EigenCount = (int)m_numericUpDownEigenvectorsCount.Value,
                    MinCorrelation = (double)m_numericUpDownCorrelation.Value,
                    Tolerance = (double)m_numericUpDownTolerance.Value,
                };
            }
        }

        string m_tradeAreaLayerNameFromWizardParams = null;
        string m_dataLayerNameFromWizardParams = null;

        [WizardParamProperty]
        public string ParametersSerialized
        {
            get
            {
                return Utilities.SerializeToXml(new ClusterParameters()
                {
                    EigenCount = (int)m_numericUpDownEigenvectorsCount.Value,
                    MinCorrelation = (double)m_numericUpDownCorrelation.Value,
                    Tolerance = (double)m_numericUpDownTolerance.Value,
                });
            }
            // If deserialization yields null, the spinners keep their current values. Assigning a
            // value outside a spinner's Minimum or Maximum makes NumericUpDown throw
            // ArgumentOutOfRangeException.
            set
            {
                var @params = Utilities.DeserializeFromXml<ClusterParameters>(value);
                if (@params != null)
                {
                    m_numericUpDownEigenvectorsCount.Value = @params.EigenCount;
                    m_numericUpDownCorrelation.Value = (decimal)@params.MinCorrelation;
                    m_numericUpDownTolerance.Value = (decimal)@params.Tolerance;
                }
            }
        }

        [WizardParamProperty]
        public bool AdvancedCheckboxState
        {
            get { return this.advancedCheckBox.Checked; }
            set { this.advancedCheckBox.Checked = value; }
        }

        /// <summary>
        /// Shows the advanced panel only while checked and swaps the checkbox caption between its
        /// checked and unchecked texts.
        /// </summary>
        private void advancedCheckBox_CheckedChanged(object sender, EventArgs e)
        {
            var advancedMode = this.advancedCheckBox.Checked;
            this.advancedPanel.Visible = advancedMode;
            if (advancedMode)
            {
                this.advancedCheckBox.Text = localization.IDS_PCA_ADVANCED_BUTTON_CHECKED;
            }
            else
            {
                this.advancedCheckBox.Text = localization.IDS_PCA_ADVANCED_BUTTON_UNCHECKED;
            }
        }

        /// <summary>
        /// Next is enabled only while a trade-area dataset is selected; the cached layer and
        /// selection checkbox are then refreshed.
        /// </summary>
        void m_layersComboboxCtrl_OnSelectedDatasetChanged(object sender, EventArgs e)
        {
            this.Wizard.EnableNext(tradeAreaLayerCombobox.SelectedDataset != null);
            m_TradeAreaLayer = tradeAreaLayerCombobox.SelectedDataset as IGeoFeatureLayer;
            UpdateSelectedOption();
        }


        [ResultProperty(LinkedTo = "UseSelectedFeatures")]
        [WizardParamProperty(DefaultValue = false)]
        public bool UseSelectedFeatures
        {
            get
            {
                return this.checkBox_SelectFeatures.Checked;
            }
            set
            {
                this.checkBox_SelectFeatures.Checked = value;
            }
        }

        /// <summary>
        /// The checkbox is enabled only when the trade-area layer has a non-empty selection set.
        /// Otherwise it is unchecked as well, so UseSelectedFeatures never reports true for a layer
        /// with nothing selected, or with no layer.
        /// </summary>
        private void UpdateSelectedOption()
        {
            if (m_TradeAreaLayer != null)
            {
                // Explicit cast: a layer that does not implement IFeatureSelection throws here
                // rather than being skipped.
                var ifs = (IFeatureSelection)this.m_TradeAreaLayer;
                this.checkBox_SelectFeatures.Enabled = ifs.SelectionSet != null && ifs.SelectionSet.Count > 0;
                if (!this.checkBox_SelectFeatures.Enabled)
                {
                    this.checkBox_SelectFeatures.Checked = false;
                }
            }
            else
            {
                if (this.checkBox_SelectFeatures.Checked)
                {
                    this.checkBox_SelectFeatures.Checked = false;
                }

                this.checkBox_SelectFeatures.Enabled = false;
            }
        }

        /// <summary>
        /// Re-reads the layer and its selection each time the page becomes active, so the checkbox
        /// matches the map's current selection.
        /// </summary>
        public override bool OnActivate()
        {
            bool res = base.OnActivate();
            m_TradeAreaLayer = tradeAreaLayerCombobox.SelectedDataset as IGeoFeatureLayer;
            UpdateSelectedOption();
            return res;
        }
    }
}
