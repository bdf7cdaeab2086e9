/*
 * Runs an analysis wizard and then carries out the analysis from the wizard's answers. Init builds
 * a chain of five wizard pages. Execute reads the pages' result properties and creates a smart
 * variables item in the active project, whose folders receive the outputs. When a
 * "FindSimilarBDSID" layer is given, Execute first runs a spatial overlay into a temporary feature
 * class. It then fills a GPPCAClasses function's parameters by name and calls CreateClusters and
 * ProcessClusters in that order, each under its own progressor, with an optional cluster edit
 * dialog between them. Finally it opens the requested reports and saves the wizard parameters into
 * the item's metadata.
 */
using System;
using System.Drawing;
using System.IO;
using System.Runtime.InteropServices;
using System.Windows.Forms;

using ESRI.ArcGIS.esriSystem;
using ESRI.ArcGIS.Carto;
using ESRI.ArcGIS.Geodatabase;
using ESRI.ArcGIS.Geoprocessing;

using dalraRa.Common;
using dalraRa.GpFunctions;
using dalraRa.Repository;
using dalraRa.Reports;

using BAInterfaces;

namespace dalraRa.Analysis
{
    /// <summary>
    /// The fixed Guid is this class's COM identity, and ComVisible exposes it to COM, so changing
    /// the Guid registers it as a different component.
    /// </summary>
    [Guid("509B9B4F-93DB-4a85-8660-98B57E44EF59")]
    [ComVisible(true)]
    public class PCAClassesComponent : BaseAnalysisComponent
    {
        /// <summary>
        /// Category, Name, Subcategory and ParentGUID return these constants unchanged.
        /// </summary>
        private const string CATEGORY = "Analyses";
        private const string NAME = "Auto-Select Variables";
        private const string SUBCATEGORY = "Market Analysis";
        private const string PGUID = "306E31F8-6C62-4290-989D-4DFB38E99426";

        /// <summary>
        /// Images are created on first access and kept for later calls. bmp is filled by whichever
        /// of LoadBitmap or Bitmap runs first, and both getters then return handles from that same
        /// image.
        /// </summary>
        private Bitmap bmp, largeBmp;

        // Indicator, that object in context of analysis component or in standalone context. 
        // It's initial value is true (wizard analysis context is default value)
        public bool FromWizard { set { m_fromWizard = value; } }
        /// <summary>
        /// Init reads this flag to choose the wizard page caption; it starts true and is changed
        /// only through the FromWizard setter.
        /// </summary>
        protected bool m_fromWizard = true;
        uint INDEX = 70;
        /// <summary>
        /// HINT and CAPTION are placeholders that the constructor replaces with the strings
        /// RMW.GetStr returns for their ids.
        /// </summary>
        string HINT = "";
        string CAPTION = "Auto-Select Variables";
        #region constructor
        public PCAClassesComponent()
        {
            HINT = RMW.GetStr("IDS_AUTO_SELECT_VARIABLES_HINT", this);
            CAPTION = RMW.GetStr("IDS_AUTO_SELECT_VARIABLES", this);
        }
        #endregion

        #region Component properties

        public override int LoadBitmap
        {
            get
            {
                if (bmp == null)
                {
                    // The image must be embedded in this assembly under exactly this manifest
                    // resource name.
                    string imageName = "dalraRa.Analysis.res.Analysis_Find_Similar_Rings.bmp";
                    bmp = new Bitmap(GetType().Assembly.GetManifestResourceStream(imageName));
                }

                // Each call asks the cached image for a new GDI bitmap handle and passes it back
                // as an int.
                return bmp.GetHbitmap().ToInt32();
            }
        }

        public override uint Index { get { return INDEX; } }

        public override string Subcategory { get { return SUBCATEGORY; } }

        public override string Name { get { return NAME; } }

        public override string Category { get { return CATEGORY; } }

        public override string ParentGUID { get { return PGUID; } }

        public override string Caption { get { return CAPTION; } }

        public override string Hint { get { return HINT; } }

        public override int Bitmap
        {
            get
            {
                if (bmp == null)
                {
                	// Uses the base class LoadImage with the 16-pixel png resource; the
                	// LargeBitmap getter below uses the 32-pixel one.
                	bmp = LoadImage("dalraRa.Analysis.res.BusinessAutoSelectVariables16.png"); 
                }
                return bmp.GetHbitmap().ToInt32();
            }
        }

        public override int LargeBitmap
        {
            get
            {
                if (largeBmp == null)
                {
                    largeBmp = LoadImage("dalraRa.Analysis.res.BusinessAutoSelectVariables32.png");
                }
                return largeBmp.GetHbitmap().ToInt32();
            }
        }

        public override bool HideFromUI
        {
            get
            {
                // Returning false keeps the component listed in the UI.
                return false;
            }
        }

        public override string DefaultItemName
        {
            get
            {
                // The default item name comes from BASmartVariablesItem, the item type that
                // Execute creates.
                return BASmartVariablesItem.DefaultName;
            }
        }
        #endregion

        /// <summary>
        /// Execute function
        /// </summary>
        /// <param name="resultProperties">Wizard result properties</param>
        /// <param name="wizardParams">propertySet with which the wizard was started</param>
        public override void Execute(IPropertySet resultProperties, IPropertySet wizardParams)
        {
            string listName = (string)GetProperty("ListName", resultProperties);
            // calculationParameters later supplies the tolerance, minimum correlation and
            // eigenvector count for the GPPCAClasses parameters.
            ClusterParameters calculationParameters = (ClusterParameters)GetProperty("Parameters", resultProperties);

            #region Output parameters (hidden)
            string reportTitle, fileName, baseListName;
            bool showReport, createFieldList;
            // GetBaseParams fills the shared output values through out parameters; reportTitle is
            // then used as both the name and the caption of the new smart variables item.
            GetBaseParams(resultProperties, out reportTitle, out fileName, out showReport, out baseListName, out createFieldList);
            #endregion

            #region Reporting
            string[] PCA_DemographicReportFormats = (string[])GetProperty("PCA_DemographicReportFormats", resultProperties);
            
            BAInterfaces.IBAProject project = Common.Utilities.GetActiveProject(m_application);
            // The item is created before any processing because its FullPath,
            // StatisticalReportPath and DemographicReportPath are set as output locations for the
            // GP function below. It is saved at the end of Execute.
            BASmartVariablesItem smartVariablesReportItem = (BASmartVariablesItem)((BAProject)project).SmartVariablesFolder.CreateItem(reportTitle, reportTitle);
            
            bool PCA_ViewDemographicReport = (bool)GetProperty("PCA_ViewDemographicReport", resultProperties);
            bool PCA_CreateStatisticalReport = (bool)GetProperty("PCA_CreateStatisticalReport", resultProperties);
            string[] PCA_StatisticalReportFormats = (string[])GetProperty("PCA_StatisticalReportFormats", resultProperties);
            bool PCA_ViewStatisticalReport = (bool)GetProperty("PCA_ViewStatisticalReport", resultProperties);
            bool PCA_CreateDemographicReportTemplate = (bool)GetProperty("PCA_CreateDemographicReportTemplate", resultProperties);
            string PCA_DemographicReportTemplateName = (string)GetProperty("PCA_DemographicReportTemplateName", resultProperties);
            // The template path joins the report templates folder with the chosen template name,
            // for example folder\MyTemplate when the name is "MyTemplate".
            string PCA_DemographicReportTemplatePath = Path.Combine(Common.Utilities.GetReportTemplatesFolderPath(), PCA_DemographicReportTemplateName);
            #endregion
            #region Use selected records
            bool UseSelectedFeatures = (bool)GetProperty("UseSelectedFeatures", resultProperties);
            // PCA_InputLayer stays null unless TryGetProperty sets it. It is used as the overlay
            // layer and as the PCA input when no BDS layer is given.
            IFeatureLayer PCA_InputLayer = null;
            TryGetProperty<IFeatureLayer>("FindSimilarSitesLayer", resultProperties, ref PCA_InputLayer);
            #endregion
            #region pre-CreateClusters

            IFeatureLayer PCABdsLayer = null;
            TryGetProperty<IFeatureLayer>("FindSimilarBDSID", resultProperties, ref PCABdsLayer);
            //create point feature class
            string tempPointDE = project.TemporaryFolder.CreateTemporarySubFolder();
            tempPointDE = Path.Combine(tempPointDE, "temp.gdb\\temp");
            //Adding points to PCA_BA_Summarization
            if (PCABdsLayer != null)
            {
                IGPFunction spatialOverlayGPFunction = new GPSpatialOverlay();
                BaseGPFunction.GPParametersSupport spatialOverlayParamsSupport = ((BaseGPFunction)spatialOverlayGPFunction).ParamsSupport;
                IArray parameters = spatialOverlayParamsSupport.Parameters;
                // Parameters are matched by name. Any parameter not named in the switch keeps its
                // default, and each continue moves on to the next parameter.
                for (int i = 0; i < parameters.Count; i++)
                {
                    IGPParameter parameterCurrent = (IGPParameter)parameters.get_Element(i);
                    switch (parameterCurrent.Name)
                    {
                        case "InputFeatureLayer":
                            spatialOverlayParamsSupport.SetFeatureLayer(parameterCurrent.Name, PCABdsLayer);
                            continue;
                        case "OverlayLayer":
                            spatialOverlayParamsSupport.SetFeatureLayer(parameterCurrent.Name, PCA_InputLayer);
                            continue;
                        case "SelectedSummarizations":
                            // FindSimilarFields is a semicolon-separated list. "A;B" becomes two
                            // GPString values, A and B, and a trailing ";" adds an empty string
                            // value.
                            string cFindSimilarFields = (string)GetProperty("FindSimilarFields", resultProperties);
                            IGPValueTable selectedSummarizationsGPValueTable = spatialOverlayParamsSupport.UnpackGPValue(parameterCurrent.Name) as IGPValueTable;
                            ((IGPValue)selectedSummarizationsGPValueTable).Empty();
                            // A new empty multi-value is created from the parameter's own data
                            // type, so the packed result below replaces whatever the parameter
                            // held.
                            IGPMultiValue selectedSummarizationsGPMultiValue = (IGPMultiValue)spatialOverlayParamsSupport.Name2Parameter(parameterCurrent.Name).DataType.CreateValue("");
                            foreach (string sumName in cFindSimilarFields.Split(';'))
                            {
                                string summaryName = sumName;
                                IGPValue value = new GPStringClass();
                                value.SetAsText(summaryName);
                                selectedSummarizationsGPMultiValue.AddValue(value);
                            }
                            spatialOverlayParamsSupport.PackGPValue((IGPValue)selectedSummarizationsGPMultiValue, parameterCurrent.Name);
                            continue;
                        case "OutputFeatureClass":
                            spatialOverlayParamsSupport.SetDEFeatureClassValue(parameterCurrent.Name, tempPointDE);
                            continue;
                        case "UseSelectedFeatures":
                            // When UseSelectedFeatures is true, the overlay is told to use only
                            // the selected features.
                            spatialOverlayParamsSupport.SetBoolValue(parameterCurrent.Name,  UseSelectedFeatures);
                            continue;
                    }
                }
                // The overlay must finish here because the InputGeographyUnitsTable case below
                // reads tempPointDE.
                ExecuteGPFunction(spatialOverlayGPFunction, parameters);
            }
            #endregion

            //Perform PCA
            IGPFunction createClassesGPFunction = new GPPCAClasses();
            ((GPPCAClasses)createClassesGPFunction).ExternalLayerName = PCA_InputLayer.Name;
            // EditClusters is read once. It goes to the function's property and also decides later
            // whether the edit dialog is shown.
            bool EditClusters = (bool)GetProperty("EditClusters", resultProperties);
            ((GPPCAClasses)createClassesGPFunction).EditClusters = EditClusters; 
            BaseGPFunction.GPParametersSupport createClassesParamsSupport = ((BaseGPFunction)createClassesGPFunction).ParamsSupport;
            IArray createClassesParams = createClassesParamsSupport.Parameters;
            // Same name-matching loop as above, now for the GPPCAClasses parameters; unlisted
            // names keep their defaults.
            for (int i = 0; i < createClassesParams.Count; i++)
            {
                IGPParameter parameterCurrent = (IGPParameter)createClassesParams.get_Element(i);
                switch (parameterCurrent.Name)
                {
                    case "InputGeographyUnitsTable":
                        // With a BDS layer, the input is the overlay output. Otherwise it is the
                        // input layer's feature class viewed as a table. If both layers are null,
                        // the parameter is left unset.
                        if (PCABdsLayer != null)
                        {
                            
                            createClassesParamsSupport.SetDEFeatureClassValue(parameterCurrent.Name, tempPointDE);
                        }
                        else
                        {
                            if(PCA_InputLayer != null)
                                createClassesParamsSupport.SetDETable(parameterCurrent.Name, PCA_InputLayer.FeatureClass as ITable);
                        }
                        continue;
                    case "PCABdsLayer"://Geography Titles
                        // PCABdsLayer may be null here when no BDS layer was chosen.
                        createClassesParamsSupport.SetFeatureLayer(parameterCurrent.Name, PCABdsLayer);
                        continue;
                    case "PCATradeAreaLayer": //Geography label
                        createClassesParamsSupport.SetFeatureLayer(parameterCurrent.Name, PCA_InputLayer);
                        continue;
                    case "FldsCollection":
                        //Selected Variables
                        IGPValue selectedSummarizationsGPMuiltiValue = Utilities.UnwrapGPValue(parameterCurrent.Value);
                        // The same semicolon-separated field list is written as text into the
                        // unwrapped multi-value of FldsCollection.
                        string cFindSimilarFields = (string)GetProperty("FindSimilarFields", resultProperties);
                        selectedSummarizationsGPMuiltiValue.SetAsText(cFindSimilarFields);
                        continue;
                    case "PCATolerance":
                        createClassesParamsSupport.SetDoubleValue(parameterCurrent.Name, calculationParameters.Tolerance);
                        continue;
                    case "PCACorrelation":
                        createClassesParamsSupport.SetDoubleValue(parameterCurrent.Name, calculationParameters.MinCorrelation);
                        continue;
                    case "PCAEigenvectorNumber":
                        // The integer eigenvector count is passed through the double setter.
                        createClassesParamsSupport.SetDoubleValue(parameterCurrent.Name, calculationParameters.EigenCount);
                        continue;
                    case "EditClusters":
                        createClassesParamsSupport.SetBoolValue(parameterCurrent.Name, (bool)GetProperty("EditClusters", resultProperties));
                        continue;
                    case "PCA_CreateFieldsList":
                        createClassesParamsSupport.SetBoolValue(parameterCurrent.Name, (bool)GetProperty("PCA_CreateFieldsList", resultProperties));
                        continue;
                    case "FieldsListName":
                        createClassesParamsSupport.SetStringValue(parameterCurrent.Name, listName);
                        continue;
                    case "PCA_SaveClustersToXmlFile":
                        // Saving the clusters is always switched on. The path set below puts the
                        // file Clusters.vcd inside the new item's folder.
                        createClassesParamsSupport.SetBoolValue(parameterCurrent.Name, true);
                        continue;
                    case "PCA_FilePathOfClustersXmlFile":
                        string xmlClusterPath = Path.Combine(((BA9GxObject)smartVariablesReportItem).FullPath, "Clusters.vcd");
                        createClassesParamsSupport.SetStringValue(parameterCurrent.Name, xmlClusterPath);
                        continue;
                    case "PCA_CreateStatisticalReport":
                        createClassesParamsSupport.SetBoolValue(parameterCurrent.Name, PCA_CreateStatisticalReport);
                        continue;
                    case "PCA_StatisticalReportName":
                        // The statistical report name is fixed text and is not looked up as a
                        // resource.
                        createClassesParamsSupport.SetStringValue(parameterCurrent.Name, "Statistical report");
                        continue;
                    case "PCA_StatisticalReportTitle":
                        createClassesParamsSupport.SetStringValue(parameterCurrent.Name, (string)GetProperty("PCA_StatisticalReportTitle", resultProperties));
                        continue;
                    case "PCA_StatisticalReportFormats":
                        // Formats are joined with commas, so {"PDF","XLSX"} becomes "PDF,XLSX",
                        // and a null array becomes an empty string.
                        createClassesParamsSupport.SetStringValue(parameterCurrent.Name, PCA_StatisticalReportFormats != null ? string.Join(",", PCA_StatisticalReportFormats) : "");
                        continue;
                    case "PCAStatisticalReportFolder":
                        // Report folders come from the smart variables item created above, which
                        // keeps the outputs with that item.
                        createClassesParamsSupport.SetStringValue(parameterCurrent.Name, smartVariablesReportItem.StatisticalReportPath);
                        continue;
                    case "PCA_DemographicReportName":
                        createClassesParamsSupport.SetStringValue(parameterCurrent.Name, "Demographic report");
                        continue;
                    case "PCA_DemographicReportTitle":
                        createClassesParamsSupport.SetStringValue(parameterCurrent.Name, (string)GetProperty("PCA_DemographicReportTitle", resultProperties));
                        continue;
                    case "PCA_DemographicReportFormats":
                        createClassesParamsSupport.SetStringValue(parameterCurrent.Name, PCA_DemographicReportFormats != null ? string.Join(",", PCA_DemographicReportFormats) : "");
                        continue;
                    case "PCADemographicReportFolder":
                        createClassesParamsSupport.SetStringValue(parameterCurrent.Name, smartVariablesReportItem.DemographicReportPath);
                        continue;
                    case "PCA_CreateDemographicReportTemplate":
                        createClassesParamsSupport.SetBoolValue(parameterCurrent.Name, PCA_CreateDemographicReportTemplate);
                        continue;
                    case "PCA_DemographicReportTemplateName":
                        createClassesParamsSupport.SetStringValue(parameterCurrent.Name, PCA_DemographicReportTemplateName);
                        continue;
                    case "PCADemographicReportTemplateFolder":
                        createClassesParamsSupport.SetStringValue(parameterCurrent.Name, PCA_DemographicReportTemplatePath);
                        continue;
                }                
            }
            #region create clusters
            // The step progressor has the range 0 to 1 for the cluster creation stage.
            ITrackCancel pProg = Common.ProgressorUtilitiesDesktop.CreateStepProgressor(m_application,
                RMW.GetStr("IDS_CREATE_CLUSTERS_PROGRES_CAPTION", this), 0, 1);
            pProg.Progressor.Message = RMW.GetStr("IDS_CREATE_CLUSTERS_PROGRES_MESSAGE", this);
            try
            {
                ((GPPCAClasses)createClassesGPFunction).CreateClusters(pProg);
            }
            catch(Exception ex)
            {
                // A cancellation is turned into CancelException for the caller; any other
                // exception is thrown again.
                if (BaseGPFunction.ExceptionIsCancel(ex))
                {
                    throw new CancelException();
                }
                else throw ex;
            }
            finally
            {
                // The progressor is hidden and its COM object released whether CreateClusters
                // succeeds, fails or is cancelled.
                if (pProg != null)
                {
                    ProgressorUtilities.HideProgressor(pProg);
                    ComRegistry.ReleaseComObject(pProg);
                }
            }
            // The edit dialog is modal and runs between CreateClusters and ProcessClusters, so
            // changes made to the clusters file happen before processing starts.
            if (EditClusters)
            {
                PCAEditClustersTreeView edit = new PCAEditClustersTreeView();
                edit.ClustersFile = ((GPPCAClasses)createClassesGPFunction).ClustersXmlFile;
                edit.ShowDialog(dalraRa.ArcGIS.Window);
            }
            
            // pProg is cleared so that the finally block below sees null if CreateStepProgressor
            // throws, instead of the progressor already released above.
            pProg = null;
            try
            {
                // This stage has the range 0 to 100. Exceptions here, including a cancel, pass
                // through unchanged because there is no catch.
                pProg = Common.ProgressorUtilitiesDesktop.CreateStepProgressor(m_application,
                    RMW.GetStr("IDS_PCA_PROCESS_CLUSTERS_PROGRESS_TITLE", this), 0, 100);
                ((GPPCAClasses)createClassesGPFunction).ProcessClusters(pProg);
            }
            finally
            {
                if (pProg != null)
                {
                    ProgressorUtilities.HideProgressor(pProg);
                }
            }
            #endregion
            #region Opening reports and Saving Report parameters
            // The statistical report opens only if it was both created and meant to be viewed. The
            // demographic report opens whenever viewing was requested.
            if (PCA_CreateStatisticalReport && PCA_ViewStatisticalReport) ReportUtilities.OpenReportFile(BAReportItem.Create(smartVariablesReportItem.StatisticalReportPath));
            if (PCA_ViewDemographicReport) ReportUtilities.OpenReportFile(BAReportItem.Create(smartVariablesReportItem.DemographicReportPath));
            ((SessionParameters)smartVariablesReportItem.Metadata).Parameters = wizardParams;
            ((IBAPersistentItem)smartVariablesReportItem).Save();
            #endregion
        }
        

        /// <summary>
        /// Calls base Init first, then chains the pages: each AddPage names the previous page,
        /// which gives the order table, summarizations, list parameters, reporting options, name.
        /// Returns 0.
        /// </summary>
        public override int Init(object Application, IPropertySet propertySet)
        {
            base.Init(Application, propertySet);
            string sCaption = CAPTION;
            // Inside the analysis wizard the pages share the wizard caption; otherwise they use
            // this component's own caption.
            if (m_fromWizard)
            {
                sCaption = RMW.GetStr("IDS_ANALYSISWIZARD", this);
            }
            
            SelectTablePage tablePage = new SelectTablePage();
            AddPage(tablePage, null, sCaption);
            SelectSmartVariablesSummarizationsPage selectPage = new SelectSmartVariablesSummarizationsPage();
            AddPage(selectPage, tablePage, sCaption);
            PCAClustersListParametersPage listParams = new PCAClustersListParametersPage();
            AddPage(listParams, selectPage, sCaption);
            PCAReportingOptionsPage reportPage = new PCAReportingOptionsPage();
            AddPage(reportPage, listParams, sCaption);
            SmartVariablesNamePage namePage = new SmartVariablesNamePage();
            AddPage(namePage, reportPage, sCaption);
            return 0;
        }
    }
}
