/*
 * Wizard page that holds the PCA reporting choices: a statistical report, a demographic report and
 * an optional demographic report template, all read and written as wizard parameters and result
 * properties. The two ReportOptionsControl instances and the template checkbox and text box hold
 * the values, and the properties simply pass through to them. OnLoad looks for a
 * "FindSimilarBDSID" result layer, and only when that layer exists does it enable the demographic
 * controls and fill in a default title and a free template name. UpdateEnabledStateOfFinishButton
 * checks the template name, shows any error beside the text box, and enables Next only when there
 * is no error; control events call it again after each relevant change. OnNext asks the user to
 * confirm when no output action is chosen, and WriteWizardParams records that the page was used.
 */
using System;
using System.Windows.Forms;
using dalraRa.Common;
using dalraRa.CommonPages;
using dalraRa.Controls.Controls;
using ESRI.ArcGIS.Carto;
using ESRI.ArcGIS.esriSystem;
using System.IO;

namespace dalraRa.Analysis
{
	/// <summary>
	/// Reporting options page of the PCA wizard.
	/// </summary>
	public class PCAReportingOptionsPage : BaseStaticTextImagePage
	{
		#region misc variables
		/// <summary>
		/// Key built in the constructor from the runtime type's full name; WriteWizardParams stores
		/// true under it.
		/// </summary>
		private string m_propertyPageWasUsedInCurrentSession;
		#endregion

        #region Designer variables

		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.ErrorProvider m_errorProvider;
		private System.Windows.Forms.CheckBox chbCreateDemographicReportTemplate;
		private System.Windows.Forms.TextBox tbDemographicReportTemplateName;
		private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Label label6;
        private ReportOptionsControl demographicReportOptionsControl;
        private ReportOptionsControl statisticalReportOptionsControl;
		
        #endregion
	
        #region Constructor

		public PCAReportingOptionsPage()
		{
			// This call is required by the Windows Form Designer.
			InitializeComponent();

            // CheckedChanged fires only on a change, so calling the handler here makes the text
            // box's enabled state match the checkbox's designer value and runs validation once; if
            // Wizard is still null, validation only sets the error text.
            chbCreateDemographicReportTemplate_CheckedChanged(chbCreateDemographicReportTemplate, new EventArgs());

            // base.GetType() returns the runtime type, so a subclass gets a key of its own.
            m_propertyPageWasUsedInCurrentSession = base.GetType().FullName + "_PageWasUsedInCurrentSession";

            // OnLoad switches Enabled on these controls, so each switch runs validation again and
            // keeps the Next button current.
            demographicReportOptionsControl.EnabledChanged += new EventHandler(demographicReportOptionsControl_EnabledChanged);
            statisticalReportOptionsControl.EnabledChanged += new EventHandler(statisticalReportOptionsControl_EnabledChanged);
            chbCreateDemographicReportTemplate.EnabledChanged += new EventHandler(chbCreateDemographicReportTemplate_EnabledChanged);

            Hint = RMW.GetStr("IDS_SMART_VARIABLES_REPORTING_OPTIONS_HINT", this);
		
		}
		
        #endregion

        #region Wizard Parameters

		/// <summary>
		/// Adds a statistical report to the map
		/// </summary>
        [WizardParamProperty(DefaultValue = true)]
        [ResultProperty(LinkedTo = "PCA_CreateStatisticalReport")]
		public bool CreateStatisticalReport
		{
			get 	{ return statisticalReportOptionsControl.CreateReport; }
			set 	{ statisticalReportOptionsControl.CreateReport = value; }
		}

		/// <summary>
		/// Statistical report title
		/// </summary>
        [ResultProperty(LinkedTo = "PCA_StatisticalReportTitle")]
        [WizardParamProperty]
		public string StatisticalReportTitle
		{
			get 	{ return statisticalReportOptionsControl.ReportTitle; }
			set 	{ statisticalReportOptionsControl.ReportTitle = value; }
		}


		/// <summary>
		/// Statistical report formats
		/// </summary>
        [ResultProperty(LinkedTo = "PCA_StatisticalReportFormats")]
        [WizardParamProperty]
		public string[] StatisticalReportFormats
		{
            get { return statisticalReportOptionsControl.ReportFormats; }
            set { statisticalReportOptionsControl.ReportFormats = value; }
		}

		/// <summary>
		/// Automatically view statistical report
		/// </summary>
        [WizardParamProperty]
        [ResultProperty(LinkedTo = "PCA_ViewStatisticalReport")]
		public bool ViewStatisticalReport
		{
			get 	{ return statisticalReportOptionsControl.ViewReport; }
			set 	{ statisticalReportOptionsControl.ViewReport = value; }
		}

		/// <summary>
		/// Adds the demographic report to the map
		/// </summary>
        [ResultProperty(LinkedTo = "PCA_CreateDemographicReport")]
        [WizardParamProperty]
		public bool CreateDemographicReport
		{
			get
			{
				// parentLayer stays null unless the lookup assigns a layer.
				IFeatureLayer parentLayer = null;
				TryGetResultProperty<IFeatureLayer>("FindSimilarBDSID", ref parentLayer);

				// True only when the layer exists and the control is set to create the report;
				// with no layer the result is false whatever the control holds.
				return parentLayer != null && demographicReportOptionsControl.CreateReport;
			}

			// Writes straight to the control, so reading the property back can return false after
			// setting true when no layer exists.
			set	//see side note below (this is done only to fix BUILTIN_BUG_6_25)
			{
                demographicReportOptionsControl.CreateReport = value;
			}
		}

		/// <summary>
		/// Demographic report title
		/// </summary>
		[WizardParamProperty]
        [ResultProperty(LinkedTo = "PCA_DemographicReportTitle")]
		public string DemographicReportTitle
		{
            get { return demographicReportOptionsControl.ReportTitle; }
            set { demographicReportOptionsControl.ReportTitle = value; }
		}

		/// <summary>
		/// Demographic report formats
		/// </summary>
        [WizardParamProperty]
        [ResultProperty(LinkedTo = "PCA_DemographicReportFormats")]
		public string[] DemographicReportFormats
		{
            get { return demographicReportOptionsControl.ReportFormats; }
            set { demographicReportOptionsControl.ReportFormats = value; }
		}

		/// <summary>
		/// Automatically view demographic report
		/// </summary>
        [WizardParamProperty]
        [ResultProperty(LinkedTo = "PCA_ViewDemographicReport")]
		public bool ViewDemographicReport
		{
            get { return demographicReportOptionsControl.ViewReport; }
            set { demographicReportOptionsControl.ViewReport = value; }
		}

        /// <summary>
        /// Create report template
        /// </summary>
        [ResultProperty(LinkedTo = "PCA_CreateDemographicReportTemplate")]
        [WizardParamProperty(DefaultValue = false)]
        public bool CreateDemographicReportTemplate
        {
            get { return chbCreateDemographicReportTemplate.Checked; }
            set { chbCreateDemographicReportTemplate.Checked = value; }
        }

        /// <summary>
        /// Report template name
        /// </summary>
        [ResultProperty(LinkedTo = "PCA_DemographicReportTemplateName")]
        [WizardParamProperty]
        public string DemographicReportTemplateName
        {
            get { return tbDemographicReportTemplateName.Text; }
            set { tbDemographicReportTemplateName.Text = value; }
        }

        #endregion

        #region Wizard Page Functions

		public override void Init(object application, IPropertySet wizardParams, IPropertySet resultProperties)
		{
            // The two assignments below run after base.Init, so they replace any values base.Init
            // gave these properties.
            base.Init(application, wizardParams, resultProperties);	//BACommonPages.BaseWizardPage

            //return default property values
            CreateDemographicReport = true;
            ViewDemographicReport = true;
		}

		public override bool OnLoad()
		{
            bool result = base.OnLoad();	//BACommonPages.BaseWizardPage

            IFeatureLayer findSimilarParentLayer = null; 
            // Whether this layer exists decides whether the demographic section is available at
            // all.
            TryGetResultProperty<IFeatureLayer>("FindSimilarBDSID", ref findSimilarParentLayer);

			if (findSimilarParentLayer != null)
			{
                //update the demographic report title
                string defaultTitle = RMW.GetStr("IDS_PCA_DEMOGRAPHIC_REPORT_DEFAUL_TITLE", this);
                // A title the user already entered is kept; only an empty title gets the default.
                if (String.IsNullOrEmpty(DemographicReportTitle))
				{
                    DemographicReportTitle = defaultTitle;
				}

                //update the demographic report template name
                string name = (!String.IsNullOrEmpty(DemographicReportTemplateName)) ?
                    IOUtilities.GetNameTemplate(DemographicReportTemplateName) :
                    defaultTitle;

                if (!String.IsNullOrEmpty(name))
                {
                    DemographicReportTemplateName = IOUtilities.GetFreeFilenameWithoutPath(Utilities.GetReportTemplatesFolderPath(), name);
                }
			}

            // Chained assignment: all four controls get the same flag, which is true only when the
            // layer exists.
            chbCreateDemographicReportTemplate.Enabled =
                tbDemographicReportTemplateName.Enabled =
                label6.Enabled =
                demographicReportOptionsControl.Enabled = (findSimilarParentLayer != null);

            // Unchecking a disabled checkbox means no template is requested; if it was checked,
            // CheckedChanged also disables the text box and runs validation again.
            if (!chbCreateDemographicReportTemplate.Enabled)
			{
                chbCreateDemographicReportTemplate.Checked = false;
			}

			//side note: the following 3 lines fixes BUILTIN_BUG_6_25
            bool tmpCreateDemographicReport = CreateDemographicReport;
            bool tmpViewDemographicReport = ViewDemographicReport;

            // Label mode when the section is enabled, checkbox mode when it is disabled.
            demographicReportOptionsControl.UseLabelInsteadOfCheckbox = demographicReportOptionsControl.Enabled;

            CreateDemographicReport = tmpCreateDemographicReport;
            ViewDemographicReport = tmpViewDemographicReport;

            string statReportTitle = RMW.GetStr("IDS_PCA_STATISTICAL_REPORT_DEFAUL_TITLE", this);

            if (String.IsNullOrEmpty(StatisticalReportTitle))
			{
                StatisticalReportTitle = statReportTitle;
			}

            // Runs once more after all enabled states are final, so Next reflects the loaded
            // values.
            UpdateEnabledStateOfFinishButton();
			return result;
		}

		public override bool OnNext()
		{
			object names;
			object values;
			m_wizardParams.GetAllProperties(out names, out values);

            bool saveClustersToXMLFiles = false;
            // A missing key, a null value or a non-bool value throws here; the empty catch leaves
            // the flag false.
            try
            {
                saveClustersToXMLFiles = (bool)m_wizardParams.GetProperty("Auto-Select Variables.PCAClustersListParametersPage.SaveClustersToXMLFiles");
            }
            catch
            {
            }

            bool renameClusters = false;
            try
            {
                renameClusters = (bool)m_wizardParams.GetProperty("Auto-Select Variables.PCAClustersListParametersPage.CreateFieldList");
            }
            catch
            {
            }

            //no results and no template will be created, if the above conditions are not fulfilled
            if (!saveClustersToXMLFiles)
			{
                // The warning appears only when every check fails: no cluster XML files, no field
                // list, demographic section disabled, no template requested, and the statistical
                // report disabled or unchecked.
                if (!renameClusters)
				{
                    if (!demographicReportOptionsControl.Enabled)
					{
                        if (!chbCreateDemographicReportTemplate.Enabled || !chbCreateDemographicReportTemplate.Checked)
						{
                            if (!statisticalReportOptionsControl.Enabled || !CreateStatisticalReport)
							{
                                // Uses the wizard form's handle as the message box owner.
                                IWin32Window iwnd = System.Windows.Forms.NativeWindow.FromHandle((Wizard as Form).Handle);

                                string message = null;
                                try
                                {
                                    message = RMW.GetStr("IDS_PCA_WARNING_OUTPUT_ACTION_WAS_NOT_DEFINED", this);
                                }
                                catch
                                {
                                }

                                // If the string lookup throws or returns empty, no question is
                                // asked and the page moves on; answering Yes also moves on, and No
                                // keeps the user on this page.
                                if (!String.IsNullOrEmpty(message))
								{
                                    if(MessageBox.Show(iwnd, message, (Wizard as Form).Text, MessageBoxButtons.YesNo, MessageBoxIcon.Warning) == DialogResult.No)
									{
                                        return false;
									}
								}
							}
						}
					}
				}
			}

			return base.OnNext();
		}

		protected override void WriteWizardParams()
		{
			// The base parameters are written first, then the page-used flag; the flag is skipped
			// when m_wizardParams is null.
			base.WriteWizardParams();

			if (m_wizardParams != null)
			{
				m_wizardParams.SetProperty(m_propertyPageWasUsedInCurrentSession, true);
			}
		}

        #endregion

        #region Method UpdateEnabledStateOfFinishButton

        /// <summary>
        /// Sets the template name error and then Next. With the checkbox enabled and checked: empty
        /// text gives the "cannot be empty" error; text with no invalid path characters whose
        /// trimmed form names an existing directory under the templates folder gives the "already
        /// exists" error; any other text clears the error. For example, "Sales" while the folder
        /// has a "Sales" directory gives the error and disables Next. Text with invalid path
        /// characters skips the directory check, so Path.Combine is never called with it.
        /// </summary>
        private void UpdateEnabledStateOfFinishButton()
        {
            if (chbCreateDemographicReportTemplate.Enabled && chbCreateDemographicReportTemplate.Checked)
            {
                //variable is enabled
                m_errorProvider.SetError(tbDemographicReportTemplateName, 
                    (String.IsNullOrEmpty(tbDemographicReportTemplateName.Text)) ? //empty?
                    RMW.GetStr("IDS_PCA_ERROR_MSG_VALUE_CANNOT_BE_EMPTY", this) :
                    (tbDemographicReportTemplateName.Text.IndexOfAny(Path.GetInvalidPathChars()) < 0 &&
                    Directory.Exists(Path.Combine(Utilities.GetReportTemplatesFolderPath(), tbDemographicReportTemplateName.Text.Trim()))) ?  //directory already exists?
                    RMW.GetStr("IDS_PCA_ERROR_MSG_REPORT_TEMPLATE_ALREADY_EXISTS", this) :
                    null);
            }
            else
            {
                //variable is disabled
                m_errorProvider.SetError(tbDemographicReportTemplateName, null);
            }

            if (Wizard != null)
            {
                // GetError returns an empty string when no error is set, so Next is enabled
                // exactly when the name has no error.
                Wizard.EnableNext(String.IsNullOrEmpty(m_errorProvider.GetError(tbDemographicReportTemplateName)));
            }
        }

        #endregion

        #region COntrols events

        private void tbDemographicReportTemplateName_TextChanged(object sender, EventArgs e)
        {
            UpdateEnabledStateOfFinishButton();
        }

        /// <summary>
        /// Wired in InitializeComponent and also called from the constructor.
        /// </summary>
        private void chbCreateDemographicReportTemplate_CheckedChanged(object sender, EventArgs e)
        {
            // The name box can be edited only while a template is requested.
            tbDemographicReportTemplateName.Enabled = chbCreateDemographicReportTemplate.Checked;    
            UpdateEnabledStateOfFinishButton();
        }

        private void chbCreateDemographicReportTemplate_EnabledChanged(object sender, EventArgs e)
        {
            UpdateEnabledStateOfFinishButton();
        }

        private void statisticalReportOptionsControl_EnabledChanged(object sender, EventArgs e)
        {
            UpdateEnabledStateOfFinishButton();
        }

        private void demographicReportOptionsControl_EnabledChanged(object sender, EventArgs e)
        {
            UpdateEnabledStateOfFinishButton();
        }

        #endregion

        #region Auto-generated code

        /// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			// components owns the error provider, which was created with it, so disposing
			// components releases it.
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(PCAReportingOptionsPage));
            this.m_errorProvider = new System.Windows.Forms.ErrorProvider(this.components);
            this.chbCreateDemographicReportTemplate = new System.Windows.Forms.CheckBox();
            this.tbDemographicReportTemplateName = new System.Windows.Forms.TextBox();
            this.label1 = new System.Windows.Forms.Label();
            this.label6 = new System.Windows.Forms.Label();
            this.statisticalReportOptionsControl = new dalraRa.Controls.Controls.ReportOptionsControl();
            this.demographicReportOptionsControl = new dalraRa.Controls.Controls.ReportOptionsControl();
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
            // chbCreateDemographicReportTemplate
            // 
            resources.ApplyResources(this.chbCreateDemographicReportTemplate, "chbCreateDemographicReportTemplate");
            this.chbCreateDemographicReportTemplate.Name = "chbCreateDemographicReportTemplate";
            this.chbCreateDemographicReportTemplate.UseVisualStyleBackColor = true;
            this.chbCreateDemographicReportTemplate.CheckedChanged += new System.EventHandler(this.chbCreateDemographicReportTemplate_CheckedChanged);
            // 
            // tbDemographicReportTemplateName
            // 
            resources.ApplyResources(this.tbDemographicReportTemplateName, "tbDemographicReportTemplateName");
            this.tbDemographicReportTemplateName.Name = "tbDemographicReportTemplateName";
            this.tbDemographicReportTemplateName.TextChanged += new System.EventHandler(this.tbDemographicReportTemplateName_TextChanged);
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // label6
            // 
            resources.ApplyResources(this.label6, "label6");
            this.label6.Name = "label6";
            // 
            // statisticalReportOptionsControl
            // 
            this.statisticalReportOptionsControl.ControlTitle = "Create statistical report:";
            this.statisticalReportOptionsControl.CreateReport = true;
            resources.ApplyResources(this.statisticalReportOptionsControl, "statisticalReportOptionsControl");
            this.statisticalReportOptionsControl.MaximumSize = new System.Drawing.Size(10000, 104);
            this.statisticalReportOptionsControl.MinimumSize = new System.Drawing.Size(300, 104);
            this.statisticalReportOptionsControl.Name = "statisticalReportOptionsControl";
            this.statisticalReportOptionsControl.ReportFormats = new string[] {
        "pdf"};
            this.statisticalReportOptionsControl.ReportTitle = "";
            this.statisticalReportOptionsControl.UseLabelInsteadOfCheckbox = false;
            this.statisticalReportOptionsControl.ViewReport = false;
            // 
            // demographicReportOptionsControl
            // 
            this.demographicReportOptionsControl.ControlTitle = "Demographic report options:";
            this.demographicReportOptionsControl.CreateReport = true;
            resources.ApplyResources(this.demographicReportOptionsControl, "demographicReportOptionsControl");
            this.demographicReportOptionsControl.MaximumSize = new System.Drawing.Size(10000, 104);
            this.demographicReportOptionsControl.MinimumSize = new System.Drawing.Size(300, 104);
            this.demographicReportOptionsControl.Name = "demographicReportOptionsControl";
            this.demographicReportOptionsControl.ReportFormats = new string[] {
        "pdf"};
            this.demographicReportOptionsControl.ReportTitle = "";
            this.demographicReportOptionsControl.UseLabelInsteadOfCheckbox = true;
            this.demographicReportOptionsControl.ViewReport = true;
            // 
            // PCAReportingOptionsPage
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.statisticalReportOptionsControl);
            this.Controls.Add(this.demographicReportOptionsControl);
            this.Controls.Add(this.label6);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.tbDemographicReportTemplateName);
            this.Controls.Add(this.chbCreateDemographicReportTemplate);
            this.Name = "PCAReportingOptionsPage";
            this.Controls.SetChildIndex(this.chbCreateDemographicReportTemplate, 0);
            this.Controls.SetChildIndex(this.tbDemographicReportTemplateName, 0);
            this.Controls.SetChildIndex(this.label1, 0);
            this.Controls.SetChildIndex(this.label6, 0);
            this.Controls.SetChildIndex(this.demographicReportOptionsControl, 0);
            this.Controls.SetChildIndex(this.statisticalReportOptionsControl, 0);
            ((System.ComponentModel.ISupportInitialize)(this.bitmapPicBox)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.m_errorProvider)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

		}
		#endregion

		#endregion
	}
}
