using BAInterfaces;
using ESRI.ArcGIS.ArcMapUI;
using ESRI.ArcGIS.Carto;
using ESRI.ArcGIS.esriSystem;
using ESRI.ArcGIS.Framework;
using ESRI.ArcGIS.Geodatabase;
using ESRI.ArcGIS.Geoprocessing;
using dalraRa.Common;
using dalraRa.Controls.GPControls;
using dalraRa.GpFunctions;
using Microsoft.Win32;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace dalraRa.Analysis
{
    #region class BA9SpatialOverlayComponent
    /// <summary>
    /// Spatial overlay analysis component.
    /// </summary>
    [ComVisible(true)]
    [Guid("943AE621-AC93-4aa0-9433-8B28D4C2E40F")]
    public class BA9SpatialOverlayComponent : BaseAnalysisComponent
    {
        #region private constant

        private const string CATEGORY = "Analyses";
        private const string SUBCATEGORY = "Market Analysis";

        private const string PGUID = "306E31F8-6C62-4290-989D-4DFB38E99426";

        private const string ANALYSIS_CATEGORY_ID = "{4A1293D5-E7F3-4ac9-B342-412F8668C63F}";

        #endregion

        #region private

        protected bool m_fromWizard = true;
        private uint INDEX = 20;
        private readonly string NAME = RMW.GetStr("IDS_SPATIALOVERLAY", typeof(BA9SpatialOverlayComponent));
        private string HINT = "";
        private string CAPTION;

        private Bitmap bmp;
        private Bitmap largeBmp;

        #endregion

        #region constructor

        public BA9SpatialOverlayComponent()
        {
            HINT = RMW.GetStr("IDS_SPATIALOVERLAY_HINT", this);
            CAPTION = RMW.GetStr("IDS_SPATIALOVERLAY_CAPTION", this);
        }

        #endregion

        /// <summary>
        /// Sets whether the component is started from the analysis wizard.
        /// </summary>
        public bool FromWizard
        {
            set { m_fromWizard = value; }
        }

        /// <summary>
        /// Get default name of component.
        /// </summary>
        [ResultProperty]
        public string DefaultName
        {
            get { return NAME; }
        }

        /// <summary>
        /// Registers the function with the GP Function Category.
        /// </summary>
        [ComRegisterFunction] // Register function for ArcGIS Component Category registration
        [ComVisible(false)]
        public static void RegisterFunction(Type t)
        {
            string keyName = @"CLSID\{" + t.GUID.ToString() + @"}\Implemented Categories";
            // If the Implemented Categories key does not exist, nothing is registered; the key is
            // not created here.
            RegistryKey regKey = Registry.ClassesRoot.OpenSubKey(keyName, true);
            if (regKey != null)
            {
                regKey.CreateSubKey(ANALYSIS_CATEGORY_ID);
            }
        }

        /// <summary>
        /// Unregisters the function with the GP Function Category.
        /// </summary>
        [ComUnregisterFunction] // Unregister function for ArcGIS Component Category registration
        [ComVisible(false)]
        public static void UnregisterFunction(Type t)
        {
            string keyName = @"CLSID\{" + t.GUID.ToString() + @"}\Implemented Categories";
            RegistryKey regKey = Registry.ClassesRoot.OpenSubKey(keyName, true);
            if (regKey != null)
            {
                // DeleteSubKey throws if the category subkey is missing.
                regKey.DeleteSubKey(ANALYSIS_CATEGORY_ID);
            }
        }

        #region Overridden Class Methods

        /// <summary>
        /// Set ResultProperties and initialize pages of components
        /// </summary>
        /// <param name="Application">Application object for application element of Bussines Analyst</param>
        /// <param name="propertySet">Reference to a ResultProperties</param>
        /// <returns>0 in success and different number in case of fail</returns>
        public override int Init(object Application, IPropertySet propertySet)
        {
            base.Init(Application, propertySet);

            // Create creadits window
            CreditsWindow = new CreditsWindow();

            string captionName = this.CAPTION;

            // Inside the analysis wizard, every page gets the wizard caption instead of the
            // component caption.
            if (m_fromWizard)
                captionName = RMW.GetStr("IDS_ANALYSISWIZARD", this);

            // Set link between pages		
            IBA9WizardPage page1 = AddPage(new SpatialOverlaySelectLayersPage(), null, captionName);
            // The summarizations page follows the layer page and is limited in field count and
            // barred from existing field names. The name page comes last.
            var page2 = AddPage(new SelectSummarizationsPage(), page1, captionName);
            ((SelectSummarizationsPage)page2).LimitFieldCount = true;
            ((SelectSummarizationsPage)page2).BanExistingFields = true;

            // Create page for the name of the result
            AddNamePage(page2, false, false, captionName);

            // 0 reports success to the caller.
            return 0;
        }

        /// <summary>
        /// Execute spatial overlay by runnig the script
        /// Function collect parameters from pages and passes them to the GP Run async-tool dialog to execute ESRI's script function.
        /// </summary>
        /// <param name="resultProperties">Reference to a ResultProperties</param>
        /// <param name="wizardParams">Wizard parameters</param>
        public override void Execute(IPropertySet resultProperties, IPropertySet wizardParams)
        {
            IMouseCursor pMouseCursor = new MouseCursorClass();
            pMouseCursor.SetCursor(2);
            // The cursor set to 2 above is reset to 0 in finally whether setup succeeds, fails or
            // is cancelled.
            try
            {
                if (CreditsWindow != null)
                    CreditsWindow.ShowLastResultsAsync();

                // Get basic component parameters
                string itemName;
                string description;
                bool isDefault;
                string notes;
                bool removeItemsIfExists;
                GetBaseParams(resultProperties, out itemName, out description, out isDefault, out notes, out removeItemsIfExists);

                //Create result item
                IBAProject activeProject = Utilities.GetActiveProject(m_application);
                IBAFolder analysisFolder = activeProject.AnalysesFolder;
                // The output layer path of the new item also determines where the extent feature
                // class is created.
                IBAFolderItem folderItem = CreateAnalysisItem(itemName, analysisFolder);
                string outputLayerPath = ((IBAMultiLayerItem)folderItem).MainLayerPath;

                // Get parameters
                IVariantArray parameters = GetParametersForScript(outputLayerPath, resultProperties);

                //Execute        
                var runner = new BAComponentProcess("SpatialOverlayScript", parameters);

                runner.ComponentExecuted +=
                    delegate (object self, BAComponentExecutedEventArgs e)
                    {
                        // Called only if resulting tool was async
                        if ((e.GPResult).Status == esriJobStatus.esriJobSucceeded)
                        {
                            // Get ArcMap Object in  case DefineProjection was called
                            m_application = Utilities.GetApplicationObject() as IApplication;

                            ILayer newLayer = null;

                            // Add layers to map
                            if (!MultiLayerItemUtilities.AddItemToMap((IBAFolderItem)folderItem, m_application, ref newLayer))
                            {
                                // The result item was created before the script ran, so it is
                                // removed again if it cannot be added to the map.
                                MultiLayerItemUtilities.DeleteItem(itemName, analysisFolder, m_application);
                                Logger.Trace("BA9SpatialOverlayComponent: Failed to create Analysis");
                                return;
                            }

                            IFeatureLayer layer = null;
                            if (newLayer != null)
                            {
                                layer = newLayer as IFeatureLayer;
                            }

                            // A null or non-feature layer from AddItemToMap falls back to opening
                            // the layer file of the item.
                            if (layer == null)
                            {
                                // In case countries list DB was downloaded from AGO 
                                // and was not opened at the Data Pannel, AddLayerToMap(..) method
                                // will return null - so the layer interface must be retrieved by another way
                                string filePath = ((IBAMultiLayerItem)folderItem).MainLayerPath;
                                layer = (IFeatureLayer)DBUtilities.OpenLayerFile(filePath);
                            }

                            // The table is shown only when the result has no error messages.
                            // Warnings are reported by the dialog-closed handler instead.
                            if (!GPFunctionUtilities.HasErrorMessages((e.GPResult).GetResultMessages()))
                                ShowTable((IBAFolderItem)folderItem, layer);
                        }
                    };

                var processor = ((IBAComponentManager)Utilities.GetBAExtension()).ComponentProcessor;

                IBAComponentProcessorEvents eventsProcessor = processor as IBAComponentProcessorEvents;
                if (eventsProcessor != null)
                {
                    Action<IGeoProcessorResult> eventHandlerCore = gpResult =>
                    {
                        IGPMessages gpMessages = gpResult.GetResultMessages();
                        if (gpMessages != null)
                        {
                            List<string> warnings = GPFunctionUtilities.GetWarnings(gpMessages);
                            if (warnings.Count > 0)
                            {
                                // Show separate pop-up message about warnings (if there are any)
                                string msgCaption = GPFunctionUtilities.DefaultPreambleOfSeparateMessageAboutGPWarnings;
                                // Warnings are shown one per line in a single message.
                                string msgWholeText = string.Join(Environment.NewLine, warnings);
                                MsgUtilities.ShowLargeMessage(dalraRa.ArcGIS.Window, msgWholeText,
                                    dalraRa.Analysis.res.localization.IDS_BA, msgCaption, 0);
                            }
                        }
                    };

                    // Removing before adding keeps at most one subscription across repeated runs.
                    // The lambda captures nothing, so each run's delegate compares equal to the
                    // one added before.
                    eventsProcessor.GPToolDialogClosed -= eventHandlerCore;
                    eventsProcessor.GPToolDialogClosed += eventHandlerCore;
                }

                processor.Execute(runner);
            }
            catch (CancelException)
            {
                // Cancellation is rethrown unchanged so it is not reported as a failure. Any other
                // error is wrapped with the component Name.
                throw;
            }
            catch (Exception exc)
            {
                throw new BAException("Failed to execute " + Name, exc);
            }
            finally
            {
                pMouseCursor.SetCursor(0);
            }
        }

        /// <summary>
        /// Shows the Result Table
        /// </summary>
        /// <param name="item">[in] Spatial overlay result item</param>
        /// <param name="layer">Feature layer</param>
        private void ShowTable(IBAFolderItem item, IFeatureLayer layer)
        {
            ITableWindow tableWindow = new TableWindowClass();
            tableWindow.Application = m_application;
            tableWindow.FeatureLayer = layer;
            tableWindow.ShowAliasNamesInColumnHeadings = true;
            // Selected records are listed at the top, with alias names as column headings.
            tableWindow.TableSelectionAction = ESRI.ArcGIS.GeoDatabaseUI.esriTableSelectionActions.esriTableDisplaysSelectedRecordsAtTop;

            tableWindow.Show(true);
        }

        #endregion

        #region Overriding of assign propertyes

        /// <summary>Get ID of Bitmap resource.</summary>
        /// <value> </value>
        public override int LoadBitmap
        {
            get
            {
                string bitmapResId = "dalraRa.Analysis.res.Analysis_Spatial_Overlay.bmp";
                // Each read builds a new Bitmap and a new GDI handle from the embedded resource.
                Bitmap bitmapResource = new Bitmap(GetType().Assembly.GetManifestResourceStream(bitmapResId));
                return bitmapResource.GetHbitmap().ToInt32();
            }
        }
        /// <summary>
        /// Get category index of component.
        /// </summary>
        public override uint Index
        {
            get { return this.INDEX; }
        }
        /// <summary>
        /// Get SubCategory category description of component.
        /// </summary>
        public override string Subcategory
        {
            get { return SUBCATEGORY; }
        }
        /// <summary>
        /// Get caption name of component.
        /// </summary>
        public override string Name
        {
            get { return this.NAME; }
        }
        /// <summary>
        /// Get category description of component.
        /// </summary>
        public override string Category
        {
            get { return CATEGORY; }
        }
        /// <summary>
        /// Get PGUID.
        /// </summary>
        public override string ParentGUID
        {
            get { return PGUID; }
        }
        /// <summary>
        /// Get caption name of component.
        /// </summary>
        public override string Caption
        {
            get { return this.CAPTION; }
        }
        /// <summary>
        /// Get hint for tool tip for component.
        /// </summary>
        public override string Hint
        {
            get { return this.HINT; }
        }
        /// <summary>
        /// Get ID of Bitmap resource.
        /// </summary>
        public override int Bitmap
        {
            get
            {
                // The image is loaded once and cached, but GetHbitmap still creates a new GDI
                // handle on every read.
                if (bmp == null)
                    bmp = LoadImage("dalraRa.Analysis.res.BusinessTradeAreaSpatialOverlay16.png");
                return bmp.GetHbitmap().ToInt32();
            }
        }
        /// <summary>
        /// Get ID of Large Bitmap resource.
        /// </summary>
        public override int LargeBitmap
        {
            get
            {
                if (largeBmp == null)
                    largeBmp = LoadImage("dalraRa.Analysis.res.BusinessTradeAreaSpatialOverlay32.png");
                return largeBmp.GetHbitmap().ToInt32();
            }
        }

        public override string DefaultItemName
        {
            get { return RMW.GetStr("IDS_SPAT_OVERL_ITEM_NAME", this); }
        }

        public override bool Enabled
        {
            get
            {
                // With the alternate URL the component is always enabled. Otherwise it needs an
                // organizational sign-in or the base rule.
                if (GlobalProperties.OnlineTasksUseAltURL)
                    return true;

                return AGOUtilities.SignedInWithOrganizationalAccount || base.Enabled;
            }
        }

        #endregion

        #region  Private Methods

        /// <summary>
        /// Create Variant array from design windos dialog and pass it to the scrips function
        /// </summary>
        /// <param name="resultProperties">properties to get selected state</param>
        /// <returns> Variant array in format </returns>
        private IVariantArray GetParametersForScript(string outputLayerPath, IPropertySet resultProperties)
        {
            // The order of Add calls fixes the script's positional arguments: overlay layer,
            // append flag, selected-only flag, field list, output feature class path, extent
            // feature class path.
            IVariantArray parameters = new VarArrayClass();

            //create overlay featurelayer
            IFeatureLayer layerOverlayed = (IFeatureLayer)GetProperty("SO.OverlayLayer", resultProperties);
            parameters.Add(layerOverlayed);

            //selected style of appends table to prototype
            bool appendTable = (bool)GetProperty("SO.AppendToLayer", resultProperties);
            // Booleans go to the script as the strings "True" or "False".
            parameters.Add(appendTable.ToString());

            // Use only selected features
            bool useSelectedFeatures = (bool)GetProperty("SO.SelectedFeatresOnly", resultProperties);
            parameters.Add(useSelectedFeatures.ToString());

            //create list of selected vars
            string pcaFields = (string)GetProperty("FindSimilarFields", resultProperties);
            IEnumerable<string> listParams = GetSelectedVarsString(pcaFields);
            // Field names are joined with ";", e.g. "POP;INCOME". An empty selection gives an
            // empty string.
            parameters.Add(String.Join(";", listParams));

            // Path to FC created spatialOverlay
            string spatialOverlayFCName = DBUtilitiesDesktop.GetMainFeatureClassPathByLayerPath(outputLayerPath);
            parameters.Add(spatialOverlayFCName);

            // Create Extent FC near the f.c.
            string workspaceFolder = Path.GetDirectoryName(outputLayerPath);
            // The extent feature class is created in the same folder as the output layer file.
            IFeatureClass extentFC = CreateAnalysisExtentFeatureClass(workspaceFolder);
            parameters.Add(DBUtilities.GetDatasetFilePath(extentFC as IDataset));

            return parameters;
        }

        /// <summary>
        /// This is a lazy iterator, so the field list is restored only when enumerated; String.Join
        /// above does that at once.
        /// </summary>
        private IEnumerable<string> GetSelectedVarsString(string pcaFields)
        {
            ArrayList selectedVars = new ArrayList();
            GPFindSimilarFieldsOrdinaryCtrl.RestoreSelectedFiedsList(pcaFields, ref selectedVars);
            foreach (FSFields selected in selectedVars)
                yield return selected.Name;
        }

        /// <summary>
        /// Create GP function spatial overlay and set the properties from component architecture 
        /// </summary>
        /// <param name="resultProperties">Component properties</param>
        /// <param name="parameters">OUT out parameters of method</param>
        /// <returns></returns>
        private IGPFunction CreateFunctionGPSpatialOverlay(string outputLayerPath, IPropertySet resultProperties, out IArray parameters)
        {
            // The online function is used only when signed in with an organizational account and
            // online data is preferred.
            bool isOnline =
                AGOUtilities.SignedInWithOrganizationalAccount &&
                GlobalProperties.PreferOnlineData;
            IGPFunction theFunction;
            if (isOnline)  // Create online function
            {
                theFunction = new GPSpatialOverlayOnline();
            }
            else           // Create ordinary function
            {
                theFunction = new GPSpatialOverlay();
            }

            parameters = theFunction.ParameterInfo;
            BaseGPFunction.GPParametersSupport paramsSupport = ((BaseGPFunction)theFunction).ParamsSupport;
            // Parameters are matched by name. Names not listed keep the function's defaults.
            for (int i = 0; i < parameters.Count; ++i)
            {
                IGPParameter param = (IGPParameter)parameters.get_Element(i);

                switch (param.Name)
                {
                    case "InputFeatureLayer":
                        {
                            IFeatureLayer selectedLayer = (IFeatureLayer)GetProperty("FindSimilarBDSID", resultProperties);
                            paramsSupport.SetFeatureLayer(param.Name, selectedLayer);
                            break;
                        }
                    case "SelectedSummarizations":
                        {
                            string pcaFields = (string)GetProperty("FindSimilarFields", resultProperties);
                            ArrayList selectedVars = new ArrayList();

                            // Online, the selection is restored from the stored string alone.
                            // Offline, it is restored against the fields available on the selected
                            // layer.
                            if (isOnline)
                            {
                                GPFindSimilarFieldsOrdinaryCtrl.RestoreSelectedFiedsList(pcaFields, ref selectedVars);
                            }
                            else
                            {
                                ArrayList availableVars = new ArrayList();
                                IFeatureLayer FSBDSIDLayer = GetProperty("FindSimilarBDSID", resultProperties) as IFeatureLayer;
                                GPFindSimilarFieldsOrdinaryCtrl.FillAvailableFiedsList(null, FSBDSIDLayer, ref availableVars);
                                GPFindSimilarFieldsOrdinaryCtrl.RestoreSelectedFiedsList(pcaFields, availableVars, ref selectedVars);
                            }

                            IGPValueTable valueTable = paramsSupport.UnpackGPValue(param.Name) as IGPValueTable;
                            ((IGPValue)valueTable).Empty();
                            IGPMultiValue multiValue = (IGPMultiValue)(paramsSupport.Name2Parameter(param.Name).DataType.CreateValue(""));

                            if (isOnline)
                            {
                                foreach (FSFields field in selectedVars)
                                {
                                    IGPValue value = new GPStringClass();
                                    value.SetAsText(field.Name);
                                    multiValue.AddValue(value);
                                }
                            }
                            else
                            {
                                foreach (FSFields field in selectedVars)
                                {
                                    IGPValue value = new GPStringClass();
                                    value.SetAsText(field.Name);
                                    multiValue.AddValue(value);
                                }
                            }

                            paramsSupport.PackGPValue((IGPValue)multiValue, param.Name);
                            break;
                        }
                    case "OverlayLayer":
                        {
                            IFeatureLayer selectedLayer = (IFeatureLayer)GetProperty("SO.OverlayLayer", resultProperties);
                            paramsSupport.SetFeatureLayer(param.Name, selectedLayer);
                            break;
                        }
                    case "SpatialOverlayAppendData":
                        // Get append flag
                        bool stringPair = (bool)GetProperty("SO.AppendToLayer", resultProperties);
                        paramsSupport.SetBoolValue(param.Name, stringPair);
                        break;
                    case "UseSelectedFeatures":
                        // Get selected features flag
                        bool useSelectedFeatures = (bool)GetProperty("SO.SelectedFeatresOnly", resultProperties);
                        paramsSupport.SetBoolValue(param.Name, useSelectedFeatures);
                        break;

                    // Output Path
                    case "OutputFeatureClass":
                        string spatialOverlayFCName = DBUtilitiesDesktop.GetMainFeatureClassPathByLayerPath(outputLayerPath);
                        // Set output feature class
                        paramsSupport.SetValueAsText(param.Name, spatialOverlayFCName);
                        break;

                    default:
                        break;
                }
            }
            return theFunction;
        }

        #endregion
    }

    #endregion
}
