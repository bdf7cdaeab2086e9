// Stand-in for the host's COM registry (Windows): Type.GetTypeFromProgID / GetTypeFromCLSID and
// Marshal.ReleaseComObject do not work under Mono. A ProgID is a ComVisible class's full type name, a CLSID its
// [Guid]; the types are looked up in the loaded assemblies. Releasing an object that is not a COM object does nothing.
using System;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;

namespace dalraRa
{
    public static class ComRegistry
    {
        /// <summary>The type among the loaded assemblies, else among the program's own (the registered parts).</summary>
        private static Type Find(Func<Type, bool> match)
        {
            Type type = Find(AppDomain.CurrentDomain.GetAssemblies(), match);
            if (type != null)
                return type;
            string[] loaded = AppDomain.CurrentDomain.GetAssemblies().Where(a => !a.IsDynamic).Select(a => a.GetName().Name).ToArray();
            return Find(System.IO.Directory.GetFiles(AppDomain.CurrentDomain.BaseDirectory, "*.dll")
                .Where(f => !loaded.Contains(System.IO.Path.GetFileNameWithoutExtension(f))).Select(f =>
                {
                    try { return Assembly.LoadFrom(f); }
                    catch (BadImageFormatException) { return null; }
                }).Where(a => a != null).ToArray(), match);
        }

        private static Type Find(Assembly[] assemblies, Func<Type, bool> match)
        {
            return assemblies.SelectMany(a =>
            {
                try { return a.GetTypes(); }
                catch (ReflectionTypeLoadException e) { return e.Types.Where(t => t != null).ToArray(); }
            }).FirstOrDefault(match);
        }

        public static Type GetTypeFromProgID(string progID)
        {
            return Find(t => t.FullName == progID);
        }

        public static Type GetTypeFromCLSID(Guid clsid)
        {
            return Find(t => Attribute.IsDefined(t, typeof(GuidAttribute)) && t.GUID == clsid);
        }

        public static int ReleaseComObject(object o)
        {
            return o != null && Marshal.IsComObject(o) ? Marshal.ReleaseComObject(o) : 0;
        }
    }
}
