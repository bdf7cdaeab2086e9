/*
 * Provides the wizard page on which the user picks a fusion report template from a WPF tree hosted
 * inside a WinForms page. The selected template id is exposed as a wizard parameter, and the
 * template's header title is exposed as a result value. Next is enabled only while the selected
 * tree item has a name. Advancing is also refused unless every demographic calculator in the
 * template can be fed from its data's summarizations.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Forms;
using dalraRa.CommonPages;
using dalraRa.Common;
using dalraRa.ExtendedTypes;
using dalraRa.ReportingCoreBase;
using dalraRa.ReportTemplates;
using dalraRa.ReportingRuntime;
using dalraRa.SharedControls;

namespace dalraRa.Reports
{
    public class FusionReportSelectionPage : BaseStaticTextImagePage
    {
        private RunnableTemplatesTree templatesTreeView;
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.Label labelCaptionOfFusionReportsList;
        private System.Windows.Forms.Integration.ElementHost elementHost1;
        private ReportTemplates.ReportTemplateSelectorForWizard reportTemplateSelector1;

        public FusionReportSelectionPage()
        {
            InitializeComponent();

            // The tree belongs to the selector built by InitializeComponent, so this must run
            // after it; the handler keeps the Next button in step with the selection.
            templatesTreeView = reportTemplateSelector1.TemplatesTreeView;
            templatesTreeView.SelectedItemChanged += templatesTreeView_SelectedItemChanged;
        }

        [WizardParamProperty("SelectedTemplateId")]
        public string SelectedTemplateId
        {
            // The setter ignores a value that does not parse as a TemplateId, leaving the current
            // selection unchanged.
            get
            { return templatesTreeView.Selected.ToString(); }
            set
            {
                TemplateId tid;
                if (TemplateId.TryParse(value, out tid))
                    templatesTreeView.Selected = tid;
            }
        }

        [ResultProperty("DefaultReportName")]
        public string DefaultReportName
        {
            get
            {
                // Resolves the selected id to its container and file, then reads only the meta
                // header; yields null when no header is read.
                FileContainer container;
                string filename;
                BAReportTemplates.FindTemplate(TemplateId.Parse(SelectedTemplateId), out container, out filename);
                var fusionMeta = FusionReportMetaHeader.FromFile(container, filename);
                return fusionMeta == null ? null : fusionMeta.Title;
            }
        }

        public override bool OnLoad()
        {
            base.OnLoad();
            // Called directly with null event args because SelectedItemChanged fires only on a
            // change, not for the selection already present when the page loads.
            templatesTreeView_SelectedItemChanged(templatesTreeView, null);
            return true;
        }

        public override bool OnNext()
        {
            if (!base.OnNext())
                return false;
            if (!AllSummsValid())
            {
                System.Windows.Forms.MessageBox.Show(res.localization.IDS_PREMIUM_REPORT_ERROR);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Returns false at the first miss. For each DemographicMeta, every field's MapTo must be a
        /// summarization, and every field a calculated field uses must be REGION_ID, another
        /// calculated field or a summarization. With no demographic calculators it returns true.
        /// </summary>
        private bool AllSummsValid()
        {
            FileContainer container;
            string filename;
            BAReportTemplates.FindTemplate(TemplateId.Parse(SelectedTemplateId), out container, out filename);
            var meta = FusionReportMeta.Deserialize(container, filename, new DesktopBdsService());

            foreach (var metaDem in meta.Calculators.OfType<DemographicMeta>()) 
            {
                var colSumms = metaDem.Data.GetSummarizations();

                foreach (var field in metaDem.Fields)
                    if (!colSumms.Contains(field.MapTo))
                        return false;
                var colFields = metaDem.CalculatedFields;
                foreach (var field in colFields)
                {
                    // Every entry in CalculatedFields is cast, so a non-CalculatedField entry
                    // throws InvalidCastException.
                    var cf = (CalculatedField) field;
                    foreach (var usedField in cf.UsedFields) {
                        if (usedField != "REGION_ID" &&
                            !colFields.Contains(usedField) &&
                            !colSumms.Contains(usedField)
                            )
                            return false;
                    }
                }
            }
            return true;
        }

        void templatesTreeView_SelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            // Wizard is checked because the page may not yet be attached to one.
            if (Wizard != null)
                Wizard.EnableNext(templatesTreeView.Selected.Name != null);
        }

        protected override void Dispose(bool disposing)
        {
            // The designer container is released only on an explicit Dispose, not during
            // finalization.
            if (disposing && components != null)
                components.Dispose();
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            var resources = new System.ComponentModel.ComponentResourceManager(typeof(FusionReportSelectionPage));
            labelCaptionOfFusionReportsList = new System.Windows.Forms.Label();
            elementHost1 = new System.Windows.Forms.Integration.ElementHost();
            reportTemplateSelector1 = new ReportTemplates.ReportTemplateSelectorForWizard();
            ((System.ComponentModel.ISupportInitialize)bitmapPicBox).BeginInit();
            SuspendLayout();
            // 
            // hintLabel
            // 
            resources.ApplyResources(hintLabel, "hintLabel");
            // 
            // labelCaptionOfFusionReportsList
            // 
            resources.ApplyResources(labelCaptionOfFusionReportsList, "labelCaptionOfFusionReportsList");
            labelCaptionOfFusionReportsList.Name = "labelCaptionOfFusionReportsList";
            // 
            // elementHost1
            // 
            resources.ApplyResources(elementHost1, "elementHost1");
            elementHost1.Name = "elementHost1";
            elementHost1.Child = reportTemplateSelector1;
            // 
            // FusionReportSelectionPage
            // 
            resources.ApplyResources(this, "$this");
            AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            Controls.Add(elementHost1);
            Controls.Add(labelCaptionOfFusionReportsList);
            MaximumSize = new System.Drawing.Size(534, 336);
            MinimumSize = new System.Drawing.Size(534, 336);
            Name = "FusionReportSelectionPage";
            Controls.SetChildIndex(labelCaptionOfFusionReportsList, 0);
            Controls.SetChildIndex(elementHost1, 0);
            ((System.ComponentModel.ISupportInitialize)bitmapPicBox).EndInit();
            ResumeLayout(false);
            PerformLayout();
        }
    }
}
