/*
 * Wizard page where the user picks numeric fields from two feature layers, checked whenever the
 * selection changes and again on Next. ReadFromPropertySet takes the layers, cluster parameters
 * and selection mode from earlier results. OnLoad fills the selector, then either restores saved
 * names or flags that defaults are needed. The first OnActivate after that loads defaults from an
 * XML file and may show a one-time notice, saving the user's choice to hide it. OnNext adds checks
 * against the eigenvector count and a run-time estimate.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;
using dalraRa.Analysis.res;
using dalraRa.Common;
using dalraRa.Common.Runtime;
using ESRI.ArcGIS.BDS;
using dalraRa.Controls;
using ESRI.ArcGIS.Carto;
using ESRI.ArcGIS.Geodatabase;
using ESRI.ArcGIS.Geoprocessing;
using System.Windows.Forms;
using dalraRa.GpFunctions;
using ESRI.ArcGIS.esriSystem;
using dalraRa.GpFunctions.Util;
using BAInterfaces;
using ESRI.ArcGIS.ArcMapUI;
using System.Xml.Serialization;
using System.Windows.Interop;

namespace dalraRa.Analysis
{
    public partial class SelectSmartVariablesSummarizationsPage : BaseWizardPage
    {
        /// <summary>
        /// Upper limit on selected fields: above it Next is disabled and an error icon shows. The
        /// same number appears in the label and notice text.
        /// </summary>
        private const int maxFieldNumber = 3000;
        private IFeatureLayer _fieldsLayer;
        /// <summary>
        /// Offered in the selector alongside the first layer; when non-null, OnNext also runs the
        /// run-time estimate.
        /// </summary>
        private IFeatureLayer _bdsFL;
        /// <summary>
        /// When true, the run-time estimate counts only the selected features of the first layer
        /// rather than all of its features.
        /// </summary>
        private bool _useSelectedFeatures;
        /// <summary>
        /// Semicolon-separated names stored by the SelectedNames setter; they reach the selector
        /// only in OnLoad.
        /// </summary>
        private string _selectedNames;
        /// <summary>
        /// Set by OnLoad when no saved names exist and consumed by the next OnActivate, so defaults
        /// load once per load.
        /// </summary>
        private bool _loadDefaultFields;
        /// <summary>
        /// Supplies EigenCount for OnNext; when null, OnNext skips its own checks.
        /// </summary>
        private ClusterParameters _clusterParameters;
        #region Constructors
        public SelectSmartVariablesSummarizationsPage()
        {
            InitializeComponent();
            // Places the error icon to the left of the count label, which is docked at the right.
            errorProvider.SetIconAlignment(selectedFieldsLabel, ErrorIconAlignment.MiddleLeft);

            variableMultiSelector.AllowReorder = false;
            variableMultiSelector.RightMode = dalraRa.SharedControls.CategorizedViewMode.Collapsed;
            // Every change to the selection re-runs the count check that drives the Next button.
            variableMultiSelector.SelectedNamesChanged += variableMultiSelector_SelectedNamesChanged;
        }
        #endregion

        #region Properties
        [dalraRa.Common.WizardParamProperty]    // for when used as modelbuilder tool
        [dalraRa.Common.ResultProperty("FindSimilarFields")]
        public string SelectedNames
        {
            get
            {
                // Reads the live selection, so a value just set is not returned until OnLoad
                // applies it; selecting A and B gives "A;B".
                return string.Join(";", variableMultiSelector.SelectedNames);
            }
            set
            {
                _selectedNames = value;
            }
        }
        #endregion

        #region Overriden member functions
        public override bool OnLoad()
        {
            bool b = base.OnLoad();

            variableMultiSelector.Clear();

            // Only these four numeric field types are offered from either layer.
            esriFieldType[] fieldTypes = { esriFieldType.esriFieldTypeDouble, esriFieldType.esriFieldTypeInteger, esriFieldType.esriFieldTypeSmallInteger, esriFieldType.esriFieldTypeSingle };
            variableMultiSelector.AddItems((ITableFields)_fieldsLayer, false, fieldTypes, null);
            variableMultiSelector.AddItems((ITableFields)_bdsFL, true, fieldTypes, null);

            // Null and empty both mean no saved selection, which defers default loading to
            // OnActivate.
            if (string.IsNullOrEmpty(_selectedNames))
            {
                _loadDefaultFields = true;
            }
            else
            {
                variableMultiSelector.SelectedNames = _selectedNames.Split(';');
            }

            availableFieldsLabel.Text = string.Format(localization.IDS_SELECT_FIELDS_TO_USE_WITH_LIMIT, maxFieldNumber);

            // Runs the count check once, so the labels and Next match the initial selection, even
            // an empty one.
            OnSelectedCountChanged();

            return b;
        }

        private void OnSelectedCountChanged()
        {
            int curFieldNumber = (variableMultiSelector.SelectedNames).Length;
            selectedFieldsLabel.Text = string.Format(localization.IDS_SELECTED_VARIABLES_COUNT, curFieldNumber);

            bool isValidField = true;
            string errMsg = "";

            // Zero selections disables Next without a message; errMsg stays empty, so SetError
            // clears any earlier icon.
            if (curFieldNumber == 0)
            {
                isValidField = false;
            }
            else if (curFieldNumber > maxFieldNumber)
            {
                isValidField = false;
                // For example, 3200 selected disables Next with a message naming 3200 and 3000;
                // any count from 1 to 3000 enables it.
                errMsg = String.Format(localization.IDS_GPERRORTOOMANYFIELDS, curFieldNumber, maxFieldNumber);
            }
            errorProvider.SetError(selectedFieldsLabel, errMsg);
            Wizard.EnableNext(isValidField);
        }

        protected override void ReadFromPropertySet(IPropertySet propertySet)
        {
            base.ReadFromPropertySet(propertySet);

            // Fills the fields that OnLoad and OnNext use from results of earlier pages, keyed by
            // these names.
            TryGetResultProperty<IFeatureLayer>("FindSimilarSitesLayer", ref _fieldsLayer);
            TryGetResultProperty<IFeatureLayer>("FindSimilarBDSID", ref _bdsFL);
            TryGetResultProperty<ClusterParameters>("Parameters", ref _clusterParameters);
            TryGetResultProperty<bool>("UseSelectedFeatures", ref _useSelectedFeatures);
        }

        public override bool OnActivate()
        {
            bool pageState = base.OnActivate();

            // Clearing the flag before loading means later activations never overwrite the user's
            // choice, even when loading stops early below.
            if (!_loadDefaultFields)
            {
                return pageState;
            }

            _loadDefaultFields = false;

            string xmlPath;
            SmartVariablesFieldsList defaultFieldLists = GetDefaultFieldList(out xmlPath);
            // A missing file, or a file with anything other than exactly one list, leaves the
            // selection unchanged.
            if (defaultFieldLists == null || defaultFieldLists.Count != 1)
            {
                return pageState;
            }

            var defaultFieldList = defaultFieldLists[0];
            if (defaultFieldList == null)
            {
                return pageState;
            }

            string[] names = new string[defaultFieldList.Fields.Count];
            for (int i = 0; i < names.Length; i++)
            {
                names[i] = defaultFieldList.Fields[i].Name;
            }
            variableMultiSelector.SelectedNames = names;

            if (!defaultFieldList.ShowWarning)
            {
                return pageState;
            }

            // The limit is formatted with group separators (3000 becomes 3,000 in an English
            // culture), and the text is wrapped at 45 characters per line by SplitStr.
            string template = RMW.GetStrAsIs("IDS_SMART_VARIABLES_INFORMATION_MESSAGE", this);
            dynamic data = new System.Dynamic.ExpandoObject();
            data.Text = string.Join(Environment.NewLine, SplitStr(String.Format(template, String.Format("{0:0,0}", maxFieldNumber)), 45));
            data.IsChecked = false;
            data.Title = "";

            var win = new InformationWindow() { DataContext = data, Title = WizardUtilities.BAMessageBoxTitle };
            var msgBoxIH = new WindowInteropHelper(win);
            // Makes the WPF dialog owned by this page's window handle, so it stays above the page.
            msgBoxIH.Owner = this.Handle;
            win.ShowDialog();

            // IsChecked is read back from the dynamic object after the dialog closes; only a
            // checked box stops future notices.
            if (!data.IsChecked)
            {
                return pageState;
            }

            // The whole list, now with ShowWarning false, is written back to the same file it was
            // read from, so later runs skip the notice.
            defaultFieldList.ShowWarning = false;
            XmlSerializer writer = new XmlSerializer(typeof(SmartVariablesFieldsList));

            // Write the xml out to file. 
            using (XmlWriter fs = System.Xml.XmlWriter.Create(xmlPath))
            {
                writer.Serialize(fs, defaultFieldLists);
            }

            return pageState;
        }

        /// <summary>
        /// Splits str into chunks of at most maxSize characters, breaking at the last separator at
        /// or before index maxSize and dropping it. For example, "hello world" with maxSize 8 scans
        /// back from index 8 to the space at 5, yields "hello", then "world". If the scan reaches
        /// 0, the chunk is cut at maxSize and nothing is dropped. Recursive calls always split on a
        /// space.
        /// </summary>
        private static IEnumerable<string> SplitStr(string str, int maxSize, char separator = ' ')
        {
            if (str.Length <= maxSize)
            {
                yield return str;
            }
            else
            {
                int pos = maxSize;
                while (pos > 0 && str[pos] != separator) pos--;

                int reminder = pos == 0 ? 0 : 1;
                int offset = pos == 0 ? maxSize : pos;
                yield return str.Substring(0, offset);
                foreach (string next in SplitStr(str.Substring(offset + reminder), maxSize, ' '))
                {
                    yield return next;
                }
            }
        }

        /// <summary>
        /// Finds the SmartVariables task, reads its DefaultFieldsFileName property and resolves
        /// that name against the directory two levels above PresetDataDir. Returns null with
        /// xmlPath empty when the task, property or file is missing. Otherwise xmlPath is the
        /// resolved file, which OnActivate writes back to. Deserialization errors are not caught
        /// here.
        /// </summary>
        private SmartVariablesFieldsList GetDefaultFieldList(out string xmlPath)
        {
            SmartVariablesFieldsList visibilityFieldLists = null;
            xmlPath = string.Empty;

            BACommonInterfacesLib.IDSTask task = dalraRa.Common.DatasetUtilities.CurrentDataset.Tasks.FindTaskByID("SmartVariables");
            if (task == null)
            {
                return visibilityFieldLists;
            }

            string xmlFileName = task.SimpleProperties.GetValueByName("DefaultFieldsFileName");
            if (string.IsNullOrEmpty(xmlFileName))
            {
                return visibilityFieldLists;
            }

            string presetDataDir = DatasetUtilities.CurrentDataset.PresetDataDir;
            string appDataDir = Directory.GetParent(presetDataDir).Parent.FullName;
            string fullPath = Path.Combine(appDataDir, xmlFileName);

            if (!File.Exists(fullPath))
            {
                return visibilityFieldLists;
            }

            xmlPath = fullPath;

            XmlSerializer reader = new XmlSerializer(typeof(SmartVariablesFieldsList));

            using (XmlReader fs = XmlReader.Create(fullPath))
            {
                visibilityFieldLists = (SmartVariablesFieldsList)reader.Deserialize(fs);
            }

            return visibilityFieldLists;
        }

        private void variableMultiSelector_SelectedNamesChanged(object sender, EventArgs e)
        {
            OnSelectedCountChanged();
        }

        public override bool OnNext()
        {
            bool result = base.OnNext();
            if (!result)
            {
                return false;
            }

            if (_clusterParameters == null)
            {
                return true;    // seems like for modelbuilder case we cannot finish accurate checks 
            }

            // Check count of selected fields
            int selectedFieldCount = variableMultiSelector.SelectedNames.Length;
            int eigenCount = _clusterParameters.EigenCount;
            int eigenCountMul5 = _clusterParameters.EigenCount * 5;

            // With EigenCount 4: fewer than 4 fields is an error, 4 to 19 asks Yes/No, and 20 or
            // more passes.
            if (selectedFieldCount < eigenCount)
            {
                MessageBox.Show(
                    this,
                    string.Format(localization.IDS_PCA_ERROR_NUMBER_OF_SELECTED_FIELDS_IS_LESS_THAN_N_OF_VECTORS, eigenCount),
                    localization.IDS_BA,
                    MessageBoxButtons.OK,
                    MessageBoxIcon.Error);
                return false;
            }

            if (selectedFieldCount < eigenCountMul5)
            {
                if (MessageBox.Show(
                    this,
                    string.Format(localization.IDS_PCA_WARNING_NUMBER_OF_SELECTED_FIELDS_IS_RATHER_LOW, eigenCountMul5),
                    localization.IDS_BA,
                    MessageBoxButtons.YesNo,
                    MessageBoxIcon.Warning) == DialogResult.No)
                {
                    return false;
                }
            }

            // The estimate runs only when the second layer is present, yet it counts features of
            // the first layer.
            if (_bdsFL != null)
            {
                double fieldCount = variableMultiSelector.SelectedNames.Length;
                double featureCount;
                if (_useSelectedFeatures)
                {
                    featureCount = ((IDisplayTable)_fieldsLayer).DisplaySelectionSet.Count;
                }
                else
                {
                    // Only the object ID field is requested for the count.
                    featureCount = _fieldsLayer.FeatureClass.FeatureCount(new QueryFilterClass() { SubFields = _fieldsLayer.FeatureClass.OIDFieldName });
                }
                // The estimate grows with fields times features, plus a cubic term in thousands of
                // fields. 1000 fields and 2311 features give 1000 + 14 = 1014, which is above 300,
                // so the warning shows Math.Round(1014 / 60) = 17. 500 fields and 1000 features
                // give about 216.4 + 1.75 ≈ 218, so no warning appears.
                double totalElapsed = fieldCount * featureCount / 2311 + 14 * Math.Pow(fieldCount / 1000, 3);
                if (totalElapsed > 300)
                {
                    var message = RMW.GetStr("IDS_SMART_VARIABLES_TIME_WARNING", this);
                    var msg = String.Format(message, Math.Round(totalElapsed / 60));
                    // Cancel keeps the user on this page; OK continues.
                    if (MsgUtilities.ShowMessage(this.Handle, msg, MessageBoxButtons.OKCancel) == DialogResult.Cancel)
                        return false;
                }
            }

            return true;
        }

        protected override void Dispose(bool disposing)
        {
            // Releases the designer's component container, which holds the error provider.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
        #endregion
    }
}
