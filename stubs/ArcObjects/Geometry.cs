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
        esriGeometryEnvelope = 5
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

    public interface IPoint : IGeometry
    {
        double X { get; set; }
        double Y { get; set; }
    }

    public interface IEnvelope : IGeometry
    {
        void Intersect(IEnvelope other);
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
        public virtual bool IsEmpty { get { return false; } }
        public void Project(ISpatialReference spatialReference) { SpatialReference = spatialReference; }
    }

    public class PointClass : GeometryBase, IPoint
    {
        public PointClass() { }
        public PointClass(double x, double y) { X = x; Y = y; }
        public double X { get; set; }
        public double Y { get; set; }
        public override esriGeometryType GeometryType { get { return esriGeometryType.esriGeometryPoint; } }
        public override IEnvelope Envelope { get { return new EnvelopeClass { XMin = X, XMax = X, YMin = Y, YMax = Y }; } }
    }

    public class EnvelopeClass : GeometryBase, IEnvelope
    {
        public double XMin { get; set; }
        public double YMin { get; set; }
        public double XMax { get; set; }
        public double YMax { get; set; }
        public override esriGeometryType GeometryType { get { return esriGeometryType.esriGeometryEnvelope; } }
        public override IEnvelope Envelope { get { return this; } }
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
