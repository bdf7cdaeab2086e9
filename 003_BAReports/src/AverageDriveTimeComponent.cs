/*
 * Builds an average drive time report from wizard input. Init chains three wizard pages. Execute
 * reads the values those pages leave in the result property set and copies them onto the
 * parameters of a GPAverageDTReport geoprocessing function. It then validates and runs that
 * function, and exports, prints or opens the result according to the chosen action flags. Any
 * existing folder with the report's name under the active project's reports folder is deleted
 * first, so a rerun replaces it. The remaining properties return fixed registration values and a
 * bitmap loaded from an embedded resource.
 */
#region Using directives

using System;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Resources;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using ESRI.ArcGIS.Display;
using ESRI.ArcGIS.esriSystem;
using ESRI.ArcGIS.Framework;
using ESRI.ArcGIS.Geoprocessing;
using ESRI.ArcGIS.Geometry;
using ESRI.ArcGIS.Geodatabase;
using ESRI.ArcGIS.Carto;
using ESRI.ArcGIS.Catalog;
using dalraRa.Common;
using dalraRa.ReportingRuntime;
using dalraRa.GpFunctions;
using dalraRa.Repository;
using BAInterfaces;
using esriBA.BACommonInterfaces;

#endregion Using directives

namespace dalraRa.Reports
{
	#region AverageDriveTimeComponent
	/// <summary>
	/// The fixed GUID is this class's COM identity, so changing it makes it a different COM class.
	/// </summary>
	[Guid("B13C87F6-94F7-41b7-BB1A-111885EAACC6")]
	[ComVisible(true)]
	public class AverageDriveTimeComponent : BaseReportsComponent
	{
		#region Component registration
		private const string category = "Reports";
		public const string ComponentName = "Average Drive Time Report";
		private const string subCategory = "";
		private const string parentGUID = "3FED43D0-F09C-4ad5-94F2-2411F660E7CE";
		#endregion Component registration

		private uint	index = 0;
		private string	caption = ComponentName;
		private string	hint = "";

		#region Constructor
		public AverageDriveTimeComponent()
		{
		}
		#endregion Constructor

		#region Define UI - Wizard

		/// <summary>
		/// Adds the pages in order, passing each earlier page as the predecessor of the next; the
		/// first page gets null. All three use the same IDS_REPORT caption. Returns 0 after the
		/// base initialisation.
		/// </summary>
		public override int Init(object Application, IPropertySet propertySet)
		{
			base.Init(Application,propertySet);

			//1st page
			IBA9WizardPage firstPage = new BaseWizardPage.LightWeightPageDelegate(typeof(SelectTAPage));

			AddPage(firstPage, null, RMW.GetStr("IDS_REPORT", this));

			//2nd page
			IBA9WizardPage secondPage = new BaseWizardPage.LightWeightPageDelegate(typeof(StoreLayerAndDTUnitsPage));
			AddPage(secondPage, firstPage, RMW.GetStr("IDS_REPORT", this));

			//3rd page
			IBA9WizardPage thirdPage = new BaseWizardPage.LightWeightPageDelegate(typeof(AdvancedReportNamePage));
			AddPage(thirdPage, secondPage, RMW.GetStr("IDS_REPORT", this));

			return 0;
		}
		#endregion Define UI - Wizard

		#region Execute
		/// <summary>
		/// Replaces the base Execute entirely, so the base's credits window call and its background
		/// or foreground dispatch never run for this report. The cursor is switched at the start
		/// and restored in finally.
		/// </summary>
		public override void Execute(IPropertySet resultProperties, IPropertySet wizardParams)
		{
			ITrackCancel	trackCancel = null;
			IMouseCursor	cursor = new MouseCursorClass();
			cursor.SetCursor(2);

			try
			{
				string reportName = (string)resultProperties.GetProperty("ItemName");
				string reportComments = (string)GetProperty("ItemComments", resultProperties);

				IBAProject prj = Utilities.GetActiveProject(m_application);
				IBAReportsFolder	repF = prj.ReportsFolder;

				// This path is provisional: after the function runs, it is replaced by the
				// filename of the report item built from the function's output folder.
				string reportFileName = Path.Combine(repF.Path,reportName, "report.rpt");
				string reportPath = Path.Combine(repF.Path, reportName);

				//if exists, remove
				if (Directory.Exists(reportPath))
				{
					// A failed delete is swallowed here. The existence check that follows turns
					// any leftover folder into a BAException, so a report is never written over an
					// old one.
					try
					{
						Directory.Delete(reportPath, true);
					}
					catch
					{ }
				}
				
				//if it still exists, could not remove ? - fatal error (cannot replace report)
				if (Directory.Exists(reportPath))
				{
					throw new BAException(GPFunctionUtilities.MSG_ERROR_REPLACE_REPORT);
				}

				//we'll execute function here, not IU
				IGPFunction gpFunction = new GPAverageDTReport();

				// Fills the shared ReportFormats value and returns the parameter array. The
				// report-specific values below are written through the same ParamsSupport object,
				// so they end up in that array.
				IArray parameters = FillCommonReportsParameters(resultProperties, gpFunction);
				BaseGPFunction.GPParametersSupport paramSupport = ((BaseGPFunction)gpFunction).ParamsSupport;

				#region Report specific parameters
				object val = GetProperty("TradeAreaLayer", resultProperties);
				IFeatureLayer layer = (IFeatureLayer)val;
				paramSupport.SetFeatureLayer("InputFeatureLayer", layer);

				string storeIDfield = (string)GetProperty("StoreIDField", resultProperties);
				paramSupport.SetFieldValue("StoreIDField", storeIDfield);

				string storeAreaIDfield = (string)GetProperty("TADescription", resultProperties);
				paramSupport.SetFieldValue("AreaDescriptionField", storeAreaIDfield);

				// When the trade area centroid is used, no store layer is read and the StoreLayer
				// parameter is set to null.
				bool useCentroid = (bool)GetProperty("UseCentroid", resultProperties);
				IFeatureLayer layer2 = null;
				if (!useCentroid)
				{
					val = GetProperty("StoreLayer", resultProperties);
					layer2 = (IFeatureLayer)val;
				}
				paramSupport.SetFeatureLayer("StoreLayer", layer2);

				string assocStoreID =  (string)GetProperty("StoreIDField2", resultProperties);
				paramSupport.SetFieldValue("AssocStoreID", assocStoreID);

				string driveTimeUnits =  (string)GetProperty("DriveTimeUnits", resultProperties);
				// Defaults to the first entry of DRIVE_TIME_UNITS. The loop stops at the first
				// entry whose Name equals the wizard's string, so an unmatched string keeps the
				// first entry's units.
				esriUnits units = (esriUnits)Utilities.DRIVE_TIME_UNITS[0].Value;
				for (int i=0; i<Utilities.DRIVE_TIME_UNITS.Length; ++i)
				{
					if (Utilities.DRIVE_TIME_UNITS[i].Name == driveTimeUnits)
					{
						units = (esriUnits)Utilities.DRIVE_TIME_UNITS[i].Value;
						break;
					}
				}
				paramSupport.SetMeasureUnitValue("MeasureUnits", units);

				bool useSelected =  (bool)GetProperty("UseSelected", resultProperties);
				paramSupport.SetBoolValue("UseSelectedFeatures",useSelected);

				// A non-empty comment becomes the report title; an empty comment falls back to
				// ComponentName.
				if (reportComments != "" && reportComments != string.Empty)
				{
					paramSupport.SetStringValue(GPAverageDTReport.IN_REPORT_TITLE,reportComments);
				}
				else
				{
					paramSupport.SetStringValue(GPAverageDTReport.IN_REPORT_TITLE ,ComponentName);
				}

				paramSupport.SetDEFolderValue("OutputFolder", reportPath);
				#endregion Report specific parameters

				// Check if everything is ok
				int n=0;
				// Each element is cast to IGPParameter and its ToString result is discarded. The
				// only effect is that an element of another type throws InvalidCastException
				// before validation.
				for (n=0;n<parameters.Count;++n)
					((IGPParameter)parameters.get_Element(n)).ToString();

				// Validate it using standar IGPFunction::Validate method
				IGPMessages gpMessages = gpFunction.Validate(parameters, false, null);
                GPFunctionUtilities.CheckMessages(gpMessages);

				// The progressor is created only after validation. If anything earlier throws,
				// trackCancel stays null and the finally block skips hiding and releasing it.
				trackCancel = ProgressorUtilitiesDesktop.CreateStepProgressor(m_application, category, 0, 0);
				cursor.SetCursor(0);
				
				ExecuteGPFunction(trackCancel, gpFunction, parameters);

				BAReportItem ri = BAReportItem.Create(((GPAverageDTReport)gpFunction).ReportFolder);
				reportFileName = ri.ReportFilename;
				cursor.SetCursor(2);

				// The actions value is a bit mask, and each flag is tested on its own. For
				// example, EXPORT|OPEN exports first and then opens, and all three flags run
				// export, print and open in that order.
				int	actions = (int)GetProperty("ReportCreationActions", resultProperties);
				if ((actions & (int)BAReportActions.EXPORT) == (int)BAReportActions.EXPORT)
				{
					ProgressorUtilities.SetMessage(trackCancel,RMW.GetStr("IDS_EXPORTING", this));
					int format = (int)GetProperty("ReportExportFormat",resultProperties);
					string exportPath = (string)GetProperty("ReportExportPath",resultProperties);
					// Only these two exception types are shown to the user, and processing then
					// continues to print and open. Any other export error propagates out of
					// Execute.
					try
					{
						ReportFrameworkUtilities.ExportReport(
							reportFileName,
							exportPath,
							format,
							new System.IntPtr(m_application.hWnd),
							false);
					}
					catch (BAUserInfoException ux)
					{
						MsgUtilities.ShowMessage(m_application, ux.Message);
					}
					catch (MacrosSecurityException mx)
					{
						Utilities.ShowErrorMessage(mx.Message);
					}
				}

				if ((actions & (int)BAReportActions.PRINT) == (int)BAReportActions.PRINT)
				{
					ProgressorUtilities.SetMessage(trackCancel,RMW.GetStr("IDS_PRINTING", this));
					string printer = (string)GetProperty("PrinterName",resultProperties);
					// Convert.ToInt16 with the invariant culture accepts any convertible value,
					// such as a string or an int. A value outside the short range throws
					// OverflowException.
					short copies = Convert.ToInt16(GetProperty("NumberOfCopies",resultProperties),System.Globalization.CultureInfo.InvariantCulture);
					bool collate = (bool)GetProperty("CollateCopies",resultProperties);
					ReportUtilities.PrintReport(reportFileName, printer, copies, collate);
				}

				if ((actions & (int)BAReportActions.OPEN) == (int)BAReportActions.OPEN)
				{
					ProgressorUtilities.SetMessage(trackCancel,RMW.GetStr("IDS_OPEN", this));
					ReportUtilities.OpenReportFile(reportFileName, m_application);
				}
			}
			// Always handle Finally block (but no catch block here) to clean up
			finally
			{
				// Runs on both success and failure, so the cursor is always reset. The progressor
				// is hidden and released only if it was created.
				cursor.SetCursor(0);
				if (trackCancel != null)
				{
					ProgressorUtilities.HideProgressor(trackCancel);
					ComRegistry.ReleaseComObject(trackCancel);
				}
			}
		}
		#endregion Execute

		#region Properties
		public override int LoadBitmap
		{
			get
			{
				const string bitmapResourceName = "dalraRa.Reports.res.Reports_Avg_Drive_Time_Report.bmp";

				// Each read creates a new Bitmap from the embedded stream and a new GDI bitmap
				// handle, and returns that handle as an int.
				Bitmap bmp = new Bitmap(this.GetType().Assembly.GetManifestResourceStream(bitmapResourceName));
				return bmp.GetHbitmap().ToInt32();
			}
		}

		public override uint Index		
		{
			get { return this.index; }
		}
		public override string Subcategory	
		{
			get { return subCategory; }
		}
		public override string Name
		{
			get { return ComponentName; }
		}
		public override string Category
		{
			get { return category; }
		}
		public override string ParentGUID
		{
			get { return parentGUID; }
		}
		public override string Caption
		{
			get { return this.caption; }
		}
		public override string Hint
		{
			get { return this.hint; }
		}
		public override int Bitmap
		{
			// Returns 0; the image is supplied through LoadBitmap instead.
			get { return 0; }
		}
		public override string DefaultItemName
		{
			get { return null; }
		}
		#endregion Properties
	}
	#endregion AverageDriveTimeComponent
}
