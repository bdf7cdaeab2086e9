/*
 * Adds a SummarizePoints analysis command. Its wizard runs a layers page, a fields page, and then
 * either an output page or a report-and-analysis name page, depending on
 * GlobalProperties.EnableCrystalReports. Execute reads the finished result properties, using one
 * of two key sets chosen by that same flag. It then clears any existing analysis item and report
 * folder of the same name, fills the GPSummarizePoints parameters and runs the function under a
 * step progressor. Afterwards it saves the result and adds its layer to the map, then exports,
 * prints or opens the report as requested. On failure, DeleteOutput removes partial outputs.
 */
using System;
using System.IO;
using System.Windows.Forms;
using System.Drawing;
using System.Reflection;
using System.Runtime.InteropServices;

using Microsoft.Win32;
using ESRI.ArcGIS.Framework;
using ESRI.ArcGIS.Geodatabase;
using ESRI.ArcGIS.Geoprocessing;
using ESRI.ArcGIS.Carto;
using ESRI.ArcGIS.ArcMapUI;
using ESRI.ArcGIS.esriSystem;
using ESRI.ArcGIS.Display;

using BAInterfaces;
using dalraRa.Common;

using dalraRa.ReportingRuntime;

namespace dalraRa.Reports
{
	[ComVisible(true)]
    [Guid("C507E031-579E-4eed-BCE8-754D39E5E162")]
	public class SummarizePointsComponent : BaseReportsComponent
	{
		#region class definition public const	

		public const string  CATEGORY = "Analyses";
		public const string  NAME = "SummarizePoints report";
		public const string  SUBCATEGORY = "Market Analysis";
		public const string  PGUID = "306E31F8-6C62-4290-989D-4DFB38E99426";
		public System.Drawing.Bitmap bmp;
		public System.Drawing.Bitmap largeBmp;
		public uint      INDEX = 30;
		public string    CAPTION = "SummarizePoints report";
		public string  	 HINT = "";

		public SummarizePointsComponent()
		{
			CAPTION = Common.RMW.GetStr("IDS_SUMMARIZE_POINTS", this);//default caption
			HINT =Common.RMW.GetStr("IDS_REPORT_SUMMARIZE_POINTS_HINT", this); //default hint string
		}

		public override bool Enabled { get{return true;} }
		#endregion

		#region IBA9Component implementation
		public override int Init(object Application, ESRI.ArcGIS.esriSystem.IPropertySet propertySet)
		{
			base.Init(Application, propertySet);
  
			string ASSIGNWIZARD = RMW.GetStr("IDS_ANALYSISWIZARD", this);

			// Each later page is passed the page before it as the second argument, and this first
			// page gets null.
			IBA9WizardPage pg1  = new BaseWizardPage.LightWeightPageDelegate(typeof(dalraRa.Reports.SummarizePointsLayersPage));
			base.AddPage(pg1, null, ASSIGNWIZARD);
			
			IBA9WizardPage pg2  = new BaseWizardPage.LightWeightPageDelegate(typeof(dalraRa.Reports.SummarizePointsFieldsPage));
			AddPage(pg2, pg1, ASSIGNWIZARD);

			if (GlobalProperties.EnableCrystalReports)
			{
				OutputPage pg3 = new OutputPage();
				pg3.DatasetPossibility = GroupPosibilityEnum.NotNecessary;
                base.AddPage(pg3, pg2, ASSIGNWIZARD);
			}
			else
			{
				ReportAnalysisNamePage pg3 = new ReportAnalysisNamePage();
				AddPage(pg3, pg2, ASSIGNWIZARD);
			}
			return 0;
		}

		public override void Execute(IPropertySet resultProperties, IPropertySet wizardParams)
		{
			ITrackCancel trackCancel = null;
			IMouseCursor mouseCursor = new MouseCursorClass();
			mouseCursor.SetCursor(2);
			try
			{
				bool outputReport = false;
				if (GlobalProperties.EnableCrystalReports)
				    outputReport =  (bool) GetProperty("OutputToReport",resultProperties);
				else
					outputReport = (bool) GetProperty("CreateReports", resultProperties);
				
				string reportName = string.Empty;
				if (outputReport)
				{
					if (GlobalProperties.EnableCrystalReports)
						reportName = ((string) GetProperty("OutputReportName",resultProperties)).TrimEnd();
					else
						reportName = ((string) GetProperty("ReportName", resultProperties)).TrimEnd();
					// Trailing spaces are trimmed first, so a name made only of spaces is rejected
					// here.
					if (reportName == "")
					{
						throw (new BAException("Report name is empty"));
					}
				}
				// Without Crystal reports the analysis output is always produced; only the Crystal
				// output page can turn it off.
				bool outputAnalysis = true;
				if (GlobalProperties.EnableCrystalReports)
					outputAnalysis = (bool) GetProperty("OutputToAnalisys",resultProperties);

				string itemName = string.Empty;
				string itemComments = string.Empty;
				if (outputAnalysis)
				{
					if (GlobalProperties.EnableCrystalReports)
					{
						itemName = (string) GetProperty("OutputAnalisysName",resultProperties);
						itemComments = (string) GetProperty("OutputAnalisysComments", resultProperties);
					}
					else
					{
						itemName = (string) GetProperty("ItemName", resultProperties);
						itemComments = (string) GetProperty("ItemComments", resultProperties);
					}
                    
				}

				IBAProject project = Utilities.GetActiveProject(m_application);
				IBAFolder analysesFolder = project.AnalysesFolder;
				IBAFolderItem analysisItem = null;

				string docTitle = m_application.Document.Title;
                

                if (outputAnalysis)
				{
					// An existing item of the same name for this document is deleted first; if it
					// still exists afterwards, the replace counts as failed.
					if (analysesFolder.ItemExists(itemName, docTitle))
					{
						MultiLayerItemUtilities.DeleteItem(itemName, analysesFolder, m_application);
					}
					if(analysesFolder.ItemExists(itemName, docTitle))
						throw(new BAException(GPFunctionUtilities.MSG_ERROR_REPLACE_ANALYSIS));
					analysisItem = analysesFolder.CreateItem(itemName, docTitle);
				}
                

				string reportFileName = string.Empty;
				if (outputReport)
				{
					IBAReportsFolder reportsFolder = project.ReportsFolder;
					// Example: for a report named Sales this gives <reports
					// path>\Sales\SummarizePoints.rpt, and the folder <reports path>\Sales is what
					// gets cleared.
					reportFileName = Path.Combine(reportsFolder.Path,reportName, "SummarizePoints.rpt");
					string reportFolder = Path.Combine(reportsFolder.Path,reportName);
					if (Directory.Exists(reportFolder))
					{
						// Deletion errors are swallowed; the existence check below turns a folder
						// that could not be removed into a replace error.
						try
						{
							Directory.Delete(reportFolder,true);
						}
						catch
						{
						}
					}
					//Check whether file already exists
					if (Directory.Exists(reportFolder))
					{
						throw(new BAException(GPFunctionUtilities.MSG_ERROR_REPLACE_REPORT));
					}

				}
				IGPFunction gpfunction = new dalraRa.GpFunctions.GPSummarizePoints();
				IArray parameters = FillCommonReportsParameters(resultProperties,gpfunction);
				// Point layer  
				BaseGPFunction.GPParametersSupport gpParSupport = ((BaseGPFunction)gpfunction).ParamsSupport;
				// Each wizard result is copied into the GP parameter of the given name, and the
				// casts assume the pages wrote values of these types.
				IFeatureLayer pointLayer = (IFeatureLayer)GetProperty("PointLayer", resultProperties);  
	    	    gpParSupport.SetFeatureLayer("InputPointLayer", pointLayer);
				// Use selected features  
				bool useSelectedPoints = (bool)GetProperty("UseSelectedPoints", resultProperties); 
				gpParSupport.SetBoolValue("UseSelectedFeatures", useSelectedPoints); 
				//write group field name  
				string groupField = (string)GetProperty("PointGroupFieldName", resultProperties); 
				gpParSupport.SetFieldValue("GroupBy", groupField);

				//boundaries  
				IFeatureLayer boundariesLayer = (IFeatureLayer)GetProperty("BoundariesLayer", resultProperties);  
				gpParSupport.SetFeatureLayer("InputBoundaryLayer",boundariesLayer);  
				bool useSelectedBoundaries = (bool)GetProperty("UseSelectedBoundaries", resultProperties); 
				gpParSupport.SetBoolValue("UseSelectedBoundaries", useSelectedBoundaries); 
				string boundariesIDField = (string)GetProperty("BoundaryIDFieldName", resultProperties); 
				gpParSupport.SetFieldValue("IDField", boundariesIDField); 
				string boundariesNameField = (string)GetProperty("BoundaryNameFieldName", resultProperties); 
				gpParSupport.SetFieldValue("NameField", boundariesNameField);

				// fields for summary
				string fieldsList = (string)GetProperty("FieldsList", resultProperties); 
				gpParSupport.SetStringValue("SummarizePointsFields", fieldsList);
				//create report?
				gpParSupport.SetBoolValue("CreateReport",outputReport);
                
				if(outputReport)
				{
					string reportTitle = string.Empty;
					if (GlobalProperties.EnableCrystalReports)
						reportTitle = (string) GetProperty("OutputReportTitle", resultProperties);
					else
						reportTitle = (string) GetProperty("ReportTitle", resultProperties);
					gpParSupport.SetStringValue("ReportTitle",reportTitle);
				}
				if(outputReport)
					gpParSupport.SetDEFileValue("ReportFile",Path.GetDirectoryName(reportFileName));
				//create output feature class?
				gpParSupport.SetBoolValue("CreateFeatureClass",outputAnalysis);
				if (outputAnalysis)
				{
					// The output feature class path is derived from the new item's main layer
					// path, so the layer file opened after execution points at this result.
					string layerPath = ((IBAMultiLayerItem)analysisItem).MainLayerPath;
					string featureClassPath = DBUtilitiesDesktop.GetMainFeatureClassPathByLayerPath(layerPath);
					gpParSupport.SetDEFeatureClassValue("OutputFeatureClass",featureClassPath);	
				}
                // Execute  
				IGPMessages gpMessages; 

				// The parameters are validated before the progressor is created and the function
				// runs.
				gpMessages = gpfunction.Validate(parameters,false,null);
				GPFunctionUtilities.CheckMessages(gpMessages); 
                trackCancel = ProgressorUtilitiesDesktop.CreateStepProgressor(m_application , "Reports", 0, 4);
				// The cursor is switched only around the GP run; the finally block sets it back to
				// 0 whatever happens.
				mouseCursor.SetCursor(0);
				ExecuteGPFunction(trackCancel, gpfunction, parameters);
				mouseCursor.SetCursor(2);
                
				if (outputAnalysis)
				{
					ILayer resLayer = DBUtilities.OpenLayerFile(((IBAMultiLayerItem)analysisItem).MainLayerPath);
					IFeatureLayer resFLayers = resLayer as IFeatureLayer;
					// A missing layer or feature class is treated as an empty result: the item is
					// deleted and a message shown instead of saving.
					if (resFLayers != null && resFLayers.FeatureClass != null)//result not empty
					{
						//some needed parameters is filled yet, so try/catch is used
						try
						{
							analysisItem.Parameters = wizardParams;
						}
						catch
						{
						}
						//put other parameters
						((IBACategorizedItem)analysisItem).ItemTypeCategory = "Report";
						((IBACategorizedItem)analysisItem).ItemTypeName = "SummarizePoints Report";
						analysisItem.Comments = itemComments;
						((IBAPersistentItem)analysisItem).Save();
						// The added layer takes the item's name, so the map and the analyses
						// folder show the same title.
						resFLayers.Name = analysisItem.Name;
						UtilitiesDesktop.AddLayerToDocument(resFLayers,m_application.Document as ESRI.ArcGIS.ArcMapUI.IMxDocument, true);
					}
					else
					{
						MultiLayerItemUtilities.DeleteItem(itemName, analysesFolder, m_application);
						Utilities.ShowMessage(m_application , RMW.GetStr("IDS_ANALYSIS_FAILED_TO_BE", this) , 16);
					} 
				}

				// ReportCreationActions is tested as a bit set, one flag at a time; for example,
				// Export and View together first export and then open the report.
				int outputAction = (int) GetProperty("ReportCreationActions", resultProperties);
				if ((outputAction & (int)ReportCreationActions.Export) == (int)ReportCreationActions.Export)
				{
					ProgressorUtilities.SetMessage(trackCancel, RMW.GetStr("IDS_EXPORTING", this));
					int format = (int) GetProperty("ReportExportFormat", resultProperties);
					string expFile = (string) GetProperty("ReportExportPath", resultProperties);
					try
					{
                        // Export failures of these two kinds are shown to the user and do not stop
                        // the print or view steps; other errors reach the outer handlers.
                        ReportFrameworkUtilities.ExportReport(reportFileName, expFile, format, new IntPtr(m_application.hWnd), false);						
                    }
                    catch(Common.BAUserInfoException ex)
                    {
                        MsgUtilities.ShowMessage(m_application, ex.Message, 48);
                    }
                    catch (MacrosSecurityException ex)
                    {
                        Utilities.ShowErrorMessage(ex.Message);
                    }
				}
				if ((outputAction & (int)ReportCreationActions.Print) == (int)ReportCreationActions.Print)
				{
					ProgressorUtilities.SetMessage(trackCancel, RMW.GetStr("IDS_PRINTING", this));
					string printer = (string) GetProperty("PrinterName", resultProperties);
					// Convert.ToInt16 accepts any numeric property type; a value outside the short
					// range throws and is wrapped by the general handler below.
					short copies = Convert.ToInt16(GetProperty("NumberOfCopies", resultProperties));
					bool collate = (bool) GetProperty("CollateCopies", resultProperties);
					ReportUtilities.PrintReport(reportFileName, printer, copies, collate);
				}
				if ((outputAction & (int)ReportCreationActions.View) == (int)ReportCreationActions.View)
				{
					ProgressorUtilities.SetMessage(trackCancel, RMW.GetStr("IDS_OPEN", this));
					ReportUtilities.OpenReportFile(reportFileName, m_application);
				}
			}
			catch(Common.ExcelException)
			{
				// Rethrown unchanged and without cleanup, unlike cancellation and other failures.
				throw;
			}
			catch(Common.CancelException )
			{
				// Outputs made before the cancel are removed, then the cancel propagates
				// unchanged.
				DeleteOutput(resultProperties);
				throw;
			}
			catch(Exception ex)
			{
				DeleteOutput(resultProperties);
				throw new Common.BAException(
					"Failed to execute " + Name + " component.", ex);
			}
			finally
			{
				mouseCursor.SetCursor(0);
				if (trackCancel != null)
					ProgressorUtilities.HideProgressor(trackCancel);

			}
		}

		/// <summary>
		/// Removes the report and analysis item named in the results, reading the OutputToReport,
		/// OutputReportName, OutputToAnalisys and OutputAnalisysName keys. Any exception is only
		/// traced, so the exception the caller rethrows is the one that propagates.
		/// </summary>
		protected void DeleteOutput(IPropertySet resultProperties)
		{
			try
			{
				IBAProject project = Utilities.GetActiveProject(m_application);
				
				
				bool outputReport = (bool) GetProperty("OutputToReport",resultProperties);
				string reportName;
				if (outputReport)
				{
					reportName = (string) GetProperty("OutputReportName",resultProperties);
					ReportFrameworkUtilities.DeleteReport(reportName, m_application);
				}
				bool outputAnalysis = (bool) GetProperty("OutputToAnalisys",resultProperties);
				if (outputAnalysis)
				{
					IBAFolder analysesFolder = project.AnalysesFolder;
					string itemName = (string) GetProperty("OutputAnalisysName",resultProperties);
				    MultiLayerItemUtilities.DeleteItem(itemName,analysesFolder,m_application);
				}
			}
			catch(Exception ex)
			{
				Logger.Trace(ex.ToString());
			}
        
		}
        #endregion

		#region IBA9Component implementation generated
		public override int LoadBitmap
		{
			get
			{
				if (bmp == null)
				{
					try
					{
						// Falls back to a blank 50 by 50 bitmap if the resource cannot be read, so
						// a handle is still returned.
						bmp = new Bitmap(this.GetType().Assembly.GetManifestResourceStream("dalraRa.Reports.res.Reports_Summarize_Points_Report.bmp"));
					}
					catch{bmp = new Bitmap(50,50);}
				}
				// GetHbitmap creates a new GDI bitmap handle on every call, and the caller
				// receives it as an int.
				return bmp.GetHbitmap().ToInt32();
			}
		}
		public override uint Index {get{return INDEX;}}
		public override string Subcategory {get{return SUBCATEGORY;}}
		public override string Name { get{return NAME;} }
		public override string Category { get{return CATEGORY;} }
		public override string ParentGUID{get{return PGUID;}}
		public override string Caption{get{return CAPTION;}}
		public override string Hint{get{return HINT;}}
		public override int Bitmap
		{
			get
			{
				// Shares bmp with LoadBitmap, so whichever getter runs first decides the image
				// both return.
				if (bmp == null)
				{
					bmp = LoadImage("dalraRa.Reports.res.BusinessSummarizePoints16.png");	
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
					largeBmp = LoadImage("dalraRa.Reports.res.BusinessSummarizePoints32.png");	
				}
				return largeBmp.GetHbitmap().ToInt32();
			}
		}
		 public override string DefaultItemName { get{return RMW.GetStr("IDS_SUMM_POINT_ITEM_NAME", this);} }

		#region registry stuff
		[ComVisible(false), ComRegisterFunction]
		public static void RegisterFunction(Type t)
		{
			// Adds the component category key under this class's CLSID at COM registration;
			// nothing happens if the Implemented Categories key is absent.
			string v1 = "CLSID\\{"+t.GUID.ToString()+"}\\Implemented Categories";
			RegistryKey regkey1 = Registry.ClassesRoot.OpenSubKey(v1,true);
			if(regkey1 != null){
				regkey1.CreateSubKey("{4A1293D5-E7F3-4ac9-B342-412F8668C63F}");}
		}
		[ComUnregisterFunction,ComVisible(false)]
		public static void UnregisterFunction(Type t)
		{
			// Removes the same category key when the class is unregistered, again only if the
			// parent key exists.
			string v1 = "CLSID\\{"+t.GUID.ToString()+"}\\Implemented Categories";
			RegistryKey regkey1 = Registry.ClassesRoot.OpenSubKey(v1,true);
			if(regkey1 != null){
				regkey1.DeleteSubKey("{4A1293D5-E7F3-4ac9-B342-412F8668C63F}");}
		}
		#endregion
		#endregion
	}
}
