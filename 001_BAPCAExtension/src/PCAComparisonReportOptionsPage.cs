/*
 * A wizard page lets the user pick two different smart-variables items from the active project and
 * exposes their VCD paths as wizard parameters and results. The constructor fills both combo boxes
 * from the project's smart-variables folder and preselects different items when at least two
 * exist. Each selection change re-checks whether Next is enabled, which requires two differing
 * selections. On load the page seeds the next page's report name and title in the wizard
 * parameters. When writing parameters it records that the page was used in this session.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;
using dalraRa.Common;
using dalraRa.CommonPages;
using dalraRa.Repository;
using dalraRa.Reports;
using ESRI.ArcGIS.esriSystem;
using System.IO;

namespace dalraRa.Analysis
{
    public class PCAComparisonReportOptionsPage : BaseStaticTextImagePage
    {
        /// <summary>
        /// Key of the wizard parameter that WriteWizardParams sets to true; the static constructor
        /// builds it once from the type's full name plus a suffix.
        /// </summary>
        public static string PropertyPageWasUsedInCurrentSession;
        static PCAComparisonReportOptionsPage()
        {
            PropertyPageWasUsedInCurrentSession = typeof(PCAComparisonReportOptionsPage).FullName + "_PageWasUsedInCurrentSession";
        }

        /// <summary>
        /// Snapshot of the project's smart-variables items taken at construction; the path setters
        /// search it to map a path back to an item.
        /// </summary>
        private BASmartVariablesItem[] _svItems;

        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.ErrorProvider m_errorProvider;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Label labelVcd1;
        private System.Windows.Forms.Label labelVcd2;
        private System.Windows.Forms.ComboBox m_comboBoxFirstSV;
        private System.Windows.Forms.ComboBox m_comboBoxSecondSV;

        public PCAComparisonReportOptionsPage()
        {
            InitializeComponent();
            m_comboBoxFirstSV.SelectedIndexChanged += (o, e) => UpdateEnabledStateOfFinishButton();
            m_comboBoxSecondSV.SelectedIndexChanged += (o, e) => UpdateEnabledStateOfFinishButton();

            // The Cast throws InvalidCastException if any child of the folder is not a
            // BASmartVariablesItem.
            _svItems = ((BAProject)Utilities.GetActiveProject()).SmartVariablesFolder.Children
                .Cast<BASmartVariablesItem>().ToArray();
            // Each combo gets its own array copy, because two combos bound to the same list object
            // share one currency manager, and selecting in one would move the other.
            m_comboBoxFirstSV.DataSource = _svItems.Clone();
            m_comboBoxFirstSV.DisplayMember = "Name";
            m_comboBoxFirstSV.ValueMember = "FullPath";
            if (_svItems.Length > 0)
            {
                m_comboBoxFirstSV.SelectedIndex = 0;
            }

            m_comboBoxSecondSV.DataSource = _svItems.Clone();
            m_comboBoxSecondSV.DisplayMember = "Name";
            m_comboBoxSecondSV.ValueMember = "FullPath";
            // With two or more items the second combo starts on a different item, so Next can be
            // enabled. With exactly one item both combos show it and Next stays disabled; with
            // none, both stay at -1.
            if (_svItems.Length > 1)
            {
                m_comboBoxSecondSV.SelectedIndex = 1;
            }
            else if (_svItems.Length > 0)
            {
                m_comboBoxSecondSV.SelectedIndex = 0;
            }
        }

        /// <summary>
        /// Returns the item whose FullPath equals the directory part of the given path, or null if
        /// none matches; for example, Items\A\x.vcd matches the item whose FullPath is Items\A.
        /// </summary>
        private BASmartVariablesItem GetItemByPath(string path, BASmartVariablesItem[] items)
        {
            string pathDir = Path.GetDirectoryName(path);
            BASmartVariablesItem res = items.FirstOrDefault(x => x.FullPath == pathDir);
            return res;
        }

        [WizardParamProperty(CustomName = "PCAComparisonReportOptionsPage_FirstVcdFilePath")]
        [ResultProperty(LinkedTo = "PCA_ComparisonReport_FirstVcdPath")]
        public string FirstVcdFilePath
        {
            // With no selection SelectedItem is null, and reading VCDPath throws
            // NullReferenceException.
            get { return ((BASmartVariablesItem)m_comboBoxFirstSV.SelectedItem).VCDPath; }
            set
            {
                // The incoming path is mapped back to an item by its directory; a path that
                // matches nothing assigns null.
                m_comboBoxFirstSV.SelectedItem = GetItemByPath(value, _svItems);
            }
        }

        [dalraRa.Common.WizardParamProperty(CustomName = "PCAComparisonReportOptionsPage_SecondVcdFilePath")]
        [dalraRa.Common.ResultProperty(LinkedTo = "PCA_ComparisonReport_SecondVcdPath")]
        public string SecondVcdFilePath
        {
            get { return ((BASmartVariablesItem)m_comboBoxSecondSV.SelectedItem).VCDPath; }
            set
            {
                m_comboBoxSecondSV.SelectedItem = GetItemByPath(value, _svItems);
            }
        }

        public override void Init(object application, IPropertySet wizardParams, IPropertySet resultProperties)
        {
            base.Init(application, wizardParams, resultProperties);
        }

        public override bool OnLoad()
        {
            bool result = base.OnLoad();
            string reportTitle = null;
            try
            {
                reportTitle = RMW.GetStr("IDS_PCA_COMPARISON_REPORT_DEFAUL_TITLE", this);
            }
            catch
            {
                reportTitle = "PCA Comparison Report";
            }
            // Name and title both default to the localized string; if the resource lookup throws,
            // a fixed English title is used.
            SetReportNameAndTitleForNextPage(reportTitle, reportTitle);
            // Re-checked on load because the selection handlers skip the check while Wizard is
            // null.
            UpdateEnabledStateOfFinishButton();
            return result;
        }

        public override bool OnNext()
        {
            return base.OnNext();
        }

        protected override void WriteWizardParams()
        {
            base.WriteWizardParams();
            if (m_wizardParams != null)
            {
                // Marks the page as used in this session under the key built by the static
                // constructor.
                m_wizardParams.SetProperty(PropertyPageWasUsedInCurrentSession, true);
            }
        }

        protected override void WriteResults()
        {
            // This property page does not write result parameters.
            // All used parameters are written from outer page members.
            base.WriteResults();
        }

        private void UpdateEnabledStateOfFinishButton()
        {
            if (Wizard != null)
            {
                // Next needs a selection in the second combo that differs by index from the first.
                // Both combos list the same items in the same order, so indexes 0 and 1 enable
                // Next, while 0 and 0, or -1 in the second combo, disable it.
                var enable = m_comboBoxFirstSV.SelectedIndex != m_comboBoxSecondSV.SelectedIndex && m_comboBoxSecondSV.SelectedIndex >= 0;
                Wizard.EnableNext(enable);
            }
        }

        private void SetReportNameAndTitleForNextPage(string defaultReportName, string defaultReportTitle)
        {
            // Nothing is seeded unless the next page is an AdvancedReportNamePage.
            var nextPage = QueryNextPage() as AdvancedReportNamePage;
            if (nextPage == null)
                return;

            string reportName = null;
            try
            {
                // If reading the stored name throws, the default name is used.
                reportName = (string)m_wizardParams.GetProperty("OutputReportName");
            }
            catch
            {
                reportName = defaultReportName;
            }

            string reportTitle = null;
            try
            {
                reportTitle = (string)m_wizardParams.GetProperty(nextPage.PageName + ".ReportTitle");
            }
            catch
            {
                reportTitle = defaultReportTitle;
            }

            var folder = nextPage.Folder != null ? nextPage.Folder.Path : "";
            // Without a target folder nothing is written, so any stored name and title stay as
            // they were.
            if (String.IsNullOrEmpty(folder))
            {
                return;
            }

            // The name and the PCA comparison report template constant yield a template, from
            // which IOUtilities derives a default name within the folder; that name overwrites
            // OutputReportName.
            var nameTemplate = IOUtilities.GetNameTemplate(reportName, Constants.PCA_COMPARISON_REPORT_TEMPLATE);
            var defaultFolderName = IOUtilities.GetDefaultName(folder, nameTemplate);

            m_wizardParams.SetProperty("OutputReportName", defaultFolderName);
            m_wizardParams.SetProperty(nextPage.PageName + ".ReportTitle", reportTitle);
        }

        private void tbDemographicReportTemplateName_TextChanged(object sender, EventArgs e)
        {
            UpdateEnabledStateOfFinishButton();
        }

        private void comparisionReportOptionsControl_ValidationStateChanged(object sender, bool isValid)
        {
            UpdateEnabledStateOfFinishButton();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(PCAComparisonReportOptionsPage));
            this.m_errorProvider = new System.Windows.Forms.ErrorProvider(this.components);
            this.label1 = new System.Windows.Forms.Label();
            this.labelVcd1 = new System.Windows.Forms.Label();
            this.labelVcd2 = new System.Windows.Forms.Label();
            this.m_comboBoxFirstSV = new System.Windows.Forms.ComboBox();
            this.m_comboBoxSecondSV = new System.Windows.Forms.ComboBox();
            ((System.ComponentModel.ISupportInitialize)(this.bitmapPicBox)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.m_errorProvider)).BeginInit();
            this.SuspendLayout();
            // 
            // bitmapPicBox
            // 
            resources.ApplyResources(this.bitmapPicBox, "bitmapPicBox");
            // 
            // m_errorProvider
            // 
            this.m_errorProvider.ContainerControl = this;
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // labelVcd1
            // 
            resources.ApplyResources(this.labelVcd1, "labelVcd1");
            this.labelVcd1.Name = "labelVcd1";
            // 
            // labelVcd2
            // 
            resources.ApplyResources(this.labelVcd2, "labelVcd2");
            this.labelVcd2.Name = "labelVcd2";
            // 
            // m_comboBoxFirstSV
            // 
            this.m_comboBoxFirstSV.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.m_comboBoxFirstSV.FormattingEnabled = true;
            resources.ApplyResources(this.m_comboBoxFirstSV, "m_comboBoxFirstSV");
            this.m_comboBoxFirstSV.Name = "m_comboBoxFirstSV";
            // 
            // m_comboBoxSecondSV
            // 
            this.m_comboBoxSecondSV.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.m_comboBoxSecondSV.FormattingEnabled = true;
            resources.ApplyResources(this.m_comboBoxSecondSV, "m_comboBoxSecondSV");
            this.m_comboBoxSecondSV.Name = "m_comboBoxSecondSV";
            // 
            // PCAComparisonReportOptionsPage
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.m_comboBoxSecondSV);
            this.Controls.Add(this.m_comboBoxFirstSV);
            this.Controls.Add(this.labelVcd2);
            this.Controls.Add(this.labelVcd1);
            this.Controls.Add(this.label1);
            this.Name = "PCAComparisonReportOptionsPage";
            this.Controls.SetChildIndex(this.label1, 0);
            this.Controls.SetChildIndex(this.labelVcd1, 0);
            this.Controls.SetChildIndex(this.labelVcd2, 0);
            this.Controls.SetChildIndex(this.m_comboBoxFirstSV, 0);
            this.Controls.SetChildIndex(this.m_comboBoxSecondSV, 0);
            ((System.ComponentModel.ISupportInitialize)(this.bitmapPicBox)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.m_errorProvider)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion
    }
}
