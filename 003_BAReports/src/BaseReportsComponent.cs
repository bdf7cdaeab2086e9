/*
 * Abstract base for report components. It fills the shared ReportFormats parameter, and its
 * Execute first asks the credits window to show its last results, then dispatches to background or
 * foreground execution. The default bodies of both execution methods do nothing, so a subclass
 * must override the one that will be chosen, or override Execute itself.
 */
#region Using directives

using System.Drawing.Design;
using System.Reflection;
using System.Resources;
using System.Windows.Forms;
using System.Windows.Interop;
using ESRI.ArcGIS.Display;
using ESRI.ArcGIS.esriSystem;
using ESRI.ArcGIS.Framework;
using ESRI.ArcGIS.Geoprocessing;
using ESRI.ArcGIS.Geometry;
using ESRI.ArcGIS.Geodatabase;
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
	#region BaseReportsComponent
	public abstract class BaseReportsComponent : BaseComponent
	{
		#region Support

		/// <summary>
		/// Wraps each format string in a GPString and packs the resulting multi-value into
		/// ReportFormats. Every exception is swallowed, so a missing parameter, a missing property
		/// or a null array leaves ReportFormats unpacked instead of failing the run.
		/// </summary>
		public static void PopulateReportFormatsValue(BaseComponent component, IPropertySet resultProperties, IArray parameters, BaseGPFunction.GPParametersSupport paramsSupport)
		{
			try
			{
				IGPMultiValue multiValue = (IGPMultiValue)paramsSupport.Name2Parameter("ReportFormats").DataType.CreateValue("");
				string[] formats = (string[])component.GetProperty("ReportFormats", resultProperties);
				for (int i = 0; i < formats.Length; i++)
				{
					IGPValue val = new GPStringClass();
					val.SetAsText(formats[i]);
					multiValue.AddValue(val);
				}

				paramsSupport.PackGPValue((IGPValue)multiValue,"ReportFormats");
			}
			catch { }
		}

		/// <summary>
		/// Casts the function to BaseGPFunction, which throws InvalidCastException for any other
		/// implementation. It then forwards to the virtual overload, so subclass overrides also run
		/// when callers pass a function.
		/// </summary>
		protected IArray FillCommonReportsParameters(IPropertySet resultProperties, IGPFunction function)
		{
			IArray parameters = function.ParameterInfo;
			BaseGPFunction.GPParametersSupport paramsSupport = ((BaseGPFunction)function).ParamsSupport;
			return FillCommonReportsParameters(resultProperties, paramsSupport);
		}

		protected virtual IArray FillCommonReportsParameters(IPropertySet resultProperties, BaseGPFunction.GPParametersSupport paramsSupport)
		{
			PopulateReportFormatsValue(this, resultProperties, paramsSupport.Parameters, paramsSupport);

			return paramsSupport.Parameters;
		}

		/// <summary>
		/// By default follows the global geoprocessing background setting. Subclasses can override
		/// this to decide per set of results.
		/// </summary>
		protected virtual bool EnableBackgroundExecution(IPropertySet resultsProperties)
		{
			return UtilitiesDesktop.IsGeoprocessingBackgroundEnabled;
		}

		#endregion Support

		#region Execution

		public override void Execute(IPropertySet resultProperties, IPropertySet wizardParams)
		{
			if (CreditsWindow != null)
				CreditsWindow.ShowLastResultsAsync();

			if (EnableBackgroundExecution(resultProperties))
				ExecuteInBackground(resultProperties, wizardParams);
			else
				ExecuteInForeground(resultProperties, wizardParams);
		}

		protected virtual void ExecuteInForeground(IPropertySet resultProperties, IPropertySet wizardParams)
		{ }

		protected virtual void ExecuteInBackground(IPropertySet resultProperties, IPropertySet wizardParams)
		{ }

		#endregion Execution
	}
	#endregion BaseReportsComponent
}
