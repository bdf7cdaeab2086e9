/*
 * Wizard page where the user picks the field to rank a layer by, an optional percentage field and
 * an optional cap on the number of features. The wizard primes values through the property setters
 * and ReadFromPropertySet. OnLoad copies them into the controls, and the event handlers copy user
 * edits back into the m_ fields. Several getters read the controls rather than those fields.
 * m_init must stay true while OnLoad changes controls so most handlers ignore those programmatic
 * edits.
 */
using System;
using System.ComponentModel;
using System.Reflection;
using System.Resources;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using ESRI.ArcGIS.Carto;
using ESRI.ArcGIS.Geodatabase;
using ESRI.ArcGIS.esriSystem;
using dalraRa.Common;
using dalraRa.CommonPages;
using dalraRa.Controls.GPControls;

namespace dalraRa.Reports
{
	[Guid("0D60A4AC-D6E7-4e72-AEF4-2AAA753F45FD")]
	[ComVisible(true)]
	public class MarketRankingDetailsPage : BaseStaticTextImagePage
	{
		#region Designer Defined Members

		private System.Windows.Forms.NumericUpDown tbNumLimit;
		private TVCombobox ctlPrcField;
		private System.Windows.Forms.Label label4;
		private System.Windows.Forms.CheckBox cbNumLimit;
		private System.Windows.Forms.CheckBox cbRankPrc;

		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MarketRankingDetailsPage));
			this.tbNumLimit = new System.Windows.Forms.NumericUpDown();
			this.ctlPrcField = new dalraRa.Controls.GPControls.TVCombobox();
			this.label4 = new System.Windows.Forms.Label();
			this.cbNumLimit = new System.Windows.Forms.CheckBox();
			this.cbRankPrc = new System.Windows.Forms.CheckBox();
			this.ctlRankField = new dalraRa.Controls.GPControls.TVCombobox();
			this.label3 = new System.Windows.Forms.Label();
			((System.ComponentModel.ISupportInitialize)(this.bitmapPicBox)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.tbNumLimit)).BeginInit();
			this.SuspendLayout();
			// 
			// hintLabel
			// 
			resources.ApplyResources(this.hintLabel, "hintLabel");
			// 
			// tbNumLimit
			// 
			resources.ApplyResources(this.tbNumLimit, "tbNumLimit");
			this.tbNumLimit.Maximum = new decimal(new int[] {
            2147483647,
            0,
            0,
            0});
			this.tbNumLimit.Name = "tbNumLimit";
			this.tbNumLimit.Value = new decimal(new int[] {
            1000,
            0,
            0,
            0});
			this.tbNumLimit.ValueChanged += new System.EventHandler(this.tbNumLimit_ValueChanged);
			this.tbNumLimit.Leave += new System.EventHandler(this.tbNumLimit_Leave);
			this.tbNumLimit.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.tbNumLimit_KeyPress);
			// 
			// ctlPrcField
			// 
			this.ctlPrcField.CausesValidation = false;
			resources.ApplyResources(this.ctlPrcField, "ctlPrcField");
			this.ctlPrcField.Fields = null;
			this.ctlPrcField.FieldsFilter = BAInterfaces.tvComboBoxFieldsFilters.FilterFieldsByUsage;
			this.ctlPrcField.Name = "ctlPrcField";
			this.ctlPrcField.NoneFieldPresent = false;
			this.ctlPrcField.SelectedFieldName = "";
			this.ctlPrcField.SelectedIndex = -1;
			this.ctlPrcField.SelectedName = "";
			this.ctlPrcField.ShowBDSSummarizations = false;
			this.ctlPrcField.ShowSummarizations = false;
			this.ctlPrcField.Variables = null;
			this.ctlPrcField.OnSelectedFieldChanged += new TVCombobox.SelectedFieldChanged(this.ctlPrcField_OnSelectedFieldChanged);
			// 
			// label4
			// 
			resources.ApplyResources(this.label4, "label4");
			this.label4.Name = "label4";
			// 
			// cbNumLimit
			// 
			resources.ApplyResources(this.cbNumLimit, "cbNumLimit");
			this.cbNumLimit.Name = "cbNumLimit";
			this.cbNumLimit.CheckedChanged += new System.EventHandler(this.cbNumLimit_CheckedChanged);
			// 
			// cbRankPrc
			// 
			resources.ApplyResources(this.cbRankPrc, "cbRankPrc");
			this.cbRankPrc.Name = "cbRankPrc";
			this.cbRankPrc.CheckedChanged += new System.EventHandler(this.cbRankPrc_CheckedChanged);
			// 
			// ctlRankField
			// 
			resources.ApplyResources(this.ctlRankField, "ctlRankField");
			this.ctlRankField.CausesValidation = false;
			this.ctlRankField.Fields = null;
			this.ctlRankField.FieldsFilter = BAInterfaces.tvComboBoxFieldsFilters.FilterFieldsByUsage;
			this.ctlRankField.Name = "ctlRankField";
			this.ctlRankField.NoneFieldPresent = false;
			this.ctlRankField.SelectedFieldName = "";
			this.ctlRankField.SelectedIndex = -1;
			this.ctlRankField.SelectedName = "";
			this.ctlRankField.ShowBDSSummarizations = false;
			this.ctlRankField.ShowSummarizations = false;
			this.ctlRankField.Variables = null;
			this.ctlRankField.OnSelectedFieldChanged += new TVCombobox.SelectedFieldChanged(this.ctlRankField_OnSelectedFieldChanged);
			// 
			// label3
			// 
			resources.ApplyResources(this.label3, "label3");
			this.label3.Name = "label3";
			// 
			// MarketRankingDetailsPage
			// 
			resources.ApplyResources(this, "$this");
			this.Controls.Add(this.ctlRankField);
			this.Controls.Add(this.label3);
			this.Controls.Add(this.tbNumLimit);
			this.Controls.Add(this.ctlPrcField);
			this.Controls.Add(this.label4);
			this.Controls.Add(this.cbNumLimit);
			this.Controls.Add(this.cbRankPrc);
			this.Name = "MarketRankingDetailsPage";
			this.Controls.SetChildIndex(this.cbRankPrc, 0);
			this.Controls.SetChildIndex(this.cbNumLimit, 0);
			this.Controls.SetChildIndex(this.label4, 0);
			this.Controls.SetChildIndex(this.ctlPrcField, 0);
			this.Controls.SetChildIndex(this.tbNumLimit, 0);
			this.Controls.SetChildIndex(this.label3, 0);
			this.Controls.SetChildIndex(this.ctlRankField, 0);
			((System.ComponentModel.ISupportInitialize)(this.bitmapPicBox)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.tbNumLimit)).EndInit();
			this.ResumeLayout(false);

		}
		#endregion

		/// <summary>
		/// True only while OnLoad populates the controls; most handlers return early while it is
		/// set.
		/// </summary>
		private bool m_init;
		private string m_percentageFieldName = string.Empty;
		private bool m_useRankPercentage;
		/// <summary>
		/// Feature cap; holds int.MaxValue whenever the limit checkbox is unchecked, meaning no
		/// cap.
		/// </summary>
		private decimal m_numFeatures = 1000;
		private bool m_useLimitToFeatures;
		private TVCombobox ctlRankField;
		private System.Windows.Forms.Label label3;
		string m_rankFieldName = "";

		/// <summary>
		/// ctor
		/// </summary>
		public MarketRankingDetailsPage()
		{
			Utilities.InitUICulture();
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();
		}

		/// <summary>
		/// dispose
		/// </summary>
		/// <param name="disposing"></param>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
					components.Dispose();
			}
			base.Dispose( disposing );
		}

		#region Additional properties

		[WizardParamProperty(DefaultValue=1000),
			ResultProperty(LinkedTo="RankNumFeatures")]
		public int NumFeatures
		{
			// The cast cannot overflow because tbNumLimit.Maximum and the no-cap marker are both
			// int.MaxValue.
			get { return (int)this.m_numFeatures; }
			set { this.m_numFeatures = value; }
		}

		[WizardParamProperty(DefaultValue=false),
			ResultProperty(LinkedTo="RankUseLimitFeatures")]
		public bool UseLimitToFeatures
		{
			// The getter reports the checkbox, while the setter only primes m_useLimitToFeatures,
			// which OnLoad later applies to the checkbox.
			get { return this.cbNumLimit.Checked; }
			set { this.m_useLimitToFeatures = value; }
		}

		[WizardParamProperty(DefaultValue=false),
			ResultProperty(LinkedTo="RankPercentages")]
		public bool UseRankPercentage
		{
			get { return this.cbRankPrc.Checked; }
			set { this.m_useRankPercentage = value; }
		}

		[WizardParamProperty(DefaultValue=""),
			ResultProperty(LinkedTo="RankPercentagesField")]
		public string PercentageFieldName
		{
			get
			{
				// Returns empty whenever percentages are off, even if a field is still selected in
				// the combo.
				if (this.UseRankPercentage)
					return this.ctlPrcField.SelectedFieldName;
				else
					return string.Empty;
			}
			set
			{
				this.m_percentageFieldName = value;
			}
		}

		private bool m_fluentChanges;
		[WizardParamProperty(DefaultValue=false),
			ResultProperty(LinkedTo="RankUpdateFeatures")]
		public bool FluentChanges
		{
			get { return this.m_fluentChanges; }
			set
			{
				// The assigned value is ignored: the flag is read from the RankUpdateFeatures
				// result property and falls back to true if reading or casting it throws.
				bool prop = true;
				try
				{
					prop = (bool)this.GetResultProperty("RankUpdateFeatures");
				}
				catch { }
				this.m_fluentChanges = prop; 
			}
		} 
		#endregion

		/// <summary>
		/// on load
		/// </summary>
		/// <returns></returns>
		public override bool OnLoad()
		{
			try
			{
				this.m_init = true;
				bool ret = base.OnLoad();

				// Both field combos list this layer's fields; a value that is not ITableFields
				// leaves Fields null.
				IDataset layer = GetResultProperty("RankLayer") as IDataset;

				try
				{
					this.ctlRankField.Enabled = true;
					ctlRankField.FieldsFilter = BAInterfaces.tvComboBoxFieldsFilters.FilterFieldsByType;
					ctlRankField.NoneFieldPresent = false;
					ctlRankField.Fields = layer as ITableFields;
					ctlRankField.ShowSummarizations = true;
					// Restores the remembered rank field, then reads back what the combo actually
					// selected, so m_rankFieldName matches the control even if the name was not
					// found.
					if (m_rankFieldName != string.Empty)
						ctlRankField.SelectedFieldName = m_rankFieldName;
					m_rankFieldName = ctlRankField.SelectedFieldName;
				}
				catch
				{
					// A failure here disables only the rank combo; the rest of the page still
					// loads.
					this.ctlRankField.Enabled = false;
				}

				ctlPrcField.FieldsFilter = BAInterfaces.tvComboBoxFieldsFilters.FilterFieldsByType;
				ctlPrcField.NoneFieldPresent = false;
				ctlPrcField.Fields = layer as ITableFields;
				if (this.m_percentageFieldName != string.Empty)
					ctlPrcField.SelectedFieldName = this.m_percentageFieldName;

				this.cbRankPrc.Checked = this.m_useRankPercentage;
				this.ctlPrcField.Enabled = this.m_useRankPercentage;

				this.cbNumLimit.Checked = this.m_useLimitToFeatures;
				this.tbNumLimit.Enabled = this.m_useLimitToFeatures;
				// Example: with the limit off, m_numFeatures becomes int.MaxValue, so NumFeatures
				// reports no cap; with it on, a saved 500 is shown in tbNumLimit.
				if (this.cbNumLimit.Checked)
					this.tbNumLimit.Value = this.m_numFeatures;
				else
					this.m_numFeatures = int.MaxValue;

				this.m_init = false;
				return ret;
			}
			catch
			{
				// Any other failure locks the options and blocks Next, but still reports success
				// to the caller.
				this.cbRankPrc.Enabled = false;
				this.ctlPrcField.Enabled = false;
				this.cbNumLimit.Enabled = false;
				this.tbNumLimit.Enabled = false;
				Wizard.EnableNext(false);
				return true;
			}
		}

		/// <summary>
		/// write results
		/// </summary>
		/// <param name="propertySet"></param>
		protected override void WriteResults(IPropertySet propertySet)
		{
			// Published as RankLayerField, which the fields page reads to learn the chosen rank
			// field.
			propertySet.SetProperty("RankLayerField", this.m_rankFieldName);
		}

		/// <summary>
		/// write to the wizard config properties
		/// </summary>
		/// <param name="propertySet"></param>
		protected override void WriteToPropertySet(IPropertySet propertySet)
		{
			propertySet.SetProperty("RankPrimField", this.m_rankFieldName);
		}
		/// <summary>
		/// read from the wizard
		/// </summary>
		/// <param name="propertySet"></param>
		protected override void ReadFromPropertySet(IPropertySet propertySet)
		{
			try
			{
				// A missing key or non-string value resets to empty, which OnLoad treats as no
				// saved choice.
				m_rankFieldName = (string)propertySet.GetProperty("RankPrimField");
			}
			catch
			{
				this.m_rankFieldName = "";
			}
		}

		private void cbRankPrc_CheckedChanged(object sender, System.EventArgs e)
		{
			if (this.m_init) return;
			this.ctlPrcField.Enabled = this.cbRankPrc.Checked;
			// Re-checking restores the last remembered percentage field; the call after it records
			// whatever the combo now shows.
			if (this.cbRankPrc.Checked)
				this.ctlPrcField.SelectedFieldName = this.m_percentageFieldName;
			ctlPrcField_OnSelectedFieldChanged(sender, e);
		}

		private void cbNumLimit_CheckedChanged(object sender, System.EventArgs e)
		{
			if (this.m_init) return;
			this.tbNumLimit.Enabled = this.cbNumLimit.Checked;
			if(!this.cbNumLimit.Checked)
				this.m_numFeatures = int.MaxValue;
			else
				this.m_numFeatures = this.tbNumLimit.Value;
			this.m_fluentChanges = true;
		}

		private void ctlPrcField_OnSelectedFieldChanged(object sender, System.EventArgs e)
		{
			if (this.m_init) return;
			this.m_percentageFieldName = this.ctlPrcField.SelectedFieldName;
		}

		private void tbNumLimit_Leave(object sender, System.EventArgs e)
		{
			// Tracks the spinner only while the cap is enabled; otherwise m_numFeatures keeps
			// int.MaxValue.
			if (this.m_init || !this.cbNumLimit.Checked) return;
			try
			{
				this.m_numFeatures = this.tbNumLimit.Value;
			}
			catch
			{
				this.tbNumLimit.Value = 1000;
				this.m_numFeatures = 1000;
			}
			this.m_fluentChanges = true;
		}

		private void tbNumLimit_KeyPress(object sender, System.Windows.Forms.KeyPressEventArgs e)
		{
			// Key presses and value changes reuse the Leave logic so the cap is captured without
			// leaving the control.
			tbNumLimit_Leave(sender, new EventArgs());
			this.m_fluentChanges = true;
		}

		private void tbNumLimit_ValueChanged(object sender, System.EventArgs e)
		{
			this.tbNumLimit_Leave(sender, e);
			this.m_fluentChanges = true;
		}

		private void ctlRankField_OnSelectedFieldChanged(object sender, System.EventArgs e)
		{
			// Not guarded by m_init, so selections made during OnLoad are also recorded.
			m_rankFieldName = ctlRankField.SelectedFieldName;
		}
	}
}
