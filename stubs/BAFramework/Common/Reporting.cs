// Stand-in for the product's own .NET framework (dalraRa.Common): exceptions, global settings, file names, and
// the host's window and application as the reports reach them.
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using BAInterfaces;
using ESRI.ArcGIS.Carto;
using ESRI.ArcGIS.Geometry;
using ESRI.ArcGIS.Geoprocessing;
using IApplication = ESRI.ArcGIS.Framework.IApplication;

namespace dalraRa.Common
{
    public class BAException : Exception
    {
        public BAException(string message) : base(message) { }
        public BAException(string message, Exception inner) : base(message, inner) { }
    }

    /// <summary>A failure told to the user as it is.</summary>
    public class BAUserInfoException : BAException
    {
        public BAUserInfoException(string message) : base(message) { }
        public BAUserInfoException(string message, Exception inner) : base(message, inner) { }
    }

    /// <summary>A GP tool's failure, by message code, told to the user.</summary>
    public class BAGPUserInfoException : BAUserInfoException
    {
        public BAGPUserInfoException(int code) : this(code, null, null) { }

        public BAGPUserInfoException(int code, object source, string detail)
            : base("Error " + code + (string.IsNullOrEmpty(detail) ? "" : ": " + detail)) { Code = code; }

        public int Code { get; private set; }
    }

    /// <summary>The user cancelled the run.</summary>
    public class CancelException : BAException
    {
        public CancelException() : base("Cancelled") { }
    }

    /// <summary>Excel could not write a report.</summary>
    public class ExcelException : BAException
    {
        public ExcelException(string message) : base(message) { }
    }

    /// <summary>The BA settings that change what the wizards offer.</summary>
    /// <summary>The format BA writes its output in ("OutputFormat" setting: a file geodatabase unless set otherwise).</summary>
    public sealed class BAOutputFormatTypes
    {
        public static readonly BAOutputFormatTypes FILE_GEODATABASE = new BAOutputFormatTypes();
        public static readonly BAOutputFormatTypes PERSONAL_GEODATABASE = new BAOutputFormatTypes();

        public static BAOutputFormatTypes GetCurrentFormat()
        {
            return "PersonalGeodatabase".Equals(BAPropertiesUtilities.GetBAGlobalProperties().GetProperty("OutputFormat") as string) ? PERSONAL_GEODATABASE : FILE_GEODATABASE;
        }
    }

    public static class GlobalProperties
    {
        public static bool OnlineTasksUseAltURL { get { return false; } }

        /// <summary>The report style reports are made in unless one is chosen ("DefaultReportStyle" setting).</summary>
        public static string DefaultReportStyle
        {
            get { return BAPropertiesUtilities.GetBAGlobalProperties().GetProperty("DefaultReportStyle") as string ?? "Default"; }
        }

        /// <summary>Whether the portal's data is preferred to the local BA data ("PreferOnlineData" setting).</summary>
        public static bool EnableEditingSpecialReports
        {
            get { return Equals(BAPropertiesUtilities.GetBAGlobalProperties().GetProperty("EnableEditingSpecialReports"), true); }
        }

        public static bool PreferOnlineData
        {
            get { return "true".Equals(BAPropertiesUtilities.GetBAGlobalProperties().GetProperty("PreferOnlineData") as string, StringComparison.OrdinalIgnoreCase); }
        }

        public static bool DisplayCreditsConsumption { get { return AGOUtilities.SignedInWithOrganizationalAccount; } }

        /// <summary>Whether reports are made with Crystal Reports (export, print) rather than in formats; on unless the settings turn it off.</summary>
        public static bool EnableCrystalReports
        {
            get { return !"false".Equals(BAPropertiesUtilities.GetBAGlobalProperties().GetProperty("EnableCrystalReports") as string, StringComparison.OrdinalIgnoreCase); }
        }
    }

    public static class Constants
    {
        public const string PCA_COMPARISON_REPORT_TEMPLATE = "PCA Comparison Report";
    }

    public static class IOUtilities
    {
        private static readonly char[] NotInFileNames = System.IO.Path.GetInvalidFileNameChars().Concat(new[] { '\\', '/', ':', '*', '?', '"', '<', '>', '|' }).ToArray();

        /// <summary>The name, trimmed, where it can name a file; "" where it is empty or holds a character a file name cannot.</summary>
        public static string CheckValidFileName(string name)
        {
            name = (name ?? "").Trim();
            return name.IndexOfAny(NotInFileNames) < 0 ? name : "";
        }

        /// <summary>What an error provider says of the name: nothing when it can name a file.</summary>
        public static string GetFileNameErrorProviderString(string name)
        {
            return CheckValidFileName(name) != "" ? "" : "A name cannot be empty or hold any of \\ / : * ? \" < > |";
        }

        /// <summary>A name without the number that made it unique ("Custom list3" → "Custom list").</summary>
        public static string GetNameTemplate(string name)
        {
            return name.TrimEnd('0', '1', '2', '3', '4', '5', '6', '7', '8', '9', '_');
        }

        /// <summary>The path in the folder of the name, numbered where the folder holds it already.</summary>
        public static string GetFreeFilename(string folder, string name)
        {
            return System.IO.Path.Combine(folder, GetDefaultName(folder, name));
        }

        public static string GetFreeFilenameWithoutPath(string folder, string name)
        {
            return GetDefaultName(folder, name);
        }

        /// <summary>The name to number from: the name given, else the template's.</summary>
        public static string GetNameTemplate(string name, string template)
        {
            return string.IsNullOrEmpty(name) ? template : name;
        }

        /// <summary>The name, or "name_N" with the first N the folder does not hold yet (the number before a file name's
        /// extension: "name_N.xls").</summary>
        public static string GetDefaultName(string folder, string baseName)
        {
            string name = baseName;
            for (int n = 1; Directory.Exists(Path.Combine(folder, name)) || File.Exists(Path.Combine(folder, name)); n++)
                name = Path.GetFileNameWithoutExtension(baseName) + "_" + n + Path.GetExtension(baseName);
            return name;
        }

        /// <summary>Whether the extension (".pdf") is one of the formats ("pdf").</summary>
        public static bool IsOneOfExtensions(string extension, string[] formats)
        {
            return formats != null && formats.Any(f => string.Equals("." + f.TrimStart('.'), extension, StringComparison.OrdinalIgnoreCase));
        }

        private static readonly char[] Invalid = "<>:\"/\\|?*".ToCharArray();

        /// <summary>Whether the name can name a file on Windows.</summary>
        public static bool IsValidFileName(string name)
        {
            return !string.IsNullOrWhiteSpace(name) && name.IndexOfAny(Invalid) < 0 && name.All(c => c >= ' ') && !name.EndsWith(".") && !name.EndsWith(" ");
        }
    }

    public static class IOUtilitiesDesktop
    {
        /// <summary>The base name, or "base_N" with the first N that the folder does not hold yet.</summary>
        public static string GetDefaultName(IBAFolder folder, string baseName)
        {
            return IOUtilities.GetDefaultName(folder.Path, baseName);
        }
    }

    /// <summary>
    /// DeleteObject in this stub frees nothing and returns true for any non-zero handle, unlike the
    /// GDI function, which frees the object and returns false for a handle that names none.
    /// </summary>
    public static class Win32
    {
        /// <summary>Frees a GDI object (a bitmap handle); the stand-in hands out none to free.</summary>
        public static bool DeleteObject(IntPtr handle) { return handle != IntPtr.Zero; }

        public static int MessageBox(IntPtr hWnd, string text, string caption, int flags)
        {
            return BAShared.BAControls.Win32.MessageBox(hWnd, text, caption, flags);
        }

        public static int MessageBox(IntPtr hWnd, string text, string caption, uint flags)
        {
            return MessageBox(hWnd, text, caption, (int)flags);
        }

        /// <summary>The buttons and icons of a message box (its flags).</summary>
        public enum MbStyle : uint { OK = 0, OKCancel = 1, YesNo = 4 }

        public enum MbIcon : uint { Error = 0x10, Question = 0x20, Exclamation = 0x30, Information = 0x40 }

        /// <summary>
        /// A path that does not exist throws DirectoryNotFoundException in this stub, unlike the
        /// Windows shell's PathIsDirectoryEmpty, which returns false for it, as it does for any
        /// path that is not a directory.
        /// </summary>
        public static bool PathIsDirectoryEmpty(string path)
        {
            return !Directory.EnumerateFileSystemEntries(path).Any();
        }
    }
}

namespace dalraRa
{
    /// <summary>The map program as the reports reach it: its application and main window.</summary>
    public static class ArcGIS
    {
        public static ESRI.ArcGIS.Framework.IApplication Application { get { return dalraRa.Common.UtilitiesDesktop.GetApplication(); } }

        public static System.Windows.Forms.IWin32Window Window
        {
            get { return new dalraRa.Common.WindowObject(Application == null ? 0 : Application.hWnd); }
        }
    }
}

namespace dalraRa.BAMetadata
{
    /// <summary>The Win32 message box's button sets and answers.</summary>
    public static class MessageBoxAPIutils
    {
        public enum MESSAGEBOX_TYPE { MB_YESNO = 4 }

        public enum RESPONCE_CODE { RESPONCE_YES = 6, RESPONCE_NO = 7 }
    }
}

namespace dalraRa.Common
{
    public enum RegistryRoots { HKeyCurrentUser, HKeyLocalMachine }

    /// <summary>The BA settings kept in the registry, and the data set's folder settings.</summary>
    public static class BARegistryUtilities
    {
        public const string BA_KEY_PATH = @"Software\dalraRa\BusinessAnalyst";
        public const string BA_DATASETS_KEY_NAME = "Datasets";

        /// <summary>The key under the root, or null where it does not exist.</summary>
        public static Microsoft.Win32.RegistryKey GetKey(RegistryRoots root, string path)
        {
            return (root == RegistryRoots.HKeyCurrentUser ? Microsoft.Win32.Registry.CurrentUser : Microsoft.Win32.Registry.LocalMachine).OpenSubKey(path);
        }

        /// <summary>Gives a folder setting of the data set that has none its default: a folder of the data set's
        /// folder in the repository ("FusionTemplatesDir" is "Data/ID/FusionTemplates"), made where it is missing.</summary>
        public static void CheckDatasetProperty(string name)
        {
            IBA9PropertySet properties = BAPropertiesUtilities.GetCurrentDatasetProperties();
            if (properties.GetProperty(name) == null && name.EndsWith("Dir"))
                properties.SetProperty(name, System.IO.Path.Combine(Repository.BARepository.Default.Root, "Data", DatasetUtilities.CurrentDatasetID, name.Substring(0, name.Length - 3)));
            if (properties.GetProperty(name) is string)
                System.IO.Directory.CreateDirectory((string)properties.GetProperty(name));
        }

        public static object GetDatasetProperty(string name)
        {
            CheckDatasetProperty(name);
            return BAPropertiesUtilities.GetCurrentDatasetProperties().GetProperty(name);
        }
    }
}
