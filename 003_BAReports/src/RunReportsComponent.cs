/*
 * Sets up a report wizard made of child report components and, when run, hands the job to one of
 * those children by name. Init adds the report-type page and a trade-area selection page, then
 * creates each child, stores it in m_components and attaches its first wizard page under a parent
 * page, a property path and a value that stand for a user choice. At run time ExecuteComponent
 * turns the chosen ReportType and sub-choice into a fixed name string and finds the child whose
 * IBA9ComponentInfo.Name equals it. Loaded report templates are first split so that Fusion
 * templates run through the Fusion Reports child once per boundary and per template, and the rest
 * go to the quick or batch child.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ESRI.ArcGIS.esriSystem;
using BAInterfaces;
using dalraRa.Common;
using BAControls;
using ESRI.ArcGIS.Carto;
using BAGpFunctions;
using System.IO;
using dalraRa.Shared;
using dalraRa.Analysis;
using dalraRa.ReportTemplates;
using dalraRa.ReportingRuntime;
using dalraRa.Controls.GPControls;

namespace dalraRa.Reports
{
    #region Analysis Components
    [System.Runtime.InteropServices.Guid("2BEEB20A-6C87-4DD2-A19A-89D4C3AB0970")]
    [System.Runtime.InteropServices.ComVisible(true)]
    public partial class RunReportsComponent : BaseComponent
    {
        #region Constructors
        public RunReportsComponent()
        {
        }
        #endregion

        /// <summary>
        /// CancelException and ExcelException pass through unchanged so callers can still tell a
        /// cancel or an Excel failure apart; any other exception is wrapped in a BAException that
        /// names this component.
        /// </summary>
        public override void Execute(IPropertySet resultProperties, IPropertySet wizardParams)
        {
            try
            {
                ExecuteComponent(resultProperties, wizardParams);
            }
            catch (CancelException)
            {
                throw;
            }
            catch (ExcelException)
            {
                throw;
            }
            catch (Exception e)
            {
                throw new BAException("Error while executing " + Name, e);
            }
        }

        public override int Init(Object Application, IPropertySet propertySet)
        {
            base.Init(Application, propertySet);

            // One localized page name is shared by every page added below.
            string strPageName = RMW.GetStr("IDS_REPORT", this);

            BaseWizardPage page = (BaseWizardPage)AddPage(new ReportTypePage(), null, strPageName);

            // This page sits under the report-type page for the LoadReport choice; the quick and
            // batch report pages hang off its OneBoundarySelected value.
            BaseWizardPage legalBoundaryPage = new SelectTradeAreasPage();

            AddPage(legalBoundaryPage, page, strPageName,
                page.PageName + ".ReportType",
                (int)ReportType.LoadReport);

            #region quick reports
            QuickReportsComponent comp = new QuickReportsComponent();
            comp.ParentComponent = this;
            m_components.Add(comp);
            comp.Init(Application, propertySet);

            // OneBoundarySelected equal to 1 leads to the quick reports child and 0 to the batch
            // reports child, matching the test in ExecuteComponent.
            AddPage(comp.FirstWizardPage, legalBoundaryPage, strPageName,
                legalBoundaryPage.PageName + ".OneBoundarySelected",
                1);
            #endregion

            #region batch reports
            BatchReportsComponent comp1 = new BatchReportsComponent();
            m_components.Add(comp1);
            comp1.Init(Application, propertySet);

            AddPage(comp1.FirstWizardPage, legalBoundaryPage, strPageName,
                legalBoundaryPage.PageName + ".OneBoundarySelected",
                0);
            #endregion

            #region Unique Reports
            // The special report type page is attached to the report-type page for value 1, and
            // each special report child below is attached to it by its SpecialReportType value.
            IBA9WizardPage spRepTypePg = new BaseWizardPage.LightWeightPageDelegate(typeof(SpecialReportsPage));

            AddPage(spRepTypePg, page, strPageName,
                page.PageName + ".ReportType",
                1);

            #region Wind Rose Component

            // Each child follows the same steps: set this component as parent, add it to
            // m_components so the name lookup in ExecuteComponent can find it, call Init, and only
            // then read its FirstWizardPage to attach it.
            WindRoseComponent comp2 = new WindRoseComponent();

            comp2.ParentComponent = this;

            m_components.Add(comp2);

            comp2.Init(Application, propertySet);

            AddPage(comp2.FirstWizardPage, spRepTypePg, strPageName, spRepTypePg.PageName + ".SpecialReportType", (int)SpecialReportType.WindRoseReport);
            #endregion

            #region Geographic Customer Summary

            GeographicCustomerSummaryComponent comp3 = new GeographicCustomerSummaryComponent();

            comp3.ParentComponent = this;

            m_components.Add(comp3);

            comp3.Init(Application, propertySet);

            AddPage(comp3.FirstWizardPage, spRepTypePg, strPageName, spRepTypePg.PageName + ".SpecialReportType", (int)SpecialReportType.GeographicCustomerSummary);

            #endregion

            #region Average-Drive-Time-Report

            AverageDriveTimeComponent comp4 = new AverageDriveTimeComponent();

            comp4.ParentComponent = this;

            m_components.Add(comp4);

            comp4.Init(Application, propertySet);

            AddPage(comp4.FirstWizardPage, spRepTypePg, strPageName, spRepTypePg.PageName + ".SpecialReportType", (int)SpecialReportType.AverageDriveTime);

            #endregion

            // type gets messed on x64 systems when it's added as a reference so type is retrieved dynamically as a workaround
            Type componentType = ComRegistry.GetTypeFromProgID("dalraRa.Analysis.HighestQUalityReportComponent");
            // The child is created from the type found by ProgID and cast to BaseComponent only to
            // set its parent; after that it is handled like the others.
            IBA9Component comp5 = Activator.CreateInstance(componentType) as IBA9Component;
            ((BaseComponent)comp5).ParentComponent = this;
            m_components.Add(comp5);
            comp5.Init(Application, propertySet);
            AddPage(comp5.FirstWizardPage, spRepTypePg, strPageName, spRepTypePg.PageName + ".SpecialReportType", (int)SpecialReportType.HighestQuality);

            BusinessReportsComponent comp6 = new BusinessReportsComponent();

            m_components.Add(comp6);

            comp6.ParentComponent = this;

            comp6.Init(Application, propertySet);

            AddPage(comp6.FirstWizardPage, spRepTypePg, strPageName, spRepTypePg.PageName + ".SpecialReportType", (int)SpecialReportType.BusinessReports);

            #region benchmarkReport
            BenchmarkComponent comp7 = new BenchmarkComponent();

            m_components.Add(comp7);

            comp7.ParentComponent = this;

            comp7.Init(Application, propertySet);

            AddPage(comp7.FirstWizardPage, spRepTypePg, strPageName, spRepTypePg.PageName + ".SpecialReportType", (int)SpecialReportType.BenchmarkReport);
            #endregion

            #endregion

            #region Fusion Reports addition
            FusionReportsComponent comp8 = new FusionReportsComponent();
            m_components.Add(comp8);
            comp8.ParentComponent = this;
            comp8.Init(Application, propertySet);
            // Fusion reports are a third top-level choice on the report-type page, apart from
            // loaded and special reports.
            AddPage(comp8.FirstWizardPage, page, strPageName, page.PageName + ".ReportType", (int)ReportType.FusionReports);
            #endregion

            // Zero is returned after all pages and children are registered.
            return 0;
        }

        public override Int32 LoadBitmap
        {
            get
            {
                // The image is read from a resource embedded in this assembly and returned as a
                // GDI bitmap handle converted to Int32.
                string bitmapResourceName = "dalraRa.Reports.res.Reports_Single_Layer.bmp";
                System.Drawing.Bitmap btm = new System.Drawing.Bitmap(
                    base.GetType().Assembly.GetManifestResourceStream(bitmapResourceName));
                return btm.GetHbitmap().ToInt32();
            }
        }


        public override string DefaultItemName
        {
            // No default item name is given for this component.
            get { return null; }
        }

        public override bool Enabled
        {
            get
            {
                // With OnlineTasksUseAltURL set, the component is enabled without any sign-in
                // check; otherwise an organizational sign-in or the base rule enables it.
                if (GlobalProperties.OnlineTasksUseAltURL) { return true; }
                return AGOUtilities.SignedInWithOrganizationalAccount || base.Enabled;
            }
        }

        #region Protected Methods
        /// <summary>
        /// Chooses the child by report type and runs it; for loaded reports it may first run the
        /// Fusion child several times and then run the quick or batch child with only the
        /// non-Fusion templates.
        /// </summary>
        protected void ExecuteComponent(IPropertySet resultProperties, IPropertySet wizardParams)
        {
            try
            {
                ReportType reportType = (ReportType)GetProperty("ReportType", resultProperties);
                string componentName = "";
                if (reportType == ReportType.LoadReport)
                {
                    // The value 1 means one boundary was picked on the selection page, which
                    // routes to quick reports; any other value routes to batch reports.
                    int oneBoundarySelected = (int)GetProperty("OneBoundarySelected");
                    if (oneBoundarySelected == 1)
                    {
                        componentName = "Quick reports";
                    }
                    else
                    {
                        componentName = "Batch reports";
                    }

                    // SplitTemplates needs a non-null array here, since a foreach over null
                    // throws.
                    string[] reportTemplates = (string[])resultProperties.GetProperty("SelectedReportTemplates");
                    var reportTemplatesFolder = Utilities.GetReportTemplatesFolderPath();
                    SplitTemplates(reportTemplates, out var fusiontemplates, out var commontemplates);
                    // Example: templates A and C are Fusion, B is not, and two boundaries are
                    // selected; the Fusion child runs four times (two boundaries times two
                    // templates), then Quick reports or Batch reports runs once with
                    // SelectedReportTemplates set to {B}. With no Fusion templates this block is
                    // skipped and the original properties go to the call at the end of the method.
                    if (fusiontemplates.Count > 0)
                    {
                        IBA9Component fusionComponent = null;
                        for (int i = 0; i < m_components.Count; i++)
                            if ((m_components[i] as IBA9ComponentInfo).Name == "Fusion Reports")
                            {
                                fusionComponent = m_components[i];
                                break;
                            }
                        // If no child is named Fusion Reports, the Fusion templates are not run,
                        // but the common templates below still are.
                        if (fusionComponent != null)
                        {
                            var taInfos = GetBoundaries(resultProperties);
                            foreach (var taInfo in taInfos)
                            {
                                foreach (var template in fusiontemplates)
                                {
                                    var reportLocation = Path.Combine(reportTemplatesFolder, template);
                                    var header = FusionReportMetaHeader.FromDirectory(reportLocation);
                                    var meta = FusionReportMeta.Deserialize(header.Directory, header.FileName, null);
                                    // The meta is loaded from the template folder and filled in
                                    // for the current boundary before it is set on the shared
                                    // Fusion child, so each Execute call sees the meta for its own
                                    // boundary and template pair.
                                    SetFusionMetaParameters(taInfo, meta);
                                    ((FusionReportsComponent)fusionComponent).Meta = meta;

                                    var componentProperties = CreateFusionComponentResultProperties(resultProperties, taInfo, template);
                                    fusionComponent.Execute(componentProperties, wizardParams);
                                }
                            }
                        }
                        // When every selected template was Fusion, the work is done and no quick
                        // or batch report runs.
                        if (!commontemplates.Any())
                            return;
                        // The properties are copied into a new set, so the caller's set keeps the
                        // full template list while the child sees only the common templates.
                        var clonedResultProperties = new PropertySetClass();
                        resultProperties.GetAllProperties(out var names, out var values);
                        clonedResultProperties.SetProperties(names, values);
                        clonedResultProperties.SetProperty("SelectedReportTemplates", commontemplates.ToArray());
                        ExecuteComponent(componentName, clonedResultProperties, wizardParams);
                        return;
                    }
                }
                else if (reportType == ReportType.SpecialReports)
                {
                    // A special report type with no case here leaves the name empty, so the final
                    // lookup needs a child with an empty name to run anything.
                    SpecialReportType specialReportType = (SpecialReportType)GetProperty("SpecialReportType", resultProperties);
                    switch (specialReportType)
                    {
                        case SpecialReportType.WindRoseReport:
                            componentName = "Wind Rose report";
                            break;
                        case SpecialReportType.GeographicCustomerSummary:
                            componentName = "GeographicCustomerSummary";
                            break;
                        case SpecialReportType.AverageDriveTime:
                            componentName = "Average Drive Time Report";
                            break;
                        case SpecialReportType.HighestQuality:
                            componentName = "Customer Demographic Comparison Report";
                            break;
                        case SpecialReportType.BusinessReports:
                            componentName = "Business reports";
                            break;
                        case SpecialReportType.BenchmarkReport:
                            componentName = "Benchmark report";
                            break;
                    }
                }
                else if (reportType == ReportType.FusionReports)
                {
                    componentName = "Fusion Reports";
                }
                // Special and Fusion report types, and loaded reports without Fusion templates,
                // all end here with the original result properties.
                ExecuteComponent(componentName, resultProperties, wizardParams);
            }
            catch (CancelException)
            {
                throw;
            }
            catch (ExcelException)
            {
                throw;
            }
            catch (Exception e)
            {
                throw new BAException("Error while executing " + Name, e);
            }
        }
        /// <summary>
        /// Builds a fresh property set per Fusion run holding only ReportFormats and
        /// ReportCreationActions, each copied when present, plus a report name and title. Example:
        /// template "Sales" and boundary "Site 1" give "Sales - Site 1", which is passed with the
        /// active project's reports folder path to GetDefaultName, and that result becomes
        /// ReportName; ReportTitle is just the template name.
        /// </summary>
        public static IPropertySet CreateFusionComponentResultProperties(IPropertySet resultProperties, GPBoundaryLayerCtrl.TradeAreaInfo taInfo, string fusionTemplate)
        {
            IPropertySet componentProperties = new PropertySetClass();
            if (resultProperties.TryGetProperty("ReportFormats", out object reportFormats))
                componentProperties.SetProperty("ReportFormats", reportFormats);
            if (resultProperties.TryGetProperty("ReportCreationActions", out object reportActions))
                componentProperties.SetProperty("ReportCreationActions", reportActions);

            // param to be used for report
            string reportName = fusionTemplate + " - " + taInfo.BoundaryName;
            IBAReportsFolder reportsFolder = Utilities.GetActiveProject().ReportsFolder;
            string uniqueReportName = IOUtilities.GetDefaultName(reportsFolder.Path, reportName);
            componentProperties.SetProperty("ReportName", uniqueReportName);
            componentProperties.SetProperty("ReportTitle", fusionTemplate);

            return componentProperties;
        }
        /// <summary>
        /// Returns target trade areas either from user selection or just boundary layer
        /// </summary>
        private static GPBoundaryLayerCtrl.TradeAreaInfo[] GetBoundaries(IPropertySet resultProperties)
        {
            GPBoundaryLayerCtrl.TradeAreaInfo[] taInfos = null;
            // An empty object array gives an empty result rather than the layer fallback, so the
            // Fusion loop then runs zero times; Cast throws if any element is not a TradeAreaInfo.
            if (resultProperties.TryGetProperty("boundaries", out object boundaries) && boundaries is object[] objs)
                taInfos = objs.Cast<GPBoundaryLayerCtrl.TradeAreaInfo>().ToArray(); //custom trade areas specified in custom boundary task
            // The fallback wraps the BoundaryLayer property, read through an as cast to
            // IFeatureLayer, in a single TradeAreaInfo.
            if (taInfos == null) //no trade areas -> using boundary layer
                taInfos = new[]
                {
                    new GPBoundaryLayerCtrl.TradeAreaInfo(resultProperties.GetProperty("BoundaryLayer") as IFeatureLayer)
                };
            return taInfos;
        }
        /// <summary>
        /// Splits report templates between fusion and default given user selection
        /// </summary>
        public static void SplitTemplates(string[] templates, out List<string> fusiontemplates, out List<string> commontemplates)
        {
            var reportTemplatesFolder = Utilities.GetReportTemplatesFolderPath();
            fusiontemplates = new List<string>();
            commontemplates = new List<string>();
            // Each template goes into exactly one list, and the input order is kept within each
            // list.
            foreach (var template in templates)
            {
                //custom report missing themes are exported as .zip and downloaded from the online location, and therefore should go through the common path
                if (OnlineReportsBuilder.IsOnlineTemplateName(template))
                {
                    commontemplates.Add(template);
                }
                else
                {
                    // Only templates that are not online names have their header read from disk,
                    // under the report templates folder, and a header type of "Fusion" marks them
                    // as Fusion templates.
                    var reportLocation = Path.Combine(reportTemplatesFolder, template);
                    var header = FusionReportMetaHeader.FromDirectory(reportLocation);
                    if (header.Type == "Fusion")
                        fusiontemplates.Add(template);
                    else
                        commontemplates.Add(template);
                }
            }
        }
        /// <summary>
        /// Execute the associated component given the name and other parameters.
        /// </summary>
        protected void ExecuteComponent(string componentName, IPropertySet resultProperties, IPropertySet wizardParams)
        {
            // A linear scan takes the first child whose name matches exactly; when none matches,
            // the method returns without running anything and without an error.
            IBA9Component component = null;
            for (int i = 0; i < m_components.Count; i++)
                if ((m_components[i] as IBA9ComponentInfo).Name == componentName)
                {
                    component = m_components[i];
                    break;
                }
            if (component != null)
                component.Execute(resultProperties, wizardParams);
        }
        #endregion
    }
    #endregion
}
