/*
 * Wizard page that collects a name and a title for an item in a repository folder, which is the
 * report templates folder unless a subclass overrides ItemsFolder. Init stores that folder. OnLoad
 * reads the MainWay, ManageAction and ManageItems result properties to tell creating a new item
 * from modifying or renaming an existing one, and in the latter two cases loads the existing name
 * and comments. The ItemName and ItemTitle setters then show those old values instead of incoming
 * ones. Every text change revalidates the name and toggles the Next button. OnNext rejects names
 * already in the folder and pushes this page onto the shared ParentPages stack, which OnBack pops
 * to learn which page to return to.
 */
using System;
using System.ComponentModel;
using System.Collections;
using System.Windows.Forms;
using System.IO;
using System.Security;
using System.Security.Permissions;
using dalraRa.Common;
using BAInterfaces;
using ESRI.ArcGIS.esriSystem;
using dalraRa.Repository;
using dalraRa.CommonPages;
using System.Runtime.InteropServices;


namespace dalraRa.Reports
{
	/// <summary>
	/// Wizard page for the name and title of a pattern template.
	/// </summary>
	[Guid("E078DDC7-4C50-4450-9E78-F142EE65C515")]
	[ComVisible(true)]
	[System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Usage", "CA2213:DisposableFieldsShouldBeDisposed", MessageId = "BackArrow")]
	public class PatternTemplateInfoPage : BaseStaticTextImagePage
	{
		#region Constructors
		public PatternTemplateInfoPage()
		{
			Utilities.InitUICulture();
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
		}
		#endregion

		#region Attributes
		private Stack m_ParentPagesStack = null;
		private ErrorProvider errorProvider1;
		protected string m_templatesFolder = "";
		private IBA9WizardPage m_BackPage;
		private System.Windows.Forms.Label TitleLabel;
		private System.Windows.Forms.Label Namelabel;
		private System.Windows.Forms.TextBox txtTitle;
		private System.Windows.Forms.TextBox txtName;
		/// <summary>
		/// Localized message shown by OnNext when the chosen name already exists in the folder.
		/// </summary>
		protected string MSG_ITEM_ALLREADY_EXISTS = 
			RMW.GetStr("IDS_PATTERN_TEMPLATE_WITH",typeof(PatternTemplateInfoPage));
		private IBAFolder m_folder;
		private string m_oldName = "";
		private string m_oldTitle = "";
		/// <summary>
		/// Set by OnLoad from the ManageAction result property; at most one of the two flags is
		/// true.
		/// </summary>
		bool m_renameMode;
		bool m_modifyExisting;
		private System.ComponentModel.IContainer components;
		#endregion
		#region Properties

		/// <summary>
		/// Always true, whatever the page state.
		/// </summary>
		[WizardParamProperty(CustomName = "ReturnToEditor")]
		public bool BackToEditor
		{
			get
			{
				return true;
			}
		}
		/// <summary>
		/// Gets or sets the ParentPages
		/// </summary>
		[WizardParamProperty(CustomName = "ParentPages")]
		public Stack ParentPages
		{
			get
			{
				return m_ParentPagesStack;
			}
			set
			{
				m_ParentPagesStack = value;
			}
		}

		[WizardParamProperty(CustomName = "ItemName"),
		SharedResultProperty(LinkedTo = "ItemName")]
		public string ItemName
		{
			get
			{
				return txtName.Text;
			}
			set
			{
				string name = value;
				// In modify or rename mode the incoming value is ignored and the name loaded by
				// OnLoad is shown instead, so the name field starts from the existing item; a null
				// value also falls back to it.
				if (m_modifyExisting || m_renameMode || name == null) name = m_oldName;
				txtName.Text = name;
			}
		}

		[WizardParamProperty(CustomName = "ItemComments"), 
		SharedResultProperty(LinkedTo = "ItemComments")]
		public string ItemTitle
		{
			get
			{
				return txtTitle.Text;
			}
			set
			{
				string title = value as string;
				// Same rule as ItemName, using the comments of the existing item loaded by OnLoad.
				if (m_modifyExisting || m_renameMode || title == null) title = m_oldTitle;
				txtTitle.Text = title;
			}
		}
		#endregion

		#region protected methods

		/// <summary>
		/// Empty hook for subclasses; Init calls it before reading ItemsFolder.
		/// </summary>
		protected virtual void SpecializeDialog()
		{
		}

		/// <summary>
		/// Folder in which names are checked for duplicates and whose Path is the base for name
		/// validation.
		/// </summary>
		protected virtual IBAFolder ItemsFolder
		{
			get 
			{
				IBARepository rep = BARepository.Default as IBARepository;
				return rep.ReportTemplatesFolder as IBAFolder;
			}
		}
		#endregion

		#region Dispose
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose(disposing);
		}
		#endregion
		
		#region Wizard pages implementation
		#region Component Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Usage", "CA2214:DoNotCallOverridableMethodsInConstructors"), System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Usage", "CA2213:DisposableFieldsShouldBeDisposed")]
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(PatternTemplateInfoPage));
			this.txtTitle = new System.Windows.Forms.TextBox();
			this.txtName = new System.Windows.Forms.TextBox();
			this.TitleLabel = new System.Windows.Forms.Label();
			this.Namelabel = new System.Windows.Forms.Label();
			this.errorProvider1 = new System.Windows.Forms.ErrorProvider(this.components);
			((System.ComponentModel.ISupportInitialize)(this.bitmapPicBox)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.errorProvider1)).BeginInit();
			this.SuspendLayout();
			// 
			// hintLabel
			// 
			resources.ApplyResources(this.hintLabel, "hintLabel");
			// 
			// txtTitle
			// 
			resources.ApplyResources(this.txtTitle, "txtTitle");
			this.txtTitle.Name = "txtTitle";
			this.txtTitle.TextChanged += new System.EventHandler(this.txtName_TextChanged);
			// 
			// txtName
			// 
			resources.ApplyResources(this.txtName, "txtName");
			this.txtName.Name = "txtName";
			this.txtName.TextChanged += new System.EventHandler(this.txtName_TextChanged);
			this.txtName.KeyUp += new System.Windows.Forms.KeyEventHandler(this.txtName_KeyUp);
			// 
			// TitleLabel
			// 
			resources.ApplyResources(this.TitleLabel, "TitleLabel");
			this.TitleLabel.Name = "TitleLabel";
			// 
			// Namelabel
			// 
			resources.ApplyResources(this.Namelabel, "Namelabel");
			this.Namelabel.Name = "Namelabel";
			// 
			// errorProvider1
			// 
			this.errorProvider1.ContainerControl = this;
			// 
			// PatternTemplateInfoPage
			// 
			resources.ApplyResources(this, "$this");
			this.Controls.Add(this.Namelabel);
			this.Controls.Add(this.TitleLabel);
			this.Controls.Add(this.txtName);
			this.Controls.Add(this.txtTitle);
			this.Name = "PatternTemplateInfoPage";
			this.Controls.SetChildIndex(this.txtTitle, 0);
			this.Controls.SetChildIndex(this.txtName, 0);
			this.Controls.SetChildIndex(this.TitleLabel, 0);
			this.Controls.SetChildIndex(this.Namelabel, 0);
			((System.ComponentModel.ISupportInitialize)(this.bitmapPicBox)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.errorProvider1)).EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();

		}
		#endregion

		public override void Init(object application, ESRI.ArcGIS.esriSystem.IPropertySet wizardParams, ESRI.ArcGIS.esriSystem.IPropertySet resultProperties)
		{
			base.Init(application, wizardParams, resultProperties);
			// Runs before the folder is fetched, so a subclass's setup is in place when
			// ItemsFolder is read.
			SpecializeDialog();
			m_folder = ItemsFolder;
		}

		/// <summary>
		/// Implémentation de la méthode IBA9WizardPage::OnLoad.
		/// </summary>
		/// <returns>True if succesful otherwise False</returns>
		public override bool OnLoad()
		{
			// Defaults to creating a new item; a missing or wrongly typed MainWay is swallowed by
			// the empty catch.
			ItemActions mainWay = ItemActions.ActionNew;
			try 
			{
				mainWay = (ItemActions)GetResultProperty("MainWay");
			} 
			catch 
			{
			}

			m_modifyExisting = false;
			m_renameMode = false;
			m_templatesFolder = ItemsFolder.Path;
			if(mainWay == ItemActions.ActionManageBrowsingMode
				|| mainWay == ItemActions.ActionManageExistingItem)
			{
				// Unlike MainWay, this read is not guarded, so management modes need ManageAction
				// to be set.
				DatasetActions manageAction = (DatasetActions)GetResultProperty("ManageAction");
				if(manageAction == DatasetActions.ManageModifyExisting)
					m_modifyExisting = true;
				else if(manageAction == DatasetActions.ManageRenameItem)
					m_renameMode = true;
			}

			if(m_renameMode || m_modifyExisting)
			{
				// The first entry of ManageItems is taken as the item being modified or renamed;
				// its Comments become the old title.
				string[] manageItems = (string[])GetResultProperty("ManageItems");
				m_oldName = manageItems[0];
				IBAFolderItem oldItem = 
					m_folder.GetItem(m_oldName,Utilities.GetProjectProperty());
				m_oldTitle = oldItem.Comments;
			}
			else
				m_oldName="";
			// Normalized so the ItemName and ItemTitle setters never assign null to the text
			// boxes.
			if(m_oldName == null) m_oldName = "";
			if(m_oldTitle == null) m_oldTitle = "";
			bool loaded = base.OnLoad();

			// Runs after the base load so the Next button's state matches whatever name is now
			// shown.
			CheckNameValidity();
			return loaded;
		}
		
		/// <summary>
		/// Implementation de la méthode IPGP9GpPropPage::OnBack.
		/// </summary>
		/// <returns>True if succesful otherwise False</returns>
		public override bool OnBack()
		{
			CheckTitle();
			// Pops the page pushed when this wizard step was entered and remembers it for
			// QueryBackPage; this expects the stack to be set and non-empty.
			m_BackPage = m_ParentPagesStack.Pop() as IBA9WizardPage;
			return base.OnBack();
		}

		/// <summary>
		/// Implementation de la méthode IPGP9GpPropPage::OnNext.
		/// </summary>
		/// <returns>True if succesful otherwise False</returns>
		public override bool OnNext()
		{
			string name = ItemName;
			CheckTitle();
			if(m_renameMode || m_modifyExisting)
			{
				// Keeping the old name is allowed even though that item exists; only a different,
				// already taken name is refused.
				if(m_oldName != name &&
					m_folder.ItemExists(name,Utilities.GetProjectProperty(m_application)))
				{
					Utilities.ShowMessage(MSG_ITEM_ALLREADY_EXISTS);
					return false;
				}
				// Pushed so the following page's OnBack can pop this page as its back target.
				if(m_ParentPagesStack != null) m_ParentPagesStack.Push(this);
				return base.OnNext();
			}
			
			// For a new item any existing name is refused.
			if(m_folder.ItemExists(name,Utilities.GetProjectProperty(m_application)))
			{
				Utilities.ShowMessage(MSG_ITEM_ALLREADY_EXISTS);
				return false;
			}
			//Invisible page - assumes creation.
			m_ParentPagesStack.Push(this);
			return base.OnNext();
		}

		/// <summary>
		/// Implementation de la méthode IPGP9GpPropPage::OnActivate.
		/// </summary>
		/// <returns>True if succesful otherwise False</returns>
		public override bool OnActivate()
		{
			bool result = base.OnActivate();
			// Selecting all text lets the user overwrite the suggested name by typing.
			txtName.SelectAll();
			txtName.Focus();
			return result;
		}

		public override IBA9WizardPage QueryBackPage()
		{
			return m_BackPage;
		}
		#endregion

		#region Event handlers
		/// <summary>
		/// Wired to both text boxes, so editing the title also revalidates the name.
		/// </summary>
		private void txtName_TextChanged(object sender, System.EventArgs e)
		{
			CheckNameValidity();
		}

		private void txtName_KeyUp(object sender, System.Windows.Forms.KeyEventArgs e)
		{
			// On Tab key-up, focus is moved explicitly to the title box.
			if (e.KeyData == Keys.Tab)
				txtTitle.Focus();
		}

		#endregion 

		#region Methods
		private void CheckTitle()
		{
			// An empty title defaults to the name: name "Sales" with title "" leaves title
			// "Sales"; an empty name changes nothing.
			if (txtName.Text != "" && txtTitle.Text == "")
				txtTitle.Text = txtName.Text;
		}

		protected void CheckNameValidity()
		{
			// Next is disabled first and re-enabled only when every check passes. An empty name
			// clears the error icon but leaves Next disabled.
			if (this.Wizard == null) 
				return;

			this.Wizard.EnableNext(false);

			if (txtName.Text != string.Empty)
			{
				try
				{
					// A name with either directory separator would point into a subfolder, so it
					// is flagged with the invalid-symbol error.
					if (txtName.Text.IndexOf(Path.DirectorySeparatorChar) != -1)
						throw new BAException(RMW.GetStr("IDS_INVALID_SYMBOL", this));
					if (txtName.Text.IndexOf(Path.AltDirectorySeparatorChar) != -1)
						throw new BAException(RMW.GetStr("IDS_INVALID_SYMBOL", this));
					string destPath = Path.Combine(m_templatesFolder, txtName.Text);
					// The permission object is discarded; building it makes the framework check
					// the combined path, and any exception lands in the catch.
					new FileIOPermission(FileIOPermissionAccess.AllAccess, destPath);
					errorProvider1.SetError(txtName, "");
					this.Wizard.EnableNext(true);
				}
				catch
				{
					// Any exception leaves Next disabled and shows the invalid-symbol error on the
					// name box.
					errorProvider1.SetError(txtName, RMW.GetStr("IDS_INVALID_SYMBOL", this));
				}
			}
			else
				errorProvider1.SetError(txtName, "");
		}
		#endregion

	}

}
