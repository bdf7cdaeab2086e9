// Stand-in for the host map program's object model (ArcObjects: ESRI.ArcGIS.Framework, ArcMapUI, Catalog,
// Geoprocessing): the application with its document and focus map, the catalog's object names, the cursor.
using System;
using ESRI.ArcGIS.Carto;

namespace ESRI.ArcGIS.Framework
{
    public interface IDocument
    {
        string Title { get; }
    }

    public interface IApplication
    {
        int hWnd { get; }
        string Caption { get; set; }
        IDocument Document { get; }
    }

    /// <summary>The map program: one map document whose focus map holds the layers.</summary>
    public class ApplicationClass : IApplication
    {
        public ApplicationClass() { Caption = "ArcMap"; Document = new ArcMapUI.MxDocumentClass(); }
        /// <summary>
        /// Always 0 in this stub, while ArcMap gives the handle of its main window.
        /// </summary>
        public int hWnd { get { return 0; } }
        public string Caption { get; set; }
        public IDocument Document { get; private set; }
    }

    public interface IMouseCursor
    {
        void SetCursor(object cursor);
    }

    public class MouseCursorClass : IMouseCursor
    {
        /// <summary>
        /// Does nothing in this stub, unlike ArcObjects, where it changes the mouse pointer shown.
        /// </summary>
        public void SetCursor(object cursor) { }
    }

    public class MouseCursor : MouseCursorClass
    {
    }
}

namespace ESRI.ArcGIS.ArcMapUI
{
    public interface IMxDocument : ESRI.ArcGIS.Framework.IDocument
    {
        IMap FocusMap { get; set; }
        IActiveView ActiveView { get; }
        IPageLayout PageLayout { get; }
        /// <summary>Redraws the table of contents.</summary>
        void UpdateContents();
    }

    public class MxDocumentClass : IMxDocument
    {
        public MxDocumentClass() { FocusMap = new MapClass(); }
        /// <summary>The view shown: the focus map (no page layout view here).</summary>
        public IActiveView ActiveView { get { return (IActiveView)FocusMap; } }
        /// <summary>
        /// A fixed "Untitled" in this stub whatever the document, while ArcMap gives the title of
        /// the open document.
        /// </summary>
        public string Title { get { return "Untitled"; } }
        public IMap FocusMap { get; set; }
        public IPageLayout PageLayout { get; } = new PageLayoutClass();
        /// <summary>
        /// Does nothing in this stub, while ArcMap redraws its table of contents here.
        /// </summary>
        public void UpdateContents() { }
    }
}

namespace ESRI.ArcGIS.ArcMapUI
{
    /// <summary>The map program's attribute table window.</summary>
    public interface ITableWindow
    {
        ESRI.ArcGIS.Framework.IApplication Application { get; set; }
        ESRI.ArcGIS.Geodatabase.ITable Table { get; set; }
        ESRI.ArcGIS.Carto.IFeatureLayer FeatureLayer { get; set; }
        bool ShowAliasNamesInColumnHeadings { get; set; }
        ESRI.ArcGIS.GeoDatabaseUI.esriTableSelectionActions TableSelectionAction { get; set; }
        void Show(bool show);
    }

    public class TableWindowClass : ITableWindow
    {
        public ESRI.ArcGIS.Framework.IApplication Application { get; set; }
        public ESRI.ArcGIS.Geodatabase.ITable Table { get; set; }
        public ESRI.ArcGIS.Carto.IFeatureLayer FeatureLayer { get; set; }
        public bool ShowAliasNamesInColumnHeadings { get; set; }
        public ESRI.ArcGIS.GeoDatabaseUI.esriTableSelectionActions TableSelectionAction { get; set; }
        public bool Visible { get; private set; }
        /// <summary>
        /// Only records the flag in this stub, while ArcMap opens or closes the table window.
        /// </summary>
        public void Show(bool show) { Visible = show; }
    }
}

namespace ESRI.ArcGIS.GeoDatabaseUI
{
    public enum esriTableSelectionActions { esriDoNothing = 0, esriSelectFeatures = 1, esriTableDisplaysSelectedRecordsAtTop = 2 }
}

namespace ESRI.ArcGIS.Display
{
    public interface ITextSymbol
    {
        double Size { get; set; }
    }

    public class TextSymbolClass : ITextSymbol
    {
        public double Size { get; set; }
    }

    public interface ISymbol { }
    public interface IColor { }

    public interface IRgbColor : IColor
    {
        int Red { get; set; }
        int Green { get; set; }
        int Blue { get; set; }
        bool UseWindowsDithering { get; set; }
    }

    public class RgbColorClass : IRgbColor
    {
        public int Red { get; set; }
        public int Green { get; set; }
        public int Blue { get; set; }
        public bool UseWindowsDithering { get; set; }
    }

    public interface ILineSymbol : ISymbol
    {
        double Width { get; set; }
    }

    public enum esriSimpleFillStyle { esriSFSSolid = 0, esriSFSNull = 1, esriSFSHollow = esriSFSNull }

    /// <summary>A fill of one colour and style, with an outline.</summary>
    public interface ISimpleFillSymbol : ISymbol
    {
        IColor Color { get; set; }
        esriSimpleFillStyle Style { get; set; }
        ILineSymbol Outline { get; set; }
    }

    public class SimpleFillSymbolClass : ISimpleFillSymbol
    {
        private class LineSymbol : ILineSymbol { public double Width { get; set; } }

        public IColor Color { get; set; }
        public esriSimpleFillStyle Style { get; set; }
        public ILineSymbol Outline { get; set; } = new LineSymbol { Width = 1 };
    }
}

namespace ESRI.ArcGIS.Version
{
    internal static class NamespaceHolder { }
}

namespace ESRI.ArcGIS.Catalog
{
    public interface IGxObject
    {
        string Name { get; }
        string FullName { get; }
        bool IsValid { get; }
    }

    /// <summary>The catalog's selection: its objects one after another.</summary>
    public interface IEnumGxObject
    {
        void Reset();
        IGxObject Next();
    }

    public interface IGxObjectUI
    {
        int SmallImage { get; }
    }

    public interface IGxLayer
    {
        ESRI.ArcGIS.Carto.ILayer Layer { get; set; }
    }

    public class GxLayerClass : IGxLayer
    {
        public ESRI.ArcGIS.Carto.ILayer Layer { get; set; }
    }
}

namespace ESRI.ArcGIS.Geoprocessing
{
    /// <summary>The geoprocessing engine's result of a tool run.</summary>
    public interface IGeoProcessorResult
    {
        object ReturnValue { get; }
        ESRI.ArcGIS.esriSystem.esriJobStatus Status { get; }
        ESRI.ArcGIS.Geodatabase.IGPMessages GetResultMessages();
        IGPValue GetOutput(int index);
    }
}

namespace ESRI.ArcGIS.Framework
{
    public enum esriProgressAnimationTypes { esriProgressSpiral = 0, esriProgressGlobe = 1, esriDownloadFile = 2 }

    public interface IProgressDialog2
    {
        string Title { get; set; }
        esriProgressAnimationTypes Animation { get; set; }
        bool CancelEnabled { get; set; }
        void HideDialog();
    }

    public interface IProgressDialogFactory
    {
        ESRI.ArcGIS.esriSystem.IStepProgressor Create(ESRI.ArcGIS.esriSystem.ITrackCancel trackCancel, int hWnd);
    }

    /// <summary>The map program's progress dialog: a step progressor with a title (no window here).</summary>
    public class ProgressDialogClass : ESRI.ArcGIS.esriSystem.StepProgressorClass, IProgressDialog2
    {
        public string Title { get; set; }
        public esriProgressAnimationTypes Animation { get; set; }
        public bool CancelEnabled { get; set; }
        public void HideDialog() { Hide(); }
    }

    public class ProgressDialogFactoryClass : IProgressDialogFactory
    {
        /// <summary>A progress dialog that reports to the cancel tracker.</summary>
        public ESRI.ArcGIS.esriSystem.IStepProgressor Create(ESRI.ArcGIS.esriSystem.ITrackCancel trackCancel, int hWnd)
        {
            ProgressDialogClass dialog = new ProgressDialogClass();
            trackCancel.Progressor = dialog;
            return dialog;
        }
    }
}
