/*
 * A COM-visible component for a reporting wizard that registers a five-page page chain and, on
 * execution, runs the "LocatorReportScript" geoprocessing tool. Init links the pages in order, and
 * the properties those pages collect come back to Execute in resultProperties. Execute reads those
 * properties, replaces any existing analysis item or report folder of the same name, and fills a
 * positional parameter array for the tool. It then passes the array to the extension's component
 * processor. A ComponentExecuted handler restores the business layer, saves or deletes the
 * analysis item, and may open the report file. The icon properties load embedded images once, and
 * the static COM hooks add or remove a component-category registry key.
 */
using System;
using System.Windows.Forms;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using Microsoft.Win32;
using BAInterfaces;

using ESRI.ArcGIS.esriSystem;
using ESRI.ArcGIS.Carto;
using ESRI.ArcGIS.Geoprocessing;
using ESRI.ArcGIS.Geodatabase;
using ESRI.ArcGIS.ArcMapUI;
using BACommonInterfacesLib;

using dalraRa.Common;
using dalraRa.ReportingRuntime;
using dalraRa.GpFunctions;
using System.Windows.Media;

namespace dalraRa.Reports
{
  /// <summary>
  /// An implementation of the report component.
  /// </summary>
  [ComVisible(true)]
  [Guid("B3CAE1AA-EC73-4240-8139-4061B3FF5D11")]
  public class LocatorComponent : BaseReportsComponent
  {
    #region Constants

    /// <summary>
    /// ParentGUID returns PGUID, and Category, Subcategory and Name return the other three
    /// constants unchanged.
    /// </summary>
    public const string CATEGORY = "Analyses",
        NAME = "Locator report",
        SUBCATEGORY = "Site Analysis",
        PGUID = "CEB3356B-366F-447c-BB7F-D67DC3B7D801";

    /// <summary>
    /// The image is created on first access and cached here, so later calls reuse it instead of
    /// reading the manifest resource again.
    /// </summary>
    public System.Drawing.Bitmap bmp;
    public System.Drawing.Bitmap largeBmp;
    #endregion


    #region Constructor

    /// <summary>
    /// Field initializers run before this body, so the resource strings replace the literal
    /// defaults of HINT and CAPTION.
    /// </summary>
    public LocatorComponent()
    {
      HINT = RMW.GetStr("IDS_REPORT_LOCATOR_HINT", this);
      CAPTION = RMW.GetStr("IDS_LOCATOR", this);   
    }

    #endregion


    #region Component's public interface

    /// <summary>
    /// Each AddPage call takes the new page, the page before it and the group name, which links the
    /// pages into one ordered chain under the wizard group. The first page has null as its
    /// predecessor.
    /// </summary>
    public override int Init(object Application, IPropertySet propertySet)
    {
      base.Init(Application, propertySet);

      // Create component's pages chain and add them to the wizard
      string groupName = RMW.GetStr("IDS_ANALYSISWIZARD", this);

      // 1st page
      var firtsPage = new BaseWizardPage.LightWeightPageDelegate(typeof(LocatorStoreLayerPage));
      AddPage(firtsPage, null, groupName);

      // 2nd page
      var secondPage = new BaseWizardPage.LightWeightPageDelegate(typeof(LocatorBusinessLayerPage));
      AddPage(secondPage, firtsPage, groupName);

      // 3rd page
      var thirdPage = new LocatorDistanceOptionsPage();
      // This name matches the "LocatorBusinessLayer" property that Execute later reads as the
      // business layer.
      thirdPage.LayerName = "LocatorBusinessLayer";
      AddPage(thirdPage, secondPage, groupName);

      // 4th page
      var fourthPage = new BaseWizardPage.LightWeightPageDelegate(typeof(LocatorReportHeaderPage));
      AddPage(fourthPage, thirdPage, groupName);

      // The final page differs by reporting mode, and the same flag decides which property names
      // Execute reads. For example, with the flag set it reads OutputToReport and
      // OutputReportName, and otherwise it reads CreateReports and ReportName.
      if (GlobalProperties.EnableCrystalReports)
      {
        // 5th page - Final page
        var fivethPage = new OutputPage();
        fivethPage.DatasetPossibility = GroupPosibilityEnum.NotNecessary;
        AddPage(fivethPage, fourthPage, groupName);
      }
      else
      {
        var fivethPage = new ReportAnalysisNamePage();
        AddPage(fivethPage, fourthPage, groupName);
      }

      // Init returns 0 on every path, and base.Init always runs before any page is added.
      return 0;
    }

    /// <summary>
    /// Failures before the process is handed off lead to DeleteOutput and a rethrow. The
    /// ComponentExecuted handler finishes the work after the tool completes, using locals captured
    /// from this method.
    /// </summary>
    public override void Execute(IPropertySet resultProperties, IPropertySet wizardParams)
    {
      ITrackCancel trackCancel = null;

      // Temporary deal with cursor.
      ESRI.ArcGIS.Framework.IMouseCursor cursor = new ESRI.ArcGIS.Framework.MouseCursorClass();
      cursor.SetCursor(2);

      try
      {
        // Both output switches come from the final wizard page, and their property names depend on
        // EnableCrystalReports.
        bool createReports = false;
        if (GlobalProperties.EnableCrystalReports)
        {
          createReports = (bool)GetProperty("OutputToReport", resultProperties);
        }
        else
        {
          createReports = (bool)GetProperty("CreateReports", resultProperties);
        }
        string reportName = string.Empty;
        if (createReports)
        {
          if (GlobalProperties.EnableCrystalReports)
          {
            // Only trailing whitespace is trimmed, so a name of all spaces becomes "" and is
            // rejected below.
            reportName = ((string)GetProperty("OutputReportName", resultProperties)).TrimEnd();
          }
          else
          {
            reportName = ((string)GetProperty("ReportName", resultProperties)).TrimEnd();
          }
          if (reportName == "")
            throw new BAException("Report name is empty");
        }

        // Without Crystal Reports there is no switch to read, so an analysis item is always
        // created.
        bool createAnalysis = true;
        if (GlobalProperties.EnableCrystalReports)
        {
          createAnalysis = (bool)GetProperty("OutputToAnalisys", resultProperties);
        }
        string itemName = string.Empty;
        string analysisComments = string.Empty;
        if (createAnalysis)
        {
          if (GlobalProperties.EnableCrystalReports)
          {
            itemName = (string)GetProperty("OutputAnalisysName", resultProperties);
            analysisComments = (string)GetProperty("OutputAnalisysComments", resultProperties);
          }
          else
          {
            itemName = (string)GetProperty("ItemName", resultProperties);
            analysisComments = (string)GetProperty("ItemComments", resultProperties);
          }
        }

        // Prepare BA folder.
        BAInterfaces.IBAProject activeProject = Utilities.GetActiveProject(this.m_application);

        BAInterfaces.IBAFolder baFolder = activeProject.AnalysesFolder;

        BAInterfaces.IBAFolderItem analysisItem = null;

        string dataset = this.m_application.Document.Title;

        if (createAnalysis)
        {
          // An existing item with the same name and dataset is deleted first. The second check
          // throws if that delete did not remove it, so the new item never collides with the old
          // one.
          if (baFolder.ItemExists(itemName, dataset))
          {
            MultiLayerItemUtilities.DeleteItem(itemName, baFolder, this.m_application);
          }
          if (baFolder.ItemExists(itemName, dataset))
            throw new BAException(GPFunctionUtilities.MSG_ERROR_REPLACE_ANALYSIS);

          analysisItem = baFolder.CreateItem(itemName, dataset);
        }

        string outputFolder = String.Empty;
        string reportFile = string.Empty;
        if (createReports)
        {
          BAInterfaces.IBAReportsFolder reportsFolder = activeProject.ReportsFolder;

          // For example, reportName "North" gives reportFile <ReportsPath>\North\Report.rpt and
          // outputFolder <ReportsPath>\North.
          reportFile = System.IO.Path.Combine(reportsFolder.Path, reportName, "Report.rpt");

          outputFolder = System.IO.Path.Combine(reportsFolder.Path, reportName);
          // Any error from the recursive delete is ignored here. The next existence check then
          // decides whether to abort with MSG_ERROR_REPLACE_REPORT.
          if (System.IO.Directory.Exists(outputFolder))
          {
            try { System.IO.Directory.Delete(outputFolder, true); }
            catch { }
          }
          if (System.IO.Directory.Exists(outputFolder))
            throw new BAException(GPFunctionUtilities.MSG_ERROR_REPLACE_REPORT);
        }

        // Create the geoprocessor and execute the GPTool.
        IGPTool tool = UtilitiesDesktop.FindGPTool("LocatorReportScript");
        var pInfo = tool.ParameterInfo;

        // The tool reads its arguments by position, so the Add calls below must stay in this exact
        // order. "#" fills a slot that has no value.
        IVariantArray parameters = new VarArrayClass();

        //
        // Fill GP parameters array.
        //

        // Store locations
        IFeatureLayer storesFlayer = (IFeatureLayer)GetProperty("StoresLayer", resultProperties);
        parameters.Add(storesFlayer);
        parameters.Add((string)GetProperty("StoresIDField", resultProperties));
        parameters.Add((string)GetProperty("StoresNameField", resultProperties));

        // Business layer
        string businessLayerFCPath = string.Empty;
        bool createNewDistanceField = (bool)GetProperty("CreateNewField", resultProperties);
        IFeatureLayer businessLayer = (IFeatureLayer)GetProperty("LocatorBusinessLayer", resultProperties);
        // When a distance field is to be added, the tool gets the layer as a string, and that
        // string is kept so the handler can reopen the layer. Otherwise the layer object itself is
        // passed.
        if (createNewDistanceField)
        {
          businessLayerFCPath = BgExecutionHelper.LayerToString(businessLayer);
          parameters.Add(BgExecutionHelper.LayerToString(businessLayer));
        }
        else
        {
          parameters.Add(businessLayer);
        }

        // Page Orientation
        bool portraitOriented = (bool)GetProperty("LocatorReportPortraitOrientation", resultProperties);
        // The tool receives the opposite of the portrait flag, so a portrait choice sends "False".
        parameters.Add(portraitOriented ? "False" : "True");
        
        // Business attributes to output in the report
        LocatorReportFields reportFields = GetProperty("LocatorReportFields", resultProperties) as LocatorReportFields;
        // The selected business attributes travel as one text value produced by
        // LocatorReportFields.GetAsText.
        parameters.Add(reportFields.GetAsText());

        // Barriers
        esriDistanceCalcType calculateMethod = (esriDistanceCalcType)GetProperty("DistanceCalculateMethod", resultProperties);
        if (calculateMethod == esriDistanceCalcType.esriDriveTime || calculateMethod == esriDistanceCalcType.esriDriveDistance)
        {
          // create list
          var sb = new System.Text.StringBuilder();
          int i = 0;
          // Paths are joined with ";" and no leading separator. For example, two barrier classes
          // give "pathA;pathB", and no barrier classes give an empty string.
          foreach (IFeatureClass fcl in UtilitiesDesktop.GetAllBarrierFeatureClasses())
          {
            sb.Append((i++ > 0 ? ";" : "") + DBUtilities.GetDatasetFilePath((IDataset)fcl));
          }
          parameters.Add(sb.ToString());
        }
        else
        {
          // Straight-line distance ignores barriers, so the slot gets the "#" placeholder.
          parameters.Add("#");
        }

        // Report formats
        if (createReports)
        {
          parameters.Add(string.Join(";", (string[])GetProperty("ReportFormats", resultProperties)));
        }
        else
        {
          parameters.Add("#");
        }

        // Number of business (not used here)
        parameters.Add("#");

        // Stores
        string storesWay = (string)GetProperty("StoresWay", resultProperties);
        // Each case adds exactly three values: the mode, "ID", and a store ID value or "#". This
        // keeps every later parameter at the same position.
        switch (storesWay)
        {
          case "All_Sites":
            parameters.Add("ALL");
            parameters.Add("ID");
            parameters.Add("#");
            break;

          case "Selected_Sites":
            parameters.Add("SELECTED");
            parameters.Add("ID");
            parameters.Add("#");
            break;

          case "Single_Site":
            string singleStoreSelector = (string)GetProperty("StoresIDValue", resultProperties);
            parameters.Add("SINGLE");
            parameters.Add("ID");
            parameters.Add(singleStoreSelector);

            break;

          default:
            // Any value other than the three site modes stops execution before the tool runs.
            throw new BAException(Name + ": Unsupported value of 'Sites To Use' parameter");
        }

        // Business locations selectior
        BusinessLocationSelector businessLocationsSelector = GetProperty("LocatorBusinessLocationSelectior", resultProperties) as BusinessLocationSelector;
        // Each case adds four values: the mode, a distance, a unit and a count, with "#" in unused
        // slots.
        switch (businessLocationsSelector.Way)
        {
          case BusinessLocationSelector.SelectionWay.LimitWithinDistance:
            parameters.Add("LIMIT_WITHIN_DISTANCE");
            parameters.Add(businessLocationsSelector.Distance.ToString());
            // The unit enum's name loses its "esri" prefix, so a member named esriMiles is passed
            // as "Miles".
            parameters.Add(businessLocationsSelector.DistanceUnit.ToString().Replace("esri", ""));
            parameters.Add("#");
            break;

          case BusinessLocationSelector.SelectionWay.LimitByNumber:
            parameters.Add("LIMIT_TO_NEAREST_LOCATIONS");
            parameters.Add("#");
            parameters.Add("#");
            parameters.Add(businessLocationsSelector.NumberOfBusinessesToSelect.ToString());
            break;

          case BusinessLocationSelector.SelectionWay.UseSelected:
            parameters.Add("USE_SELECTED");
            parameters.Add("#");
            parameters.Add("#");
            parameters.Add("#");
            break;

          case BusinessLocationSelector.SelectionWay.LimitByPercentage:
            parameters.Add("LIMIT_TO_NEAREST_LOCATIONS");
            // A percentage becomes a count of all features, truncated by integer division. For
            // example, 25% of 10 features gives 250 / 100 = 2, and 3% of 10 gives 0.
            int count = businessLayer.FeatureClass.FeatureCount(new QueryFilterClass());
            int number = (businessLocationsSelector.PercentsToSelect * count) / 100;
            parameters.Add("#");
            parameters.Add("#");
            parameters.Add(number.ToString());
            break;
        }

        // Distance type
        switch (calculateMethod)
        {
          case esriDistanceCalcType.esriDriveTime:
            parameters.Add("DRIVE_TIME");
            break;

          case esriDistanceCalcType.esriDriveDistance:
            parameters.Add("DRIVE_DISTANCE");
            break;

          case esriDistanceCalcType.esriStraightLineDistance:
            parameters.Add("STRAIGHT_LINE_DISTANCE");
            break;
        }

        // Add distance back
        bool addDistanceBack = (bool)GetProperty("AddDistanceBack", resultProperties);
        // Boolean options are passed as the strings "True" or "False".
        parameters.Add(addDistanceBack ? "True" : "False");

        // Create new distance field
        bool createNewField = (bool)GetProperty("CreateNewField", resultProperties);
        parameters.Add(createNewField ? "True" : "False");

        // Distance field name
        parameters.Add((string)GetProperty("NewDistanceFieldName", resultProperties));

        // Create report
        parameters.Add(createReports ? "True" : "False");

        // Report title and temporary outputs
        if (createReports)
        {
          // The report title comes from the same page-specific property set as the other report
          // settings. It is followed by the output folder, which the earlier check ensured did not
          // exist.
          string reportTitleName = GlobalProperties.EnableCrystalReports ? "OutputReportTitle" : "ReportTitle";
          parameters.Add((string)GetProperty(reportTitleName, resultProperties));
          parameters.Add(outputFolder);
        }
        else
        {
          parameters.Add("#");
          parameters.Add("#");
        }

        // Create analysis
        parameters.Add(createAnalysis ? "True" : "False");
        // The tool receives the path of the feature class behind the new item's main layer, which
        // is the place where the analysis result is written.
        if (createAnalysis)
        {
          string layerPath = ((IBAMultiLayerItem)analysisItem).MainLayerPath;
          parameters.Add(DBUtilitiesDesktop.GetMainFeatureClassPathByLayerPath(layerPath));
        }
        else
        {
          parameters.Add("#");
        }

        // Extent feature class
        IFeatureClass extentClass = CreateAnalysisExtentFeatureClass(analysisItem as IBAMultiLayerItem);
        parameters.Add(DBUtilities.GetDatasetFilePath(extentClass as IDataset));

        // if we need to create new field in a target layer, then we need to unload the layer
        // from ArcMap and disconnect it
        if (createNewDistanceField)
        {
          UtilitiesDesktop.RemoveLayerFromMap(businessLayer);
          var dl = businessLayer as IDataLayer2;
          if (dl != null)
            dl.Disconnect();
        }

        // This flag is true only when a report is requested and the chosen orientation's template
        // has MDB tables.
        var mdb = createReports && ReportFrameworkUtilities.HasMdbTables(GPLocatorReport.GetLocatorReportTemplate(portraitOriented));
        var cp = new BAComponentProcess("LocatorReportScript", parameters, mdb);
        // The application object is fetched again here rather than using m_application.
        cp.ComponentExecuted += (self, e) =>
        {
          var application = Utilities.GetApplicationObject() as ESRI.ArcGIS.Framework.IApplication;

          try
          {
            if (createNewDistanceField)
            {
              IFeatureLayer store2Layer = null;
              // If the saved string names an existing file, it is opened as a layer file.
              // Otherwise the string is opened as a feature class path through GPUtilities.
              if (!string.IsNullOrEmpty(businessLayerFCPath) &&
                System.IO.File.Exists(businessLayerFCPath))
              {
                ILayerFile layerFile = new LayerFileClass();
                layerFile.Open(businessLayerFCPath);
                store2Layer = (layerFile.Layer as IFeatureLayer);
                layerFile.Close();
              }
              else if(!string.IsNullOrEmpty(businessLayerFCPath))
              {
                store2Layer = new FeatureLayerClass();
                IGPUtilities helper = new GPUtilitiesClass();
                store2Layer.FeatureClass = helper.OpenFeatureClassFromString(businessLayerFCPath);
              }
            // The restored layer is added to the document whatever the tool's status was.
            if (store2Layer != null)
                UtilitiesDesktop.AddLayerToDocument(store2Layer, application.Document as IMxDocument, false);
            }
          }
          catch(Exception exc)
          {
            // Errors while restoring the layer are only traced, so saving the analysis and opening
            // the report still go ahead.
            Logger.TraceUnconditionally(exc.ToString());
          }

          // The item is kept only when the job succeeded. On any other status it is deleted by
          // name.
          if (e.GPResult.Status == esriJobStatus.esriJobSucceeded)
          {
            // if analysis creating option selected, add it to analyses folder             
            if (createAnalysis)
            {
              // If the main layer file cannot be opened as a feature layer with data, the item is
              // deleted and a message is shown instead of saving an empty analysis.
              ILayer ilayer = DBUtilities.OpenLayerFile(((IBAMultiLayerItem)analysisItem).MainLayerPath);
              IFeatureLayer fLayer = ilayer as IFeatureLayer;
              if (fLayer != null && fLayer.FeatureClass != null)
              {
                // A failure to store the wizard parameters is ignored, so the item is still
                // categorised, commented and saved.
                try
                {
                  analysisItem.Parameters = wizardParams;
                }
                catch { }
                ((BAInterfaces.IBACategorizedItem)analysisItem).ItemTypeCategory = "Report";
                ((BAInterfaces.IBACategorizedItem)analysisItem).ItemTypeName = "Locator Report";
                analysisItem.Comments = analysisComments;
                ((BAInterfaces.IBAPersistentItem)analysisItem).Save();
                // The map layer takes the item's name before it is added to the document.
                fLayer.Name = analysisItem.Name;
                UtilitiesDesktop.AddLayerToDocument(fLayer, (IMxDocument)application.Document, true);
              }
              else
              {
                MultiLayerItemUtilities.DeleteItem(itemName, baFolder, m_application);
                Utilities.ShowMessage(application, RMW.GetStr("IDS_ANALYSIS_FAILED_TO_BE", this), 16);
              }
            }

            // This value is a bit set, and only bit 1 (value 1) is tested here. It opens the
            // report file after a successful run.
            var reportCreationActions = (int)GetProperty("ReportCreationActions", resultProperties);

            if ((reportCreationActions & 1) != 0)
            {
              ProgressorUtilities.SetMessage(trackCancel, RMW.GetStr("IDS_OPEN", this));
              ProgressorUtilities.DoStep(trackCancel);

              ReportUtilities.OpenReportFile(reportFile, application);
            }
          }
          else
          {
            MultiLayerItemUtilities.DeleteItem(itemName, baFolder, application);
          }
        };

        BAInterfaces.IBAComponentProcessor cpr = ((BAInterfaces.IBAComponentManager)Utilities.GetBAExtension()).ComponentProcessor;
        cpr.Execute(cp);
      }
      catch (ExcelException)
      {
        // ExcelException is rethrown as it is, without DeleteOutput cleanup or wrapping.
        throw;
      }
      catch (CancelException)
      {
        // On cancellation, partial outputs are removed and the same exception continues up the
        // stack.
        DeleteOutput(resultProperties);
        throw;
      }
      catch (Exception ex)
      {
        DeleteOutput(resultProperties);

        // Any other error is wrapped with the component name after cleanup, and the original
        // exception becomes the inner exception.
        throw new BAException("Failed to execute " + Name + " component.", ex);
      }
      finally
      {
        // The cursor is reset in finally, so it is restored whether Execute returns or throws.
        cursor.SetCursor(0);
        if (trackCancel != null)
        {
          ProgressorUtilities.HideProgressor(trackCancel);
          System.Runtime.InteropServices.Marshal.ReleaseComObject(trackCancel);
        }
      }
    }

    /// <summary>
    /// Reads the OutputToReport and OutputToAnalisys switches and deletes the named report and
    /// analysis item.
    /// </summary>
    protected void DeleteOutput(IPropertySet resultProperties)
    {
      try
      {
        BAInterfaces.IBAProject activeProject = Utilities.GetActiveProject(this.m_application);

        bool createReport = (bool)GetProperty("OutputToReport", resultProperties);
        if (createReport)
        {
          string reportName = (string)GetProperty("OutputReportName", resultProperties);
          ReportFrameworkUtilities.DeleteReport(reportName, m_application as ESRI.ArcGIS.Framework.IApplication);
        }

        bool createAnalysis = (bool)GetProperty("OutputToAnalisys", resultProperties);
        if (createAnalysis)
        {
          BAInterfaces.IBAFolder baFolder = activeProject.AnalysesFolder;
          string analysisItemName = (string)GetProperty("OutputAnalisysName", resultProperties);
          MultiLayerItemUtilities.DeleteItem(analysisItemName, baFolder, m_application);
        }
      }
      catch (Exception ex)
      {
        // Cleanup errors are only traced, so they never replace the exception that caused the
        // cleanup.
        Logger.Trace(ex.ToString());
      }
    }

    /// <summary>
    /// Each call makes a new GDI bitmap handle from the cached image and returns it as an int.
    /// </summary>
    public override int LoadBitmap
    {
      get
      {
        if (bmp == null)
        {
          string bmpResource = "dalraRa.Reports.res.Reports_Locator_Report.bmp";
          bmp = new System.Drawing.Bitmap(this.GetType().Assembly.GetManifestResourceStream(bmpResource));
        }
        return bmp.GetHbitmap().ToInt32();
      }
    }

    #endregion Component's public interface

    #region Component's base abstract implementation

    /// <summary>
    /// These overrides return the public fields below, so changing a field changes what the wizard
    /// shows.
    /// </summary>
    public override uint Index { get { return INDEX; } }
    public override string Subcategory { get { return SUBCATEGORY; } }
    public override string Name { get { return NAME; } }
    public override string Category { get { return CATEGORY; } }
    public override string ParentGUID { get { return PGUID; } }
    public override string Caption { get { return CAPTION; } }
    public override string Hint { get { return HINT; } }

    public uint INDEX = 80;
    public string CAPTION = "Locator report";
    public string HINT = "";

    /// <summary>
    /// Uses the same bmp cache field as LoadBitmap, but loads the 16-pixel PNG.
    /// </summary>
    public override int Bitmap
    {
      get
      {
        if (bmp == null)
        {
          bmp = LoadImage("dalraRa.Reports.res.BusinessProximityAnalysis16.png");
        }

        return bmp.GetHbitmap().ToInt32();
      }
    }

    /// <summary>
    /// The 32-pixel image has its own cache field, largeBmp.
    /// </summary>
    public override int LargeBitmap
    {
      get
      {
        if (largeBmp == null)
        {
          largeBmp = LoadImage("dalraRa.Reports.res.BusinessProximityAnalysis32.png");
        }

        return largeBmp.GetHbitmap().ToInt32();
      }
    }

    public override string DefaultItemName
    {
      get
      {
        return RMW.GetStr("IDS_PROX_ANALYS_ITEM_NAME", this);
      }
    }

    /// <summary>
    /// The component is reported as available in every state.
    /// </summary>
    public override System.Boolean Enabled
    {   
      get
      {
        return true;
      }
    }

    /// <summary>
    /// Runs during COM registration and adds the fixed category GUID under this class's Implemented
    /// Categories key, if that key exists.
    /// </summary>
    [ComRegisterFunction(), ComVisible(false)]
    public static void RegisterFunction(Type t)
    {
      string keyPath = @"CLSID\{" + t.GUID.ToString() + @"}\Implemented Categories";

      RegistryKey regKey = Registry.ClassesRoot.OpenSubKey(keyPath, true);
      if (regKey != null)
      {
        regKey.CreateSubKey(@"{4A1293D5-E7F3-4ac9-B342-412F8668C63F}");
      }
    }

    /// <summary>
    /// Runs during COM unregistration and removes the same category subkey that RegisterFunction
    /// adds.
    /// </summary>
    [ComUnregisterFunction(), ComVisible(false)]
    public static void UnregisterFunction(Type t)
    {
      string keyPath = @"CLSID\{" + t.GUID.ToString() + @"}\Implemented Categories";

      RegistryKey regKey = Registry.ClassesRoot.OpenSubKey(keyPath, true);
      if (regKey != null)
      {
        regKey.DeleteSubKey(@"{4A1293D5-E7F3-4ac9-B342-412F8668C63F}");
      }
    }
    #endregion Component's base abstract implementation
  }
}
