// Stand-in for the host map program's object model (ArcObjects, ESRI.ArcGIS.Geodatabase): fields, tables and
// feature classes held in memory and read from small CSV files (a SHAPE column in WKT, or X/Y columns),
// rows, cursors, query filters with simple where-clauses, selection sets, workspaces and datasets with paths.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using ESRI.ArcGIS.esriSystem;
using ESRI.ArcGIS.Geometry;

namespace ESRI.ArcGIS.Geodatabase
{
    public enum esriFieldType
    {
        esriFieldTypeSmallInteger = 0,
        esriFieldTypeInteger = 1,
        esriFieldTypeSingle = 2,
        esriFieldTypeDouble = 3,
        esriFieldTypeString = 4,
        esriFieldTypeDate = 5,
        esriFieldTypeOID = 6,
        esriFieldTypeGeometry = 7,
        esriFieldTypeBlob = 8
    }

    public enum esriSpatialRelEnum
    {
        esriSpatialRelUndefined = 0,
        esriSpatialRelIntersects = 1,
        esriSpatialRelIndexIntersects = 10,
        esriSpatialRelContains = 8,
        esriSpatialRelWithin = 7
    }

    public interface IField
    {
        string Name { get; }
        string AliasName { get; }
        esriFieldType Type { get; }
        int Length { get; }
    }

    public interface IFieldEdit : IField
    {
        new string Name { get; set; }
        new esriFieldType Type { get; set; }
        new int Length { get; set; }
        string Name_2 { set; }
        string AliasName_2 { set; }
        esriFieldType Type_2 { set; }
        int Length_2 { set; }
    }

    /// <summary>A field; as a geoprocessing value, its name.</summary>
    public class FieldClass : IFieldEdit, ESRI.ArcGIS.Geoprocessing.IGPValue
    {
        public string GetAsText() { return Name; }
        public IGPMessage SetAsText(string text) { Name = text; return null; }
        public bool IsEmpty() { return string.IsNullOrEmpty(Name); }
        public void Empty() { Name = null; }

        private string m_alias;
        public string Name { get; set; }
        public string AliasName { get { return m_alias ?? Name; } }
        public esriFieldType Type { get; set; }
        public int Length { get; set; }
        public string Name_2 { set { Name = value; } }
        public string AliasName_2 { set { m_alias = value; } }
        public esriFieldType Type_2 { set { Type = value; } }
        public int Length_2 { set { Length = value; } }
    }

    public interface IFields
    {
        int FieldCount { get; }
        IField get_Field(int index);
        int FindField(string name);
    }

    public interface IFieldsEdit : IFields
    {
        void AddField(IField field);
    }

    public class FieldsClass : IFieldsEdit, IClone
    {
        private readonly List<IField> m_fields = new List<IField>();
        public int FieldCount { get { return m_fields.Count; } }
        public IField get_Field(int index) { return m_fields[index]; }
        public int FindField(string name)
        {
            return m_fields.FindIndex(f => string.Equals(f.Name, name, StringComparison.OrdinalIgnoreCase));
        }
        public void AddField(IField field) { m_fields.Add(field); }
        public IClone Clone()
        {
            FieldsClass copy = new FieldsClass();
            copy.m_fields.AddRange(m_fields);
            return copy;
        }
        public bool IsEqual(IClone other)
        {
            FieldsClass o = other as FieldsClass;
            return o != null && o.m_fields.SequenceEqual(m_fields);
        }
    }

    /// <summary>Fields of a layer or table, as the host's field pickers read them.</summary>
    public interface ITableFields : IFields
    {
        ESRI.ArcGIS.Carto.IFieldInfo get_FieldInfo(int index);
    }

    public interface IFeatureWorkspace
    {
        ITable OpenTable(string name);
        IFeatureClass OpenFeatureClass(string name);
    }

    public enum esriRelCardinality { esriRelCardinalityOneToOne = 1, esriRelCardinalityOneToMany = 2, esriRelCardinalityManyToMany = 3 }

    public interface IRelationshipClass
    {
        IObjectClass OriginClass { get; }
        IObjectClass DestinationClass { get; }
    }

    public interface IMemoryRelationshipClassFactory
    {
        IRelationshipClass Open(string name, IObjectClass originClass, string originKey, IObjectClass destinationClass,
            string destinationKey, string forwardLabel, string backwardLabel, esriRelCardinality cardinality);
    }

    public class MemoryRelationshipClassFactory : IMemoryRelationshipClassFactory
    {
        private class Relationship : IRelationshipClass
        {
            public IObjectClass OriginClass { get; set; }
            public IObjectClass DestinationClass { get; set; }
        }

        public IRelationshipClass Open(string name, IObjectClass originClass, string originKey, IObjectClass destinationClass,
            string destinationKey, string forwardLabel, string backwardLabel, esriRelCardinality cardinality)
        {
            // Keeps only the two classes in this stub: the key fields, labels and cardinality are
            // ignored, while ArcObjects builds the join on originKey and destinationKey.
            return new Relationship { OriginClass = originClass, DestinationClass = destinationClass };
        }
    }

    public interface IWorkspaceFactory
    {
        IUID GetClassID();
        IWorkspace OpenFromFile(string path, int hWnd);
    }

    /// <summary>The stand-in's one kind of workspace: a folder of CSV files.</summary>
    public class CsvWorkspaceFactoryClass : IWorkspaceFactory
    {
        public const string CLSID = "{5B0A7C5E-1D43-4E61-9A39-CC3D4A0C0F11}";
        public IUID GetClassID() { return new UIDClass { Value = CLSID }; }
        public IWorkspace OpenFromFile(string path, int hWnd) { return System.IO.Directory.Exists(path) ? new CsvWorkspace(path) : null; }
    }

    public interface IWorkspace
    {
        string PathName { get; }
        IWorkspaceFactory WorkspaceFactory { get; }
    }

    public class CsvWorkspace : IWorkspace, IFeatureWorkspace
    {
        public CsvWorkspace(string path) { PathName = path; }
        public string PathName { get; private set; }
        public IWorkspaceFactory WorkspaceFactory { get { return new CsvWorkspaceFactoryClass(); } }

        /// <summary>The CSV file of that name in the folder, or null.</summary>
        public IFeatureClass OpenFeatureClass(string name)
        {
            string path = System.IO.Path.Combine(PathName, name);
            // A missing file gives null in this stub, unlike ArcObjects, whose OpenFeatureClass
            // throws when it cannot open the name.
            return System.IO.File.Exists(path) ? new FeatureClassCsv(path) : null;
        }

        public ITable OpenTable(string name) { return (ITable)OpenFeatureClass(name); }
    }

    public interface IDataset
    {
        string Name { get; }
        string BrowseName { get; set; }
        IWorkspace Workspace { get; }
        void Delete();
    }

    public interface IGeoDataset
    {
        ISpatialReference SpatialReference { get; }
        IEnvelope Extent { get; }
    }

    public interface IMetadata
    {
        IPropertySet Metadata { get; set; }
    }

    public interface IRow
    {
        IFields Fields { get; }
        int OID { get; }
        object get_Value(int index);
        void set_Value(int index, object value);
        ITable Table { get; }
        void Store();
    }

    public interface IFeature : IRow
    {
        IGeometry Shape { get; set; }
        IGeometry ShapeCopy { get; }
        IObjectClass Class { get; }
        ESRI.ArcGIS.Geometry.IEnvelope Extent { get; }
    }

    public interface IObjectClass
    {
        string AliasName { get; }
    }

    public interface ICursor
    {
        IRow NextRow();
    }

    public interface IFeatureCursor
    {
        IFeature NextFeature();
    }

    public interface IQueryFilter
    {
        string WhereClause { get; set; }
        string SubFields { get; set; }
        void AddField(string name);
    }

    public interface ISpatialFilter : IQueryFilter
    {
        IGeometry Geometry { get; set; }
        esriSpatialRelEnum SpatialRel { get; set; }
        string GeometryField { get; set; }
    }

    public class QueryFilterClass : IQueryFilter, IClone
    {
        public string WhereClause { get; set; }
        public string SubFields { get; set; }

        public void AddField(string name)
        {
            if (string.IsNullOrEmpty(name))
                return;
            SubFields = string.IsNullOrEmpty(SubFields) || SubFields == "*" ? name : SubFields + "," + name;
        }

        public virtual IClone Clone() { return (IClone)MemberwiseClone(); }

        public virtual bool IsEqual(IClone other)
        {
            QueryFilterClass o = other as QueryFilterClass;
            return o != null && o.GetType() == GetType() && o.WhereClause == WhereClause && o.SubFields == SubFields;
        }

        /// <summary>Whether a row passes the where-clause: comparisons (=, &lt;&gt;, &lt;, &gt;, &lt;=, &gt;=, IN, LIKE,
        /// IS [NOT] NULL) joined by AND / OR.</summary>
        public virtual bool Matches(IRow row)
        {
            return WhereClauseEvaluator.Evaluate(WhereClause, row);
        }
    }

    public class QueryFilter : QueryFilterClass
    {
    }

    public class SpatialFilterClass : QueryFilterClass, ISpatialFilter
    {
        public IGeometry Geometry { get; set; }
        public esriSpatialRelEnum SpatialRel { get; set; }
        public string GeometryField { get; set; }

        public override bool IsEqual(IClone other)
        {
            SpatialFilterClass o = other as SpatialFilterClass;
            return base.IsEqual(other) && o.Geometry == Geometry && o.SpatialRel == SpatialRel;
        }

        /// <summary>
        /// SpatialRel and GeometryField are ignored in this stub. A filter with no geometry, or a
        /// row with no shape, passes. A polygon filter against a point tests containment, and every
        /// other pair only tests envelope overlap. ArcObjects applies the chosen spatial relation
        /// to the shapes themselves.
        /// </summary>
        public override bool Matches(IRow row)
        {
            if (!base.Matches(row))
                return false;
            IFeature feature = row as IFeature;
            if (Geometry == null || feature == null || feature.Shape == null)
                return true;
            IPolygon area = Geometry as IPolygon;
            IPoint point = feature.Shape as IPoint;
            if (area != null && point != null)
                return area.Contains(point);
            return ((EnvelopeClass)Geometry.Envelope).Intersects(feature.Shape.Envelope);
        }
    }

    public class SpatialFilter : SpatialFilterClass
    {
    }

    internal static class WhereClauseEvaluator
    {
        private static readonly Regex Comparison = new Regex(
            @"^\s*""?\[?(?<field>[A-Za-z_][\w\.]*)\]?""?\s*(?<op>=|<>|!=|<=|>=|<|>|\bNOT\s+IN\b|\bIN\b|\bLIKE\b|\bIS\s+NOT\s+NULL\b|\bIS\s+NULL\b)\s*(?<value>.*?)\s*$",
            RegexOptions.IgnoreCase);

        public static bool Evaluate(string where, IRow row)
        {
            if (string.IsNullOrWhiteSpace(where))
                return true;
            string w = where.Trim();
            while (w.StartsWith("(") && Closing(w, 0) == w.Length - 1)
                w = w.Substring(1, w.Length - 2).Trim();
            int split = FindTopLevel(w, " OR ");
            if (split >= 0)
                return Evaluate(w.Substring(0, split), row) || Evaluate(w.Substring(split + 4), row);
            split = FindTopLevel(w, " AND ");
            if (split >= 0)
                return Evaluate(w.Substring(0, split), row) && Evaluate(w.Substring(split + 5), row);
            if (w.StartsWith("NOT ", StringComparison.OrdinalIgnoreCase))
                return !Evaluate(w.Substring(4), row);
            if (w == "1=1" || w == "1 = 1")
                return true;

            Match m = Comparison.Match(w);
            if (!m.Success)
                throw new ArgumentException("Unsupported where-clause: " + where);
            int index = row.Fields.FindField(m.Groups["field"].Value);
            if (index < 0)
                throw new ArgumentException("Field not found: " + m.Groups["field"].Value);
            object value = row.get_Value(index);
            string op = Regex.Replace(m.Groups["op"].Value.ToUpperInvariant(), @"\s+", " ");
            if (op == "IS NULL")
                return IsNull(value);
            if (op == "IS NOT NULL")
                return !IsNull(value);
            if (op == "IN" || op == "NOT IN")
            {
                string list = m.Groups["value"].Value.Trim().TrimStart('(').TrimEnd(')');
                bool found = SplitList(list).Any(v => Compare(value, v) == 0);
                return op == "IN" ? found : !found;
            }
            string literal = m.Groups["value"].Value;
            if (op == "LIKE")
            {
                string pattern = "^" + Regex.Escape(Unquote(literal)).Replace("%", ".*").Replace("_", ".") + "$";
                return !IsNull(value) && Regex.IsMatch(Convert.ToString(value, CultureInfo.InvariantCulture), pattern, RegexOptions.IgnoreCase);
            }
            if (IsNull(value))
                return false;
            int c = Compare(value, literal);
            switch (op)
            {
                case "=": return c == 0;
                case "<>":
                case "!=": return c != 0;
                case "<": return c < 0;
                case ">": return c > 0;
                case "<=": return c <= 0;
                default: return c >= 0;
            }
        }

        private static bool IsNull(object value)
        {
            return value == null || value is DBNull;
        }

        private static int Closing(string s, int open)
        {
            int depth = 0;
            bool quoted = false;
            for (int i = open; i < s.Length; i++)
            {
                if (s[i] == '\'') quoted = !quoted;
                if (quoted) continue;
                if (s[i] == '(') depth++;
                if (s[i] == ')' && --depth == 0) return i;
            }
            return -1;
        }

        private static int FindTopLevel(string s, string token)
        {
            int depth = 0;
            bool quoted = false;
            for (int i = 0; i <= s.Length - token.Length; i++)
            {
                char ch = s[i];
                if (ch == '\'') quoted = !quoted;
                if (quoted) continue;
                if (ch == '(') depth++;
                else if (ch == ')') depth--;
                else if (depth == 0 && string.Compare(s, i, token, 0, token.Length, StringComparison.OrdinalIgnoreCase) == 0)
                    return i;
            }
            return -1;
        }

        private static IEnumerable<string> SplitList(string list)
        {
            return Regex.Matches(list, @"'(?:[^']|'')*'|[^,\s]+").Cast<Match>().Select(x => x.Value);
        }

        private static string Unquote(string literal)
        {
            string l = literal.Trim();
            if (l.Length >= 2 && l[0] == '\'' && l[l.Length - 1] == '\'')
                return l.Substring(1, l.Length - 2).Replace("''", "'");
            return l;
        }

        private static int Compare(object value, string literal)
        {
            string text = Unquote(literal);
            double a, b;
            if (!(value is string) && double.TryParse(Convert.ToString(value, CultureInfo.InvariantCulture), NumberStyles.Float, CultureInfo.InvariantCulture, out a)
                && double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out b))
                return a.CompareTo(b);
            return string.Compare(Convert.ToString(value, CultureInfo.InvariantCulture), text, StringComparison.OrdinalIgnoreCase);
        }
    }

    public interface ISelectionSet
    {
        int Count { get; }
        IEnumIDs IDs { get; }
        void Add(int oid);
        void Search(IQueryFilter filter, bool recycling, out ICursor cursor);
    }

    public interface IEnumIDs
    {
        int Next();
        void Reset();
    }

    public interface ITable : IDataset
    {
        IFields Fields { get; }
        int FindField(string name);
        ICursor Search(IQueryFilter filter, bool recycling);
        int RowCount(IQueryFilter filter);
        ISelectionSet Select(IQueryFilter filter, esriSelectionType type, esriSelectionOption option, IWorkspace workspace);
        void AddField(IField field);
        IRow GetRow(int oid);
    }

    public enum esriSelectionType { esriSelectionTypeIDSet = 1, esriSelectionTypeSnapshot = 2, esriSelectionTypeHybrid = 3 }
    public enum esriSelectionOption { esriSelectionOptionNormal = 1, esriSelectionOptionOnlyOne = 2, esriSelectionOptionEmpty = 3 }

    public interface IFeatureClass : ITable, IObjectClass, IGeoDataset
    {
        string ShapeFieldName { get; }
        esriGeometryType ShapeType { get; }
        string OIDFieldName { get; }
        new IFeatureCursor Search(IQueryFilter filter, bool recycling);
        int FeatureCount(IQueryFilter filter);
        IFeature GetFeature(int oid);
        IEnumerable<IFeature> Features { get; }
    }

    public class RowClass : IFeature
    {
        private readonly FeatureClassCsv m_owner;
        private readonly List<object> m_values;

        internal RowClass(FeatureClassCsv owner, int oid, List<object> values)
        {
            m_owner = owner;
            OID = oid;
            m_values = values;
        }

        public IFields Fields { get { return m_owner.Fields; } }
        public int OID { get; private set; }
        public ITable Table { get { return m_owner; } }
        public IObjectClass Class { get { return m_owner; } }
        public IGeometry Shape { get; set; }
        public ESRI.ArcGIS.Geometry.IEnvelope Extent { get { return Shape == null ? new ESRI.ArcGIS.Geometry.EnvelopeClass() : Shape.Envelope; } }
        /// <summary>
        /// Returns the same geometry object in this stub, not a copy as ArcObjects does, so
        /// changing the result changes the feature's Shape.
        /// </summary>
        public IGeometry ShapeCopy { get { return Shape; } }

        public object get_Value(int index)
        {
            if (index == m_owner.ShapeIndex)
                return Shape;
            if (index == 0)
                return OID;
            return index < m_values.Count ? m_values[index] : DBNull.Value;
        }

        /// <summary>
        /// Takes any value without checking the field type in this stub. Writing at the shape index
        /// or at index 0 changes neither Shape nor OID, because get_Value reads those two apart
        /// from the stored list. In ArcObjects, setting the shape field sets the feature's
        /// geometry.
        /// </summary>
        public void set_Value(int index, object value)
        {
            while (m_values.Count <= index)
                m_values.Add(DBNull.Value);
            m_values[index] = value;
        }

        /// <summary>
        /// Does nothing in this stub, while ArcObjects writes the row's edits to its table here.
        /// Values given to set_Value already sit in the row's own list, so they are seen at once
        /// without Store.
        /// </summary>
        public void Store() { }
    }

    internal class ListCursor : ICursor, IFeatureCursor
    {
        private readonly IEnumerator<IFeature> m_rows;
        public ListCursor(IEnumerable<IFeature> rows) { m_rows = rows.ToList().GetEnumerator(); }
        public IRow NextRow() { return NextFeature(); }
        public IFeature NextFeature() { return m_rows.MoveNext() ? m_rows.Current : null; }
    }

    public class SelectionSetClass : ISelectionSet
    {
        private readonly IFeatureClass m_table;
        private readonly List<int> m_ids = new List<int>();

        public SelectionSetClass(IFeatureClass table) { m_table = table; }

        public int Count { get { return m_ids.Count; } }
        public IEnumIDs IDs { get { return new EnumIDs(m_ids); } }
        public void Add(int oid) { if (!m_ids.Contains(oid)) m_ids.Add(oid); }

        public void Search(IQueryFilter filter, bool recycling, out ICursor cursor)
        {
            QueryFilterClass f = filter as QueryFilterClass;
            cursor = new ListCursor(m_ids.Select(m_table.GetFeature).Where(r => f == null || f.Matches(r)));
        }

        private class EnumIDs : IEnumIDs
        {
            private readonly List<int> m_ids;
            private int m_next;
            public EnumIDs(List<int> ids) { m_ids = ids; }
            public int Next() { return m_next < m_ids.Count ? m_ids[m_next++] : -1; }
            public void Reset() { m_next = 0; }
        }
    }

    /// <summary>A feature class (or table) read from a CSV file: the first line names the fields; a SHAPE
    /// column holds WKT, or X and Y columns make points; column types are read off the values.</summary>
    public class FeatureClassCsv : IFeatureClass, IMetadata, IClone, IDatasetEditInfo
    {
        private readonly FieldsClass m_fields = new FieldsClass();
        private readonly List<RowClass> m_rows = new List<RowClass>();

        /// <summary>Deletes the feature class's file.</summary>
        public void Delete() { File.Delete(Path); }

        /// <summary>A CSV feature class takes new fields.</summary>
        public bool CanEdit { get { return true; } }

        public FeatureClassCsv(string path)
        {
            Path = System.IO.Path.GetFullPath(path);
            Name = System.IO.Path.GetFileNameWithoutExtension(path);
            Workspace = new CsvWorkspace(System.IO.Path.GetDirectoryName(Path));
            Metadata = new PropertySetClass();
            string[] lines = File.ReadAllLines(path).Where(l => l.Trim().Length > 0).ToArray();
            string[] header = SplitCsv(lines[0]).Select(h => h.TrimStart('\u0001')).ToArray();
            List<string[]> records = lines.Skip(1).Select(SplitCsv).ToList();

            m_fields.AddField(new FieldClass { Name = "OBJECTID", Type = esriFieldType.esriFieldTypeOID, Length = 4 });
            int shapeColumn = Array.FindIndex(header, h => h.Equals("SHAPE", StringComparison.OrdinalIgnoreCase));
            int xColumn = Array.FindIndex(header, h => h.Equals("X", StringComparison.OrdinalIgnoreCase));
            int yColumn = Array.FindIndex(header, h => h.Equals("Y", StringComparison.OrdinalIgnoreCase));
            List<int> columns = new List<int>();
            for (int c = 0; c < header.Length; c++)
            {
                if (c == shapeColumn)
                    continue;
                string[] values = records.Select(r => c < r.Length ? r[c] : "").ToArray();
                m_fields.AddField(new FieldClass { Name = header[c], Type = TypeOf(values), Length = Math.Max(1, values.Select(v => v.TrimStart('\u0001').Length).DefaultIfEmpty(1).Max()) });
                columns.Add(c);
            }
            bool hasShape = shapeColumn >= 0 || (xColumn >= 0 && yColumn >= 0);
            if (hasShape)
            {
                m_fields.AddField(new FieldClass { Name = "Shape", Type = esriFieldType.esriFieldTypeGeometry });
                ShapeIndex = m_fields.FieldCount - 1;
            }
            else
                ShapeIndex = -1;

            int oid = 1;
            foreach (string[] record in records)
            {
                List<object> values = new List<object> { oid };
                for (int i = 0; i < columns.Count; i++)
                    values.Add(Parse(columns[i] < record.Length ? record[columns[i]] : "", m_fields.get_Field(i + 1).Type));
                RowClass row = new RowClass(this, oid++, values);
                if (shapeColumn >= 0)
                    row.Shape = WktReader.Read(record[shapeColumn].TrimStart('\u0001'));
                else if (hasShape)
                    row.Shape = new PointClass((double)Parse(record[xColumn], esriFieldType.esriFieldTypeDouble), (double)Parse(record[yColumn], esriFieldType.esriFieldTypeDouble));
                if (row.Shape != null)
                    row.Shape.SpatialReference = SpatialReference;
                m_rows.Add(row);
            }
            ShapeType = m_rows.Select(r => r.Shape).Where(s => s != null).Select(s => s.GeometryType).FirstOrDefault();
        }

        internal int ShapeIndex { get; private set; }
        public string Path { get; private set; }
        public string Name { get; private set; }
        public string BrowseName { get { return Name; } set { Name = value; } }
        public string AliasName { get { return Name; } }
        public IWorkspace Workspace { get; private set; }
        public IFields Fields { get { return m_fields; } }
        public string ShapeFieldName { get { return ShapeIndex >= 0 ? "Shape" : null; } }
        public string OIDFieldName { get { return "OBJECTID"; } }
        public esriGeometryType ShapeType { get; private set; }
        public ISpatialReference SpatialReference { get; } = new UnknownCoordinateSystemClass();
        public IPropertySet Metadata { get; set; }
        public IEnumerable<IFeature> Features { get { return m_rows; } }

        public IEnvelope Extent
        {
            get
            {
                IEnvelope[] all = m_rows.Where(r => r.Shape != null).Select(r => r.Shape.Envelope).ToArray();
                if (all.Length == 0)
                    return new EnvelopeClass();
                return new EnvelopeClass { XMin = all.Min(e => e.XMin), YMin = all.Min(e => e.YMin), XMax = all.Max(e => e.XMax), YMax = all.Max(e => e.YMax) };
            }
        }

        public int FindField(string name) { return m_fields.FindField(name); }

        /// <summary>
        /// recycling is ignored in this stub: each NextFeature gives its own row object. In
        /// ArcObjects, recycling true reuses one row object for every fetch.
        /// </summary>
        public IFeatureCursor Search(IQueryFilter filter, bool recycling)
        {
            return new ListCursor(Query(filter));
        }

        ICursor ITable.Search(IQueryFilter filter, bool recycling)
        {
            return new ListCursor(Query(filter));
        }

        public IEnumerable<IFeature> Query(IQueryFilter filter)
        {
            QueryFilterClass f = filter as QueryFilterClass;
            return m_rows.Where(r => f == null || f.Matches(r));
        }

        public int RowCount(IQueryFilter filter) { return Query(filter).Count(); }
        public int FeatureCount(IQueryFilter filter) { return RowCount(filter); }
        /// <summary>
        /// An OID with no row makes First throw InvalidOperationException in this stub, while
        /// ArcObjects reports the missing row through a COM error.
        /// </summary>
        public IFeature GetFeature(int oid) { return m_rows.First(r => r.OID == oid); }
        public IRow GetRow(int oid) { return GetFeature(oid); }

        public ISelectionSet Select(IQueryFilter filter, esriSelectionType type, esriSelectionOption option, IWorkspace workspace)
        {
            SelectionSetClass set = new SelectionSetClass(this);
            // type and workspace are ignored in this stub, and esriSelectionOptionOnlyOne still
            // adds every matching row, while ArcObjects selects just one row for that option.
            if (option != esriSelectionOption.esriSelectionOptionEmpty)
                foreach (IFeature f in Query(filter))
                    set.Add(f.OID);
            return set;
        }

        public void AddField(IField field)
        {
            if (m_fields.FindField(field.Name) >= 0)
                throw new ArgumentException("Field already exists: " + field.Name);
            m_fields.AddField(field);
        }

        public IClone Clone() { return this; }
        public bool IsEqual(IClone other) { return ReferenceEquals(this, other); }

        private static esriFieldType TypeOf(string[] values)
        {
            string[] filled = values.Where(v => v.Length > 0).ToArray();
            if (filled.Any(v => v[0] == '\u0001'))
                return esriFieldType.esriFieldTypeString;
            int i;
            double d;
            if (filled.Length > 0 && filled.All(v => int.TryParse(v, NumberStyles.Integer, CultureInfo.InvariantCulture, out i)))
                return esriFieldType.esriFieldTypeInteger;
            if (filled.Length > 0 && filled.All(v => double.TryParse(v, NumberStyles.Float, CultureInfo.InvariantCulture, out d)))
                return esriFieldType.esriFieldTypeDouble;
            return esriFieldType.esriFieldTypeString;
        }

        private static object Parse(string text, esriFieldType type)
        {
            text = text.TrimStart('\u0001');
            if (text.Length == 0 && type != esriFieldType.esriFieldTypeString)
                return DBNull.Value;
            switch (type)
            {
                case esriFieldType.esriFieldTypeInteger: return int.Parse(text, CultureInfo.InvariantCulture);
                case esriFieldType.esriFieldTypeDouble: return double.Parse(text, CultureInfo.InvariantCulture);
                default: return text;
            }
        }

        /// <summary>Splits a CSV line; a cell written in quotes is text, whatever it holds (marked by a leading '\u0001').</summary>
        private static string[] SplitCsv(string line)
        {
            List<string> cells = new List<string>();
            System.Text.StringBuilder cell = new System.Text.StringBuilder();
            bool quoted = false, wasQuoted = false;
            for (int i = 0; i < line.Length; i++)
            {
                char ch = line[i];
                if (ch == '"')
                {
                    if (quoted && i + 1 < line.Length && line[i + 1] == '"') { cell.Append('"'); i++; }
                    else { quoted = !quoted; wasQuoted = true; }
                }
                else if (ch == ',' && !quoted) { cells.Add((wasQuoted ? "\u0001" : "") + cell.ToString().Trim()); cell.Clear(); wasQuoted = false; }
                else cell.Append(ch);
            }
            cells.Add((wasQuoted ? "\u0001" : "") + cell.ToString().Trim());
            return cells.ToArray();
        }
    }

    public interface IFieldError
    {
        int FieldIndex { get; }
        esriFieldNameErrorType FieldError { get; }
    }

    public enum esriFieldNameErrorType
    {
        esriNoFieldError = 0,
        esriSQLReservedWord = 1,
        esriDuplicatedWord = 2,
        esriInvalidCharacter = 3,
        esriInvalidFieldNameLength = 4
    }

    public interface IEnumFieldError
    {
        IFieldError Next();
    }

    public interface IFieldChecker
    {
        IWorkspace InputWorkspace { get; set; }
        IWorkspace ValidateWorkspace { get; set; }
        void ValidateField(int index, IFields fields, out IEnumFieldError errors, out IFields fixedFields);
    }

    /// <summary>Checks a field name as a file geodatabase would: letters, digits and underscores, starting
    /// with a letter, at most 64 characters, no SQL reserved word, not twice in the table.</summary>
    public class FieldCheckerClass : IFieldChecker
    {
        /// <summary>
        /// A short fixed list in this stub, while ArcObjects checks names against the much longer
        /// reserved-word list of the validate workspace.
        /// </summary>
        private static readonly string[] Reserved = { "SELECT", "FROM", "WHERE", "AND", "OR", "NOT", "NULL", "TABLE", "ORDER", "BY", "GROUP", "IN", "IS", "LIKE" };

        public IWorkspace InputWorkspace { get; set; }
        public IWorkspace ValidateWorkspace { get; set; }

        public void ValidateField(int index, IFields fields, out IEnumFieldError errors, out IFields fixedFields)
        {
            // fixedFields is the same object that was passed in, with no name changed, while
            // ArcObjects hands back a copy of the fields in which invalid names are replaced by
            // valid ones.
            fixedFields = fields;
            errors = null;
            string name = fields.get_Field(index).Name ?? "";
            esriFieldNameErrorType error = esriFieldNameErrorType.esriNoFieldError;
            if (name.Length == 0 || name.Length > 64)
                error = esriFieldNameErrorType.esriInvalidFieldNameLength;
            else if (!Regex.IsMatch(name, "^[A-Za-z][A-Za-z0-9_]*$"))
                error = esriFieldNameErrorType.esriInvalidCharacter;
            else if (Reserved.Contains(name.ToUpperInvariant()))
                error = esriFieldNameErrorType.esriSQLReservedWord;
            else
                for (int i = 0; i < fields.FieldCount; i++)
                    if (i != index && string.Equals(fields.get_Field(i).Name, name, StringComparison.OrdinalIgnoreCase))
                        error = esriFieldNameErrorType.esriDuplicatedWord;
            if (error != esriFieldNameErrorType.esriNoFieldError)
                errors = new FieldErrors(new FieldErrorItem { FieldIndex = index, FieldError = error });
        }

        private class FieldErrorItem : IFieldError
        {
            public int FieldIndex { get; set; }
            public esriFieldNameErrorType FieldError { get; set; }
        }

        private class FieldErrors : IEnumFieldError
        {
            private readonly Queue<IFieldError> m_errors;
            public FieldErrors(params IFieldError[] errors) { m_errors = new Queue<IFieldError>(errors); }
            public IFieldError Next() { return m_errors.Count > 0 ? m_errors.Dequeue() : null; }
        }
    }
}
