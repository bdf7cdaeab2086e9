/*
 * Implements the IBAReportsCatalogUI commands for report items in the catalog: exporting reports
 * in a chosen format, showing an item's properties, copying each report's data tables to a folder,
 * and opening a report file. Both export commands accept either a single IGxObject or an
 * IEnumGxObject, and run a per-item helper for each item. Any other argument type throws
 * BAException. Data export reports its progress through a step progressor whose range equals the
 * item count.
 */
#region Using directives

using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using ESRI.ArcGIS.Geodatabase;
using ESRI.ArcGIS.Catalog;
using ESRI.ArcGIS.Framework;
using ESRI.ArcGIS.Display;
using ESRI.ArcGIS.esriSystem;
using BAInterfaces;
using BACommonInterfaces = esriBA.BACommonInterfaces;
using dalraRa.Common;
using dalraRa.Repository;
using dalraRa.ReportingRuntime;
using dalraRa.GpFunctions;
using Win32 = dalraRa.Common.Win32;

#endregion Using directives

namespace dalraRa.Reports
{
	#region BAReportsCatalogUI
	[ComVisible(true)]
	[Guid("8D58E5B1-B827-43d4-BDE7-68BCFCE38BA0")]
	public class BAReportsCatalogUI : IBAReportsCatalogUI
	{
		#region constructor
		public BAReportsCatalogUI()
		{}
		#endregion constructor

		#region IBAReportsCatalogUI
		/// <summary>
		/// Does nothing unless the options dialog returns OK. The export path and format chosen
		/// once apply to every item. The first item that fails throws out of the loop, so the
		/// remaining items are not exported.
		/// </summary>
		public void ExportReports(System.Object o, Int32 hWnd)
		{
            ReportExportOptionsForm fr = new ReportExportOptionsForm();
            DialogResult dr = fr.ShowDialog();
            if (dr == DialogResult.OK)
			{
				string exportPath = fr.ExportPath;

                ExportFormatDescription efe = fr.ExportFormat;
				
				IEnumGxObject ego = o as IEnumGxObject;
				if (ego != null)
				{
					// Reset before iterating, so enumeration starts at the first item even if the
					// enumerator was already advanced.
					ego.Reset();
					IGxObject gxo = ego.Next();
					while (gxo != null)
					{
						ExportSingleReport(gxo, exportPath, efe, new IntPtr(hWnd));
						gxo = ego.Next();
					}
				}
				else
				{
					IGxObject s = o as IGxObject;
					if (s == null)
					{
						throw new BAException("Unknown type of argument");
					}
					else
					{
						ExportSingleReport(s, exportPath, efe, new IntPtr(hWnd));
					}
				}
			}
		}

		/// <summary>
		/// Shows the item in a modal properties dialog; the dialog result is not used.
		/// </summary>
		public void DisplayProperties(IBAReportItem ri, Int32 hWnd)
		{
			ReportItemPropertiesForm fr = new ReportItemPropertiesForm();
			fr.ReportItem = ri;
			fr.ShowDialog();
		}

		/// <summary>
		/// The argument type is checked before any dialog is shown. The progress dialog is built
		/// even when the form is cancelled, but the export loop runs only on OK. Everything created
		/// in the try block is released in finally.
		/// </summary>
		public void ExportReportsData(System.Object o, Int32 hWnd)
		{
			IProgressDialogFactory	progressDialogFactory = null;
			ITrackCancel			trackCancel = null;
			IStepProgressor			stepProgressor = null;

			ExportReportsDataForm fr = new ExportReportsDataForm();

			IGxObject gxo = null;

			IEnumGxObject ego = o as IEnumGxObject;
			if (ego != null)
			{
				fr.SelectedObjects = ego;
			}
			else
			{
				gxo = o as IGxObject;
				if (gxo != null)
				{
					fr.SelectedObject = gxo;
				}
				else
				{
					throw new BAException("Invalid argument");
				}
			}

			DialogResult dr = fr.ShowDialog();

			try
			{
				progressDialogFactory = new ProgressDialogFactoryClass();
				trackCancel = new CancelTrackerClass();
				stepProgressor = progressDialogFactory.Create(trackCancel, hWnd);
				IProgressDialog2 progressDialog = stepProgressor as IProgressDialog2;
				progressDialog.Title = RMW.GetStr("IDS_WORKING", typeof(GPSimpleRing));

				int	total=0;
				// The enumeration is walked once only to count items, then reset again for the
				// export pass. For example, three items give MaxRange 3 with StepValue 1, and each
				// Step call advances the bar by one.
				if (ego != null)
				{
					ego.Reset();
					IGxObject gxo2 = ego.Next();
					while (gxo2 != null)
					{
						total++;
						gxo2 = ego.Next();
					}
				}
				else
				{
					total=1;
				}

				stepProgressor.StepValue = 1;
				stepProgressor.MinRange = 0;
				stepProgressor.MaxRange = total;
				stepProgressor.Message = RMW.GetStr("IDS_EXPORT_DATA_PROGRESS_INIT", this);

				if (dr == DialogResult.OK)
				{
					string exportPath = fr.ExportPath;

					if (ego != null)
					{
						ego.Reset();
						IGxObject gxo2 = ego.Next();
						while (gxo2 != null)
						{
							string msg = RMW.GetStr("IDS_EXPORT_DATA_PROGRESS_EXPORTING", this);
							msg = string.Format(msg, gxo2.Name);
							stepProgressor.Message = msg;
							ExportDataForSingleReport(gxo2, exportPath);
							stepProgressor.Step();
							gxo2 = ego.Next();
						}
					}
					else
					{
						string msg = RMW.GetStr("IDS_EXPORT_DATA_PROGRESS_EXPORTING", this);
						msg = string.Format(msg, gxo.Name);
						stepProgressor.Message = msg;
						ExportDataForSingleReport(gxo, exportPath);
						stepProgressor.Step();
					}
				}
			}
			finally
			{
				ComRegistry.ReleaseComObject(trackCancel);
				ComRegistry.ReleaseComObject(progressDialogFactory);
				ComRegistry.ReleaseComObject(stepProgressor);

				trackCancel = null;
				progressDialogFactory = null;
				stepProgressor = null;
			}
		}
		#endregion IBAReportsCatalogUI

		#region Support
		/// <summary>
		/// A non-report item throws BAException before the try block, so that error is not wrapped.
		/// Any failure during export is rethrown as BAUserInfoException, with a localized message
		/// that names the item and keeps the original as the inner exception.
		/// </summary>
		private void ExportSingleReport(IGxObject gxObj, string exportPath, ExportFormatDescription efd, IntPtr hWnd)
		{
			IBAReportItem ri = gxObj as IBAReportItem;
			if (ri == null)
			{
				throw new BAException("One of selected items is not a report");
			}

			string reportFilename = ri.ReportFilename;
			// The output name is the item name plus the format's extension, resolved by
			// IOUtilities.GetFreeFilename inside the export folder.
			string outputFilename = IOUtilities.GetFreeFilename(exportPath, gxObj.Name + efd.FileExtenstion);

			try
			{
				ReportFrameworkUtilities.ExportReport(reportFilename, null, efd.num, hWnd, null, null, outputFilename);

				// Only PDF output is opened in its shell viewer after export.
				if (efd.crxFormat == CRAXDRT.CRExportFormatType.crEFTPortableDocFormat)
				{
					ReportUtilities.ShellExecute(hWnd, ReportShellAction.Open, outputFilename);
				}
			}
			catch (Exception ex)
			{
				string msg = RMW.GetStr("IDS_EXPORT_DATA_CANT_EXPORT", this);
				msg = string.Format(msg, gxObj.Name);
				throw new BAUserInfoException(msg, ex);
			}
		}

		/// <summary>
		/// Creates a subfolder named after the item under the export path. It then copies into it
		/// every table file listed in the report metadata from the report folder, overwriting
		/// existing files. An item without report metadata leaves just the empty folder.
		/// </summary>
		private void ExportDataForSingleReport(IGxObject gxObj, string exportPath)
		{
			IBAReportItem ri = gxObj as IBAReportItem;
			if (ri == null)
			{
				throw new BAException("Invalid argument");
			}

			string reportFolder = ri.ReportFolder;

			string destPath = Path.Combine(exportPath, gxObj.Name);
			if (!Directory.Exists(destPath))
			{
				Directory.CreateDirectory(destPath);
			}


			IBAPersistentItem pi = gxObj as IBAPersistentItem;
			if (pi == null)
			{
				throw new BAException("Invalid argument");
			}

			IReportMetadata rm = pi.Metadata as IReportMetadata;

			if (rm == null) 
				return;

			IReportTableInfos tableInfos = rm.Tables;

			for (int t = 0; t < tableInfos.Count; t++)
			{
				IReportTableInfo tableInfo = tableInfos.get_item(t);

				if (tableInfo != null)
				{
					string tableFilename = tableInfo.FileName;

					string srcTablePath = Path.Combine(reportFolder,tableFilename);
					string destTablePath = Path.Combine(destPath, tableFilename);

					File.Copy(srcTablePath, destTablePath, true);
				}
				else
				{
					// A null table entry throws after earlier tables have already been copied, so
					// the destination can be left partly filled.
					throw new BAException("Invalid Report Metadata");
				}
			}
		}
		#endregion Support

		public bool OpenReport(string filename, string projName, Object obj)
		{
			// An obj that is not an IApplication becomes null and is passed on to OpenReportFile
			// as null.
			IApplication app = obj as IApplication;

			return ReportUtilities.OpenReportFile(filename, app);
		}

	}
	#endregion BAReportsCatalogUI
}
