// Stand-in for the product's own .NET framework (dalraRa.ReportTemplates, ReportingCoreBase): the report template
// model. A template folder holds template.xml (its header: type, category, title) and "metadata.xml" (or "fusion
// metadata.xml"): the template's elements - its parameters and calculators - written as XML by MetaElement.
// Example: <FusionReportMeta Name="Store Overview" Title="Store Overview"><Parameters><LayerParameter Name="Stores" .../>
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml;
using System.Xml.Serialization;
using dalraRa.Common;
using dalraRa.ReportingCoreBase;
using ESRI.ArcGIS.Carto;
using ESRI.ArcGIS.Geodatabase;

namespace dalraRa.ReportingCoreBase
{
    /// <summary>A folder the container's files are kept in.</summary>
    public interface IDirectory
    {
        string Directory { get; }
    }

    /// <summary>The files of a report template, by name.</summary>
    public abstract class FileContainer
    {
        public abstract FileContainer Clone();
        public abstract bool Contains(string name);
        public abstract Stream Create(string name);
        public abstract string Name { get; }
        public abstract string[] Names { get; }
        public abstract Stream OpenRead(string name);
    }

    /// <summary>The files of a report template kept in a folder.</summary>
    public class FileBasedFileContainer : FileContainer, IDirectory
    {
        public FileBasedFileContainer(string folder) { Folder = folder; }
        public string Folder { get; private set; }
        string IDirectory.Directory { get { return Folder; } }

        public override FileContainer Clone() { return new FileBasedFileContainer(Folder); }
        public override bool Contains(string name) { return File.Exists(System.IO.Path.Combine(Folder, name)); }
        public override string Name { get { return System.IO.Path.GetFileName(Folder); } }
        public override string[] Names { get { return System.IO.Directory.Exists(Folder) ? System.IO.Directory.GetFiles(Folder).Select(System.IO.Path.GetFileName).ToArray() : new string[0]; } }
        public override Stream OpenRead(string name) { return File.OpenRead(System.IO.Path.Combine(Folder, name)); }
        public override string ToString() { return Folder; }

        public override Stream Create(string name)
        {
            System.IO.Directory.CreateDirectory(Folder);
            return File.Create(System.IO.Path.Combine(Folder, name));
        }
    }
}

namespace dalraRa.ReportTemplates
{
    /// <summary>A single file (a data collection's XML) seen as a container holding it.</summary>
    public class SingleFileContainer : FileBasedFileContainer
    {
        private readonly string m_file;

        public SingleFileContainer(string filePath) : base(Path.GetDirectoryName(filePath)) { m_file = Path.GetFileName(filePath); }

        public override string[] Names { get { return base.Names.Where(n => n == m_file).ToArray(); } }
        public override bool Contains(string name) { return name == m_file && base.Contains(name); }
    }

    /// <summary>A template's files handed to the report editor.</summary>
    public abstract class FileContainerHandle
    {
        public abstract FileContainer Container { get; }
    }

    public class DirectContainerHandle : FileContainerHandle
    {
        private readonly FileContainer m_container;
        public DirectContainerHandle(FileContainer container) { m_container = container; }
        public override FileContainer Container { get { return m_container; } }
    }

    [Flags]
    public enum MetaPropertyOptions { None = 0, NotSerializable = 1, NotUndoable = 2 }

    /// <summary>A property of template elements: its name, the type that owns it, its value type and default.</summary>
    public class MetaProperty
    {
        public class Metadata
        {
            public Metadata(object defaultValue, MetaPropertyOptions options)
            {
                DefaultValue = defaultValue;
                Options = options;
            }

            public object DefaultValue { get; private set; }
            public MetaPropertyOptions Options { get; private set; }
        }

        private static readonly List<MetaProperty> s_all = new List<MetaProperty>();

        public string Name { get; private set; }
        public Type OwnerType { get; private set; }
        public Type PropertyType { get; private set; }
        public Metadata PropertyMetadata { get; private set; }

        public static MetaProperty Register(string name, Type ownerType, Type propertyType, Metadata metadata = null)
        {
            var p = new MetaProperty { Name = name, OwnerType = ownerType, PropertyType = propertyType, PropertyMetadata = metadata ?? new Metadata(null, MetaPropertyOptions.None) };
            lock (s_all)
                s_all.Add(p);
            return p;
        }

        /// <summary>The properties an element of the type holds and writes.</summary>
        internal static IEnumerable<MetaProperty> Serializable(Type type)
        {
            lock (s_all)
                return s_all.Where(p => p.OwnerType.IsAssignableFrom(type) && (p.PropertyMetadata.Options & MetaPropertyOptions.NotSerializable) == 0).ToList();
        }
    }

    /// <summary>Told when a property of an element it listens to changes.</summary>
    public interface IMetaPropertyListener
    {
        void OnPropertyChanged(MetaElement sender, MetaProperty property);
    }

    /// <summary>An element of a template: values of registered properties (its own or attached), listeners of their
    /// changes, and its XML form: simple values as attributes, collections and elements as child elements.</summary>
    public abstract class MetaElement
    {
        public static readonly MetaProperty NameProperty = MetaProperty.Register("Name", typeof(MetaElement), typeof(string));
        private static readonly Dictionary<string, Type> s_types = LoadableTypes()
            .Where(t => typeof(MetaElement).IsAssignableFrom(t) && !t.IsAbstract && !t.IsGenericTypeDefinition).ToDictionary(t => t.Name);

        private readonly Dictionary<MetaProperty, object> m_values = new Dictionary<MetaProperty, object>();
        private readonly Dictionary<MetaProperty, List<IMetaPropertyListener>> m_listeners = new Dictionary<MetaProperty, List<IMetaPropertyListener>>();

        /// <summary>The types of this assembly (without those that need WPF, where it is missing).</summary>
        private static IEnumerable<Type> LoadableTypes()
        {
            try { return typeof(MetaElement).Assembly.GetTypes(); }
            catch (System.Reflection.ReflectionTypeLoadException e) { return e.Types.Where(t => t != null); }
        }

        public string Name
        {
            get { return (string)GetValue(NameProperty); }
            set { SetValue(NameProperty, value); }
        }

        protected static void RegisterType(Type type)
        {
            lock (s_types)
                s_types[type.Name] = type;
        }

        public static MetaElement CreateInstance(Type type)
        {
            return (MetaElement)Activator.CreateInstance(type, true);
        }

        public object GetValue(MetaProperty property)
        {
            object value;
            return m_values.TryGetValue(property, out value) ? value : property.PropertyMetadata.DefaultValue;
        }

        public void SetValue(MetaProperty property, object value)
        {
            m_values[property] = value;
            List<IMetaPropertyListener> listeners;
            if (m_listeners.TryGetValue(property, out listeners))
                foreach (IMetaPropertyListener l in listeners.ToArray())
                    l.OnPropertyChanged(this, property);
        }

        public void AddListener(MetaProperty property, IMetaPropertyListener listener)
        {
            if (!m_listeners.ContainsKey(property))
                m_listeners[property] = new List<IMetaPropertyListener>();
            m_listeners[property].Add(listener);
        }

        public void RemoveListener(MetaProperty property, IMetaPropertyListener listener)
        {
            if (m_listeners.ContainsKey(property))
                m_listeners[property].Remove(listener);
        }

        /// <summary>The type a property's value is read as (a parameter reads its value as its own type).</summary>
        protected virtual Type GetValueType(MetaProperty property) { return property.PropertyType; }

        public void WriteXml(XmlWriter writer)
        {
            writer.WriteStartElement(GetType().Name);
            List<MetaProperty> properties = MetaProperty.Serializable(GetType()).Where(p => m_values.ContainsKey(p) && m_values[p] != null).ToList();
            foreach (MetaProperty p in properties.Where(p => IsSimple(m_values[p].GetType())))
                writer.WriteAttributeString(p.Name, Convert.ToString(m_values[p], CultureInfo.InvariantCulture));
            foreach (MetaProperty p in properties.Where(p => !IsSimple(m_values[p].GetType())))
            {
                object value = m_values[p];
                writer.WriteStartElement(p.Name);
                if (value is MetaElement)
                    ((MetaElement)value).WriteXml(writer);
                else if (value is IMetaCollection)
                    foreach (MetaElement item in (IEnumerable)value)
                        item.WriteXml(writer);
                else
                    new XmlSerializer(value.GetType()).Serialize(writer, value);
                writer.WriteEndElement();
            }
            writer.WriteEndElement();
        }

        /// <summary>Reads the element's properties; child elements that name an element type are added to the collection given.</summary>
        public void ReadXml(XmlElement element, IList into)
        {
            List<MetaProperty> properties = MetaProperty.Serializable(GetType()).ToList();
            foreach (XmlAttribute a in element.Attributes)
            {
                MetaProperty p = properties.FirstOrDefault(x => x.Name == a.Name);
                if (p != null)
                    SetValue(p, FromText(a.Value, GetValueType(p)));
            }
            foreach (XmlElement child in element.ChildNodes.OfType<XmlElement>())
            {
                MetaProperty p = properties.FirstOrDefault(x => x.Name == child.Name);
                Type type = p == null ? null : GetValueType(p);
                if (p == null)
                {
                    if (into != null && s_types.ContainsKey(child.Name))
                        into.Add(Read(child));
                }
                else if (typeof(IMetaCollection).IsAssignableFrom(type))
                {
                    IList items = (IList)GetValue(p) ?? (IList)Activator.CreateInstance(type);
                    foreach (XmlElement item in child.ChildNodes.OfType<XmlElement>())
                        items.Add(Read(item));
                    SetValue(p, items);
                }
                else if (typeof(MetaElement).IsAssignableFrom(type))
                    SetValue(p, child.ChildNodes.OfType<XmlElement>().Select(Read).FirstOrDefault());
                else if (child.FirstChild is XmlElement)
                    SetValue(p, new XmlSerializer(Concrete(type)).Deserialize(new XmlNodeReader(child.FirstChild)));
            }
        }

        internal static MetaElement Read(XmlElement element)
        {
            Type type;
            lock (s_types)
                if (!s_types.TryGetValue(element.Name, out type))
                    throw new FormatException("Unknown template element " + element.Name);
            MetaElement e = CreateInstance(type);
            e.ReadXml(element, null);
            return e;
        }

        private static bool IsSimple(Type type)
        {
            return type == typeof(string) || type.IsPrimitive || type.IsEnum;
        }

        private static object FromText(string text, Type type)
        {
            type = Nullable.GetUnderlyingType(type) ?? type;
            if (type.IsEnum)
                return Enum.Parse(type, text);
            return type == typeof(object) ? text : Convert.ChangeType(text, type, CultureInfo.InvariantCulture);
        }

        /// <summary>The class a value of an interface type is read as.</summary>
        internal static Type Concrete(Type type)
        {
            if (type == typeof(ILayerReference)) return typeof(LayerReference);
            if (type == typeof(IBdsReference)) return typeof(DesktopBdsReference);
            return type;
        }
    }

    public interface IMetaCollection
    {
    }

    /// <summary>The elements of a template property, found by name too.</summary>
    public class MetaCollection<T> : List<T>, IMetaCollection where T : MetaElement
    {
        public bool TryGetValue(string name, out T item)
        {
            item = this.FirstOrDefault(x => x.Name == name);
            return item != null;
        }

        public bool Contains(string name)
        {
            T item;
            return TryGetValue(name, out item);
        }
    }

    /// <summary>Copies a parameter's value (through its XML form), so that the value first read stays as it was.</summary>
    public static class CloneHelper
    {
        public static object Clone(object value, IEnumerable context)
        {
            if (value == null || value is string || value.GetType().IsValueType)
                return value;
            var serializer = new XmlSerializer(value.GetType());
            var text = new StringWriter();
            serializer.Serialize(text, value);
            return serializer.Deserialize(new StringReader(text.ToString()));
        }
    }

    public enum ParameterVisibility { Visible, Hidden }
    public enum ShapeType { Any, Point, Polygon }
    public enum LayerType { AnyLayer, AreaLayer, BusinessLayer, LocatorLayer }
    public enum FieldTypes { Any, Integer, String, Double }
    public enum FieldRole { None, Area, Store, Name, Link, RingID, RingDef, RingDesc }

    /// <summary>A value a template asks for when it is run: its name, the text shown, whether it may stay empty.</summary>
    public abstract class Parameter : MetaElement
    {
        public static readonly MetaProperty AliasProperty = MetaProperty.Register("Alias", typeof(Parameter), typeof(string));
        public static readonly MetaProperty IsOptionalProperty = MetaProperty.Register("IsOptional", typeof(Parameter), typeof(bool), new MetaProperty.Metadata(false, MetaPropertyOptions.None));
        public static readonly MetaProperty VisibilityProperty = MetaProperty.Register("Visibility", typeof(Parameter), typeof(ParameterVisibility), new MetaProperty.Metadata(ParameterVisibility.Visible, MetaPropertyOptions.None));
        public static readonly MetaProperty ValueProperty = MetaProperty.Register("Value", typeof(Parameter), typeof(object));

        public string Alias { get { return (string)GetValue(AliasProperty) ?? Name; } set { SetValue(AliasProperty, value); } }
        public bool IsOptional { get { return (bool)GetValue(IsOptionalProperty); } set { SetValue(IsOptionalProperty, value); } }
        public ParameterVisibility Visibility { get { return (ParameterVisibility)GetValue(VisibilityProperty); } set { SetValue(VisibilityProperty, value); } }
        public object Value { get { return GetValue(ValueProperty); } set { SetValue(ValueProperty, value); } }

        /// <summary>The type of the parameter's value.</summary>
        public abstract Type Type { get; }

        protected override Type GetValueType(MetaProperty property)
        {
            return property == ValueProperty ? Type : property.PropertyType;
        }
    }

    public abstract class Parameter<T> : Parameter
    {
        public new T Value { get { return base.Value is T ? (T)base.Value : default(T); } set { base.Value = value; } }
        public override Type Type { get { return typeof(T); } }
    }

    public class BoolParameter : Parameter<bool> { }
    public class StringParameter : Parameter<string> { }
    /// <summary>Whether the selected features only are reported on.</summary>
    public class UseSelectedParameter : Parameter<bool> { }

    public interface IEnumParameter
    {
        string GetValueAlias(object value);
    }

    /// <summary>A choice among an enumeration's values; each is shown by its name.</summary>
    public class EnumParameter<TEnum> : Parameter<TEnum>, IEnumParameter where TEnum : struct
    {
        public string GetValueAlias(object value) { return value.ToString(); }
    }

    public class ShapeTypeParameter : EnumParameter<ShapeType> { }

    /// <summary>A layer of the map the template reports on, kept by its name.</summary>
    public interface ILayerReference
    {
        string Text { get; set; }
        IFeatureLayer GetFeatureLayer();
        IFeatureClass GetFeatureClass();
    }

    public class LayerParameter : Parameter<ILayerReference>
    {
        public static readonly MetaProperty ShapeTypeProperty = MetaProperty.Register("ShapeType", typeof(LayerParameter), typeof(ShapeType), new MetaProperty.Metadata(ShapeType.Any, MetaPropertyOptions.None));
        public static readonly MetaProperty LayerTypeProperty = MetaProperty.Register("LayerType", typeof(LayerParameter), typeof(LayerType), new MetaProperty.Metadata(LayerType.AnyLayer, MetaPropertyOptions.None));

        public ShapeType ShapeType { get { return (ShapeType)GetValue(ShapeTypeProperty); } set { SetValue(ShapeTypeProperty, value); } }
        public LayerType LayerType { get { return (LayerType)GetValue(LayerTypeProperty); } set { SetValue(LayerTypeProperty, value); } }
    }

    /// <summary>A field chosen for a template field, and the alias the report shows.</summary>
    public class FieldParameterValue
    {
        [XmlAttribute] public string Name { get; set; }
        [XmlAttribute] public string Alias { get; set; }
    }

    /// <summary>Fields (Count of them) of the layer that the layer parameter named holds.</summary>
    public class FieldsParameter : Parameter<FieldParameterValue[]>
    {
        public static readonly MetaProperty LayerParameterProperty = MetaProperty.Register("LayerParameter", typeof(FieldsParameter), typeof(string));
        public static readonly MetaProperty CountProperty = MetaProperty.Register("Count", typeof(FieldsParameter), typeof(int), new MetaProperty.Metadata(1, MetaPropertyOptions.None));
        public static readonly MetaProperty UseAliasProperty = MetaProperty.Register("UseAlias", typeof(FieldsParameter), typeof(bool), new MetaProperty.Metadata(false, MetaPropertyOptions.None));
        public static readonly MetaProperty TypesProperty = MetaProperty.Register("Types", typeof(FieldsParameter), typeof(FieldTypes), new MetaProperty.Metadata(FieldTypes.Any, MetaPropertyOptions.None));

        public string LayerParameter { get { return (string)GetValue(LayerParameterProperty); } set { SetValue(LayerParameterProperty, value); } }
        public int Count { get { return (int)GetValue(CountProperty); } set { SetValue(CountProperty, value); } }
        public bool UseAlias { get { return (bool)GetValue(UseAliasProperty); } set { SetValue(UseAliasProperty, value); } }
        public FieldTypes Types { get { return (FieldTypes)GetValue(TypesProperty); } set { SetValue(TypesProperty, value); } }
    }

    /// <summary>The BA data layer a template summarizes.</summary>
    public interface IBdsReference
    {
        DesktopBdsReference GetDesktopReference();
    }

    public class BdsParameter : Parameter<IBdsReference> { }

    public enum LocatorStoresFilterType { All, ByCategory, ByNameAddress, ByGeography, ID, Name }
    public enum LocatorPointsFilterType { All, ByAddress, ByRectangle, Distance, Count }

    public class LocatorStoresFilter
    {
        public LocatorStoresFilterType Type { get; set; }
        public object Value { get; set; }
    }

    public class LocatorPointsFilter
    {
        public LocatorPointsFilterType Type { get; set; }
        public double Value { get; set; }
        public ESRI.ArcGIS.esriSystem.esriUnits Units { get; set; }
    }

    /// <summary>Which stores of the layer named the locator reports on, found by its ID and name fields.</summary>
    public class LocatorStoresFilterParameter : Parameter<LocatorStoresFilter>
    {
        public static readonly MetaProperty LayerParameterProperty = MetaProperty.Register("LayerParameter", typeof(LocatorStoresFilterParameter), typeof(string));
        public static readonly MetaProperty IDFieldProperty = MetaProperty.Register("IDField", typeof(LocatorStoresFilterParameter), typeof(string));
        public static readonly MetaProperty NameFieldProperty = MetaProperty.Register("NameField", typeof(LocatorStoresFilterParameter), typeof(string));

        public string LayerParameter { get { return (string)GetValue(LayerParameterProperty); } set { SetValue(LayerParameterProperty, value); } }
        public string IDField { get { return (string)GetValue(IDFieldProperty); } set { SetValue(IDFieldProperty, value); } }
        public string NameField { get { return (string)GetValue(NameFieldProperty); } set { SetValue(NameFieldProperty, value); } }
    }

    /// <summary>Which businesses around the stores the locator lists.</summary>
    public class LocatorPointsFilterParameter : Parameter<LocatorPointsFilter>
    {
        public static readonly MetaProperty LayerParameterProperty = MetaProperty.Register("LayerParameter", typeof(LocatorPointsFilterParameter), typeof(string));

        public string LayerParameter { get { return (string)GetValue(LayerParameterProperty); } set { SetValue(LayerParameterProperty, value); } }
    }

    /// <summary>A field a calculator reads: the name it maps to in the data.</summary>
    public class FieldMeta : MetaElement
    {
        public static readonly MetaProperty MapToProperty = MetaProperty.Register("MapTo", typeof(FieldMeta), typeof(string));
        public string MapTo { get { return (string)GetValue(MapToProperty); } set { SetValue(MapToProperty, value); } }
    }

    /// <summary>A field a calculator works out from others.</summary>
    public class CalculatedField : MetaElement
    {
        public static readonly MetaProperty UsedFieldsProperty = MetaProperty.Register("UsedFields", typeof(CalculatedField), typeof(string));
        public string[] UsedFields { get { return ((string)GetValue(UsedFieldsProperty) ?? "").Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries); } }
    }

    /// <summary>A part of a template that works out its data.</summary>
    public abstract class CalculatorMeta : MetaElement
    {
        /// <summary>The template the calculator belongs to.</summary>
        internal FusionReportMeta Owner { get; set; }
    }

    /// <summary>The data a demographic calculator summarizes: the BA data's variables.</summary>
    public class DataMeta : MetaElement
    {
        public ICollection<string> GetSummarizations()
        {
            return new HashSet<string>(DataCollectionHelper.GetVariables().Select(v => v.Name));
        }
    }

    public class DemographicMeta : CalculatorMeta
    {
        public static readonly MetaProperty FieldsProperty = MetaProperty.Register("Fields", typeof(DemographicMeta), typeof(MetaCollection<FieldMeta>));
        public static readonly MetaProperty CalculatedFieldsProperty = MetaProperty.Register("CalculatedFields", typeof(DemographicMeta), typeof(MetaCollection<CalculatedField>));

        public DataMeta Data { get { return new DataMeta(); } }
        public MetaCollection<FieldMeta> Fields { get { return (MetaCollection<FieldMeta>)GetValue(FieldsProperty) ?? new MetaCollection<FieldMeta>(); } }
        public MetaCollection<CalculatedField> CalculatedFields { get { return (MetaCollection<CalculatedField>)GetValue(CalculatedFieldsProperty) ?? new MetaCollection<CalculatedField>(); } }
    }

    /// <summary>Lists the businesses near the stores of the layer that the template's layer parameter names.</summary>
    public class LocatorMeta : CalculatorMeta
    {
        public static readonly MetaProperty LayerParameterProperty = MetaProperty.Register("LayerParameter", typeof(LocatorMeta), typeof(string));
        public static readonly MetaProperty StoreFieldsProperty = MetaProperty.Register("StoreFields", typeof(LocatorMeta), typeof(MetaCollection<FieldMeta>));

        public string LayerParameter { get { return (string)GetValue(LayerParameterProperty); } set { SetValue(LayerParameterProperty, value); } }
        public MetaCollection<FieldMeta> StoreFields { get { return (MetaCollection<FieldMeta>)GetValue(StoreFieldsProperty) ?? new MetaCollection<FieldMeta>(); } }

        public ILayerReference Stores
        {
            get
            {
                Parameter p;
                return Owner != null && Owner.Parameters.TryGetValue(LayerParameter, out p) ? ((LayerParameter)p).Value : null;
            }
        }
    }

    public class StaticImageMeta
    {
        public string Name { get; set; }
    }

    /// <summary>A report template's description: its title, the parameters it asks for, its calculators.</summary>
    public class FusionReportMeta : MetaElement
    {
        public static readonly MetaProperty TitleProperty = MetaProperty.Register("Title", typeof(FusionReportMeta), typeof(string));
        public static readonly MetaProperty SubtitleProperty = MetaProperty.Register("Subtitle", typeof(FusionReportMeta), typeof(string));
        public static readonly MetaProperty ParametersProperty = MetaProperty.Register("Parameters", typeof(FusionReportMeta), typeof(MetaCollection<Parameter>));
        public static readonly MetaProperty CalculatorsProperty = MetaProperty.Register("Calculators", typeof(FusionReportMeta), typeof(MetaCollection<CalculatorMeta>));

        public FusionReportMeta()
        {
            SetValue(ParametersProperty, new MetaCollection<Parameter>());
            SetValue(CalculatorsProperty, new MetaCollection<CalculatorMeta>());
            StaticImages = new List<StaticImageMeta>();
        }

        public string Title { get { return (string)GetValue(TitleProperty); } set { SetValue(TitleProperty, value); } }
        public string Subtitle { get { return (string)GetValue(SubtitleProperty); } set { SetValue(SubtitleProperty, value); } }
        public MetaCollection<Parameter> Parameters { get { return (MetaCollection<Parameter>)GetValue(ParametersProperty); } }
        public MetaCollection<CalculatorMeta> Calculators { get { return (MetaCollection<CalculatorMeta>)GetValue(CalculatorsProperty); } }
        /// <summary>The images of the template's folder.</summary>
        public List<StaticImageMeta> StaticImages { get; private set; }

        /// <summary>Reads the template's description file (no name: the one its folder holds; none: an empty template).</summary>
        public static FusionReportMeta Deserialize(FileContainer container, string fileName, IBdsService bdsService = null)
        {
            fileName = fileName ?? FusionReportMetaHeader.MetaFileName(container);
            var meta = new FusionReportMeta { Name = container.Name, Title = container.Name };
            if (container.Contains(fileName))
            {
                meta.ReadXml(FusionReportMetaHeader.ReadRoot(container, fileName), null);
            }
            foreach (CalculatorMeta c in meta.Calculators)
                c.Owner = meta;
            string[] images = { ".png", ".jpg", ".bmp", ".gif" };
            meta.StaticImages.AddRange(container.Names.Where(f => images.Contains(Path.GetExtension(f).ToLowerInvariant())).Select(f => new StaticImageMeta { Name = f }));
            return meta;
        }
    }

    /// <summary>What a report template's folder says of it: its name, type, category and title, and its description file.</summary>
    public class FusionReportMetaHeader
    {
        public string Name { get; private set; }
        public string Type { get; private set; }
        public string Category { get; private set; }
        public string Title { get; private set; }
        public FileContainer Directory { get; private set; }
        public string FileName { get; private set; }
        /// <summary>Whether the template serves a special report only (not listed to be run on its own).</summary>
        public bool IsSpecial { get; private set; }

        /// <summary>The root element of the container's XML file.</summary>
        internal static XmlElement ReadRoot(FileContainer container, string fileName)
        {
            var document = new XmlDocument();
            using (Stream s = container.OpenRead(fileName))
                document.Load(s);
            return document.DocumentElement;
        }

        internal static string MetaFileName(FileContainer container)
        {
            return container.Contains("fusion metadata.xml") ? "fusion metadata.xml" : "metadata.xml";
        }

        /// <summary>The header of the template in the folder (its template.xml), or null where the folder holds no template.</summary>
        public static FusionReportMetaHeader FromDirectory(string folder)
        {
            dalraRa.ReportingRuntime.ReportTemplateMetadata metadata = dalraRa.ReportingRuntime.ReportTemplateMetadata.Load(folder);
            if (metadata == null)
                return null;
            var container = new FileBasedFileContainer(folder);
            return new FusionReportMetaHeader
            {
                Name = Path.GetFileName(folder),
                Type = metadata.Type ?? "Custom",
                Category = metadata.Category ?? "",
                Title = metadata.Title ?? Path.GetFileName(folder),
                Directory = container,
                FileName = MetaFileName(container)
            };
        }

        /// <summary>The header a template description file gives (its root's Name, Title and Category), or null without one.</summary>
        public static FusionReportMetaHeader FromFile(FileContainer container, string fileName)
        {
            if (container == null || !container.Contains(fileName))
                return null;
            XmlElement root = ReadRoot(container, fileName);
            string name = root.GetAttribute("Name");
            return new FusionReportMetaHeader
            {
                Name = name,
                Type = "Custom",
                Category = root.GetAttribute("Category"),
                Title = root.HasAttribute("Title") ? root.GetAttribute("Title") : name,
                Directory = container,
                FileName = fileName
            };
        }

        public static FusionReportMetaHeader FromFile(string path)
        {
            return FromFile(new FileBasedFileContainer(Path.GetDirectoryName(path)), Path.GetFileName(path));
        }
    }
}

namespace dalraRa.ReportingRuntime
{
    /// <summary>The Fusion report engine, which is not rebuilt: Run writes, in the output folder, the report in each
    /// format asked for, listing the template's title and its parameters' values, and the report's metadata (its report
    /// file: the first of those).</summary>
    public class FusionReportBuilder
    {
        private readonly dalraRa.ReportTemplates.FusionReportMeta m_meta;

        public FusionReportBuilder(dalraRa.ReportTemplates.FusionReportMeta meta) { m_meta = meta; }

        public string[] Formats { get; set; }
        public ESRI.ArcGIS.Geometry.IGeometry AnalysisExtent { get; set; }
        public ESRI.ArcGIS.esriSystem.ITrackCancel TrackCancel { get; set; }
        public string OutputFolder { get; set; }
        public ReportMetadata CreatedMetadata { get; private set; }

        public void Run()
        {
            Directory.CreateDirectory(OutputFolder);
            var text = new System.Text.StringBuilder();
            text.AppendLine("Fusion report: " + m_meta.Title);
            text.AppendLine("Subtitle = " + m_meta.Subtitle);
            foreach (dalraRa.ReportTemplates.Parameter p in m_meta.Parameters)
                text.AppendLine(p.Name + " = " + ValueText(p.Value));
            text.AppendLine("AnalysisExtent = " + (AnalysisExtent == null ? "none" : "set"));
            string name = Path.GetFileName(OutputFolder);
            CreatedMetadata = new ReportMetadata { SubTitle = m_meta.Subtitle };
            CreatedMetadata.Report.Title = m_meta.Title;
            CreatedMetadata.Report.TemplateName = m_meta.Name;
            foreach (string format in Formats ?? new string[0])
            {
                string file = Path.Combine(OutputFolder, name + "." + format);
                File.WriteAllText(file, text.ToString());
                CreatedMetadata.ExportedReports.Add(file);
            }
            CreatedMetadata.Report.FileName = Path.GetFileName(CreatedMetadata.ExportedReports.FirstOrDefault());
            CreatedMetadata.Serialize(OutputFolder);
            StandInLog.Add("Fusion report engine wrote " + OutputFolder);
        }

        private static string ValueText(object value)
        {
            if (value is dalraRa.ReportTemplates.ILayerReference)
                return ((dalraRa.ReportTemplates.ILayerReference)value).Text;
            if (value is dalraRa.ReportTemplates.FieldParameterValue[])
                return string.Join(",", ((dalraRa.ReportTemplates.FieldParameterValue[])value).Select(f => f == null ? "" : f.Name));
            return Convert.ToString(value, CultureInfo.InvariantCulture);
        }
    }
}
