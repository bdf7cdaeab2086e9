/*
 * Finds where a generated report lives in the active project's reports folder, clears that place
 * before a new report is written, and then runs the follow-up actions the caller asked for. Each
 * method takes its inputs from the result property set. "ReportName" picks the subfolder,
 * "ReportCreationActions" is a bit mask for export, print and open, and the output flags drive
 * cleanup. PrepareReport runs before a report is generated and ViewPrintExportReport after it, and
 * both get the same path from ReportFilePath.
 */
using System;
using System.Globalization;
using System.IO;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;
using BAInterfaces;
using dalraRa.Analysis;
using dalraRa.Common;
using dalraRa.ReportingRuntime;
using ESRI.ArcGIS.Framework;
using ESRI.ArcGIS.esriSystem;

namespace dalraRa.Reports
{
    [ComVisible(true)]
	[Guid("9D496D66-F0E8-41E1-AA27-30C631BA3865")]
	public class AnalysisReportUtilities
	{
		/// <summary>
		/// Message texts looked up through RMW.GetStr once, when the instance is built.
		/// </summary>
		private readonly string msgExportingReports;
		private readonly string msgPrintingReports;
		private readonly string msgPJoiningData;

		public AnalysisReportUtilities()
		{
			this.msgExportingReports = RMW.GetStr("IDS_MSG_EXPORTING_REPORTS", (object)this);
			this.msgPrintingReports = RMW.GetStr("IDS_MSG_PRINTING_REPORTS", (object)this);
			this.msgPJoiningData = RMW.GetStr("IDS_MSG_JOINING_DATA", (object)this);
		}

		public static string ReportFilePath(IPropertySet resultProperties, string rptOutputFileName, IApplication app)
		{
			// The path is the reports folder, then the report name, then the file name. For folder
			// C:\R, name "Sales" and file "a.rpt" the result is C:\R\Sales\a.rpt.
			string value = (string)resultProperties.GetProperty("ReportName");
			IBAProject activeProject = Utilities.GetActiveProject((object)app);
			IBAReportsFolder reportsFolder = activeProject.ReportsFolder;
			return Path.Combine(reportsFolder.Path, value, rptOutputFileName);
		}

		public static string ReportFilePath2(IPropertySet resultProperties, string rptOutputFileName, IApplication app)
		{
			string value = (string)resultProperties.GetProperty("ReportName");
			IBAProject activeProject = Utilities.GetActiveProject((object)app);
			IBAReportsFolder reportsFolder = activeProject.ReportsFolder;
			return Path.Combine(reportsFolder.Path, value, rptOutputFileName);
		}

		public static void PrepareReport(IPropertySet resultProperties, string rptOutputFileName, IApplication app)
		{
			// The directory removed is the report's own subfolder (C:\R\Sales in the example
			// above), together with everything in it.
			string directoryName = Path.GetDirectoryName(AnalysisReportUtilities.ReportFilePath(resultProperties, rptOutputFileName, app));
			if (Directory.Exists(directoryName))
			{
				try
				{
					// A failed delete is swallowed here, because the second Exists check below
					// decides whether the old report is really gone.
					Directory.Delete(directoryName, true);
				}
				catch
				{
				}
			}
			if (Directory.Exists(directoryName))
				throw new BAException(GPFunctionUtilities.MSG_ERROR_REPLACE_REPORT);
		}

		public static void ViewPrintExportReport(IPropertySet resultProperties, string rptOutputFileName, IApplication app)
		{
			// Bit 4 exports, bit 2 prints and bit 1 opens, and the steps run in that order. A
			// value of 5 exports and then opens without printing.
			int num1 = (int)resultProperties.GetProperty("ReportCreationActions");
			bool flag1 = (num1 & 4) > 0;
			bool flag2 = (num1 & 2) > 0;
			bool flag3 = (num1 & 1) > 0;
			string reportFilePath = AnalysisReportUtilities.ReportFilePath(resultProperties, rptOutputFileName, app);
			try
			{
				if (flag1)
				{
					int num2 = (int)resultProperties.GetProperty("ReportExportFormat");
					string str = (string)resultProperties.GetProperty("ReportExportPath");
					
					try
					{
						// These two exception types are shown to the user and do not stop printing
						// or opening. Any other error leaves the try and is wrapped below.
						ReportFrameworkUtilities.ExportReport(reportFilePath, str, num2, new IntPtr(app.hWnd), false);
					}
					catch (BAUserInfoException ex)
					{

						MsgUtilities.ShowMessage((object)app, ex.Message, 48);

					}
					catch (MacrosSecurityException ex)
					{
						Utilities.ShowErrorMessage(ex.Message);
					}
				}
				if (flag2)
				{
					string printerName = (string)resultProperties.GetProperty("PrinterName");
					// Convert.ToInt16 accepts a string or any numeric value. A count above 32767
					// throws and ends up as the wrapped exception.
					short copies = Convert.ToInt16(resultProperties.GetProperty("NumberOfCopies"), (IFormatProvider)CultureInfo.InvariantCulture);
					bool collate = (bool)resultProperties.GetProperty("CollateCopies");
					ReportUtilities.PrintReport(reportFilePath, printerName, copies, collate);
				}
				if (flag3)
					ReportUtilities.OpenReportFile(reportFilePath, app);
			}
			catch (Exception ex)
			{
				throw new BAUserInfoException("Can't open, print or export Report", ex);
			}
		}

		public static void DeleteOutput(IPropertySet resultProperties, string itemName, IApplication app)
		{
			try
			{
				IBAProject activeProject = Utilities.GetActiveProject((object)app);
				// If deleting the report throws, the analysis item is not deleted either, because
				// one try covers both steps.
				if ((bool)resultProperties.GetProperty("OutputToReport"))
				{
					string reportName = (string)resultProperties.GetProperty("OutputReportName");
					ReportFrameworkUtilities.DeleteReport(reportName, (object)app);
				}
				IBAFolder analysesFolder = activeProject.AnalysesFolder;
				MultiLayerItemUtilities.DeleteItem(itemName, analysesFolder, app);
			}
			catch (Exception ex)
			{
				// Errors are only traced, so callers are not told that cleanup failed.
				Logger.Trace((object)ex.ToString());
			}
		}
	}
}
