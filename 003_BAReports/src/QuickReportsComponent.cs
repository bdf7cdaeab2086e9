/*
 * Builds quick summary reports for a boundary layer, then exports, prints, previews or joins their
 * data back to the boundary, depending on the chosen actions. In the foreground path, a
 * GPQuickReports function runs in-process under a step progressor, and the follow-up actions run
 * right after it. In the background path, the QuickReportsScript tool's arguments are built as
 * text and handed to the extension's component processor; the follow-up work happens in its
 * completion callback. Both paths share FillCommonReportsParameters and the m_useAnalysisExtent
 * flag. CreateReport runs the same work without wizard pages, filling the parameters itself.
 */
using BAInterfaces;
using ESRI.ArcGIS.Carto;
using ESRI.ArcGIS.Catalog;
using ESRI.ArcGIS.esriSystem;
using ESRI.ArcGIS.Geodatabase;
using ESRI.ArcGIS.Geoprocessing;
using dalraRa.Common;
using dalraRa.Controls.GPControls;
using dalraRa.GpFunctions;
using dalraRa.ReportingRuntime;
using dalraRa.Repository;
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;

namespace dalraRa.Reports
{
  /// <summary>
  /// Component that creates quick reports displaying summarized data.
  /// The reports can be exported, printed or opened in a preview window.
  /// </summary>
  [ComVisible(true)]
  [Guid("E104A2DD-E05D-44e8-894F-87810271274F")]
  public class QuickReportsComponent : BaseSummReportsComponent, BAInterfaces.IBAReportsComponent
  {
    public const uint INDEX = 1010;
    public const string CATEGORY = "Reports";
    public const string NAME = "Quick reports";
    public const string SUBCATEGORY = "";

    public const string PGUID = "3FED43D0-F09C-4ad5-94F2-2411F660E7CE";
    private string CAPTION = "Quick reports";
    private string HINT = "";

    private string SCRIPT_NAME = "QuickReportsScript";
    /// <summary>
    /// True by default. CreateReport clears it only while its Execute call runs and restores it in
    /// a finally block. In the foreground path it decides whether GPQuickReports.UseAnalysisExtent
    /// is turned off; in the background path it chooses between a temporary extent feature class
    /// and the boundary layer's feature class.
    /// </summary>
    protected bool m_useAnalysisExtent = true;

    public override int LoadBitmap
    {
      get
      {
        string resource = @"dalraRa.Reports.res.Reports_Single_Layer.bmp";
        // The bitmap is read from a resource embedded in this assembly, and its GDI handle is
        // returned as an int through ToInt32.
        Bitmap bmp = new Bitmap(this.GetType().Assembly.GetManifestResourceStream(resource));
        return bmp.GetHbitmap().ToInt32();
      }
    }

    public override uint Index
    {
      get { return INDEX; }
    }

    #region IBAComponent Members

    public override string Subcategory
    {
      get { return SUBCATEGORY; }
    }

    public override string Name
    {
      get { return NAME; }
    }

    public override string Category
    {
      get { return CATEGORY; }
    }

    public override string ParentGUID
    {
      get { return PGUID; }
    }

    public override string Caption
    {
      get { return CAPTION; }
    }

    public override string Hint
    {
      get { return HINT; }
    }

    /// <summary>
    /// The image comes from LoadBitmap; this property always reports 0.
    /// </summary>
    public override int Bitmap
    {
      get { return 0; }
    }

    #endregion

    #region overrides
    public override string DefaultItemName
    {
      get
      {
        return null;
      }
    }

    /// <summary>
    /// Runs the report GP function in-process and then performs the selected actions in order:
    /// join, export, print, view. If the task is deferred, it is only registered and nothing is
    /// generated now.
    /// </summary>
    protected override void ExecuteInForeground(IPropertySet resultProperties, IPropertySet wizardParams)
    {
      ITrackCancel progressor = null;
      try
      {
        GPQuickReports gpFunction = new GPQuickReports();
        gpFunction.InvokedFromWizard = true;
        // UseAnalysisExtent is written only to turn it off, so otherwise the GP function keeps its
        // own default.
        if (!m_useAnalysisExtent)
          gpFunction.UseAnalysisExtent = false;
        BaseGPFunction.GPParametersSupport paramsSupport = gpFunction.ParamsSupport;

        // Returns the filled GP parameter array that is passed both to DeferTask and to
        // ExecuteGPFunction.
        IArray parameterValues = FillCommonReportsParameters(resultProperties, paramsSupport);

        if (IsDefer(resultProperties))
        {
          string taskName = (string)GetProperty("Deferred Task Name", resultProperties);

          // The deferred task is stored under a type GUID: this component's ProgID type, or the
          // parent component's type when it is nested, so the recorded GUID is the outer
          // component's.
          Type type = Type.GetTypeFromProgID("dalraRa.Reports.QuickReportsComponent");
          if (this.ParentComponent != null)
            type = this.ParentComponent.GetType();

          IBADeferredTaskItem deferredTask = DeferTask(Utilities.GetActiveProject(m_application), taskName, taskName, TaskTypes.Reports,
            type.GUID.ToString(), gpFunction, parameterValues, true);
          SetReportValuesForDeferExecution(deferredTask.Name, resultProperties, true);
        }
        else
        {
          int reportCreationActions = (int)GetProperty("ReportCreationActions", resultProperties);
          // The progressor range starts at 7 steps, and Export, Print and AddRptDataToBoundary
          // each add one; for example, Export plus Print gives 9. View adds no step.
          int stepsCount = 7;

          if ((reportCreationActions & (int)ReportCreationActions.Export) > 0)
            stepsCount += 1;

          if ((reportCreationActions & (int)ReportCreationActions.Print) > 0)
            stepsCount += 1;

          if ((reportCreationActions & (int)ReportCreationActions.AddRptDataToBoundary) > 0)
          {
            gpFunction.AddRptDataToBoundary = true;
            stepsCount += 1;
          }

          PerformanceUtilities.BeginProfiling("Misc(Progressor)");
          progressor = ProgressorUtilitiesDesktop.CreateStepProgressor(m_application, RMW.GetStr("IDS_REPORTS", this), 0, stepsCount); ;
          PerformanceUtilities.EndProfiling();

          ExecuteGPFunction(progressor, gpFunction, parameterValues);

          string[] templateNames;
          BAReportItem[] reportItems;
          RetrieveReports(gpFunction, reportCreationActions, out templateNames, out reportItems);

          // Data is joined to the boundary only when exactly one report was produced, using the
          // first DataForAppending entry; with zero or several reports the join is skipped.
          if ((reportCreationActions & (int)ReportCreationActions.AddRptDataToBoundary) > 0 && reportItems.Length == 1)
          {
            string dataLayerPath = (string)resultProperties.GetProperty("DataLayerPath");
            // An empty DataLayerPath leaves any previously set m_dataFL in place.
            if (!string.IsNullOrEmpty(dataLayerPath))
              m_dataFL = new FeatureLayerClass() { FeatureClass = DBUtilities.OpenBDSFeatureClass(dataLayerPath) };

            JoinReportsData(progressor, m_dataFL, gpFunction.DataForAppending[0], reportItems);
          }

          if ((reportCreationActions & (int)ReportCreationActions.Export) > 0)
            ExportReports(resultProperties, progressor, templateNames, reportItems);

          if ((reportCreationActions & (int)ReportCreationActions.Print) > 0)
            PrintReports(resultProperties, progressor, reportItems);

          if ((reportCreationActions & (int)ReportCreationActions.View) > 0)
            OpenReports(reportItems);

          PerformanceUtilities.BeginProfiling("Misc(Progressor)");
          ProgressorUtilities.CompleteProgressor(progressor);
          PerformanceUtilities.EndProfiling();
        }
      }
      catch (CancelException)
      {
        throw;
      }
      catch (ExcelException)
      {
        throw;
      }
      catch (Exception exc)
      {
        throw new BAException("Failed to execute " + this.Name + " component.", exc);
      }
      finally
      {
        // The progressor stays null in the deferred branch or if a failure happens before it is
        // created, so it is hidden only when it exists.
        if (progressor != null)
          ProgressorUtilities.HideProgressor(progressor);
      }
    }

    /// <summary>
    /// Prepares the QuickReportsScript tool's arguments as a text array and queues the tool on the
    /// component processor; report handling happens later, in the ComponentExecuted callback.
    /// </summary>
    protected override void ExecuteInBackground(IPropertySet resultProperties, IPropertySet wizardParams)
    {
      IFeatureClass analysisExtentFC = null;
      try
      {
        // The tool's own ParameterInfo array serves as the placeholder list, so the argument order
        // matches the tool's declaration.
        IArray parameterValues = UtilitiesDesktop.FindGPTool(SCRIPT_NAME).ParameterInfo;

        // create parameters
        var paramsSupport = new dalraRa.Common.BaseGPFunction.GPParametersSupport(null);
        // create parameter placeholders
        paramsSupport.AddRangeParameters(parameterValues);

        FillCommonReportsParameters(resultProperties, paramsSupport);

        if (m_useAnalysisExtent)
        {
          string tempFolderpath = Environment.GetEnvironmentVariable("TEMP");
          // A new GUID as the name keeps each run's temporary extent feature class distinct under
          // the TEMP folder.
          string extentFCname = System.Guid.NewGuid().ToString();
          string fullFCName = Path.Combine(tempFolderpath, extentFCname);

          analysisExtentFC = BaseComponent.CreateAnalysisExtentFeatureClass(fullFCName);
          paramsSupport.SetValueAsText("in_analysis_extent", DBUtilities.GetDatasetFilePath(analysisExtentFC as IDataset));
        }
        else
        {
          // Without the analysis extent, the boundary layer's own feature class is passed as the
          // extent.
          IFeatureLayer boundaryFL = paramsSupport.DecodeFeatureLayer("InputFeatureLayer");
          paramsSupport.SetValueAsText("in_analysis_extent", DBUtilities.GetDatasetFilePath(boundaryFL.FeatureClass as IDataset));
        }

        int cnt = parameterValues.Count;
        IVariantArray paramValues = new VarArrayClass();
        for (int i = 0; i < cnt; i++)
        {
          IGPParameter param = parameterValues.get_Element(i) as IGPParameter;
          string strVal = param.Value.GetAsText();
          // Empty values become "#", the geoprocessing marker for an omitted argument, so every
          // parameter position still receives a value.
          paramValues.Add(string.IsNullOrEmpty(strVal) ? "#" : strVal);
        }

        string[] templateNames = (string[])GetProperty("SelectedReportTemplates", resultProperties);

        BAComponentProcess pp = new BAComponentProcess(SCRIPT_NAME, paramValues);
        // Runs when the process ends. The temporary extent is deleted whatever the job status. On
        // success, output 0 is a text file listing one report path per line; if that file is
        // missing, the callback returns silently.
        pp.ComponentExecuted += (self, e) =>
        {
          if (analysisExtentFC != null)
            ((IDataset)analysisExtentFC).Delete();

          var app = Utilities.GetApplicationObject();
          if (e.GPResult.Status == ESRI.ArcGIS.esriSystem.esriJobStatus.esriJobSucceeded)
          {
            string outputFile = e.GPResult.GetOutput(0).GetAsText();
            if (File.Exists(outputFile) == false)
              return;

            try
            {
              string[] reportFiles = File.ReadAllLines(outputFile);
              BAReportItem[] reportItems = reportFiles.Select(x => BAReportItem.Create(x)).ToArray();
              ReportCreationActions reportCreationActions = (ReportCreationActions)GetProperty("ReportCreationActions", resultProperties);

              if (reportCreationActions.HasFlag(ReportCreationActions.View))
                OpenReports(reportItems);

              // The single report's document is loaded again and its tables are saved using the
              // first selected template's metadata, with field aliases keyed by ProgName. The join
              // then runs with no progressor and no data layer.
              if (reportCreationActions.HasFlag(ReportCreationActions.AddRptDataToBoundary) && reportItems.Length == 1)
              {
                string docFilePath = reportItems[0].FullPath;

                var reportMetadata = ReportFrameworkUtilities.FindReportTemplateMetadata(templateNames[0]);
                DesktopReportDataSource dataSource = new DesktopReportDataSource();
                dataSource.Load(new dalraRa.ReportingCoreBase.FileBasedFileContainer(docFilePath));
                var reportData = new ReportDataForAppending(dataSource.SaveITables(reportMetadata, docFilePath, false), null);

                foreach (ReportTemplateMetadata.ReportTableInfo tableInfo in reportMetadata.DataTableInfos)
                {
                  foreach (ReportTemplateMetadata.ReportTableInfo.FieldInfo field in tableInfo.Fields)
                    reportData.Name2Alias.Add(field.ProgName, field.Alias);
                }

                JoinReportsData(null, null, reportData, reportItems);
              }
            }
            finally
            {
              // The list file is deleted even if reading the reports or joining fails.
              File.Delete(outputFile);
            }
          }
        };

        var pe = ((IBAComponentManager)Common.Utilities.GetBAExtension()).ComponentProcessor;
        pe.Execute(pp);
      }
      catch (CancelException)
      {
        throw;
      }
      catch (Exception exc)
      {
        // If setup fails before the process is queued, the temporary extent is removed here before
        // wrapping the error.
        if (analysisExtentFC != null)
          ((IDataset)analysisExtentFC).Delete();

        throw new BAException("Failed to execute " + Name, exc);
      }
    }
    #endregion

    /// <summary>
    /// Adds the BDSFeatureClass, OutputReportsList and ReportStyle values on top of the base
    /// parameters. A missing DataLayerPath property leaves dataLayerPath null.
    /// </summary>
    protected override ESRI.ArcGIS.esriSystem.IArray FillCommonReportsParameters(ESRI.ArcGIS.esriSystem.IPropertySet resultProperties,
      dalraRa.Common.BaseGPFunction.GPParametersSupport paramsSupport)
    {
      base.FillCommonReportsParameters(resultProperties, paramsSupport);
      string dataLayerPath;
      resultProperties.TryGetProperty("DataLayerPath", out dataLayerPath);
      paramsSupport.SetValueAsText("BDSFeatureClass", dataLayerPath);

      if (!this.EnableBackgroundExecution(resultProperties))
      {
        // In-process runs get an empty output list path. Background runs get a GUID-named path in
        // TEMP, which the background callback reads and deletes.
        paramsSupport.SetDEFileValue("OutputReportsList", "");
      }
      else
      {
        string tempFolderpath = Environment.GetEnvironmentVariable("TEMP");
        string extentFCname = System.Guid.NewGuid().ToString();
        string fullFCName = System.IO.Path.Combine(tempFolderpath, extentFCname);

        paramsSupport.SetDEFileValue("OutputReportsList", fullFCName);
      }
      paramsSupport.SetStringValue("ReportStyle", (string)GetProperty("ReportStyle", resultProperties));
      return paramsSupport.Parameters;
    }

    #region WorkflowManager
    /// <summary>
    /// Writes the appended report tables into the boundary layer's data, restores field aliases
    /// from Name2Alias, and saves the layer file again. trackCancel is null when this is called
    /// from the background callback.
    /// </summary>
    private void JoinReportsData(ITrackCancel trackCancel, IFeatureLayer dataFL, ReportDataForAppending dataForAppending,
      BAReportItem[] reportItems)
    {
      ProgressorUtilities.SetMessage(trackCancel, msgPJoiningData);
      ProgressorUtilities.DoStep(trackCancel);

      if (m_boundaryFL is IFeatureLayer)
      {
        ReportUtilities.JoinReportData(m_boundaryFL as IFeatureLayer, m_areaIDfield, dataForAppending.Tables);
        ReportUtilities.RestoreAliases(m_boundaryFL as IFeatureLayer, dataFL, dataForAppending.Name2Alias);
        ReportUtilities.ReSaveLyrFile(m_boundaryFL as IFeatureLayer);
      }

      // For a territory design layer, the level whose name equals m_territoryLevel is looked up.
      // If no level matches, layer stays null and is passed on as is.
      if (m_boundaryFL is Interop.TerritoryDesign.ITDLayer)
      {
        Interop.TerritoryDesign.ITDLayer td_bnd = m_boundaryFL as Interop.TerritoryDesign.ITDLayer;
        Interop.TerritoryDesign.ITDLevelProperties td_levels = td_bnd.TDLevelProperties;
        long lcnt = td_levels.LevelsCount;
        string name;
        IFeatureLayer layer = null;
        for (int i = 0; i < lcnt; i++)
        {
          name = td_levels.get_LevelName(i);
          if (m_territoryLevel == name)
          {
            layer = td_levels.get_LevelLayer(i);
            break;
          }
        }
        ReportUtilities.JoinReportData(layer, m_areaIDfield, dataForAppending.Tables);
        ReportUtilities.RestoreAliases(layer, dataFL, dataForAppending.Name2Alias);
        ReportUtilities.ReSaveLyrFile(layer);
      }
    }

    #endregion

    #region IBAComponent Members
    /// <summary>
    /// Chains the wizard pages in this order: summarization options, template selection, then an
    /// actions page.
    /// </summary>
    public override int Init(object Application, IPropertySet propertySet)
    {
      int result = base.Init(Application, propertySet);

      string repPageCaption = RMW.GetStr("IDS_REPORT", this);

      // Set default credits dialog
      this.CreditsWindow = new dalraRa.Common.CreditsWindow();

      // Add pages to wizard
      var page2 = AddPage(new BaseWizardPage.LightWeightPageDelegate(typeof(ReportSummarizationOptionsPage)), null, repPageCaption);
      var page3 = AddPage(new BaseWizardPage.LightWeightPageDelegate(typeof(SelectTemplatesPage)), page2, repPageCaption);

      // Add final page
      if (GlobalProperties.EnableCrystalReports)
      {
        var page = (QuickReportActionsPageCR)AddPage(new QuickReportActionsPageCR(), page3, repPageCaption);
        page.AllowAddData = true;
        // Only the Crystal Reports actions page allows deferring a task; the other page disables
        // deferring and shows the report style choice instead.
        page.AllowTaskDeferring = true;
      }
      else
      {
        var page = (QuickReportActionsPage)AddPage(new QuickReportActionsPage(), page3, repPageCaption);
        page.AllowAddData = true;
        page.AllowTaskDeferring = false;
        page.ShowReportStyle = true;
      }

      return result;
    }
    #endregion

    #region IBAReportsComponent Members
    /// <summary>
    /// Generates a report for one boundary item without showing wizard pages. boundaryItem must be
    /// an IBAMultiLayerItem whose main layer is an IGxLayer wrapping a feature layer, because the
    /// casts are dereferenced without checks.
    /// </summary>
    public void CreateReport(object application, object boundaryItem, bool generateMapImages)
    {
      IBAMultiLayerItem gxObj = boundaryItem as IBAMultiLayerItem;
      IGxLayer gxLayer = gxObj.MainLayer as IGxLayer;
      IFeatureLayer bndFL = gxLayer.Layer as IFeatureLayer;

      base.Init(application, new PropertySetClass());
      IPropertySet wizardParams = new PropertySetClass();

      wizardParams.SetProperty("BoundaryLayer", gxObj.MainLayerPath);
      // The unique, store ID, store name and ring ID field names are read from the boundary layer
      // itself.
      GPBoundaryLayerCtrl.TradeAreaInfo bfl_info = new GPBoundaryLayerCtrl.TradeAreaInfo(bndFL);

      string uid = bfl_info.IDFieldName;
      string storeid = bfl_info.StoreIDFieldName;
      string storename = bfl_info.StoreNameFieldName;
      string ringid = bfl_info.RingIDFieldName;

      wizardParams.SetProperty("BoundaryLayerUniqueIDField", uid);
      wizardParams.SetProperty("BoundaryLayerStoreIDField", storeid);
      wizardParams.SetProperty("BoundaryLayerStoreNameField", storename);
      wizardParams.SetProperty("BoundaryLayerRingIDField", ringid);
      wizardParams.SetProperty("UseSelectedFeatures", false);
      wizardParams.SetProperty("BoundaryLayerHeader1Field", "");
      wizardParams.SetProperty("BoundaryLayerHeader2Field", "");

      if (DatasetUtilities.IsDatasetAvailable)
      {
        // Result blocks until the default dataset is returned; its file becomes the data layer
        // path.
        var activeDataset = new DesktopBdsService().GetDefaultBds().Result;
        var desktopReference = activeDataset.GetDesktopReference();
        wizardParams.SetProperty("DataLayerPath", desktopReference.BdsFile);
      }
      else
      {
        wizardParams.SetProperty("DataLayerPath", "");
      }

      string[] repTemplates = new string[1];
      IBA9PropertySet curr_props = BAPropertiesUtilities.GetCurrentDatasetProperties();
      // The single template is the current dataset's DefaultPEReportTemplate setting.
      repTemplates[0] = curr_props.GetProperty("DefaultPEReportTemplate").ToString();

      wizardParams.SetProperty("SelectedReportTemplates", repTemplates);
      wizardParams.SetProperty("ReportInsertMap", generateMapImages);
      wizardParams.SetProperty("RepSingleFile", false);

      wizardParams.SetProperty("TerritoryLevel", "");

      wizardParams.SetProperty("SummarizationOptions", 0);

      // Only View is requested, so the report is opened for preview and not exported or printed.
      wizardParams.SetProperty("ReportCreationActions", ReportCreationActions.View);
      string style = GlobalProperties.DefaultReportStyle;

      wizardParams.SetProperty("ReportStyle", "");

      // Turning the flag off makes both paths use the boundary layer's feature class as the
      // extent. The finally block restores it even if Execute throws.
      m_useAnalysisExtent = false;
      try
      {
        this.Execute(wizardParams, null);
      }
      finally
      {
        m_useAnalysisExtent = true;
      }
    }
    #endregion
  }
}
