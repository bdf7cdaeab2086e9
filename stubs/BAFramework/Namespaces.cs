// Stand-in for the product's own .NET framework: namespaces the parts import whose members no built job calls yet.
namespace dalraRa.Metadata { internal static class NamespaceHolder { } }
namespace dalraRa.Shared { internal static class NamespaceHolder { } }
namespace dalraRa.Events { internal static class NamespaceHolder { } }
namespace dalraRa.MapUtilities { internal static class NamespaceHolder { } }
namespace dalraRa.Common.Runtime { internal static class NamespaceHolder { } }
namespace dalraRa.GpFunctions.Util { internal static class NamespaceHolder { } }
namespace ESRI.ArcGIS.BDS { internal static class NamespaceHolder { } }
