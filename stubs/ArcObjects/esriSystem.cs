// Stand-in for the host map program's object model (ArcObjects, ESRI.ArcGIS.esriSystem): property sets, UIDs,
// arrays and units, kept in memory.
using System;
using System.Collections.Generic;

namespace ESRI.ArcGIS.esriSystem
{
    public interface IClone
    {
        IClone Clone();
        bool IsEqual(IClone other);
    }

    public interface IPropertySet
    {
        int Count { get; }
        object GetProperty(string name);
        void SetProperty(string name, object value);
        void RemoveProperty(string name);
        void GetAllProperties(out object names, out object values);
    }

    /// <summary>Named values; reading a name that was never set fails with a COMException, as in the host.</summary>
    public class PropertySetClass : IXmlPropertySet2, IClone
    {
        /// <summary>
        /// The whole path is looked up as one property name, not walked through the set's XML as
        /// ArcObjects does. A missing name gives an empty string, unlike GetProperty here, which
        /// throws. An array value gives its first element as invariant-culture text.
        /// </summary>
        public string SimpleGetProperty(string path)
        {
            object v;
            m_values.TryGetValue(path, out v);
            object[] a = v as object[];
            return Convert.ToString(a != null && a.Length > 0 ? a[0] : v, System.Globalization.CultureInfo.InvariantCulture);
        }

        private readonly Dictionary<string, object> m_values = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
        private readonly List<string> m_order = new List<string>();

        public int Count { get { return m_order.Count; } }

        public object GetProperty(string name)
        {
            object value;
            if (name == null || !m_values.TryGetValue(name, out value))
                throw new System.Runtime.InteropServices.COMException("Property not found: " + name);
            return value;
        }

        public void SetProperty(string name, object value)
        {
            if (!m_values.ContainsKey(name))
                m_order.Add(name);
            m_values[name] = value;
        }

        public void RemoveProperty(string name)
        {
            if (m_values.Remove(name))
                m_order.RemoveAll(n => string.Equals(n, name, StringComparison.OrdinalIgnoreCase));
        }

        public void SetProperties(object names, object values)
        {
            object[] n = (object[])names, v = (object[])values;
            for (int i = 0; i < n.Length; i++)
                SetProperty((string)n[i], v[i]);
        }

        public void GetAllProperties(out object names, out object values)
        {
            names = m_order.ToArray();
            object[] v = new object[m_order.Count];
            for (int i = 0; i < v.Length; i++)
                v[i] = m_values[m_order[i]];
            values = v;
        }

        public IClone Clone()
        {
            PropertySetClass copy = new PropertySetClass();
            foreach (string n in m_order)
                copy.SetProperty(n, m_values[n]);
            return copy;
        }

        public bool IsEqual(IClone other)
        {
            PropertySetClass o = other as PropertySetClass;
            if (o == null || o.Count != Count)
                return false;
            foreach (string n in m_order)
            {
                object v;
                if (!o.m_values.TryGetValue(n, out v) || !Equals(v, m_values[n]))
                    return false;
            }
            return true;
        }
    }

    public interface IUID
    {
        object Value { get; set; }
    }

    public interface UID : IUID
    {
    }

    /// <summary>
    /// Value holds whatever is assigned, unchecked. ArcObjects' UID takes only a GUID or ProgID
    /// string and fails on any other.
    /// </summary>
    public class UIDClass : UID
    {
        public object Value { get; set; }
    }

    /// <summary>A property set read as XML paths ("Esri/BusinessAnalyst/LayerType").</summary>
    public interface IXmlPropertySet2 : IPropertySet
    {
        string SimpleGetProperty(string path);
    }

    public interface IArray
    {
        int Count { get; }
        object get_Element(int index);
        void Add(object element);
    }

    public class ArrayClass : IArray
    {
        private readonly List<object> m_items = new List<object>();
        public int Count { get { return m_items.Count; } }
        public object get_Element(int index) { return m_items[index]; }
        public void Add(object element) { m_items.Add(element); }
    }

    public interface IVariantArray
    {
        int Count { get; }
        object get_Element(int index);
        void Add(object element);
    }

    public class VarArrayClass : ArrayClass, IVariantArray
    {
    }

    public enum esriJobStatus
    {
        esriJobNew = 0,
        esriJobSubmitted = 1,
        esriJobExecuting = 4,
        esriJobSucceeded = 5,
        esriJobFailed = 6
    }

    public enum esriUnits
    {
        esriUnknownUnits = 0,
        esriInches = 1,
        esriPoints = 2,
        esriFeet = 3,
        esriYards = 4,
        esriMiles = 5,
        esriNauticalMiles = 6,
        esriMillimeters = 7,
        esriCentimeters = 8,
        esriMeters = 9,
        esriKilometers = 10,
        esriDecimalDegrees = 11,
        esriDecimeters = 12,
        esriMinutes = 100,
        esriHours = 101
    }
}

namespace ESRI.ArcGIS.esriSystem
{
    public enum esriLicenseProductCode { esriLicenseProductCodeEngine = 10, esriLicenseProductCodeBasic = 40, esriLicenseProductCodeStandard = 50, esriLicenseProductCodeAdvanced = 60 }
    public enum esriLicenseStatus { esriLicenseAvailable = 10, esriLicenseUnavailable = 12, esriLicenseCheckedOut = 30 }

    public interface IAoInitialize
    {
        esriLicenseStatus IsProductCodeAvailable(esriLicenseProductCode code);
        esriLicenseStatus Initialize(esriLicenseProductCode code);
        void Shutdown();
    }

    /// <summary>The host's licence manager: the stand-in has no licence server, so it refuses every product.</summary>
    public class AoInitializeClass : IAoInitialize
    {
        public esriLicenseStatus IsProductCodeAvailable(esriLicenseProductCode code) { return esriLicenseStatus.esriLicenseUnavailable; }
        public esriLicenseStatus Initialize(esriLicenseProductCode code) { return esriLicenseStatus.esriLicenseUnavailable; }
        public void Shutdown() { }
    }
}

namespace ESRI.ArcGIS
{
    public enum ProductCode { Engine, Desktop, Server }

    /// <summary>Binds a stand-alone program to the installed ArcGIS runtime: the stand-in is already loaded.</summary>
    public static class RuntimeManager
    {
        public static bool Bind(ProductCode code) { return true; }
    }
}
