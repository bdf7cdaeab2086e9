// Stand-in for the product's own .NET framework (dalraRa.Common): the base of the BA geoprocessing tools with
// their named parameters, the helpers that check their messages, and the progress bar.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using ESRI.ArcGIS.Carto;
using ESRI.ArcGIS.esriSystem;
using ESRI.ArcGIS.Geodatabase;
using ESRI.ArcGIS.Geoprocessing;
using IApplication = ESRI.ArcGIS.Framework.IApplication;

namespace dalraRa.Common
{
    /// <summary>A BA geoprocessing tool: it holds its named parameters, checks that the required ones are set,
    /// and runs.</summary>
    public abstract class BaseGPFunction : IGPFunction
    {
        public class GPDataTypeClass : IGPDataType
        {
            public GPDataTypeClass(string name, bool multiValue) { Name = name; MultiValue = multiValue; }
            public string Name { get; private set; }
            public bool MultiValue { get; private set; }

            public IGPValue CreateValue(string text)
            {
                // Every single-value parameter gets a plain string value here and every
                // multi-value one a multi-value of that text, whatever the parameter holds, unlike
                // the ArcObjects data types, each of which turns the text into a value of its own
                // kind (a Boolean type gives a Boolean value).
                IGPValue value = MultiValue ? (IGPValue)new GPMultiValueClass() : new GPStringClass();
                value.SetAsText(text);
                return value;
            }
        }

        /// <summary>A value that holds an object (a layer) and shows as its name.</summary>
        public class GPObjectValue : IGPValue
        {
            public GPObjectValue(object value, string text) { Value = value; Text = text; }
            public object Value { get; private set; }
            public string Text { get; private set; }
            public string GetAsText() { return Text; }
            public IGPMessage SetAsText(string text) { Text = text; return null; }
            public bool IsEmpty() { return Value == null; }
            public void Empty() { Value = null; Text = ""; }
        }


        /// <summary>Sets and reads a tool's parameters by name; a name the tool lacks is an error.</summary>
        public class GPParametersSupport
        {
            public GPParametersSupport(IArray parameters) { Parameters = parameters; }

            public GPParametersSupport() { Parameters = new ArrayClass(); }

            /// <summary>Takes a tool's parameters to set.</summary>
            public void AddRangeParameters(IArray parameters)
            {
                for (int i = 0; i < parameters.Count; i++)
                    Parameters.Add(parameters.get_Element(i));
            }

            public void SetValueAsText(string name, string text) { SetText(name, text); }
            public void SetDEFeatureClassValue(string name, string path) { SetText(name, path); }
            public void SetDEFileValue(string name, string path) { SetText(name, path); }
            public void SetDETable(string name, ITable table) { PackGPValue(new GPObjectValue(table, table == null ? "" : DBUtilities.GetDatasetFilePath(table)), name); }
            /// <summary>Sets the parameter to the method's first name (the later names of a value are aliases).</summary>
            public void SetTravelTimeValue(string name, BACommonInterfacesLib.esriDistanceCalcType type)
            {
                SetText(name, typeof(BACommonInterfacesLib.esriDistanceCalcType).GetFields(System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Static).First(f => type.Equals(f.GetValue(null))).Name);
            }
            public void SetDriveTimeMeasureUnitValue(string name, esriUnits units) { SetText(name, units.ToString()); }

            /// <summary>Sets a multi-value parameter to the feature classes' paths.</summary>
            public void PackFeatureClassArrayToMultiValue(string name, IEnumerable<IFeatureClass> featureClasses)
            {
                SetText(name, string.Join(";", featureClasses.Select(DBUtilities.GetFeatureClassPath)));
            }

            public IArray Parameters { get; private set; }

            public IGPParameter Name2Parameter(string name)
            {
                for (int i = 0; i < Parameters.Count; i++)
                {
                    IGPParameter p = (IGPParameter)Parameters.get_Element(i);
                    if (string.Equals(p.Name, name, StringComparison.OrdinalIgnoreCase))
                        return p;
                }
                throw new ArgumentException("The tool has no parameter " + name);
            }

            public void PackGPValue(IGPValue value, string name) { ((GPParameterClass)Name2Parameter(name)).Value = value; }

            public IGPValue UnpackGPValue(string name) { return Name2Parameter(name).Value; }

            private void SetText(string name, string text)
            {
                PackGPValue(Name2Parameter(name).DataType.CreateValue(text), name);
            }

            public void SetFeatureLayer(string name, IFeatureLayer layer) { PackGPValue(new GPObjectValue(layer, layer == null ? "" : layer.Name), name); }
            public void SetLayer(string name, ESRI.ArcGIS.Carto.ILayer layer) { PackGPValue(new GPObjectValue(layer, layer == null ? "" : layer.Name), name); }
            /// <summary>The feature layer the parameter holds (null when it holds a name only).</summary>
            public IFeatureLayer DecodeFeatureLayer(string name) { return GetObject(name) as IFeatureLayer; }
            public void SetFieldValue(string name, string field) { SetText(name, field); }
            public void SetStringValue(string name, string value) { SetText(name, value); }
            public void SetBoolValue(string name, bool value) { SetText(name, value ? "true" : "false"); }
            public void SetLongValue(string name, int value) { SetText(name, value.ToString(CultureInfo.InvariantCulture)); }
            public void SetDoubleValue(string name, double value) { SetText(name, value.ToString(CultureInfo.InvariantCulture)); }
            public void SetMeasureUnitValue(string name, esriUnits units) { SetText(name, units.ToString()); }
            public void SetDEFolderValue(string name, string path) { SetText(name, path); }

            /// <summary>Which stores the tool works on: "All_Sites", "Selected_Sites", or "Single_Site" with its ID.</summary>
            public void SetSitesFilterValue(string way, string idValue)
            {
                SetText("SitesFilter", way == "Single_Site" ? way + ":" + idValue : way);
            }

            public bool HasParameter(string name)
            {
                for (int i = 0; i < Parameters.Count; i++)
                    if (string.Equals(((IGPParameter)Parameters.get_Element(i)).Name, name, StringComparison.OrdinalIgnoreCase))
                        return true;
                return false;
            }

            /// <summary>The parameter's value as text ("" when not set).</summary>
            public string GetText(string name)
            {
                IGPValue v = Name2Parameter(name).Value;
                return v == null ? "" : v.GetAsText();
            }

            public string GetStringValue(string name) { return GetText(name); }

            public object GetObject(string name)
            {
                GPObjectValue v = Name2Parameter(name).Value as GPObjectValue;
                return v == null ? null : v.Value;
            }
        }

        private readonly GPParametersSupport m_support;

        /// <param name="name">The tool's name.</param>
        /// <param name="parameters">Its parameters: a name ending in '*' is required, in "[]" takes several values.</param>
        protected BaseGPFunction(string name, params string[] parameters)
        {
            Name = name;
            IArray array = new ArrayClass();
            foreach (string p in parameters)
            {
                string n = p.TrimEnd('*');
                bool multi = n.EndsWith("[]");
                GPDataTypeClass type = new GPDataTypeClass(n, multi);
                array.Add(new GPParameterClass { Name = multi ? n.Substring(0, n.Length - 2) : n, Required = p.EndsWith("*"), DataType = type, Value = type.CreateValue("") });
            }
            m_support = new GPParametersSupport(array);
        }

        public string Name { get; private set; }
        public string DisplayName { get { return Name; } }
        public GPParametersSupport ParamsSupport { get { return m_support; } }
        public IArray ParameterInfo { get { return m_support.Parameters; } }

        /// <summary>Whether the exception (or one inside it) says the user cancelled.</summary>
        public static bool ExceptionIsCancel(Exception ex)
        {
            for (Exception e = ex; e != null; e = e.InnerException)
                if (e is CancelException || e is OperationCanceledException)
                    return true;
            return false;
        }

        /// <summary>Leaves out the checks of the values themselves; the required ones are still checked.</summary>
        public bool SkipValidateParam { get; set; }

        public IGPMessages Validate(IArray parameters, bool updateValues, IGPEnvironmentManager envMgr)
        {
            GPMessagesClass messages = new GPMessagesClass();
            for (int i = 0; i < parameters.Count; i++)
            {
                IGPParameter p = (IGPParameter)parameters.get_Element(i);
                if (p.Required && (p.Value == null || p.Value.IsEmpty()))
                    messages.AddError(1, Name + ": parameter " + p.Name + " is required");
            }
            return messages;
        }

        public void Execute(IArray parameters, ITrackCancel trackCancel, IGPEnvironmentManager envMgr, IGPMessages message)
        {
            IGPMessages errors = Validate(parameters, false, envMgr);
            for (int i = 0; i < errors.Count; i++)
                message.AddError(1, errors.GetMessage(i).Description);
            if (errors.MaxSeverity < GPMessageClass.Error)
                Run(trackCancel, message);
        }

        /// <summary>The tool's work, once its parameters are checked.</summary>
        protected abstract void Run(ITrackCancel trackCancel, IGPMessages messages);
    }

    public static class GPFunctionUtilities
    {
        /// <summary>Hands the layer to the tool's parameter (by its name in the map).</summary>
        public static void SetFeatureLayer(ESRI.ArcGIS.Carto.IFeatureLayer layer, ESRI.ArcGIS.Geoprocessing.IGPParameter parameter)
        {
            ((GPParameterClass)parameter).Value = new BaseGPFunction.GPObjectValue(layer, layer == null ? "" : layer.Name);
        }

        public const string MGS_ERROR_ANALYSIS_ALREADY_EXIST = "An analysis with this name already exists in the project.";
        public const string MSG_SUCCESSEFULL_DEFERED = "The task was deferred; run it from the project's deferred tasks.";
        public const string MSG_SUCCESSEFULL_MODIFIED_DEFERED = "The deferred task was modified.";
        public const string MSG_ERROR_REPLACE_REPORT = "The existing report could not be replaced.";
        public const string MSG_ERROR_REPLACE_ANALYSIS = "The existing analysis could not be replaced.";

        private static readonly HashSet<string> s_indexes = new HashSet<string>(StringComparer.OrdinalIgnoreCase);

        private static string Key(ITable table, string field)
        {
            FeatureClassCsv fc = table as FeatureClassCsv;
            return (fc != null ? fc.Path : ((IDataset)table).Name) + "|" + field;
        }

        /// <summary>Whether the table has an attribute index on the field (the object ID always has one).</summary>
        public static bool AttributeIndexExists(ITable table, string field)
        {
            return string.Equals(field, "OBJECTID", StringComparison.OrdinalIgnoreCase) || s_indexes.Contains(Key(table, field));
        }

        public static bool CreateAttributeIndex(ITable table, string field)
        {
            if (table.FindField(field) < 0)
                return false;
            s_indexes.Add(Key(table, field));
            return true;
        }

        public const string DefaultPreambleOfSeparateMessageAboutGPWarnings = "The tool finished with warnings:";

        public static bool HasErrorMessages(IGPMessages messages)
        {
            return messages != null && Enumerable.Range(0, messages.Count).Any(i => messages.GetMessage(i).IsError());
        }

        public static List<string> GetWarnings(IGPMessages messages)
        {
            return Enumerable.Range(0, messages.Count).Select(messages.GetMessage).Where(m => m.Type == GPMessageClass.Warning).Select(m => m.Description).ToList();
        }

        /// <summary>Throws the first error among the tool's messages.</summary>
        public static void CheckMessages(IGPMessages messages)
        {
            if (messages == null)
                return;
            for (int i = 0; i < messages.Count; i++)
                if (messages.GetMessage(i).IsError())
                    throw new BAException(messages.GetMessage(i).Description);
        }
    }

    public static class ProgressorUtilitiesDesktop
    {
        /// <summary>Shows a step progress bar with the message and range; its cancel tracker carries it.</summary>
        public static ITrackCancel CreateStepProgressor(IApplication application, string message, int min, int max)
        {
            IStepProgressor progressor = new StepProgressorClass { Message = message, MinRange = min, MaxRange = max, Position = min };
            progressor.Show();
            return new CancelTrackerClass { Progressor = progressor };
        }
    }

    public static class ProgressorUtilities
    {
        public static void ShowProgressor(ITrackCancel tracker)
        {
            IStepProgressor p = tracker == null ? null : tracker.Progressor as IStepProgressor;
            if (p != null)
                p.Show();
        }

        public static void SetMessage(ITrackCancel tracker, string message)
        {
            IStepProgressor p = tracker == null ? null : tracker.Progressor as IStepProgressor;
            if (p != null)
                p.Message = message;
        }

        public static void DoStep(ITrackCancel tracker)
        {
            IStepProgressor p = tracker == null ? null : tracker.Progressor as IStepProgressor;
            if (p != null)
                p.Step();
        }

        /// <summary>Throws a CancelException when the user has cancelled the run.</summary>
        public static void CheckCancel(ITrackCancel tracker)
        {
            if (tracker != null && !tracker.Continue())
                throw new CancelException();
        }

        /// <summary>Fills the step progress bar: the run is done.</summary>
        public static void CompleteProgressor(ITrackCancel tracker)
        {
            IStepProgressor p = tracker == null ? null : tracker.Progressor as IStepProgressor;
            if (p != null)
                p.Position = p.MaxRange;
        }

        public static void HideProgressor(ITrackCancel tracker)
        {
            IStepProgressor p = tracker == null ? null : tracker.Progressor as IStepProgressor;
            if (p != null)
                p.Hide();
        }
    }

    /// <summary>The online credits a run spent; the portal stand-in is not signed in, so there is none.</summary>
    public class CreditsWindow
    {
        public void ShowLastResultsAsync() { }
        public void ShowAsync(GEClient.CreditConsumptionParameters parameters) { }
        public void UpdateResultAsync(GEClient.CreditConsumptionParameters parameters) { }
    }
}
