using System;
using System.IO;
using System.Linq;
using dalraRa.Common;
using ESRI.ArcGIS.ArcMapUI;
using ESRI.ArcGIS.Carto;
using ESRI.ArcGIS.esriSystem;
using ESRI.ArcGIS.Framework;
using ESRI.ArcGIS.Geodatabase;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace BATests
{
    /// <summary>The map program's stand-in with example/data's layers in its focus map, and what a wizard does to a page.</summary>
    public class MapFixture : IWizard
    {
        public readonly ApplicationClass Application = new ApplicationClass();
        /// <summary>
        /// Next starts allowed and Finish refused until a page calls EnableNext or EnableFinish.
        /// </summary>
        public bool NextEnabled = true;
        public bool FinishEnabled;

        public readonly System.Collections.Generic.List<string> Messages = new System.Collections.Generic.List<string>();

        /// <summary>A map of the given example/data layers (all of them by default); message boxes are answered
        /// with <paramref name="answer"/> (6 Yes, 7 No) and recorded.</summary>
        public MapFixture(params string[] layers) : this(7, layers) { }

        public MapFixture(int answer, params string[] layers)
        {
            // Replaces the message box, so no window opens. Every text is kept in Messages, and
            // every box gets the same answer.
            BAShared.BAControls.Win32.Answer = (text, caption, flags) => { Messages.Add(text); return answer; };
            // An empty list means all four example layers.
            foreach (string name in layers.Length > 0 ? layers : new[] { "block_groups", "trade_areas", "customers", "stores" })
                AddLayer(name);
        }

        public IMap Map { get { return ((IMxDocument)Application.Document).FocusMap; } }

        /// <summary>Opens a new BA repository in a temporary folder with its project active, as the host does.</summary>
        public dalraRa.Repository.BAProject OpenProject()
        {
            // A new folder per call keeps analyses and reports from earlier runs out of each test.
            string root = Path.Combine(Path.GetTempPath(), "ba-tests-" + Guid.NewGuid().ToString("N"));
            dalraRa.Repository.BARepository.Default = new dalraRa.Repository.BARepository(root);
            // Set after the repository is replaced, so the project is looked up in the new one.
            BAPropertiesUtilities.GetBAGlobalProperties().SetProperty("ActiveProject", "Test Project");
            UtilitiesDesktop.SetApplication(Application);
            return dalraRa.Repository.BARepository.Default.GetProject("Test Project");
        }

        public FeatureLayerClass AddLayer(string name)
        {
            FeatureLayerClass layer = new FeatureLayerClass();
            layer.FeatureClass = new FeatureClassCsv(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "data", name + ".csv"));
            // The tools find boundary and trade area layers by this metadata. Trade areas also
            // name their store ID field, as an array.
            if (name == "block_groups" || name == "trade_areas")
                layer.Metadata.SetProperty(MetadataValues.PREFIX + "LayerType", name == "block_groups" ? "BDS" : "Trade_Area");
            if (name == "trade_areas")
                layer.Metadata.SetProperty(MetadataValues.PREFIX + "StoreIDField", new object[] { "STORE_ID" });
            Map.AddLayer(layer);
            return layer;
        }

        public FeatureLayerClass Layer(string name)
        {
            // First throws when no layer has the name.
            return (FeatureLayerClass)Enumerable.Range(0, Map.LayerCount).Select(Map.get_Layer).First(l => l.Name == name);
        }

        /// <summary>Shows the page as the wizard does: Init, then OnLoad and OnActivate.</summary>
        public T Show<T>(T page, IPropertySet wizardParams = null, IPropertySet results = null) where T : BaseWizardPage
        {
            page.Wizard = this;
            // The controls are created before Init so that the pages' child controls exist when
            // they are filled.
            page.CreateControl();
            page.Init(Application, wizardParams ?? new PropertySetClass(), results ?? new PropertySetClass());
            page.OnLoad();
            page.OnActivate();
            return page;
        }

        /// <summary>Leaves the page forward as the wizard does; false when the page refuses.</summary>
        public bool Next(BaseWizardPage page)
        {
            // OnNext is not asked while Next is disabled, and SavePage runs only after both checks
            // pass.
            if (!NextEnabled || !page.OnNext())
                return false;
            page.SavePage();
            return true;
        }

        private sealed class ExtentScope : IDisposable
        {
            public void Dispose() { Utilities.GetBAExtension().AnalysisExtent = null; }
        }

        private sealed class CrystalReportsScope : IDisposable
        {
            public void Dispose() { BAPropertiesUtilities.GetBAGlobalProperties().SetProperty("EnableCrystalReports", null); }
        }

        /// <summary>Switches Crystal Reports off until disposed: the components then add the report formats' pages.</summary>
        public static IDisposable WithoutCrystalReports()
        {
            BAPropertiesUtilities.GetBAGlobalProperties().SetProperty("EnableCrystalReports", "false");
            return new CrystalReportsScope();
        }

        /// <summary>Sets the BA extension's analysis extent far from the example data until disposed.</summary>
        public static IDisposable FarAnalysisExtent()
        {
            ESRI.ArcGIS.Geometry.PolygonClass far = new ESRI.ArcGIS.Geometry.PolygonClass();
            // A triangle closed on its first point, spanning 100 to 110 on both axes.
            far.AddRing(new[] { new[] { 100.0, 100 }, new[] { 110.0, 100 }, new[] { 110.0, 110 }, new[] { 100.0, 100 } });
            Utilities.GetBAExtension().AnalysisExtent = far;
            return new ExtentScope();
        }

        /// <summary>The page the wizard shows, which must be a T.</summary>
        public static T Page<T>(BAManagedWizardImpl sheet) where T : BaseWizardPage
        {
            // IsType requires exactly T, not a subclass.
            return Xunit.Assert.IsType<T>(sheet.CurrentPage);
        }

        public static T Find<T>(System.Windows.Forms.Control page, string name) where T : System.Windows.Forms.Control
        {
            // Searches all child controls; Single fails unless exactly one has the name.
            return (T)page.Controls.Find(name, true).Single();
        }

        /// <summary>
        /// Pages shown through Show and Next here are driven directly, so no current page is kept.
        /// </summary>
        public BaseWizardPage CurrentPage { get { return null; } }
        public void EnableNext(bool enable) { NextEnabled = enable; }
        public void EnableFinish(bool enable) { FinishEnabled = enable; }
    }
}
