/*
 * Wizard page for choosing additional numeric fields to report beside the rank field, plus an
 * option to sum ranks. ReadFromPropertySet loads the saved field list, layer and sum flag. OnLoad
 * fills the hosted VariableMultiSelector from the layer and restores the selection.
 * WriteToPropertySet and WriteResults then publish the choices. ValidateControl keeps the
 * comma-joined selection and the sum checkbox's enabled state in step with the selector, and it is
 * skipped while m_init is set.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using System.Reflection;
using System.Resources;
using System.Runtime.InteropServices;

using ESRI.ArcGIS.Geodatabase;
using ESRI.ArcGIS.Carto;
using ESRI.ArcGIS.esriSystem;
using dalraRa.Controls;
using dalraRa.Common;

namespace dalraRa.Reports
{
		[ComVisible(true)]
		[Guid("A36AB6F4-532D-440c-BEE6-1FDCF2159D4A")]
	public class MarketRankingFieldsPage : BaseWizardPage
	{
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.CheckBox cbSum;
		private System.Windows.Forms.RadioButton rbTree;
		private System.Windows.Forms.RadioButton rbList;
		private System.Windows.Forms.Label label3;
		private System.Windows.Forms.Integration.ElementHost fieldsSelectorElementHost;
		private dalraRa.Controls.VariableMultiSelector fieldsSelector;

		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		/// <summary>
		/// ctor
		/// </summary>
		public MarketRankingFieldsPage()
		{
			Utilities.InitUICulture();
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();
			// Both panes start as flat lists; the radio buttons later switch only the left pane.
			this.fieldsSelector.LeftMode = dalraRa.SharedControls.CategorizedViewMode.ListAllReverseOrder;
			this.fieldsSelector.RightMode = dalraRa.SharedControls.CategorizedViewMode.ListAllReverseOrder;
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

		/// <summary>
		/// init
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MarketRankingFieldsPage));
			this.label2 = new System.Windows.Forms.Label();
			this.label1 = new System.Windows.Forms.Label();
			this.cbSum = new System.Windows.Forms.CheckBox();
			this.rbTree = new System.Windows.Forms.RadioButton();
			this.rbList = new System.Windows.Forms.RadioButton();
			this.label3 = new System.Windows.Forms.Label();
			this.fieldsSelectorElementHost = new System.Windows.Forms.Integration.ElementHost();
			this.fieldsSelector = new dalraRa.Controls.VariableMultiSelector();
			this.SuspendLayout();
			// 
			// label2
			// 
			resources.ApplyResources(this.label2, "label2");
			this.label2.Name = "label2";
			// 
			// label1
			// 
			resources.ApplyResources(this.label1, "label1");
			this.label1.Name = "label1";
			// 
			// cbSum
			// 
			resources.ApplyResources(this.cbSum, "cbSum");
			this.cbSum.Name = "cbSum";
			// 
			// rbTree
			// 
			resources.ApplyResources(this.rbTree, "rbTree");
			this.rbTree.Name = "rbTree";
			this.rbTree.CheckedChanged += new System.EventHandler(this.rbTree_CheckedChanged);
			// 
			// rbList
			// 
			resources.ApplyResources(this.rbList, "rbList");
			this.rbList.Checked = true;
			this.rbList.Name = "rbList";
			this.rbList.TabStop = true;
			this.rbList.CheckedChanged += new System.EventHandler(this.rbList_CheckedChanged);
			// 
			// label3
			// 
			resources.ApplyResources(this.label3, "label3");
			this.label3.Name = "label3";
			// 
			// fieldsSelectorElementHost
			// 
			resources.ApplyResources(this.fieldsSelectorElementHost, "fieldsSelectorElementHost");
			this.fieldsSelectorElementHost.Name = "fieldsSelectorElementHost";
			this.fieldsSelectorElementHost.Child = this.fieldsSelector;
			// 
			// MarketRankingFieldsPage
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.Controls.Add(this.fieldsSelectorElementHost);
			this.Controls.Add(this.label3);
			this.Controls.Add(this.rbTree);
			this.Controls.Add(this.rbList);
			this.Controls.Add(this.cbSum);
			this.Controls.Add(this.label2);
			this.Controls.Add(this.label1);
			this.Name = "MarketRankingFieldsPage";
			this.Load += new System.EventHandler(this.MarketRankingFieldsPage_Load);
			this.ResumeLayout(false);
			this.PerformLayout();

		}

		/// <summary>
		/// add info from the wizard to the available fields listview
		/// </summary>
		/// <returns></returns>
		public override bool OnLoad()
		{
			bool ret = base.OnLoad();
			try
			{
				m_init = true;

				// Only integer, small integer, single and double fields are offered.
				esriFieldType[] ftypes = { esriFieldType.esriFieldTypeInteger, esriFieldType.esriFieldTypeDouble, esriFieldType.esriFieldTypeSingle, esriFieldType.esriFieldTypeSmallInteger };

				string rankField = "";
				try
				{
					// The rank field chosen on the details page, which publishes it as
					// RankLayerField; empty if it cannot be read.
					rankField = GetResultProperty("RankLayerField") as string;
				}
				catch
				{
					rankField = "";
				}

				bool isBDS = Utilities.IsLayerBDS(this.m_featLayer);
				this.fieldsSelector.AddItems((ITableFields)this.m_featLayer, isBDS, ftypes, new string[]{rankField});
				// The saved list is comma-separated; an empty string splits into a single empty
				// name.
				this.fieldsSelector.SelectedNames = this.m_selectedFields.Split(',');

				this.cbSum.Checked = this.m_summ;

				m_init = false;
				// Runs after m_init is cleared so the sum checkbox's enabled state reflects the
				// restored selection.
				ValidateControl();
				Wizard.EnableNext(true);
			}
			catch
			{
				// Any failure while filling the selector blocks Next but still reports success.
				Wizard.EnableNext(false);
				return true;
			}
			return ret;
		}

		/// <summary>
		/// read from the wizard
		/// </summary>
		/// <param name="propertySet"></param>
		protected override void ReadFromPropertySet(IPropertySet propertySet)
		{
			try
			{
				// Each value falls back to a default if its key is missing or holds the wrong
				// type.
				this.m_selectedFields = (string)propertySet.GetProperty("RankSelectedFiedls");
			}
			catch
			{
				this.m_selectedFields = "";
			}
			try
			{
				this.m_featLayer = (IFeatureLayer)propertySet.GetProperty("RankLayer");
			}
			catch
			{
				this.m_featLayer = null;
			}

			try
			{
				this.m_summ = (bool)propertySet.GetProperty("RankUseSumm");
			}
			catch
			{
				this.m_summ = false;
			}
		}
		/// <summary>
		/// write info to the wizard
		/// </summary>
		/// <param name="propertySet"></param>
		protected override void WriteToPropertySet(IPropertySet propertySet)
		{
			if (null == propertySet) return;

			this.m_selectedFields = string.Join(",", this.fieldsSelector.SelectedNames);
			propertySet.SetProperty("RankSelectedFiedls", this.m_selectedFields); 

			// The sum option is saved as true only when it is checked and enabled, which
			// ValidateControl allows only while at least one field is selected.
			this.m_summ = this.cbSum.Checked && this.cbSum.Enabled;
			propertySet.SetProperty("RankUseSumm", this.m_summ);
		}

		/// <summary>
		/// write results
		/// </summary>
		/// <param name="propertySet"></param>
		protected override void WriteResults(IPropertySet propertySet)
		{
			this.m_selectedFields = this.m_selectedFields.Replace("false","true");
	
			propertySet.SetProperty("RankAdditionalFields", this.m_selectedFields);
			propertySet.SetProperty("RankUseSumOfRank", this.m_summ);
		}
		
		private void ValidateControl()
		{
			if (m_init) return;
			string[] sels = this.fieldsSelector.SelectedNames;

			this.m_selectedFields = string.Join(",", this.fieldsSelector.SelectedNames);
			this.cbSum.Enabled = (sels.Length > 0);
		} 


		private ESRI.ArcGIS.Carto.IFeatureLayer m_featLayer;
		private bool m_init;
		private string m_selectedFields = "";
		private bool m_summ;

		#region Placeholder manager's handling

		private void MarketRankingFieldsPage_Load(object sender, EventArgs e)
		{
			// From here on, each selection change in the selector re-runs ValidateControl.
			this.fieldsSelector.SelectedNamesChanged += new EventHandler(fieldsSelector_SelectedNamesChanged);
			
		}

		private void fieldsSelector_SelectedNamesChanged(object sender, EventArgs e)
		{
			this.ValidateControl();
		}

		#endregion

		private void rbTree_CheckedChanged(object sender, EventArgs e)
		{
			// Neither radio handler checks Checked, so each one runs on both check and uncheck.
			this.fieldsSelector.LeftMode = dalraRa.SharedControls.CategorizedViewMode.TreeBoth;
		}

		private void rbList_CheckedChanged(object sender, EventArgs e)
		{
			this.fieldsSelector.LeftMode = dalraRa.SharedControls.CategorizedViewMode.ListAllReverseOrder;
		}
	}
}
