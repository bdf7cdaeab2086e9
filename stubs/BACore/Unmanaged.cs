// Stand-ins for the product's native libraries (BA9UnmanagedTools, BAUnmanagedControls) and for the report
// renderer (Crystal Reports, CRAXDRT). Not rebuilt: they record what they were asked (StandInLog) and export
// writes the file asked for.
using System;
using System.IO;
using System.Windows.Forms;

namespace dalraRa
{
    /// <summary>What the stand-ins for engines and renderers were asked to do, in order.</summary>
    public static class StandInLog
    {
        public static readonly System.Collections.Generic.List<string> Entries = new System.Collections.Generic.List<string>();

        public static void Add(string entry)
        {
            lock (Entries)
                Entries.Add(entry);
            System.Diagnostics.Trace.WriteLine(entry, "stand-in");
        }
    }
}

namespace BA9UnmanagedTools
{
    public class BA9AppRefProviderClass : BAInterfaces.IBA9AppRefProvider
    {
        public object application { get { return dalraRa.Common.UtilitiesDesktop.GetApplication(); } }
    }

    public interface IBA9PrinterInfoProvider
    {
        void GetPrinterInfo(string printerName, out string driverName, out string deviceName, out string portName);
    }

    public class BA9PrinterInfoProviderClass : IBA9PrinterInfoProvider
    {
        public void GetPrinterInfo(string printerName, out string driverName, out string deviceName, out string portName)
        {
            driverName = "winspool";
            deviceName = printerName;
            portName = "";
        }
    }
}

namespace BAUnmanagedControls
{
    /// <summary>Asks which of a report's other formats to open.</summary>
    public class SwitchAdditionalReportFormats
    {
        public bool WordFormat { get; set; }
        public bool ExcelFormat { get; set; }
        public bool AdobeFormat { get; set; }
        public bool CrystalFormat { get; set; }
        public bool TableFormat { get; set; }

        public DialogResult ShowDialog() { return ShowDialog(null); }

        public DialogResult ShowDialog(IWin32Window owner)
        {
            dalraRa.StandInLog.Add("Asked which report formats to open");
            return DialogResult.OK;
        }
    }

    /// <summary>The report viewer window.</summary>
    public class BAReportsViewerClass
    {
        public void OpenReport(string fileName, string title)
        {
            dalraRa.StandInLog.Add("Report viewer: opened " + fileName + " (" + title + ")");
        }
    }
}

namespace CRAXDRT
{
    public enum CROpenReportMethod { crOpenReportByDefault = 0, crOpenReportByTempCopy = 1 }
    public enum CRExportFormatType { crEFTPortableDocFormat = 31, crEFTExcel97 = 36, crEFTWordForWindows = 14, crEFTRichText = 35 }

    /// <summary>The report renderer.</summary>
    public class Application
    {
        public object OpenReport(string fileName, CROpenReportMethod method)
        {
            if (!File.Exists(fileName))
                throw new FileNotFoundException("Report not found", fileName);
            return new Report(fileName);
        }
    }

    public class Report
    {
        private string m_printer;

        public Report(string fileName) { FileName = fileName; }

        public string FileName { get; private set; }
        public bool MorePrintEngineErrorMessages { get; set; }

        public void SelectPrinter(string driverName, string deviceName, string portName) { m_printer = deviceName; }

        public void PrintOut(bool promptUser, short copies = 1, bool collate = true)
        {
            dalraRa.StandInLog.Add(string.Format("Renderer: printed {0} on '{1}', {2} copies{3}", FileName, m_printer, copies, collate ? ", collated" : ""));
        }

        /// <summary>Writes the report in the given format to the path: the report's text under a line naming the format.</summary>
        public void Export(string path, string format)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(path)));
            File.WriteAllText(path, "Exported as " + format + "\n" + File.ReadAllText(FileName));
            dalraRa.StandInLog.Add("Renderer: exported " + FileName + " to " + path);
        }
    }
}

namespace esriBA.BACommonInterfaces
{
    internal static class NamespaceHolder { }
}
