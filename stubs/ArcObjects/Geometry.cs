// Stand-in for the host map program's object model (ArcObjects, ESRI.ArcGIS.Geometry): points, envelopes and
// polygons in one plane, with the tests the stand-in's queries need.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace ESRI.ArcGIS.Geometry
{
    public enum esriGeometryType
    {
        esriGeometryNull = 0,
        esriGeometryPoint = 1,
        esriGeometryMultipoint = 2,
        esriGeometryPolyline = 3,
        esriGeometryPolygon = 4,
        esriGeometryEnvelope = 5,
        esriGeometryBag = 17,
        esriGeometryAny = 18
    }

    public interface ISpatialReference
    {
        string Name { get; }
    }

    public class UnknownCoordinateSystemClass : ISpatialReference
    {
        public string Name { get { return "Unknown"; } }
    }

    public interface IGeometry
    {
        esriGeometryType GeometryType { get; }
        ISpatialReference SpatialReference { get; set; }
        IEnvelope Envelope { get; }
        bool IsEmpty { get; }
        void Project(ISpatialReference spatialReference);
    }

    public enum esriGeometryDimension { esriGeometry0Dimension = 1, esriGeometry1Dimension = 2, esriGeometry2Dimension = 4 }

    /// <summary>Overlay of geometries; the geometry stand-ins do not implement it (there is no geometry engine).</summary>
    public interface ITopologicalOperator2
    {
        bool IsKnownSimple { get; set; }
        IGeometry Intersect(IGeometry other, esriGeometryDimension dimension);
        IGeometry Union(IGeometry other);
        void Simplify();
    }

    public interface IArea
    {
        double Area { get; }
    }

    public interface IPoint : IGeometry
    {
        double X { get; set; }
        double Y { get; set; }
        void PutCoords(double x, double y);
    }

    public interface IEnvelope : IGeometry
    {
        void Intersect(IEnvelope other);
        /// <summary>Grows the envelope about its centre (by factors when asRatio, else by the distances).</summary>
        void Expand(double dx, double dy, bool asRatio);
        /// <summary>Moves the envelope so that the point is its centre.</summary>
        void CenterAt(IPoint center);
        double XMin { get; set; }
        double YMin { get; set; }
        double XMax { get; set; }
        double YMax { get; set; }
    }

    public interface IPolygon : IGeometry
    {
        /// <summary>Rings as lists of vertices (x, y).</summary>
        IList<double[]>[] Rings { get; }
        bool Contains(IPoint point);
    }

    public abstract class GeometryBase : IGeometry
    {
        public abstract esriGeometryType GeometryType { get; }
        public ISpatialReference SpatialReference { get; set; }
        public abstract IEnvelope Envelope { get; }
        /// <summary>
        /// Points and envelopes report not empty here even right after construction, whereas in
        /// ArcObjects a new point or envelope is empty until its coordinates are set.
        /// </summary>
        public virtual bool IsEmpty { get { return false; } }
        /// <summary>
        /// Only the reference is swapped and the coordinates stay as they were, whereas ArcObjects
        /// Project transforms the coordinates into the new reference.
        /// </summary>
        public void Project(ISpatialReference spatialReference) { SpatialReference = spatialReference; }
    }

    public class PointClass : GeometryBase, IPoint
    {
        public PointClass() { }
        public PointClass(double x, double y) { X = x; Y = y; }
        public void PutCoords(double x, double y) { X = x; Y = y; }
        public double X { get; set; }
        public double Y { get; set; }
        public override esriGeometryType GeometryType { get { return esriGeometryType.esriGeometryPoint; } }
        public override IEnvelope Envelope { get { return new EnvelopeClass { XMin = X, XMax = X, YMin = Y, YMax = Y }; } }
    }

    public class EnvelopeClass : GeometryBase, IEnvelope, ESRI.ArcGIS.esriSystem.IClone
    {
        public void CenterAt(IPoint center)
        {
            double w = XMax - XMin, h = YMax - YMin;
            XMin = center.X - w / 2; XMax = center.X + w / 2; YMin = center.Y - h / 2; YMax = center.Y + h / 2;
        }

        public void Expand(double dx, double dy, bool asRatio)
        {
            double w = XMax - XMin, h = YMax - YMin;
            double gx = asRatio ? w * (dx - 1) / 2 : dx, gy = asRatio ? h * (dy - 1) / 2 : dy;
            XMin -= gx; XMax += gx; YMin -= gy; YMax += gy;
        }

        public ESRI.ArcGIS.esriSystem.IClone Clone() { return new EnvelopeClass { XMin = XMin, YMin = YMin, XMax = XMax, YMax = YMax, SpatialReference = SpatialReference }; }
        public bool IsEqual(ESRI.ArcGIS.esriSystem.IClone other)
        {
            EnvelopeClass e = other as EnvelopeClass;
            return e != null && e.XMin == XMin && e.YMin == YMin && e.XMax == XMax && e.YMax == YMax;
        }

        public double XMin { get; set; }
        public double YMin { get; set; }
        public double XMax { get; set; }
        public double YMax { get; set; }
        public override esriGeometryType GeometryType { get { return esriGeometryType.esriGeometryEnvelope; } }
        public override IEnvelope Envelope { get { return this; } }
        /// <summary>
        /// Envelopes that do not overlap leave min above max here, whereas ArcObjects makes the
        /// envelope empty.
        /// </summary>
        public void Intersect(IEnvelope other)
        {
            XMin = Math.Max(XMin, other.XMin); YMin = Math.Max(YMin, other.YMin);
            XMax = Math.Min(XMax, other.XMax); YMax = Math.Min(YMax, other.YMax);
        }

        public bool Intersects(IEnvelope other)
        {
            return other.XMin <= XMax && other.XMax >= XMin && other.YMin <= YMax && other.YMax >= YMin;
        }
    }

    public interface IGeometryCollection
    {
        int GeometryCount { get; }
        IGeometry get_Geometry(int index);
        void AddGeometry(IGeometry geometry, ref object before, ref object after);
    }

    public interface IGeometryBag : IGeometry
    {
    }

    /// <summary>A collection of geometries; its envelope holds them all.</summary>
    public class GeometryBagClass : GeometryBase, IGeometryBag, IGeometryCollection
    {
        private readonly List<IGeometry> m_geometries = new List<IGeometry>();
        public int GeometryCount { get { return m_geometries.Count; } }
        public IGeometry get_Geometry(int index) { return m_geometries[index]; }
        /// <summary>
        /// The before and after arguments are ignored and the geometry is always appended, unlike
        /// ArcObjects, which inserts it relative to them when they are given.
        /// </summary>
        public void AddGeometry(IGeometry geometry, ref object before, ref object after) { m_geometries.Add(geometry); }
        public override esriGeometryType GeometryType { get { return esriGeometryType.esriGeometryBag; } }
        public override bool IsEmpty { get { return m_geometries.Count == 0; } }
        public override IEnvelope Envelope
        {
            get
            {
                IEnvelope[] e = m_geometries.Select(g => g.Envelope).ToArray();
                return e.Length == 0 ? new EnvelopeClass() : new EnvelopeClass
                {
                    XMin = e.Min(x => x.XMin), YMin = e.Min(x => x.YMin), XMax = e.Max(x => x.XMax), YMax = e.Max(x => x.YMax), SpatialReference = SpatialReference
                };
            }
        }
    }

    public class PolygonClass : GeometryBase, IPolygon
    {
        private readonly List<IList<double[]>> m_rings = new List<IList<double[]>>();

        public IList<double[]>[] Rings { get { return m_rings.ToArray(); } }

        public void AddRing(IList<double[]> ring) { m_rings.Add(ring); }

        public override esriGeometryType GeometryType { get { return esriGeometryType.esriGeometryPolygon; } }
        public override bool IsEmpty { get { return m_rings.Count == 0; } }

        public override IEnvelope Envelope
        {
            get
            {
                // A polygon with no rings throws here, because Min over an empty sequence throws,
                // whereas ArcObjects gives an empty envelope.
                IEnumerable<double[]> all = m_rings.SelectMany(r => r);
                return new EnvelopeClass
                {
                    XMin = all.Min(p => p[0]), XMax = all.Max(p => p[0]),
                    YMin = all.Min(p => p[1]), YMax = all.Max(p => p[1])
                };
            }
        }

        /// <summary>Even-odd rule over all rings.</summary>
        public bool Contains(IPoint point)
        {
            bool inside = false;
            foreach (IList<double[]> ring in m_rings)
                for (int i = 0, j = ring.Count - 1; i < ring.Count; j = i++)
                {
                    double[] a = ring[i], b = ring[j];
                    if ((a[1] > point.Y) != (b[1] > point.Y)
                        && point.X < (b[0] - a[0]) * (point.Y - a[1]) / (b[1] - a[1]) + a[0])
                        inside = !inside;
                }
            return inside;
        }
    }

    /// <summary>Reads the WKT the stand-in's CSV files hold: POINT (x y) and POLYGON ((x y, ...), ...).</summary>
    public static class WktReader
    {
        public static IGeometry Read(string wkt)
        {
            string text = wkt.Trim();
            string upper = text.ToUpperInvariant();
            int open = text.IndexOf('(');
            string body = text.Substring(open);
            if (upper.StartsWith("POINT"))
            {
                double[] xy = ReadCoordinates(body.Trim('(', ')', ' '))[0];
                return new PointClass(xy[0], xy[1]);
            }
            if (upper.StartsWith("POLYGON"))
            {
                PolygonClass polygon = new PolygonClass();
                string inner = body.Trim().Substring(1, body.Trim().Length - 2);
                foreach (string ring in inner.Split(new[] { ')' }, StringSplitOptions.RemoveEmptyEntries))
                {
                    string r = ring.Trim(' ', ',', '(');
                    if (r.Length > 0)
                        polygon.AddRing(ReadCoordinates(r));
                }
                return polygon;
            }
            throw new FormatException("Unsupported geometry: " + wkt);
        }

        private static IList<double[]> ReadCoordinates(string text)
        {
            return text.Split(',').Select(pair =>
            {
                string[] parts = pair.Trim().Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
                return new[] { double.Parse(parts[0], CultureInfo.InvariantCulture), double.Parse(parts[1], CultureInfo.InvariantCulture) };
            }).ToList();
        }
    }
}
