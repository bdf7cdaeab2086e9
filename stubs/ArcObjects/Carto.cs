// Stand-in for the host map program's object model (ArcObjects, ESRI.ArcGIS.Carto): the map with its layers,
// feature layers over the stand-in's feature classes, and their selections.
using System;
using System.Collections.Generic;
using System.Linq;
using ESRI.ArcGIS.esriSystem;
using ESRI.ArcGIS.Geodatabase;
using ESRI.ArcGIS.Geometry;

namespace ESRI.ArcGIS.Carto
{
    /// <summary>
    /// Imitates the host's map model: a map whose layers are feature layers over feature classes,
    /// taking their fields, extent and metadata from that class and keeping a selection of object
    /// IDs. Label, renderer and page settings are only stored, since nothing is drawn.
    /// </summary>
    public interface ILayer
    {
        string Name { get; set; }
        bool Valid { get; }
        bool Visible { get; set; }
        double MaximumScale { get; set; }
        double MinimumScale { get; set; }
    }

    public enum esriLabelWhichFeatures { esriAllFeatures = 0, esriVisibleFeatures = 1, esriSelectedFeatures = 2 }

    /// <summary>How a layer's features are labelled (kept, not drawn: the map is not rendered).</summary>
    public interface IAnnotateLayerProperties
    {
        double AnnotationMaximumScale { get; set; }
        double AnnotationMinimumScale { get; set; }
        esriLabelWhichFeatures LabelWhichFeatures { get; set; }
    }

    public interface ILabelEngineLayerProperties
    {
        bool IsExpressionSimple { get; set; }
        string Expression { get; set; }
        ESRI.ArcGIS.Display.ITextSymbol Symbol { get; set; }
    }

    public class LabelEngineLayerPropertiesClass : ILabelEngineLayerProperties, IAnnotateLayerProperties
    {
        public bool IsExpressionSimple { get; set; }
        public string Expression { get; set; }
        public ESRI.ArcGIS.Display.ITextSymbol Symbol { get; set; }
        public double AnnotationMaximumScale { get; set; }
        public double AnnotationMinimumScale { get; set; }
        public esriLabelWhichFeatures LabelWhichFeatures { get; set; }
    }

    /// <summary>A layer's label classes.</summary>
    public interface IAnnotateLayerPropertiesCollection
    {
        int Count { get; }
        void Add(IAnnotateLayerProperties properties);
        void Clear();
    }

    public class AnnotateLayerPropertiesCollectionClass : System.Collections.Generic.List<IAnnotateLayerProperties>, IAnnotateLayerPropertiesCollection { }

    public interface IFeatureLayer : ILayer
    {
        IFeatureClass FeatureClass { get; set; }
    }

    public interface IGeoFeatureLayer : IFeatureLayer
    {
        IFeatureClass DisplayFeatureClass { get; }
        IFeatureRenderer Renderer { get; set; }
        IFeatureCursor SearchDisplayFeatures(IQueryFilter filter, bool recycling);
        IAnnotateLayerPropertiesCollection AnnotationProperties { get; }
        bool DisplayAnnotation { get; set; }
    }

    public interface IFeatureRenderer { }

    /// <summary>Draws every feature with one symbol.</summary>
    public interface ISimpleRenderer : IFeatureRenderer
    {
        string Label { get; set; }
        ESRI.ArcGIS.Display.ISymbol Symbol { get; set; }
        string Description { get; set; }
    }

    public class SimpleRendererClass : ISimpleRenderer
    {
        public string Label { get; set; }
        public ESRI.ArcGIS.Display.ISymbol Symbol { get; set; }
        public string Description { get; set; }
    }
    public interface IRendererFields { int FieldCount { get; } string get_Field(int index); void set_Field(int index, string name); }
    public interface IChartRenderer : IFeatureRenderer { }
    public interface IDotDensityRenderer : IFeatureRenderer { }
    public interface IClassBreaksRenderer : IFeatureRenderer { string Field { get; set; } }
    public interface IUniqueValueRenderer : IFeatureRenderer { int FieldCount { get; } string get_Field(int index); void set_Field(int index, string name); }
    public interface IProportionalSymbolRenderer : IFeatureRenderer { string Field { get; set; } }
    public interface IBivariateRenderer : IFeatureRenderer { IFeatureRenderer MainRenderer { get; } IFeatureRenderer VariationRenderer { get; } }
    public interface IScaleDependentRenderer : IFeatureRenderer { int RendererCount { get; } object get_Renderer(int index); }

    public enum esriJoinType { esriLeftOuterJoin = 0, esriLeftInnerJoin = 1 }

    /// <summary>A layer's table with the tables joined to it.</summary>
    public interface IDisplayTable
    {
        ITable DisplayTable { get; }
        ISelectionSet DisplaySelectionSet { get; }
    }

    public interface IDisplayRelationshipClass
    {
        void DisplayRelationshipClass(IRelationshipClass relationshipClass, esriJoinType joinType);
        /// <summary>The table joined to the layer, if any.</summary>
        IRelationshipClass RelationshipClass { get; }
    }

    /// <summary>How a layer shows a field: its alias and whether it is visible.</summary>
    public interface IFieldInfo
    {
        string Alias { get; set; }
        bool Visible { get; set; }
    }

    public class FieldInfoClass : IFieldInfo
    {
        public string Alias { get; set; }
        public bool Visible { get; set; }
    }

    public interface IEnumLayer
    {
        ILayer Next();
        void Reset();
    }

    /// <summary>A layer over a data source it can let go of.</summary>
    public interface IDataLayer2
    {
        void Disconnect();
    }

    /// <summary>A layer file (.lyr): the stand-in's hold the feature class path and the layer name, a line each.</summary>
    public interface ILayerFile
    {
        ILayer Layer { get; }
        void Open(string path);
        void Close();
    }

    public class LayerFileClass : ILayerFile
    {
        public ILayer Layer { get; private set; }

        public void Open(string path)
        {
            string[] lines = System.IO.File.ReadAllLines(path);
            FeatureLayerClass layer = new FeatureLayerClass { Name = lines.Length > 1 ? lines[1] : null };
            layer.FeatureClass = new FeatureClassCsv(lines[0]);
            Layer = layer;
        }

        /// <summary>
        /// Does nothing in this stub, which reads the file whole in Open and keeps nothing open; in
        /// ArcObjects, Close releases the opened layer file.
        /// </summary>
        public void Close() { }
    }

    public interface IActiveView
    {
        IMap FocusMap { get; }
        /// <summary>The part of the map shown.</summary>
        ESRI.ArcGIS.Geometry.IEnvelope Extent { get; set; }
        void Refresh();
    }

    public enum esriSelectionResultEnum { esriSelectionResultNew = 0, esriSelectionResultAdd = 1 }

    public interface IPageLayout
    {
        IPage Page { get; }
    }

    /// <summary>The layout's paper: its orientation (1 portrait, 2 landscape).</summary>
    public interface IPage
    {
        short Orientation { get; set; }
    }

    /// <summary>The document's page layout: a portrait page.</summary>
    public class PageLayoutClass : IPageLayout, IPage
    {
        public PageLayoutClass() { Orientation = 1; }
        public IPage Page { get { return this; } }
        public short Orientation { get; set; }
    }

    public interface IFeatureSelection
    {
        ISelectionSet SelectionSet { get; set; }
        void Clear();
        esriSelectionResultEnum CombinationMethod { get; set; }
        /// <summary>Selects the feature (added to the selection, or in place of it, as CombinationMethod says).</summary>
        void Add(IFeature feature);
        void SelectionChanged();
    }

    public class FeatureLayerClass : IGeoFeatureLayer, IFeatureSelection, ITableFields, IDataset, IGeoDataset, IMetadata, IDataLayer2, IDisplayTable, IDisplayRelationshipClass
    {
        public double MaximumScale { get; set; }
        public double MinimumScale { get; set; }
        public IAnnotateLayerPropertiesCollection AnnotationProperties { get; } = new AnnotateLayerPropertiesCollectionClass();
        public bool DisplayAnnotation { get; set; }
        public ITable DisplayTable { get { return m_featureClass; } }
        public ISelectionSet DisplaySelectionSet { get { return SelectionSet; } }

        /// <summary>Lets go of the data source: the layer no longer reads it.</summary>
        public void Disconnect() { m_featureClass = null; }

        private IFeatureClass m_featureClass;
        private ISelectionSet m_selection;
        private readonly Dictionary<int, IFieldInfo> m_fieldInfos = new Dictionary<int, IFieldInfo>();

        public IFeatureRenderer Renderer { get; set; }

        public IFeatureCursor SearchDisplayFeatures(IQueryFilter filter, bool recycling)
        {
            return m_featureClass.Search(filter, recycling);
        }

        public IFieldInfo get_FieldInfo(int index)
        {
            IFieldInfo info;
            if (!m_fieldInfos.TryGetValue(index, out info))
                m_fieldInfos[index] = info = new FieldInfoClass { Alias = get_Field(index).AliasName, Visible = true };
            return info;
        }

        public FeatureLayerClass() { Visible = true; }

        public string Name { get; set; }
        public bool Valid { get { return m_featureClass != null; } }
        public bool Visible { get; set; }

        public IFeatureClass FeatureClass
        {
            get { return m_featureClass; }
            set
            {
                m_featureClass = value;
                if (Name == null && value != null)
                    Name = value.AliasName;
                m_selection = null;
            }
        }

        public IFeatureClass DisplayFeatureClass { get { return m_featureClass; } }

        public ISelectionSet SelectionSet
        {
            get { return m_selection ?? (m_featureClass == null ? null : new SelectionSetClass(m_featureClass)); }
            set { m_selection = value; }
        }

        public void Clear() { m_selection = null; }

        public esriSelectionResultEnum CombinationMethod { get; set; }

        public void Add(IFeature feature)
        {
            if (m_selection == null || CombinationMethod == esriSelectionResultEnum.esriSelectionResultNew)
                m_selection = new SelectionSetClass(m_featureClass);
            m_selection.Add(feature.OID);
        }

        /// <summary>Tells the map the selection changed (the stand-in map draws nothing).</summary>
        public void SelectionChanged() { }

        /// <summary>Selects the features with the given object IDs.</summary>
        public void SelectFeatures(params int[] oids)
        {
            SelectionSetClass set = new SelectionSetClass(m_featureClass);
            foreach (int oid in oids)
                set.Add(oid);
            m_selection = set;
        }

        // ITableFields: the layer's fields are its feature class's.
        public int FieldCount { get { return m_featureClass == null ? 0 : m_featureClass.Fields.FieldCount; } }
        public IField get_Field(int index) { return m_featureClass.Fields.get_Field(index); }
        public int FindField(string name) { return m_featureClass == null ? -1 : m_featureClass.Fields.FindField(name); }

        // IDataset, IGeoDataset, IMetadata: those of the feature class.
        string IDataset.Name { get { return ((IDataset)m_featureClass).Name; } }
        public string BrowseName { get { return Name; } set { Name = value; } }
        public IWorkspace Workspace { get { return ((IDataset)m_featureClass).Workspace; } }
        public void Delete() { ((IDataset)m_featureClass).Delete(); }

        /// <summary>The table joined to the layer (none until one is).</summary>
        public IRelationshipClass RelationshipClass { get; private set; }
        /// <summary>
        /// Only records the relationship class in this stub, so the layer's fields and its
        /// DisplayTable stay those of its feature class; in ArcObjects a join adds the joined
        /// table's fields to the layer's display table.
        /// </summary>
        public void DisplayRelationshipClass(IRelationshipClass relationshipClass, esriJoinType joinType) { RelationshipClass = relationshipClass; }
        public ISpatialReference SpatialReference { get { return m_featureClass.SpatialReference; } }
        public IEnvelope Extent { get { return m_featureClass.Extent; } }
        public IPropertySet Metadata
        {
            get { return ((IMetadata)m_featureClass).Metadata; }
            set { ((IMetadata)m_featureClass).Metadata = value; }
        }
    }

    public interface IMap
    {
        IEnumLayer get_Layers(UID uid, bool recursive);
        string Name { get; set; }
        int LayerCount { get; }
        ILayer get_Layer(int index);
        void AddLayer(ILayer layer);
        void DeleteLayer(ILayer layer);
        ESRI.ArcGIS.Geometry.ISpatialReference SpatialReference { get; set; }
    }

    public class MapClass : IMap, IActiveView
    {
        public ESRI.ArcGIS.Geometry.ISpatialReference SpatialReference { get; set; }
        public IMap FocusMap { get { return this; } }
        private ESRI.ArcGIS.Geometry.IEnvelope m_extent;

        /// <summary>The extent shown: the one set, else the layers' full extent.</summary>
        public ESRI.ArcGIS.Geometry.IEnvelope Extent
        {
            get
            {
                if (m_extent != null)
                    return m_extent;
                ESRI.ArcGIS.Geometry.GeometryBagClass all = new ESRI.ArcGIS.Geometry.GeometryBagClass();
                object none = null;
                foreach (IFeatureLayer l in m_layers.OfType<IFeatureLayer>().Where(l => l.FeatureClass != null))
                    all.AddGeometry(l.FeatureClass.Extent, ref none, ref none);
                return all.Envelope;
            }
            set { m_extent = value; }
        }

        /// <summary>
        /// Does nothing in this stub; in ArcObjects, Refresh redraws the view.
        /// </summary>
        public void Refresh() { }
        private readonly List<ILayer> m_layers = new List<ILayer>();
        public MapClass() { Name = "Layers"; }
        public string Name { get; set; }
        public int LayerCount { get { return m_layers.Count; } }
        public ILayer get_Layer(int index) { return m_layers[index]; }
        public void AddLayer(ILayer layer) { m_layers.Insert(0, layer); }
        public void DeleteLayer(ILayer layer) { m_layers.Remove(layer); }
        public IEnumerable<ILayer> Layers { get { return m_layers; } }

        /// <summary>The map's layers (every layer of the stand-in is a feature layer, whatever the UID asks).</summary>
        public IEnumLayer get_Layers(UID uid, bool recursive) { return new EnumLayer(m_layers.ToList()); }

        private class EnumLayer : IEnumLayer
        {
            private readonly List<ILayer> m_list;
            private int m_next;
            public EnumLayer(List<ILayer> list) { m_list = list; }
            public ILayer Next() { return m_next < m_list.Count ? m_list[m_next++] : null; }
            public void Reset() { m_next = 0; }
        }
    }
}
