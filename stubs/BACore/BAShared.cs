// Stand-in for the product's native shared library (BAShared): the Win32 message box the pages call.
using System;
using System.Windows.Forms;

namespace BAShared
{
}

namespace BDSLib
{
    /// <summary>The BA data store's workspaces: the stand-in's data layers are CSV files, so a folder of them.</summary>
    public class BDSWorkspaceFactoryClass : ESRI.ArcGIS.Geodatabase.CsvWorkspaceFactoryClass { }

    /// <summary>Reads a BA data store layer's variable descriptions (aliases, categories).</summary>
    public interface IBDSReader
    {
        /// <summary>The data store's summarizations (its variables and how they are apportioned).</summary>
        object Summarizations { get; }
    }

    public interface IBDSSummarizations
    {
        int FindSummarization(string name);
        IBDSSummarization GetSum(int index);
    }

    /// <summary>A variable of the data store: BaseType names what it is apportioned by ("" or GEOM for area).</summary>
    public interface IBDSSummarization
    {
        string Name { get; }
        string Alias { get; }
        string BaseType { get; }
    }
}

namespace BAShared.BAControls
{
    public static class Win32
    {
        [Flags]
        public enum MessageBoxFlags
        {
            Ok = 0x0,
            OkCancel = 0x1,
            YesNoCancel = 0x3,
            YesNo = 0x4,
            Error = 0x10,
            Question = 0x20,
            Warning = 0x30,
            Information = 0x40
        }

        /// <summary>Who answers a message box instead of the user (text, caption, flags) → IDOK/IDYES/IDNO…;
        /// null shows the box.</summary>
        public static Func<string, string, int, int> Answer;

        /// <summary>Shows a Win32-style message box and returns the button pressed (1 OK, 2 Cancel, 6 Yes, 7 No).</summary>
        public static int MessageBox(IntPtr hWnd, string text, string caption, int flags)
        {
            if (Answer != null)
                return Answer(text, caption, flags);
            MessageBoxButtons buttons = (MessageBoxButtons)(flags & 0xF);
            MessageBoxIcon icon = (MessageBoxIcon)(flags & 0xF0);
            return (int)System.Windows.Forms.MessageBox.Show(text, caption, buttons, icon);
        }
    }
}

namespace BACommonInterfacesLib
{
    /// <summary>A task a BA data set offers (its settings are simple named values).</summary>
    public interface IDSTask
    {
        IDSSimpleProperties SimpleProperties { get; }
        IDSTasks SubTasks { get; }
    }

    public interface IDSSimpleProperties
    {
        string GetValueByName(string name);
    }

    /// <summary>A BA data set.</summary>
    public interface IDSDataset
    {
        string ID { get; }
    }

    /// <summary>The BA data engine's query of a data set's layers.</summary>
    public interface IDataQuery
    {
    }

    public interface IDSTasks
    {
        IDSTask FindTaskByID(string id);
        IDSTask FindTaskByType(string type);
    }

    /// <summary>How a distance is measured: in a straight line, or along streets by time or by distance.</summary>
    public enum esriDistanceCalcType
    {
        esriStraightLine = 0,
        esriDriveTime = 1,
        esriAvgSpeedLimits = 2,
        esriDistanceCalcTravelTime = esriDriveTime,
        esriDistanceCalcTravelDistance = esriAvgSpeedLimits,
        esriDistCalcTypeStraightLine = esriStraightLine,
        esriStraightLineDistance = esriStraightLine,
        esriDriveDistance = esriAvgSpeedLimits,
        esriDistCalcTypeTimeDrive = esriDriveTime,
        esriDistCalcTypeTimeWalk = 3,
        DRIVE_TIME = esriDriveTime,
        STREET_DISTANCE = esriAvgSpeedLimits
    }
}

namespace BACommon.FieldInfoCollections
{
    internal static class NamespaceHolder { }
}

namespace BAGpFunctions
{
    /// <summary>The product's native library of geoprocessing functions.</summary>
    public class BAGpFunctionsLibClass
    {
    }
}
