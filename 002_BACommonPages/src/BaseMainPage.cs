/*
 * Builds the first wizard page, where the user picks one of four actions (Create, View, Manage or
 * Assign) and, for View or Assign, an existing item. On load, both combo boxes are filled with the
 * names of the valid children of ItemsFolder. UpdateEnabledStatus then enables or disables the
 * options and combos according to those item counts and the checked option, and turns Finish on
 * only for View. Way, SelectedItemName and ExistingItemName pass the choice on as wizard
 * parameters and shared results. Subclasses supply the folder and may reshape the controls in
 * SpecializeDialog.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using ESRI.ArcGIS.esriSystem;
using ESRI.ArcGIS.Carto;
using ESRI.ArcGIS.Geodatabase;
using ESRI.ArcGIS.Geometry;
using ESRI.ArcGIS.Catalog;
using ESRI.ArcGIS.Framework;
using ESRI.ArcGIS.Geoprocessing;

using dalraRa.Common;
using dalraRa.Repository;
using dalraRa.Metadata;
using System.Runtime.InteropServices;
using BAInterfaces;

using eSRI = ESRI.ArcGIS.esriSystem;
using geom = ESRI.ArcGIS.Geometry;

namespace dalraRa.CommonPages
{
    /// <summary>
    /// The fixed GUID and ClassInterfaceType.None give the class a stable COM identity without a
    /// generated class interface.
    /// </summary>
    [Guid("86D6A3AB-EA71-4092-8D19-30820BFB3C1F")]

    [ClassInterface(ClassInterfaceType.None)]
	public class BaseMainPage : CommonPages.BaseDynamicTextImagePage
	{
		private System.Windows.Forms.Label label1;
		protected System.Windows.Forms.RadioButton optCreate;
		protected System.Windows.Forms.RadioButton optView;
		protected System.Windows.Forms.RadioButton optManage;
		protected System.Windows.Forms.RadioButton optAssign;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.ComboBox cmbExistingCustLayers;
        private System.Windows.Forms.Integration.ElementHost cmbExistingItems;
        private dalraRa.Controls.ComboBoxWithAutoToolTip existingItemsComboBox;
		
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;


		/// <summary>
		/// The getter returns the first checked option in the order Create, View, Manage, Assign,
		/// and Create if none is checked; the setter checks optCreate for any value outside those
		/// four actions.
		/// </summary>
		[WizardParamProperty (DefaultValue=1)]
		[SharedResultProperty (LinkedTo="MainWay")]
		public virtual int Way
		{
			get 
			{
				ItemActions _way = ItemActions.Create;
				if (optCreate.Checked)
					_way = ItemActions.Create;
				else if (optView.Checked)
					_way = ItemActions.View;
				else if (optManage.Checked)
					_way = ItemActions.Manage;
                else if (optAssign.Checked)
                    _way = ItemActions.Assign;
				return (int) _way;
			}
			set 
			{
				switch ( (ItemActions) value)
				{
					case ItemActions.Create:
						optCreate.Checked = true;
						break;
					case ItemActions.View:
						optView.Checked = true;
						break;
					case ItemActions.Manage:
						optManage.Checked = true;
						break;
                    case ItemActions.Assign:
                        optAssign.Checked = true;
                        break;
					default:
						optCreate.Checked = true;
						break;
				}

			}
		}
		
		[WizardParamProperty]
		public string SelectedItemName
		{
			get
			{
                // View reads the hosted existingItemsComboBox; every other way, Create and Manage
                // included, reads cmbExistingCustLayers.
                if (optView.Checked)
                    return existingItemsComboBox.Text;
                else
                    return cmbExistingCustLayers.Text;
			}
			set
			{
				// Errors from assigning the text are swallowed; afterwards, any combo that has
				// items but no selection is moved to its first item.
				try 
				{
                    if (optView.Checked)
                        existingItemsComboBox.Text = value;
                    else
                        cmbExistingCustLayers.Text = value;
				}
				catch{}
				
                if (existingItemsComboBox.Items.Count > 0 && existingItemsComboBox.SelectedIndex < 0)
                    existingItemsComboBox.SelectedIndex = 0;

                if (cmbExistingCustLayers.Items.Count > 0 && cmbExistingCustLayers.SelectedIndex < 0)
                    cmbExistingCustLayers.SelectedIndex = 0;
			}
		}

		[SharedResultProperty (LinkedTo="ManageItems")]
		public string [] ExistingItemName
		{
			get 
			{
				// Only View and Assign return a one-element array holding SelectedItemName; every
				// other way returns null.
				if (Way != (int) ItemActions.View && Way != (int) ItemActions.Assign)
					return null;

				string [] _items = new string [] {this.SelectedItemName};
				return _items;
			}
		}

		/// <summary>
		/// Called from the constructor after InitializeComponent, so overrides can adjust the
		/// designer-built controls, but they run before a derived constructor's own body.
		/// </summary>
		protected virtual void SpecializeDialog ()
		{
		}

		/// <summary>
		/// Supplies the folder whose children fill both combo boxes in OnLoad; with the base's
		/// null, reading Children throws, the exception is logged, and both lists stay empty.
		/// </summary>
		protected virtual BAInterfaces.IBAFolder ItemsFolder { get { return null; } }

		public BaseMainPage() 
		{
			//We need to always init UI culture
			Utilities.InitUICulture();

			//Call designer required function
			InitializeComponent();

			//modify standard controls to match need
			SpecializeDialog ();
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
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

		#region Component Designer generated code
		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(BaseMainPage));
            this.optCreate = new System.Windows.Forms.RadioButton();
            this.optView = new System.Windows.Forms.RadioButton();
            this.optManage = new System.Windows.Forms.RadioButton();
            this.label2 = new System.Windows.Forms.Label();
            this.label1 = new System.Windows.Forms.Label();
            this.optAssign = new System.Windows.Forms.RadioButton();
            this.cmbExistingCustLayers = new System.Windows.Forms.ComboBox();
            this.cmbExistingItems = new System.Windows.Forms.Integration.ElementHost();
            this.existingItemsComboBox = new dalraRa.Controls.ComboBoxWithAutoToolTip();
            this.SuspendLayout();
            // 
            // optCreate
            // 
            this.optCreate.Checked = true;
            resources.ApplyResources(this.optCreate, "optCreate");
            this.optCreate.Name = "optCreate";
            this.optCreate.TabStop = true;
            this.optCreate.CheckedChanged += new System.EventHandler(this.radioCheckedChanged);
            // 
            // optView
            // 
            resources.ApplyResources(this.optView, "optView");
            this.optView.Name = "optView";
            this.optView.CheckedChanged += new System.EventHandler(this.radioCheckedChanged);
            // 
            // optManage
            // 
            resources.ApplyResources(this.optManage, "optManage");
            this.optManage.Name = "optManage";
            this.optManage.CheckedChanged += new System.EventHandler(this.radioCheckedChanged);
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
            // optAssign
            // 
            resources.ApplyResources(this.optAssign, "optAssign");
            this.optAssign.Name = "optAssign";
            this.optAssign.TabStop = true;
            this.optAssign.UseVisualStyleBackColor = true;
            // 
            // cmbExistingCustLayers
            // 
            this.cmbExistingCustLayers.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cmbExistingCustLayers.FormattingEnabled = true;
            resources.ApplyResources(this.cmbExistingCustLayers, "cmbExistingCustLayers");
            this.cmbExistingCustLayers.Name = "cmbExistingCustLayers";
            // 
            // cmbExistingItems
            // 
            resources.ApplyResources(this.cmbExistingItems, "cmbExistingItems");
            this.cmbExistingItems.Name = "cmbExistingItems";
            this.cmbExistingItems.Child = this.existingItemsComboBox;
            // 
            // BaseMainPage
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.cmbExistingCustLayers);
            this.Controls.Add(this.cmbExistingItems);
            this.Controls.Add(this.optAssign);
            this.Controls.Add(this.optCreate);
            this.Controls.Add(this.optView);
            this.Controls.Add(this.optManage);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.label1);
            this.Name = "BaseMainPage";
            this.Controls.SetChildIndex(this.label1, 0);
            this.Controls.SetChildIndex(this.label2, 0);
            this.Controls.SetChildIndex(this.optManage, 0);
            this.Controls.SetChildIndex(this.optView, 0);
            this.Controls.SetChildIndex(this.optCreate, 0);
            this.Controls.SetChildIndex(this.optAssign, 0);
            this.Controls.SetChildIndex(this.cmbExistingItems, 0);
            this.Controls.SetChildIndex(this.cmbExistingCustLayers, 0);
            this.ResumeLayout(false);
            this.PerformLayout();

		}
		#endregion

		public override bool OnLoad ()
		{
            try
            {
                this.existingItemsComboBox.Items.Clear();
                this.cmbExistingCustLayers.Items.Clear();
                IBAFolder _itemsFolder = ItemsFolder;
                // The folder must be a BAFolder; any failure is only traced, and the page loads
                // with whatever names were added before it.
                BAFolder _f = (BAFolder)_itemsFolder;
                foreach (IGxObject _go in _f.Children)
                {
                    // Invalid children are left out, and each valid name goes into both combos, so
                    // the two lists match.
                    if (!_go.IsValid)
                        continue;
                    this.existingItemsComboBox.Items.Add(_go.Name);
                    this.cmbExistingCustLayers.Items.Add(_go.Name);
                }
            }
            catch (Exception ex)
            {
                Logger.Trace (ex.ToString());
            }
			bool b = base.OnLoad ();
			// This runs after the lists are filled because it depends on their item counts.
			UpdateEnabledStatus ();
			return b;
		}

		protected virtual void UpdateEnabledStatus ()
		{
			// With no items, a checked Assign or View falls back to Create and is then disabled,
			// so an empty folder leaves only Create and Manage selectable.
			if (this.cmbExistingCustLayers.Items.Count == 0)
            {
                if (this.optAssign.Checked)
                    this.optCreate.Checked = true;
                this.optAssign.Enabled = false;
				this.cmbExistingCustLayers.Enabled = false;
            }
			else
            {
                this.optAssign.Enabled = true;
				this.cmbExistingCustLayers.Enabled = true;
            }

			if (this.existingItemsComboBox.Items.Count == 0)
			{
				if (this.optView.Checked)
					this.optCreate.Checked = true;
				this.optView.Enabled = false;
                this.existingItemsComboBox.IsEnabled = false;
			}
			else
			{
				this.optView.Enabled = true;
                this.existingItemsComboBox.IsEnabled = true;
			}
			
			// These checks override the enabling above: each combo is enabled only while its own
			// option is checked.
			if (this.optView.Checked)
                this.existingItemsComboBox.IsEnabled = true;
			else
                this.existingItemsComboBox.IsEnabled = false;
			
            if (this.optAssign.Checked)
				this.cmbExistingCustLayers.Enabled = true;
			else
				this.cmbExistingCustLayers.Enabled = false;
			
            // Finish is enabled only while View is checked.
            if (this.optView.Checked)
				Wizard.EnableFinish (true);
			else
				Wizard.EnableFinish (false);

		}

        
        /// <summary>
        /// InitializeComponent attaches this to optCreate, optView and optManage.
        /// </summary>
        private void radioCheckedChanged(object sender, EventArgs e)
        {
            UpdateEnabledStatus();
        }
        protected string Label1
        {
            set { label1.Text = value; }
        }

        /// <summary>
        /// Each Submit helper registers one fixed option button; the order of these calls sets the
        /// option indexes that CurrentItemIndex uses.
        /// </summary>
        protected void SubmitCreateRadioButtonToImage(string name, string hint, Image image)
        {
            SubmitRadioButtonToImage(optCreate, name, hint, image);
        }
        protected string OptCreate
        {
            set { optCreate.Text = value; }
        }

        protected void SubmitViewRadioButtonToImage(string name, string hint, Image image)
        {
            SubmitRadioButtonToImage(optView, name, hint, image);
        }
        protected string OptView
        {
            set { optView.Text = value; }
        }

        protected void SubmitManageRadioButtonToImage(string name, string hint, Image image)
        {
            SubmitRadioButtonToImage(optManage, name, hint, image);
        }
        protected string OptManage
        {
            set { optManage.Text = value; }
        }

        protected void SubmitAssignRadioButtonToImage(string name, string hint, Image image)
        {
            SubmitRadioButtonToImage(optAssign, name, hint, image);
        }
        /// <summary>
        /// The Assign option and its combo box are hidden or shown together.
        /// </summary>
        protected bool OptAssignVisible
        {
            set 
            { 
                optAssign.Visible = value;
                cmbExistingCustLayers.Visible = value;
            }
        }
	}
}
