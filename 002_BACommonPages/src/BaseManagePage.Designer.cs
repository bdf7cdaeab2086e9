using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using System.Diagnostics;

using ESRI.ArcGIS.esriSystem;

using dalraRa.SharedControls;
using dalraRa.Common;

namespace dalraRa.CommonPages
{
	[System.Runtime.InteropServices.Guid("1F24FD27-3244-495f-AA94-F28F21BE0B25")]
	[System.Runtime.InteropServices.ClassInterface(System.Runtime.InteropServices.ClassInterfaceType.None)]
	public class BaseManagePage : Common.BaseWizardPage
	{
	[System.Runtime.InteropServices.ComVisible(false)]
	public struct ManageActionClass
			{
			internal string m_buttonText;
			internal DatasetActions m_actionValue;
			internal RadioButton m_rbutton;
			// Works for all types.
			internal bool m_multyItemAction;
			// OFF for multy items
			internal bool m_multiItemOnly;	
			internal bool m_finishButton;	
			// Works independently of context.
			internal bool m_independentAction;

			public ManageActionClass(string buttonText, DatasetActions actionValue, bool multyItemAction, bool finishButton)
			{
				m_buttonText = buttonText;
				m_actionValue = actionValue;
				m_multyItemAction = multyItemAction;
				m_multiItemOnly = false;
				m_finishButton = finishButton;
				m_rbutton = null;
				m_independentAction = false;
			}

			public ManageActionClass(string buttonText, DatasetActions actionValue, bool multyItemAction, bool multiItemOnly, bool finishButton)
			{
				m_buttonText = buttonText;
				m_actionValue = actionValue;
				m_multyItemAction = multyItemAction;
				m_multiItemOnly = multiItemOnly;
				m_finishButton = finishButton;
				m_rbutton = null;
				m_independentAction = false;
			}

			public ManageActionClass(string buttonText, DatasetActions actionValue, bool multyItemAction, bool multiItemOnly, bool finishButton, bool independentAction)
			{
				m_buttonText = buttonText;
				m_actionValue = actionValue;
				m_multyItemAction = multyItemAction;
				m_multiItemOnly = multiItemOnly;
				m_finishButton = finishButton;
				m_rbutton = null;
				m_independentAction = independentAction;
			}
		}

        private System.Windows.Forms.ImageList myImageList = new System.Windows.Forms.ImageList();
	protected const int RADIO_BUTTON_WIDTH = 150; 
	protected const int RADIO_BUTTON_HEIGHT = 38;
	protected const int RADIO_BUTTONS_INDENT = 6;
	protected const int TEXT_INDENT = 8;

	protected string MSG_ALL_ITEMS_WILL_BE_DELETED;
	protected string MSG_ACTIVE_PROJECT_WILL_BE_CHANGED;

	protected bool m_cancelEvents = false;

	private ManageActionClass[] m_actions;

	private FolderItemCollection items;

	protected System.Windows.Forms.Label label1;
	protected System.Windows.Forms.GroupBox groupBox1;
	protected System.Windows.Forms.GroupBox groupBox2;
	private dalraRa.SharedControls.FieldsFilterCtrl fieldsFilterCtrl1;
	protected System.Windows.Forms.Button deleteSelected;
	private System.Windows.Forms.Button showAll;
	private ManagePageTreeView tree;
	private System.Windows.Forms.Integration.ElementHost elementHost;
	private System.ComponentModel.Container components;

	public BaseManagePage()
	{
	}

	private class FolderItemCollection : System.Collections.IEnumerable, System.Collections.Specialized.INotifyCollectionChanged
	{
		private System.Collections.IEnumerable itemsSource;

		public FolderItemCollection(System.Collections.IEnumerable itemsSource)
		{
			this.itemsSource = itemsSource;
		}

		public void NotifyCollectionReset()
		{
			var e = CollectionChanged;
			if (e != null)
				e(this, new System.Collections.Specialized.NotifyCollectionChangedEventArgs(
					System.Collections.Specialized.NotifyCollectionChangedAction.Reset));
		}

		public IEnumerator GetEnumerator()
		{
			return itemsSource.GetEnumerator();
		}

		public event System.Collections.Specialized.NotifyCollectionChangedEventHandler CollectionChanged;
	}

    [Common.ResultProperty(LinkedTo="Folder")]
    public virtual BAInterfaces.IBAFolder BAFolder 
    {
        get { return null; }
    }

	protected Repository.BAFolderItem SelectedItem
	{
		get { return tree.SelectedItems.OfType<Repository.BAFolderItem>().FirstOrDefault(); }
	}

	protected virtual void SpecializeDialog() {}
    
	protected virtual BAInterfaces.IBAFolder Folder(BAInterfaces.IBAProject project)
	{
		return null;
	}

	protected virtual IEnumerable<BAInterfaces.IBAFolder> GetFolders(BAInterfaces.IBAProject project)
	{
		yield return Folder(project);
	}

	protected virtual ManageActionClass[] ItemsActions
	{
		get { return null; }
	}

	[Common.SharedResultProperty(LinkedTo="ManageAction")]
	[Common.WizardParamProperty(DefaultValue=(int)Common.DatasetActions.Extract)]
	public int ManageAction
	{
		get
		{
			if (m_actions == null || m_actions.Length == 0)
				return (int)DatasetActions.Unknown;

			for (int i = 0; i < m_actions.Length; i++)
			{
				if (m_actions[i].m_rbutton != null && m_actions[i].m_rbutton.Checked)
					return (int)(m_actions[i].m_actionValue);
			}

		    return (int)(m_actions[0].m_actionValue);
		}
		set
		{
            if (m_actions == null || m_actions.Length == 0)
                return;

            for (int i = 0; i < m_actions.Length; i++)
            {
                if (m_actions[i].m_rbutton != null && (int)(m_actions[i].m_actionValue) == value)
                {
                    m_actions[i].m_rbutton.Checked = true;
                    return;
                }
            }

            m_actions[0].m_rbutton.Checked = true;
		}
	}

    [Common.WizardParamProperty]
    public bool ShowRenamePage
    {
        get
        {
            if (ManageAction == (int)DatasetActions.Rename)
                return true;
            return false;
        }
        set
        {
        }
    }

	[Common.SharedResultProperty(LinkedTo="ManageItems")]
	public string[] ManageItems
	{
		get
		{
			return tree.SelectedItems.OfType<Repository.BAFolderItem>().Select(item => item.Name).ToArray();
		}
	}

	[Common.SharedResultProperty(LinkedTo="ProjectName")]
	public string SelectedProject
	{
		get
		{
			if (tree.MultipleProjects)
			{
				var item = SelectedItem;
				if (item != null)
					return item.Parent.Name;
				return null;
			}
			return Common.Utilities.GetProjectProperty(m_application);
		}
	}

	#region Dispose
	protected override void Dispose( bool disposing )
	{
		if( disposing )
		{
			if (components != null) 
				components.Dispose();
		}
		base.Dispose( disposing );
	}
	#endregion

	#region Windows Form Designer generated code
	/// <summary>
	/// Required method for Designer support - do not modify
	/// the contents of this method with the code editor.
	/// </summary>
	private void InitializeComponent()
	{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(BaseManagePage));
			this.groupBox1 = new System.Windows.Forms.GroupBox();
			this.elementHost = new System.Windows.Forms.Integration.ElementHost();
			this.tree = new dalraRa.CommonPages.ManagePageTreeView();
			this.fieldsFilterCtrl1 = new dalraRa.SharedControls.FieldsFilterCtrl();
			this.groupBox2 = new System.Windows.Forms.GroupBox();
			this.label1 = new System.Windows.Forms.Label();
			this.showAll = new System.Windows.Forms.Button();
			this.deleteSelected = new System.Windows.Forms.Button();
			this.groupBox1.SuspendLayout();
			this.SuspendLayout();
			// 
			// groupBox1
			// 
			resources.ApplyResources(this.groupBox1, "groupBox1");
			this.groupBox1.Controls.Add(this.elementHost);
			this.groupBox1.Controls.Add(this.fieldsFilterCtrl1);
			this.groupBox1.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
			this.groupBox1.Name = "groupBox1";
			this.groupBox1.TabStop = false;
			// 
			// elementHost
			// 
			resources.ApplyResources(this.elementHost, "elementHost");
			this.elementHost.Name = "elementHost";
			this.elementHost.Child = this.tree;
			// 
			// fieldsFilterCtrl1
			// 
			this.fieldsFilterCtrl1.FilterString = "";
			resources.ApplyResources(this.fieldsFilterCtrl1, "fieldsFilterCtrl1");
			this.fieldsFilterCtrl1.MatchCase = false;
			this.fieldsFilterCtrl1.Name = "fieldsFilterCtrl1";
			this.fieldsFilterCtrl1.FilterChanged += new dalraRa.SharedControls.FieldsFilterCtrl.OnFilterChanged(this.fieldsFilterCtrl1_FilterChanged);
			// 
			// groupBox2
			// 
			resources.ApplyResources(this.groupBox2, "groupBox2");
			this.groupBox2.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
			this.groupBox2.Name = "groupBox2";
			this.groupBox2.TabStop = false;
			// 
			// label1
			// 
			resources.ApplyResources(this.label1, "label1");
			this.label1.Name = "label1";
			// 
			// showAll
			// 
			resources.ApplyResources(this.showAll, "showAll");
			this.showAll.Name = "showAll";
			this.showAll.Click += new System.EventHandler(this.showAll_Click);
			// 
			// deleteSelected
			// 
			resources.ApplyResources(this.deleteSelected, "deleteSelected");
			this.deleteSelected.Name = "deleteSelected";
			this.deleteSelected.Click += new System.EventHandler(this.cmenuDelete_Click);
			// 
			// BaseManagePage
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.deleteSelected);
			this.Controls.Add(this.showAll);
			this.Controls.Add(this.label1);
			this.Controls.Add(this.groupBox2);
			this.Controls.Add(this.groupBox1);
			this.Name = "BaseManagePage";
			this.groupBox1.ResumeLayout(false);
			this.ResumeLayout(false);

	}
	#endregion

	protected bool enableShowButton = true;

	/// <summary>
	/// This function is the first one to call for Page initialization. It is called only once when the Panel is instanciated
	/// </summary>
	/// <param name="application">The ArcGIS App</param>
	/// <param name="wizardParams">The WizardParams</param>
	/// <param name="resultProperties">The resultProperties pointer should be kept by the Page for preserving the values.
	///								   This pointer will be used again to send back values once the dialog is closed</param>
	public override void Init(object application, IPropertySet wizardParams, IPropertySet resultProperties)
	{
		Common.Utilities.InitUICulture();

		InitializeComponent();

		deleteSelected.Text = RMW.GetStr("IDS_DELETE_SELECTED", typeof(BaseManagePage));
		showAll.Text = RMW.GetStr("IDS_SHOW_ALL", typeof(BaseManagePage));
		tree.deleteMenuItem.Header = RMW.GetStr("IDS_DELETE", typeof(BaseManagePage));
		tree.propertiesMenuItem.Header = RMW.GetStr("IDS_PROPERTIES", typeof(BaseManagePage));

		tree.deleteMenuItem.Click += new System.Windows.RoutedEventHandler(this.cmenuDelete_Click);
		tree.propertiesMenuItem.Click += new System.Windows.RoutedEventHandler(this.cmenuProperties_Click);

		tree.SelectionChanged += new EventHandler(tree_SelectionChanged);        

		base.Init(application, wizardParams, resultProperties);

		SpecializeDialog();

		m_actions = ItemsActions;

		if (m_actions != null)
		{
			int posX = TEXT_INDENT;
			int posY = TEXT_INDENT + TEXT_INDENT;

			for (int i = 0; i < m_actions.Length; i++)
			{
				RadioButton radioButton = new RadioButton();
				radioButton.Text = m_actions[i].m_buttonText;
				radioButton.Checked = false;
				radioButton.Enabled = false;
				radioButton.Location = new Point(posX, posY);
				radioButton.Name = "action" + i;
				radioButton.Size = new System.Drawing.Size(RADIO_BUTTON_WIDTH, RADIO_BUTTON_HEIGHT);
				radioButton.TabIndex = i;
				radioButton.CheckedChanged += new System.EventHandler(this.opt_CheckedChanged);
				posY += RADIO_BUTTON_HEIGHT;

				this.groupBox2.Controls.Add(radioButton);

				m_actions[i].m_rbutton = radioButton;
			}
		}
	}

	#region Event Handler

	public override bool OnLoad()
	{
	    if (enableShowButton == false)
	    {
            // hide the show all/hide all button
	        this.showAll.Visible = false;
	        int shift = this.showAll.Bottom - this.deleteSelected.Bottom;
	        this.deleteSelected.Top += shift;
	        this.groupBox2.Height += shift;
	    }

        LoadItems();

		bool isOk = base.OnLoad();

		UpdateEnabledStatus();

		return isOk;
	}

	protected override void WriteResults(IPropertySet propertySet)
	{
	    string prefix;

		if (m_wizardParams == null)
			return;

		DatasetActions actionID = (DatasetActions)(ManageAction);

		if ((DatasetActions.New == actionID) || (DatasetActions.Copy == actionID))
		{
			prefix = ManageBranch ? "Manage." : "";
			m_wizardParams.SetProperty(prefix + "ItemName", "");
			m_wizardParams.SetProperty(prefix + "ItemComments", "");
		}

		if (DatasetActions.Rename!=actionID && DatasetActions.Modify!=actionID)
			return;
		
		BAInterfaces.IBAFolderItem item = SelectedItem;
		if (item == null)
			return;

		if (DatasetActions.Rename==actionID)	// Modify means modify the actual content, not the name or description
		{
			prefix = ManageBranch ? "Manage." : "";
			m_wizardParams.SetProperty(prefix + "ItemName", item.Name);
			m_wizardParams.SetProperty(prefix + "ItemComments", item.Comments);
		}

		if (DatasetActions.Modify == actionID)
		{
			IPropertySet propSet = item.Parameters;
			ManageUtilities.CopyProperties(m_wizardParams, propSet, "Manage.");

			propertySet.SetProperty("Item", item);
		    Logger.Trace("m_wizardParams", "dalraRa.CommonPages", TraceLevel.Verbose);
		    Logger.Trace(m_wizardParams, "dalraRa.CommonPages", TraceLevel.Verbose);
		}
	}

	public override bool OnNext()
	{
		// Check if the project is changed

		bool requestProjectChange = false;
		foreach( ManageActionClass ma in m_actions)
		{
			if( (DatasetActions.Modify == ma.m_actionValue || DatasetActions.Analysis == ma.m_actionValue)
				&& (ma.m_rbutton.Checked) )
			{
				requestProjectChange = true;
				break;
			}
		}

		BAInterfaces.IBAProject baProject = Common.Utilities.GetActiveProject(m_application);
		if (baProject.ProjectName != SelectedProject)
		{
		    if( requestProjectChange )
		    {	// Reminder Dialog
		        string message = String.Format(MSG_ACTIVE_PROJECT_WILL_BE_CHANGED,
		            ManageItems[0], SelectedProject);
		        if ((int)DialogResult.No == Common.Utilities.ShowMessage(Handle, message, (int)MessageBoxButtons.YesNo | (int)MessageBoxIcon.Exclamation))
		            return false;

		        BAInterfaces.IBA9PropertySet baGlobalProperties = BAPropertiesUtilities.GetBAGlobalProperties();
                baGlobalProperties.SetProperty("ActiveProject", SelectedProject);
		    }
		}

		return base.OnNext ();
	}

	private void cmenuProperties_Click(object sender, EventArgs e)
	{
		try
		{
			Repository.BAFolderItem item = SelectedItems.FirstOrDefault();
			if (item == null)
				return;

			if (item is Repository.BAModelParametersItem)
			{
				string comments = (string)((SessionParameters)((Repository.BAModelParametersItem)item).Metadata).Comments;
			}
			else if (item is Repository.BASegStudyTemplateItem)
			{
				var meta = ((Repository.BASegStudyTemplateItem)item).Metadata;
			}

			string comments1 = item.Comments;
			if (item is Repository.BAReportItem)
			{
				comments1 = ((Repository.BAReportItem)item).Metadata.Report.Title;
			}

			BAInterfaces.IBAMultiLayerItem multiLayerItem = item as BAInterfaces.IBAMultiLayerItem;
			if (multiLayerItem != null)
			{
				string newName = item.Name;
				string newComments = item.Comments;
				Repository.MultiLayerProperties ml = new Repository.MultiLayerProperties();
				ml.BAMultiLayerItem = multiLayerItem;
				ml.AutoChangeItem = false;
				DialogResult result = ml.ShowDialog(new WindowObject(UtilitiesDesktop.GetApplication().hWnd));
				if (result == DialogResult.OK && ml.IsDirty)
				{
					newName = ml.ItemName;
					newComments = ml.Comments;
			        this.Enabled = false;
                    ESRI.ArcGIS.Framework.IMouseCursor cursor = new ESRI.ArcGIS.Framework.MouseCursorClass();
                    cursor.SetCursor(2);
					try
					{
						string projectName = SelectedProject;
						RenameItem(item.Name, newName, newComments, projectName);
						items.NotifyCollectionReset();
		                UpdateEnabledStatus();
					}
					finally
				    {
				        this.Enabled = true;
                        cursor.SetCursor(0);
				    }
				}
			}
			else
			{
				string newName, newComments;
				DialogResult result = ShowRenameDialog(item.Name, comments1, item.Folder, out newName, out newComments);
				if (result == DialogResult.OK)
				{
				    this.Enabled = false;
				    ESRI.ArcGIS.Framework.IMouseCursor cursor = new ESRI.ArcGIS.Framework.MouseCursorClass();
                    cursor.SetCursor(2);
					try
					{
						RenameItem(item.Name, newName, newComments, SelectedProject);
						items.NotifyCollectionReset();
		                UpdateEnabledStatus();
					}
					finally
				    {
                        this.Enabled = true;
                        cursor.SetCursor(0);
				    }
				}
			}
		}
		catch (Exception ex)
		{
			Common.MsgUtilities.ShowErrorMessage(Handle, ex.Message);
		}
	}

	protected virtual DialogResult ShowRenameDialog(string name, string comments, BAInterfaces.IBAFolder folder, out string newName, out string newComments)
	{
		Common.NameCommentsDialog dialog = new Common.NameCommentsDialog(name, comments);
		dialog.Folder = folder;
		DialogResult result = dialog.ShowDialog();
		newName = dialog.ItemName;
		newComments = dialog.ItemComments;
		return result;
	}

	protected virtual void RenameItem(string itemName, string newName, string newComments, string projectName)
	{
		BAInterfaces.IProjectExplorer pe = Common.UtilitiesDesktop.ProjectExplorer;
		if (pe != null)
		{
		    pe.ReloadTree();
		}
	}

	private void cmenuDelete_Click(object sender, EventArgs e)
	{
		try
		{
			if ((int)DialogResult.No == Common.Utilities.ShowMessage(MSG_ALL_ITEMS_WILL_BE_DELETED, (int)MessageBoxButtons.YesNo | (int)MessageBoxIcon.Exclamation))
				return;

            var dataitems = new System.Collections.Generic.List<Repository.BAFolderItem>(SelectedItems);
            DeleteItems(dataitems);
            items.NotifyCollectionReset();

			UpdateEnabledStatus();
		}
		catch (Exception ex)
		{
			Common.MsgUtilities.ShowErrorMessage(Handle, ex.Message);
		}
	}

	protected virtual void DeleteItems(string[] names, string projectName)
	{
		BAInterfaces.IProjectExplorer pe = Common.UtilitiesDesktop.ProjectExplorer;
		if (pe != null)
		{
			pe.ReloadTree();
		}		
	}

    protected virtual void DeleteItems(IEnumerable<Repository.BAFolderItem> items)
    {
        var groups = items.Select(e => new {project = e.Project, item = e})
            .Where(e => e.project != null)
            .GroupBy(e => e.project.Name, e => e.item.Name);
        foreach (var group in groups)
        {
            DeleteItems(group.ToArray(), group.Key);
        }
    }

	public IEnumerable<Repository.BAFolderItem> SelectedItems
	{
		get { return tree.SelectedItems.OfType<Repository.BAFolderItem>(); }
	}

	public virtual void UpdateEnabledStatus()
	{
		if (m_cancelEvents)
			return;

		if (m_actions == null || m_actions.Length == 0)
		{
			deleteSelected.Enabled = false;
			this.Wizard.EnableNext(false);
			return;
		}

		try
		{
			m_cancelEvents = true;

			bool[] isActionActive = new bool[m_actions.Length];

			if (!SelectedItems.Any())
			{
				deleteSelected.Enabled = false;
				for( int i=0; i<m_actions.Length; i++)
					isActionActive[i] = m_actions[i].m_independentAction;
			}
			else
			{
				deleteSelected.Enabled = true;

				for (int i = 0; i < m_actions.Length; i++)
				{
					isActionActive[i] = true;
				}

				bool bMultiSelected = SelectedItems.Skip(1).Any();

				if(bMultiSelected)		// Disable if multy item
				{
					for (int i = 0; i < m_actions.Length; i++)
					{
						if( !m_actions[i].m_multyItemAction )
						{
							isActionActive[i] = false;
							if (m_actions[i].m_rbutton.Checked)		// Select other action if anyone selected
							{
								for( int j=0; j<m_actions.Length; j++ )
								{
									if( m_actions[j].m_multyItemAction )
									{
										m_actions[j].m_rbutton.Checked = true;
										break;
									}
								}
							}
						}
					}
				}
				else // !isMultiSelected
				{
					for (int i = 0; i < m_actions.Length; i++)
					{
						if( m_actions[i].m_multiItemOnly )
						{
							isActionActive[i] = false;
							if (m_actions[i].m_rbutton.Checked)		// Select other action if anyone selected
							{
								for( int j=0; j<m_actions.Length; j++ )
								{
									if( !m_actions[j].m_multiItemOnly )
									{
										m_actions[j].m_rbutton.Checked = true;
										break;
									}
								}
							}
						}
					}
				}

				// Checks if the action is applicable to selected items
				for (int i = 0; i < m_actions.Length; i++)
				{
					switch (m_actions[i].m_actionValue)
					{
						case DatasetActions.Modify:
						{
							if (bMultiSelected)
							{
								isActionActive[i] = false;
							}
							else
							{
								isActionActive[i] &= AllowModify(SelectedItem);
							}
							break;
						}
						case DatasetActions.Extract:
						{
							isActionActive[i] &= SelectedItems.Any(item => item.IsValid);
							break;
						}
					}
				}
			}

			this.Wizard.EnableNext(false);
			this.Wizard.EnableFinish(true);
			for (int i = 0; i < m_actions.Length; i++)
			{
				if (m_actions[i].m_rbutton.Checked)
				{
					this.Wizard.EnableFinish(m_actions[i].m_finishButton);
					this.Wizard.EnableNext(isActionActive[i]); // Set enabled/disabled NEXT or FINISH button to appropriate one
				}

				// Set enabled/disabled for the rbtn
				m_actions[i].m_rbutton.Enabled = isActionActive[i];
			}
		}
		finally
		{
			m_cancelEvents = false;
		}
	}

	protected virtual bool AllowModify(ESRI.ArcGIS.Catalog.IGxObject gxObject)
	{
		return true;
	}

	private void opt_CheckedChanged(object sender, System.EventArgs e)
	{
		if (m_cancelEvents)
			return;

		UpdateEnabledStatus();
	}

	private void tree_SelectionChanged(object sender, EventArgs e)
	{
		if (m_cancelEvents)
			return;

		UpdateEnabledStatus();
	}

	private void fieldsFilterCtrl1_FilterChanged(object sender, EventArgs e)
	{
		if (m_cancelEvents)
			return;

		tree.Filter = fieldsFilterCtrl1.Filter;
        UpdateEnabledStatus();
	}

    bool AllProjects
    {
        get { return tree.MultipleProjects; }
        set
        {
            tree.MultipleProjects = value;
            LoadItems();
        }
    }

	IEnumerable<BAInterfaces.IBAProject> Projects
	{
		get
		{
		    if (this.AllProjects)
		    {
		        var projects = Repository.BARepository.Default.GetProjectsNames();
		        for (int i = 0; i < projects.Count; i++)
		        {
		            yield return Repository.BARepository.Default.GetProject((string)projects.get_Element(i));
		        }
		    }
		    else
		    {
                yield return Repository.BARepository.Default.GetProject(Common.Utilities.GetProjectProperty(this.m_application));
		    }
		}
	}

	private void LoadItems()
	{
		var folders = new System.Collections.Generic.List<Repository.BAFolder>();

		foreach (var project in Projects)
		{
			int count = 0;
			foreach (Repository.BAFolder folder in GetFolders(project))
			{
				folders.Add(folder);
				count++;
			}
			tree.MultipleFolders = count > 1;
		}
		
		items = new FolderItemCollection(folders.SelectMany(folder => folder.Children));
		tree.ItemsSource = items;
	}

	private void showAll_Click(object sender, EventArgs e)
	{
		if (m_cancelEvents)
			return;

	    AllProjects = !AllProjects;

		if (AllProjects)
		{
			showAll.Text = RMW.GetStr("IDS_HIDE_ALL", typeof(BaseManagePage));
		}
		else
		{
			showAll.Text = RMW.GetStr("IDS_SHOW_ALL", typeof(BaseManagePage));
		}

		UpdateEnabledStatus();
	}
    #endregion

}
}
