/*
 * A Windows Forms user control for editing a report name and an optional separate title. The title
 * box is enabled only while the check box is ticked. While no custom title is stored, the title
 * box copies the name as it is typed. UpdateControls brings the title box back in line on load, on
 * check changes and on text edits. The m_cancelEvents flag stops those code-driven text changes
 * from being read as user edits.
 */
#region Using Directives

using System;

using System.Windows.Forms;
using System.ComponentModel;

#endregion

namespace dalraRa.Reports
{
	/// <summary>
	/// Summary description for ReportNameTitleControl.
	/// </summary>
	[System.Runtime.InteropServices.ComVisible(true)]
	[System.Runtime.InteropServices.Guid("18EAB17E-1DA9-4697-8A2C-841EB2E80F7D")]
	public class ReportNameTitleControl : System.Windows.Forms.UserControl
	{
		#region Private Variables

		/// <summary>
		/// Holds only a custom title; an empty value means the title follows the report name.
		/// </summary>
		private string m_reportTitle = System.String.Empty;

		#endregion

		#region Private Controls

		private System.Windows.Forms.TextBox tbReportName;
		private System.Windows.Forms.CheckBox chkUseTitle;
		private System.Windows.Forms.TextBox tbReportTitle;
		
		#endregion

		private System.Windows.Forms.Label label1;
		/// <summary>
		/// Set around code-driven writes to tbReportTitle so tbTitle_TextChanged ignores them.
		/// </summary>
		private bool m_cancelEvents;
		private System.ComponentModel.Container components = null;


        // Delegate
        public delegate void ReportTitle_gotFocus(object sender, EventArgs e);
        public delegate void ReportTitle_lostFocus(object sender, EventArgs e);

        // Event
        public event ReportTitle_gotFocus OnReportTitle_GotFocus;
        public event ReportTitle_lostFocus OnReportTitle_LostFocus;




		#region Constructor and Destructor	

		public ReportNameTitleControl()
		{
            dalraRa.Common.Utilities.InitUICulture();
			InitializeComponent();
		}

		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#endregion

		#region Component Designer generated code

		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ReportNameTitleControl));
            tbReportName = new TextBox();
            label1 = new Label();
            tbReportTitle = new TextBox();
            chkUseTitle = new CheckBox();
            SuspendLayout();
            // 
            // tbReportName
            // 
            resources.ApplyResources(tbReportName, "tbReportName");
            tbReportName.Name = "tbReportName";
            tbReportName.TextChanged += tbReportName_TextChanged;
            // 
            // label1
            // 
            resources.ApplyResources(label1, "label1");
            label1.Name = "label1";
            // 
            // tbReportTitle
            // 
            resources.ApplyResources(tbReportTitle, "tbReportTitle");
            tbReportTitle.Name = "tbReportTitle";
            tbReportTitle.TextChanged += tbTitle_TextChanged;
            // 
            // chkUseTitle
            // 
            resources.ApplyResources(chkUseTitle, "chkUseTitle");
            chkUseTitle.Name = "chkUseTitle";
            chkUseTitle.CheckedChanged += chkUseTitle_CheckedChanged;
            // 
            // ReportNameTitleControl
            // 
            resources.ApplyResources(this, "$this");
            AutoScaleMode = AutoScaleMode.Font;
            Controls.Add(chkUseTitle);
            Controls.Add(tbReportTitle);
            Controls.Add(tbReportName);
            Controls.Add(label1);
            Name = "ReportNameTitleControl";
            Load += ReportNameTitleControl_Load;
            ResumeLayout(false);
            PerformLayout();

		}
 #endregion

        #region Event Handlers

        private void tbTitle_GotFocus(object sender, EventArgs e)
        {
            OnReportTitle_GotFocus(this, new EventArgs());
        }

        private void tbTitle_LostFocus(object sender, EventArgs e)
        {
            OnReportTitle_LostFocus(this, new EventArgs());
        }

		private void ReportNameTitleControl_Load(object sender, System.EventArgs e)
		{
			UpdateControls();
		}

		private void chkUseTitle_CheckedChanged(object sender, System.EventArgs e)
		{
			UpdateControls();
		}

		private void tbReportName_TextChanged(object sender, System.EventArgs e)
		{
			// With no custom title stored, the name is copied into the title box with events
			// suppressed, so the copy is not recorded as a custom title.
			if (m_reportTitle == "")
			{
				m_cancelEvents = true;
				tbReportTitle.Text	= tbReportName.Text;
				m_cancelEvents = false;
			}
			UpdateControls();
		}

		private void tbTitle_TextChanged(object sender, System.EventArgs e)
		{
			if (m_cancelEvents) return;

			// A title equal to the name is stored as empty, so it keeps following the name; e.g.
			// name "Sales" and typed title "Sales" give m_reportTitle "", and later name edits are
			// copied over.
			if (tbReportTitle.Text == tbReportName.Text)
				m_reportTitle	= "";
			else
				m_reportTitle	= tbReportTitle.Text ;
			UpdateControls();
		}
		#endregion

		#region Private Functions

		private void UpdateControls()
		{
			tbReportTitle.Enabled		= chkUseTitle.Checked ;
			m_cancelEvents				= true;
			// Unticking clears the box but keeps m_reportTitle, so ticking again brings the custom
			// title back.
			if (!chkUseTitle.Checked)
				tbReportTitle.Text		= "" ;
			else
			{
				if (m_reportTitle=="")
					tbReportTitle.Text	= tbReportName.Text ;
				else
					tbReportTitle.Text	= m_reportTitle ;
				
			}
			m_cancelEvents				= false;
		}

		#endregion

		#region Public Properties
		public string ReportName
		{
			get
			{
				return tbReportName.Text ;
			}
			set
			{
				tbReportName.Text = value ;
			}
		}

		public string ReportTitle
		{
			get
			{
				// When unticked, the name doubles as the title.
				if (chkUseTitle.Checked)
					return tbReportTitle.Text ;
				else
					// Use the Report Name
					return tbReportName.Text ;
			}
			set
			{
				// A value that differs from the name ticks the check box, which runs
				// UpdateControls before the text is assigned below.
				if (value != tbReportName.Text)
				{
					// Make sure that the Report Title is turned on
					if (!chkUseTitle.Checked)
						chkUseTitle.Checked	= true ;
				}
				else if (value == tbReportName.Text || value == "" || value == null)
				{
					chkUseTitle.Checked		= false ;
				}
				// This assignment raises tbTitle_TextChanged, which stores the value as the custom
				// title unless it equals the name, then reapplies the check box state.
				tbReportTitle.Text	= value ;
			}
		}
		#endregion
	}
}
