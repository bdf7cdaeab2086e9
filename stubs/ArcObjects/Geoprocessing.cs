// Stand-in for the host map program's object model (ArcObjects: ESRI.ArcGIS.Geoprocessing and the
// esriSystem progress types): GP values, parameters, messages and the tool interface the BA tools implement.
using System;
using System.Collections.Generic;
using System.Linq;
using ESRI.ArcGIS.esriSystem;
using ESRI.ArcGIS.Geodatabase;

namespace ESRI.ArcGIS.esriSystem
{
    /// <summary>Lets a long task report progress and be cancelled.</summary>
    public interface ITrackCancel
    {
        bool Continue();
        void Cancel();
        /// <summary>The progress bar of the task (a step progressor).</summary>
        IStepProgressor Progressor { get; set; }
    }

    public interface IProgressor
    {
        string Message { get; set; }
        void Show();
        void Hide();
    }

    public interface IStepProgressor : IProgressor
    {
        new string Message { get; set; }
        int MinRange { get; set; }
        int MaxRange { get; set; }
        int Position { get; set; }
        int StepValue { get; set; }
        void Step();
        void Show();
        void Hide();
        void OffsetPosition(int offset);
    }

    public class CancelTrackerClass : ITrackCancel
    {
        private bool m_cancelled;
        public bool Continue() { return !m_cancelled; }
        public void Cancel() { m_cancelled = true; }
        public IStepProgressor Progressor { get; set; }
    }

    /// <summary>A progressor that maps its own 0..max onto a range of a master progressor, one phase after another.</summary>
    public interface IPartialProgressor
    {
        void Init(ITrackCancel master);
        int MasterMinRange { get; set; }
        int MasterMaxRange { get; set; }
        void StartPhase();
    }

    public class PartialProgressorClass : StepProgressorClass, IPartialProgressor, ITrackCancel
    {
        private ITrackCancel m_master;
        public void Init(ITrackCancel master) { m_master = master; }
        public int MasterMinRange { get; set; }
        public int MasterMaxRange { get; set; }
        public void StartPhase()
        {
            IStepProgressor p = m_master == null ? null : m_master.Progressor as IStepProgressor;
            if (p != null)
                p.Position = MasterMinRange;
        }
        public bool Continue() { return m_master == null || m_master.Continue(); }
        public void Cancel() { if (m_master != null) m_master.Cancel(); }
        public IStepProgressor Progressor { get { return this; } set { } }
    }

    public class StepProgressorClass : IStepProgressor
    {
        public void OffsetPosition(int offset) { Position += offset; }
        public string Message { get; set; }
        public int MinRange { get; set; }
        public int MaxRange { get; set; }
        public int Position { get; set; }
        public int StepValue { get; set; } = 1;
        public bool Visible { get; private set; }
        public void Step() { Position += StepValue; }
        public void Show() { Visible = true; }
        public void Hide() { Visible = false; }
    }
}

namespace ESRI.ArcGIS.Geoprocessing
{
    public interface IGPValue
    {
        string GetAsText();
        IGPMessage SetAsText(string text);
        bool IsEmpty();
        void Empty();
    }

    /// <summary>A table of values (rows of columns).</summary>
    public interface IGPValueTable : IGPValue
    {
        int RecordCount { get; }
        /// <summary>Adds a row of values (an IArray of IGPValue).</summary>
        void AddRecord(ESRI.ArcGIS.esriSystem.IArray record);
    }

    public interface IGPMultiValue : IGPValue
    {
        int Count { get; }
        IGPValue get_Value(int index);
        void AddValue(IGPValue value);
        IEnumGPValue Values { get; }
    }

    public interface IEnumGPValue
    {
        void Reset();
        IGPValue Next();
    }

    public interface IGPBoolean : IGPValue
    {
        bool Value { get; set; }
    }

    public class GPBooleanClass : IGPBoolean
    {
        public bool Value { get; set; }
        public string GetAsText() { return Value ? "true" : "false"; }
        public IGPMessage SetAsText(string text) { Value = string.Equals(text, "true", StringComparison.OrdinalIgnoreCase); return null; }
        public bool IsEmpty() { return false; }
        public void Empty() { Value = false; }
    }

    /// <summary>The feature layer data type: its values are layers named by their text.</summary>
    public class GPFeatureLayerTypeClass : IGPDataType
    {
        public string Name { get { return "GPFeatureLayer"; } }
        /// <summary>
        /// Gives a string value holding the text, where ArcObjects gives a feature layer value.
        /// </summary>
        public IGPValue CreateValue(string text) { return new GPStringClass { Value = text }; }
    }

    public interface IGPDataType
    {
        string Name { get; }
        IGPValue CreateValue(string text);
    }

    public interface IGPParameter
    {
        string Name { get; }
        string DisplayName { get; }
        IGPDataType DataType { get; }
        IGPValue Value { get; set; }
        bool Required { get; }
    }

    public interface IGPEnvironmentManager
    {
    }

    /// <summary>A tool of the engine's toolboxes (a script tool), as its parameters describe it.</summary>
    public interface IGPTool
    {
        string Name { get; }
        IArray ParameterInfo { get; }
    }

    /// <summary>A geoprocessing tool: its parameters, their check, and its run.</summary>
    public interface IGPFunction
    {
        string Name { get; }
        string DisplayName { get; }
        IArray ParameterInfo { get; }
        IGPMessages Validate(IArray parameters, bool updateValues, IGPEnvironmentManager envMgr);
        void Execute(IArray parameters, ITrackCancel trackCancel, IGPEnvironmentManager envMgr, IGPMessages message);
    }

    public interface IGPString : IGPValue
    {
        string Value { get; set; }
    }

    /// <summary>A parameter whose value may be set.</summary>
    public interface IGPParameterEdit : IGPParameter
    {
        new IGPDataType DataType { get; set; }
        esriGPParameterDirection Direction { get; set; }
        new string Name { get; set; }
        new string DisplayName { get; set; }
        esriGPParameterType ParameterType { get; set; }
        ESRI.ArcGIS.esriSystem.UID ControlCLSID { get; set; }
        void AddDependency(string name);
    }

    public enum esriGPParameterDirection { esriGPParameterDirectionInput = 0, esriGPParameterDirectionOutput = 1 }
    public enum esriGPParameterType { esriGPParameterTypeRequired = 0, esriGPParameterTypeOptional = 1, esriGPParameterTypeDerived = 2 }

    /// <summary>A tool's parameter: its name, data type, value, direction and the parameters it depends on.</summary>
    public class GPParameterClass : IGPParameterEdit
    {
        private string m_displayName;
        public string Name { get; set; }
        public string DisplayName { get { return m_displayName ?? Name; } set { m_displayName = value; } }
        public IGPDataType DataType { get; set; }
        public IGPValue Value { get; set; }
        public bool Required { get; set; }
        public esriGPParameterDirection Direction { get; set; }
        public esriGPParameterType ParameterType { get; set; }
        public ESRI.ArcGIS.esriSystem.UID ControlCLSID { get; set; }
        public List<string> Dependencies { get; } = new List<string>();
        public void AddDependency(string name) { Dependencies.Add(name); }
    }

    public interface IGPUtilities
    {
        /// <summary>A value of the data type made from its text.</summary>
        object CreateParameterValue(string text, IGPDataType dataType, esriGPParameterDirection direction);
        /// <summary>Opens the feature class at the path.</summary>
        IFeatureClass OpenFeatureClassFromString(string path);
    }

    public class GPUtilitiesClass : IGPUtilities
    {
        public object CreateParameterValue(string text, IGPDataType dataType, esriGPParameterDirection direction) { return dataType.CreateValue(text); }
        /// <summary>
        /// Wraps the path in a FeatureClassCsv rather than opening the dataset through a workspace
        /// as ArcObjects does.
        /// </summary>
        public IFeatureClass OpenFeatureClassFromString(string path) { return new FeatureClassCsv(path); }
    }

    public class GPStringClass : IGPString
    {
        public string Value { get; set; }
        public string GetAsText() { return Value ?? ""; }
        public IGPMessage SetAsText(string text) { Value = text; return null; }
        public bool IsEmpty() { return string.IsNullOrEmpty(Value); }
        public void Empty() { Value = null; }
    }

    /// <summary>
    /// One class serves as both the multivalue and the value table here, whereas ArcObjects has a
    /// separate class for each.
    /// </summary>
    public class GPMultiValueClass : IGPMultiValue, IGPValueTable
    {
        public int RecordCount { get { return Count; } }
        public void Empty() { m_values.Clear(); }
        private readonly List<IGPValue> m_values = new List<IGPValue>();
        public int Count { get { return m_values.Count; } }
        public IGPValue get_Value(int index) { return m_values[index]; }
        public void AddValue(IGPValue value) { m_values.Add(value); }

        /// <summary>A row of the table: its values' texts separated by spaces (quoted where they hold one).</summary>
        public void AddRecord(ESRI.ArcGIS.esriSystem.IArray record)
        {
            // Unlike an ArcObjects value table, which keeps each column's value, a row here is
            // flattened to one string: the values a and b c give a 'b c', and RecordCount is just
            // the number of such strings.
            string[] fields = Enumerable.Range(0, record.Count).Select(i => ((IGPValue)record.get_Element(i)).GetAsText())
                .Select(t => t.Contains(" ") ? "'" + t + "'" : t).ToArray();
            m_values.Add(new GPStringClass { Value = string.Join(" ", fields) });
        }

        public IEnumGPValue Values { get { return new EnumGPValue(m_values); } }

        private class EnumGPValue : IEnumGPValue
        {
            private readonly List<IGPValue> m_list;
            private int m_next;
            public EnumGPValue(List<IGPValue> list) { m_list = list; }
            public void Reset() { m_next = 0; }
            public IGPValue Next() { return m_next < m_list.Count ? m_list[m_next++] : null; }
        }
        public string GetAsText() { return string.Join(";", m_values.Select(v => v.GetAsText())); }
        public IGPMessage SetAsText(string text)
        {
            m_values.Clear();
            foreach (string s in (text ?? "").Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries))
                m_values.Add(new GPStringClass { Value = s });
            return null;
        }
        public bool IsEmpty() { return m_values.Count == 0; }
    }

    public class GPEnvironmentManagerClass : IGPEnvironmentManager
    {
    }
}

namespace ESRI.ArcGIS.Geodatabase
{
    /// <summary>How grave a GP message is (IGPMessages.MaxSeverity).</summary>
    public static class esriGPMessageSeverity
    {
        public const int esriGPMessageSeverityInformative = 0;
        public const int esriGPMessageSeverityWarning = 1;
        public const int esriGPMessageSeverityError = 2;
    }

    /// <summary>Whether a dataset can be edited (a field added) here.</summary>
    public interface IDatasetEditInfo
    {
        bool CanEdit { get; }
    }

    public interface IGPMessage
    {
        int Type { get; }
        string Description { get; }
        bool IsError();
    }

    public interface IGPMessages
    {
        int Count { get; }
        IGPMessage GetMessage(int index);
        void AddError(int code, string text);
        void AddMessage(string text);
        int MaxSeverity { get; }
    }

    public class GPMessageClass : IGPMessage
    {
        public const int Warning = 1;
        public const int Error = 2;
        public int Type { get; set; }
        public string Description { get; set; }
        public bool IsError() { return Type == Error; }
    }

    public class GPMessagesClass : IGPMessages
    {
        private readonly List<IGPMessage> m_messages = new List<IGPMessage>();
        public int Count { get { return m_messages.Count; } }
        public IGPMessage GetMessage(int index) { return m_messages[index]; }
        /// <summary>
        /// The code is dropped and only the text is kept, whereas ArcObjects records the error code
        /// with the message.
        /// </summary>
        public void AddError(int code, string text) { m_messages.Add(new GPMessageClass { Type = GPMessageClass.Error, Description = text }); }
        public void AddMessage(string text) { m_messages.Add(new GPMessageClass { Description = text }); }
        public void AddWarning(string text) { m_messages.Add(new GPMessageClass { Type = GPMessageClass.Warning, Description = text }); }
        public int MaxSeverity { get { return m_messages.Select(m => m.Type).DefaultIfEmpty(0).Max(); } }
    }

}
