/*
 * Abstract base for summary reports over a boundary layer. It copies wizard results onto the
 * geoprocessing parameters: the boundary layer, ID, header and store fields, templates, output
 * folder, report type, territory level and summarization option. It also keeps several of these in
 * fields for subclasses. After a run, RetrieveReports turns the function's result paths into
 * report items, and the export, print and open helpers act on that item array. The localized
 * progress messages are loaded once, in the constructor.
 */
#region Using directives

using System;
using System.Diagnostics;
using System.Drawing.Design;
using System.IO;
using System.Windows.Forms;
using ESRI.ArcGIS.esriSystem;
using ESRI.ArcGIS.Carto;
using ESRI.ArcGIS.Geodatabase;
using ESRI.ArcGIS.Geometry;
using ESRI.ArcGIS.Display;
using ESRI.ArcGIS.Framework; 
using ESRI.ArcGIS.Geoprocessing;
using dalraRa.Common;
using dalraRa.Reports.Controls;
using dalraRa.Repository;
using dalraRa.ReportingRuntime;
using BAInterfaces;
using esriBA.BACommonInterfaces;

#endregion Using directives

namespace dalraRa.Reports
{
	#region BaseSummReportsComponent
	public abstract class BaseSummReportsComponent : BaseReportsComponent
	{
		#region Local messages constants
		protected readonly string	msgExportingReports;
		protected readonly string	msgPrintingReports;
		protected readonly string	msgPJoiningData;
		#endregion Local messages constants

		#region Collected parameters
		/// <summary>
		/// Set by FillCommonReportsParameters, so they hold meaningful values only after it has run
		/// for the current execution.
		/// </summary>
		protected	object				m_boundaryLayerParamValue;
		protected	ILayer				m_boundaryFL;
		protected	IFeatureLayer		m_dataFL;
		protected	string				m_areaIDfield;
		protected	string				m_territoryLevel;
		#endregion Collected parameters

		#region Constructors
		protected BaseSummReportsComponent() : base() 
		{ 
			msgExportingReports=  RMW.GetStr("IDS_MSG_EXPORTING_REPORTS",this);
			msgPrintingReports =  RMW.GetStr("IDS_MSG_PRINTING_REPORTS",this); 
			msgPJoiningData =     RMW.GetStr("IDS_MSG_JOINING_DATA",this); 
		}

		#endregion Constructors

		#region Report specific base code

		protected override IArray FillCommonReportsParameters(IPropertySet resultProperties, BaseGPFunction.GPParametersSupport paramsSupport)
		{
			// The base fills ReportFormats first; everything below adds the summary-specific
			// parameters to the same array.
			IArray parameters = base.FillCommonReportsParameters(resultProperties, paramsSupport);

			// Get boundary layer
			m_boundaryLayerParamValue = GetProperty("BoundaryLayer", resultProperties);

			m_boundaryFL = null;
			// An ILayer is set as a layer object, and any other non-null value is set through its
			// ToString text. A null value leaves InputFeatureLayer untouched.
			if (m_boundaryLayerParamValue != null)
			{
				if (m_boundaryLayerParamValue is ILayer)
				{
					m_boundaryFL = (ILayer)m_boundaryLayerParamValue;
					paramsSupport.SetLayer("InputFeatureLayer", m_boundaryFL);
				}
				else
				{
					string val = m_boundaryLayerParamValue.ToString();

					paramsSupport.SetValueAsText("InputFeatureLayer", val);
				}
			}

			// Get table fields
			m_areaIDfield = (string)GetProperty("BoundaryLayerUniqueIDField", resultProperties);
			paramsSupport.SetFieldValue("IDField", m_areaIDfield);

			string storeIDfield = (string)GetProperty("BoundaryLayerStoreIDField", resultProperties);
			paramsSupport.SetFieldValue("StoreIDField", storeIDfield);

			string field1 = (string)GetProperty("BoundaryLayerHeader1Field", resultProperties);
			paramsSupport.SetFieldValue("Header1Field", field1);

			string field2 = (string)GetProperty("BoundaryLayerHeader2Field", resultProperties);
			paramsSupport.SetFieldValue("Header2Field", field2);

			string storeNameField = (string)GetProperty("BoundaryLayerStoreNameField", resultProperties);
			paramsSupport.SetFieldValue("StoreNameField", storeNameField);

			string ringIDField = (string)GetProperty("BoundaryLayerRingIDField", resultProperties);
			paramsSupport.SetFieldValue("RingIDField", ringIDField);

			// Get isUseSelected flag
			bool useSelected = (bool)GetProperty("UseSelectedFeatures", resultProperties);
			paramsSupport.SetBoolValue("UseSelectedFeatures", useSelected);

			// Get report templates
			IGPMultiValue val2 = (IGPMultiValue)paramsSupport.Name2Parameter("ReportTemplates").DataType.CreateValue("");
			string[] templates = (string[])GetProperty("SelectedReportTemplates", resultProperties);

			// Each selected template name becomes a GPString in the ReportTemplates multi-value,
			// using the default repository.
			BAInterfaces.IBARepository repository = Repository.BARepository.Default;

			IBAReportTemplatesFolder templatesFolder = repository.ReportTemplatesFolder;
			string templatesPath = templatesFolder.Path;

			for (int i=0; i<templates.Length; ++i)
			{
				IGPValue val3 = new GPStringClass();
				val3.SetAsText(templates[i]);
				val2.AddValue(val3);
			}

			paramsSupport.PackGPValue((IGPValue)val2,"ReportTemplates");
			
			// Output always goes to the reports folder of the project named by the application's
			// project property, not to a folder chosen in the wizard.
			IBAReportsFolder rFolder = repository.GetProject(Utilities.GetProjectProperty(m_application)).ReportsFolder;
			
			// Report output folder
			paramsSupport.SetDEFolderValue("OutputFolder",rFolder.Path);

			bool bInsertMap = (bool)GetProperty("ReportInsertMap", resultProperties);
			paramsSupport.SetBoolValue("InsertMap", bInsertMap);

			// Report type
			bool bRepSingleFile = (bool)GetProperty("RepSingleFile",resultProperties);
			if (bRepSingleFile)
			{
				// A true RepSingleFile produces SINGLE_REPORT; false produces REPORT_PER_BOUNDARY.
				paramsSupport.SetStringValue("ReportsOutputReportType", "SINGLE_REPORT");
			}
			else
			{
				paramsSupport.SetStringValue("ReportsOutputReportType", "REPORT_PER_BOUNDARY");
			}

			// Territory level
			m_territoryLevel = (string)GetProperty("TerritoryLevel", resultProperties);
			paramsSupport.SetStringValue("TERRITORY_LEVEL", m_territoryLevel);

			// Summarization options
			BAInterfaces.esriBAReportSummarizationOptions summaryOption =
				(esriBAReportSummarizationOptions)GetProperty("SummarizationOptions", resultProperties);

			// Any option other than the two named values, including new enum members, maps to
			// BOTH_FEATURES_AND_LAYER.
			if ( summaryOption == esriBAReportSummarizationOptions.esriBARSMIndividualFeatures )
			{
				paramsSupport.SetStringValue("SummarizationOptions", "INDIVIDUAL_FEATURES");
			}
			else if ( summaryOption == esriBAReportSummarizationOptions.esriBARSMWholeBoundaryLayer)
			{
				paramsSupport.SetStringValue("SummarizationOptions", "WHOLE_LAYER");
			}
			else
			{
				paramsSupport.SetStringValue("SummarizationOptions", "BOTH_FEATURES_AND_LAYER");
			}

			return parameters;
		}

		/// <summary>
		/// The reports and reportItems arrays must be index-aligned, as RetrieveReports produces
		/// them. Null items and items marked FromOnline are skipped. When template metadata is
		/// found, its Excel macro settings are passed to the export. Data export still runs for an
		/// item after one of the two handled export errors has been shown.
		/// </summary>
		protected void ExportReports(IPropertySet resultProperties, ITrackCancel trackCancel, string[] reports, BAReportItem[] reportItems)
		{
			PerformanceUtilities.NeedCategory("ProfileReports");

			ProgressorUtilities.SetMessage(trackCancel,msgExportingReports);
			ProgressorUtilities.DoStep(trackCancel);

			string exportPath = (string)GetProperty("ReportExportPath",resultProperties);
			int format = (int)GetProperty("ReportExportFormat",resultProperties);
			int dataFormat = (int)GetProperty("ReportExportDataFormat",resultProperties);
			ReportDataExportFormats dataExportFormat = (ReportDataExportFormats)dataFormat;

			for (int i=0; i<reportItems.Length; ++i)
			{
				BAReportItem ri = reportItems[i];
				if (ri == null)
					continue;

				if (ri.Metadata.Report.FromOnline)
					continue;

				PerformanceUtilities.BeginProfiling("Misc(FindReportTemplateMetadata)");	
				ReportTemplateMetadata reportTemplateMetadata = ReportFrameworkUtilities.FindReportTemplateMetadata(ri.Metadata.Report.TemplateName);
				PerformanceUtilities.EndProfiling();

				try
				{
					if (reportTemplateMetadata != null)
					{
						ReportFrameworkUtilities.ExportReport(ri.ReportFilename,
							exportPath,
							format,
							new System.IntPtr(m_application.hWnd),
                            reportTemplateMetadata.ExcelMacros,
							reportTemplateMetadata.ExcelMacrosFunctionName);
					}
					else
					{
						ReportFrameworkUtilities.ExportReport(ri.ReportFilename,
							exportPath,
							format,
							new System.IntPtr(m_application.hWnd));

					}
				}
				catch (BAUserInfoException ux)
				{
					MsgUtilities.ShowMessage(m_application, ux.Message);
				}
				catch (MacrosSecurityException mx)
				{
					Utilities.ShowErrorMessage(mx.Message);
				}

				ReportFrameworkUtilities.ExportReportData(ri.Metadata, reports[i], dataExportFormat, exportPath);
			}

			PerformanceUtilities.NeedCategory(null);
		}

		protected void PrintReports(IPropertySet resultProperties, ITrackCancel trackCancel, BAReportItem[] reportItems)
		{
			ProgressorUtilities.SetMessage(trackCancel,msgPrintingReports);
			ProgressorUtilities.DoStep(trackCancel);

			string printerName = (string)GetProperty("PrinterName",resultProperties);
			bool collate = (bool)GetProperty("CollateCopies",resultProperties);
			// Unboxed directly to short, so the property must hold a boxed short; an int or a
			// string here throws InvalidCastException.
			short numberOfCopies = (short)GetProperty("NumberOfCopies",resultProperties);
			Logger.Trace("Printer Settings from ResultPS: Printer Name: " + printerName, "dalraRa.Reports", TraceLevel.Verbose);

			for (int i=0; i<reportItems.Length; ++i)
			{
				BAReportItem ri = reportItems[i];

				if (ri == null)
					continue;

				if (ri.Metadata.Report.FromOnline)
					continue;

				Logger.Trace("Before printing " + ri.Name, "dalraRa.Reports", TraceLevel.Verbose);
				ReportUtilities.PrintReport(ri.ReportFilename, printerName, numberOfCopies, collate);
			}
		}

		/// <summary>
		/// Unlike export and print, this skips only null items, so items marked FromOnline are
		/// opened too.
		/// </summary>
		protected void OpenReports(BAReportItem[] reportItems)
		{
			for (int i=0; i<reportItems.Length; ++i)
			{
				BAReportItem ri = reportItems[i];
				if (ri == null)
					continue;

				ReportUtilities.OpenReportFile(ri);
			}
		}

		/// <summary>
		/// A BAException from GetProperty yields false. Any other exception, such as a failed bool
		/// cast, propagates.
		/// </summary>
		protected bool IsDefer(IPropertySet resultProperties)
		{
			try
			{
				return (bool)GetProperty("DeferTask", resultProperties);
			}
			catch (BAException)
			{
				return false;
			}
		}

		/// <summary>
		/// The result paths always come from the function, which must be a
		/// BaseSummReportsGPFunction. Items are created only if EXPORT, PRINT, OPEN or
		/// SEND_FEEDBACK is set; otherwise the array stays all null. A null or empty path gives a
		/// null entry. For example, PRINT with paths {"a", ""} gives {item for "a", null}.
		/// </summary>
		protected static void RetrieveReports(IGPFunction function, int reportAction, out string[] reports, out BAReportItem[] reportItems)
		{
			reports = ((BaseSummReportsGPFunction)function).ResultReports;
			reportItems = new BAReportItem[reports.Length];

			if (( reportAction & (int)BAReportActions.EXPORT) > 0 ||
				( reportAction & (int)BAReportActions.PRINT) > 0 ||
				( reportAction & (int)BAReportActions.OPEN) > 0 ||
				( reportAction & (int)BAReportActions.SEND_FEEDBACK) > 0)
			{
				for (int i=0; i<reports.Length; ++i)
				{
					if (reports[i] == null || reports[i].Length == 0)
					{
						reportItems[i]=null;
					}
					else
					{
						reportItems[i]= BAReportItem.Create(reports[i]);
					}
				}
			}
		}
		#endregion Report specific base code
	}
	#endregion BaseSummReportsComponent
}
