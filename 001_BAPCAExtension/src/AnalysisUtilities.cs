/*
 * Helpers for ArcObjects-based analysis code: a green solid-fill renderer, intersection and union
 * of geometries that retry on failure, field lookup and creation, geoprocessing parameter
 * construction, and resolving a new report's folder. IntersectGeometries and UnionGeometries share
 * a three-step retry that goes through SimplifyGeometry. That method returns a clone on every
 * path, so simplifying and projecting never touch the caller's geometries. The field helpers that
 * clone hand back copies that can be edited without changing the feature class schema.
 */
using System;
using System.IO;
using BAInterfaces;
using ESRI.ArcGIS.esriSystem;
using ESRI.ArcGIS.Framework;
using ESRI.ArcGIS.Geodatabase;
using ESRI.ArcGIS.Geometry;
using ESRI.ArcGIS.Geoprocessing;
using ESRI.ArcGIS.Display;
using ESRI.ArcGIS.Carto;
using dalraRa.Repository;
using dalraRa.Common;

namespace dalraRa.Analysis
{
    /// <summary>
    /// Has only static members, and the private constructor keeps instances from being created.
    /// </summary>
    public sealed class AnalysisUtilities
	{
		private AnalysisUtilities()
		{
		}

		public static IFeatureRenderer CreateRenderer()
		{
			// Every feature drawn with this renderer gets the single symbol from CreateSFSymbol.
			ISimpleRenderer simpleRenderer = (ISimpleRenderer)new SimpleRendererClass();
			simpleRenderer.Label = "";
			simpleRenderer.Symbol = AnalysisUtilities.CreateSFSymbol();
			simpleRenderer.Description = "";
			return simpleRenderer as IFeatureRenderer;
		}

		public static ISymbol CreateSFSymbol()
		{
			ISimpleFillSymbol simpleFillSymbol = (ISimpleFillSymbol)new SimpleFillSymbolClass();
			// Red 0, green 255 and blue 0 make pure green, filled solid.
			simpleFillSymbol.Color = (IColor)AnalysisUtilities.GetRGBColor(0, (int)byte.MaxValue, 0);
			simpleFillSymbol.Style = esriSimpleFillStyle.esriSFSSolid;
			simpleFillSymbol.Outline.Width = 2.0;
			return (ISymbol)simpleFillSymbol;
		}

		private static IRgbColor GetRGBColor(int pRed, int pGreen, int pBlue)
		{
			// The channel values are stored as given, with no range check.
			IRgbColor rgbColor = (IRgbColor)new RgbColorClass();
			rgbColor.Red = pRed;
			rgbColor.Green = pGreen;
			rgbColor.Blue = pBlue;
			rgbColor.UseWindowsDithering = true;
			return rgbColor;
		}

		/// <summary>
		/// Tries the plain intersection first. If that throws, it intersects simplified clones of
		/// both inputs. If that also throws, it projects the second clone into the first one's
		/// spatial reference and tries once more. Null means all three tries failed. Exceptions
		/// thrown by SimplifyGeometry or Project themselves are not caught here and reach the
		/// caller.
		/// </summary>
		public static IGeometry IntersectGeometries(IGeometry geometry1, IGeometry geometry2)
		{
			IGeometry geometry;
			try
			{
				geometry = AnalysisUtilities.SimpleIntersectGeometries(geometry1, geometry2);
			}
			catch
			{
				IGeometry geometry3 = AnalysisUtilities.SimplifyGeometry(geometry1);
				IGeometry geometry4 = AnalysisUtilities.SimplifyGeometry(geometry2);
				try
				{
					geometry = AnalysisUtilities.SimpleIntersectGeometries(geometry3, geometry4);
				}
				catch
				{
					geometry4.Project(geometry3.SpatialReference);
					try
					{
						geometry = AnalysisUtilities.SimpleIntersectGeometries(geometry3, geometry4);
					}
					catch
					{
						return null;
					}
				}
			}
			return geometry;
		}

		private static IGeometry SimpleIntersectGeometries(IGeometry geometry1, IGeometry geometry2)
		{
			// Asking for dimension 2 gives a polygon result, so only overlapping area is returned,
			// not shared edges or points.
			return ((ITopologicalOperator2)geometry1).Intersect(geometry2, esriGeometryDimension.esriGeometry2Dimension);
		}

		private static IGeometry SimplifyGeometry(IGeometry geometry)
		{
			IClone clone = (IClone)geometry;
			ITopologicalOperator2 topologicalOperator2;
			// Each try starts from a fresh clone, so a copy left half-simplified by a failed try
			// is never returned. Setting IsKnownSimple to false makes Simplify do the full work.
			// If that fails, a plain Simplify is tried, and as a last resort the unsimplified
			// clone is returned.
			try
			{
				topologicalOperator2 = (ITopologicalOperator2)clone.Clone();
				topologicalOperator2.IsKnownSimple = false;
				topologicalOperator2.Simplify();
			}
			catch
			{
				try
				{
					topologicalOperator2 = (ITopologicalOperator2)clone.Clone();
					topologicalOperator2.Simplify();
				}
				catch
				{
					topologicalOperator2 = (ITopologicalOperator2)clone.Clone();
				}
			}
			return (IGeometry)topologicalOperator2;
		}

		/// <summary>
		/// Uses the same three-step fallback as IntersectGeometries and returns null when all tries
		/// fail.
		/// </summary>
		public static IGeometry UnionGeometries(IGeometry geometry1, IGeometry geometry2)
		{
			IGeometry geometry;
			try
			{
				geometry = AnalysisUtilities.SimpleUnionGeometries(geometry1, geometry2);
			}
			catch
			{
				IGeometry geometry3 = AnalysisUtilities.SimplifyGeometry(geometry1);
				IGeometry geometry4 = AnalysisUtilities.SimplifyGeometry(geometry2);
				try
				{
					geometry = AnalysisUtilities.SimpleUnionGeometries(geometry3, geometry4);
				}
				catch
				{
					geometry4.Project(geometry3.SpatialReference);
					try
					{
						geometry = AnalysisUtilities.SimpleUnionGeometries(geometry3, geometry4);
					}
					catch
					{
						return null;
					}
				}
			}
			return geometry;
		}

		private static IGeometry SimpleUnionGeometries(IGeometry geometry1, IGeometry geometry2)
		{
			return ((ITopologicalOperator2)geometry1).Union(geometry2);
		}

		public static double PolygonArea(IGeometry geometry)
		{
			// The cast throws InvalidCastException for geometries that do not implement IArea,
			// such as points.
			return ((IArea)geometry).Area;
		}

		public static IField FirstStringField(IFeatureClass fc)
		{
			IField field1 = (IField)null;
			// Returns a clone of the first string-typed field in field order, or null when the
			// class has none.
			for (int index = 0; index < fc.Fields.FieldCount; ++index)
			{
				if (fc.Fields.get_Field(index).Type == esriFieldType.esriFieldTypeString)
				{
					IField field2 = fc.Fields.get_Field(index);
					field1 = (IField)((IClone)field2).Clone();
					break;
				}
			}
			return field1;
		}

		public static IField GetField(IFeatureClass fc, string name)
		{
			// Unlike FirstStringField and GetGeomtryField, this method makes no clone.
			int index = fc.Fields.FindField(name);
			return fc.Fields.get_Field(index);
		}

		public static IField CloneField(IField field)
		{
			return (IField)((IClone)field).Clone();
		}

		public static IField CreateField(string name, int length, esriFieldType fieldType)
		{
			IFieldEdit fieldEdit = (IFieldEdit)new FieldClass();
			// The _2 setters are the writable forms of these properties on IFieldEdit, and the
			// length mostly matters for string fields.
			fieldEdit.Name_2 = name;
			fieldEdit.Length_2 = length;
			fieldEdit.Type_2 = fieldType;
			return (IField)fieldEdit;
		}

		public static IField GetGeomtryField(IFeatureClass featureClass)
		{
			int index = featureClass.FindField(featureClass.ShapeFieldName);
			return (IField)((IClone)featureClass.Fields.get_Field(index)).Clone();
		}

		public static IGPParameter CreateGPParameter(IGPDataType dataType, IGPValue gpValue, esriGPParameterDirection direction, esriGPParameterType parameterType, string name, string displayName)
		{
			IGPParameterEdit gpParameterEdit = (IGPParameterEdit)new GPParameterClass();
			gpParameterEdit.DataType = dataType;
			gpParameterEdit.Direction = direction;
			gpParameterEdit.Name = name;
			gpParameterEdit.DisplayName = displayName;
			gpParameterEdit.ParameterType = parameterType;
			gpParameterEdit.Value = gpValue;
			return (IGPParameter)gpParameterEdit;
		}

		public static IGPParameter CreateGPParameter(IGPDataType dataType, IGPValue gpValue, esriGPParameterDirection direction, esriGPParameterType parameterType, string name, string displayName, string uidValue, params string[] dependencies)
		{
			IGPParameterEdit gpParameterEdit = (IGPParameterEdit)new GPParameterClass();
			// Apart from the base settings, this overload sets the parameter's control from the
			// CLSID string uidValue. It then adds each name in dependencies in the order given,
			// and an empty list adds none.
			IUID uid = (IUID)new UIDClass()
			{
				Value = ((object)uidValue)
			};
			gpParameterEdit.DataType = dataType;
			gpParameterEdit.Direction = direction;
			gpParameterEdit.Name = name;
			gpParameterEdit.DisplayName = displayName;
			gpParameterEdit.ParameterType = parameterType;
			gpParameterEdit.Value = gpValue;
			gpParameterEdit.ControlCLSID = (UID)uid;

            foreach (string dependency in dependencies)
            {
                gpParameterEdit.AddDependency(dependency);
            }
			return (IGPParameter)gpParameterEdit;
		}

		public static string GetReportFolder(IApplication application, string reportName)
		{
			IBARepository @default = BARepository.Default;
			// The project comes from the default repository through the application's project
			// property, and only its reports folder is used.
			IBAFolder reportsFolder = (IBAFolder)@default.GetProject(dalraRa.Common.Utilities.GetProjectProperty((object)application)).ReportsFolder;
			// If an item with this name already exists in the reports folder, the method throws
			// BAUserInfoException, so an earlier report is never reused through this path.
			if (reportsFolder.GetItem(reportName, "") != null)
				throw new BAUserInfoException(RMW.GetStr("IDS_ANALYSISREPORTMSG", (object)(typeof(AnalysisUtilities).ToString() + reportName + RMW.GetStr("IDS_ANALYSISREPORTMSG2", typeof(AnalysisUtilities)))));
			// For folder C:\R and name "Sales" the result is C:\R\Sales, and the folder is not
			// created here.
			return Path.Combine(reportsFolder.Path, reportName);
		}
	}
}
