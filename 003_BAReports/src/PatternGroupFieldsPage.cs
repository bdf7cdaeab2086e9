using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Xml.Serialization;
using System.Runtime.InteropServices;
 
using C1.Win.C1FlexGrid;

using dalraRa.Common;
using dalraRa.Controls;
using dalraRa.Reports.PatternWizardUtilities;

using BAInterfaces;
using ESRI.ArcGIS.Geodatabase;
using ESRI.ArcGIS.Framework;
using ESRI.ArcGIS.esriSystem;
using esriBA.BABusinessObjects;
using esriBA.BACommonInterfaces;

namespace dalraRa.Reports
{
	/// <summary>
	/// Wizard page that places the selected fields into the template's groups, at most MaxItems
	/// fields in each group, and writes the groups back as Template_Groups.
	/// </summary>
	[ComVisible(true)]
	[Guid("B2E6CB30-9AE1-45f8-8C86-50232976BE3B")]
	public class PatternGroupFieldsPage : Common.BaseWizardPage
	{
		private IBA9WizardPage m_BackPage;
		private IBATemplatePatternItem m_pattern;

		private Stack m_ParentPagesStack;

		private FieldsGroupCollection m_groups;

		private int m_AvailableFieldsCount; // this counter preserves current max number of fielda that can be placed onto active groups

		private ArrayList m_Groupping = new ArrayList(); // each element contains group data, and this data consists of: 
		// ArrayList: first item - group name, 
		//            other items - indexes of fields

		private string m_grouppingStr = ""; // this property preserves the source string of group description

		private C1FlexGrid treeGroups;
		private Hashtable m_FieldsIndices = new Hashtable(); // index in the hash table equals to the m_Groupping - item - [1]

		private int m_SelectedFieldsCount; // this counter represents number of selected fields
		private System.Windows.Forms.Label helpLabel;
		private System.Windows.Forms.Button btnUp;
		private System.Windows.Forms.Button btnDown;
		private System.Windows.Forms.Button btnPut;
		private System.Windows.Forms.Button btnRemove;
		private System.Windows.Forms.ListBox lstFields;
		private System.Windows.Forms.Button btnPutAll;
		private System.Windows.Forms.Button btnRemoveAll;
		private System.Windows.Forms.ContextMenu treeMenu;
		private System.Windows.Forms.MenuItem RenameMenu;
		private System.Windows.Forms.MenuItem UpMenu;
		private System.Windows.Forms.MenuItem DownMenu;
		private System.Windows.Forms.MenuItem DeleteMenu;
		private PatternWizardUtilities.CounterLabel GrpInfoLabel;
		private System.Windows.Forms.CheckBox chkEditor;
		/// <summary> 
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components = null;

		public PatternGroupFieldsPage()
		{
            Utilities.InitUICulture();
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();
			// normalize scrolling grid, dependencing of Windows Theme support
			ControlUtilities.NormalizeC1FlexGrid(this.treeGroups);
		}

		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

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

		[WizardParamProperty(CustomName = "ReturnToEditor")]
		public bool BackToEditor
		{
			get 
			{
				return false;
			}
		}
		[WizardParamProperty]
		public bool UseEditor
		{
			get 
			{
				return chkEditor.Checked;
			}
			set
			{
				chkEditor.Checked = value;
			}
		}

		[WizardParamProperty]
		public string Groupping
		{
			get 
			{
				// m_groups is rebuilt from the tree first, so the returned string matches what the
				// user sees now.
				ScanGroupsTree();
				return m_groups.ToString();
			}
			set 
			{
				IBATemplatePatternItem selectedPattern = GetResultProperty("Selected_Pattern") as IBATemplatePatternItem;
				// After the pattern changes, the first value set only records the new pattern and
				// clears the stored groupping; that value is not applied.
				if ( this.m_pattern!=selectedPattern )
				{
					this.m_pattern = selectedPattern;
					this.m_Groupping.Clear();
					return;
				}
				else if ( this.m_grouppingStr == value )
				{
					return;
				}
				this.m_grouppingStr = value;
				this.m_Groupping.Clear();
				if ( value==null || value=="" ) return;
				// Groups are separated by "\n", and within a group the name and field indexes by
				// "\t". Example: "A\t3\t5\nB" gives group A with fields 3 and 5 and an empty group
				// B.
				string[] aGroupList = value.Split(new string[]{"\n"}, StringSplitOptions.None);
				// A group count that differs from the template leaves m_Groupping empty, so
				// nothing is restored.
				if ( aGroupList.Length != this.m_groups.Count ) return;
				for ( int i=0; i<aGroupList.Length; i++ )
				{
					string grItemStr = aGroupList[i];
					FieldsGroup grItemDesc = this.m_groups[i];
					string[] aDescr = grItemStr.Split(new string[]{"\t"}, StringSplitOptions.None);
					// A group listing more fields than MaxFields keeps only its name. Example:
					// MaxFields 2 and "A\t1\t2\t3" give three indexes, so only "A" is kept.
					if ( aDescr.Length-1 <= grItemDesc.MaxFields ) // this group the user has changed count of fields in group
					{
						ArrayList aItem = new ArrayList(aDescr.Length);
						aItem.Add(aDescr[0]);
						for ( int j=1; j<aDescr.Length; j++ )
						{
							// An index that is not an integer makes int.Parse throw
							// FormatException.
							aItem.Add(int.Parse(aDescr[j]));
						}
						this.m_Groupping.Add(aItem);
					}
					else
					{
						ArrayList aItem = new ArrayList(1);
						aItem.Add(aDescr[0]);
						this.m_Groupping.Add(aItem);
					}
				}
			}
		}

		#region Windows Form Designer generated code
		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
            System.ComponentModel.ComponentResourceManager c = new System.ComponentModel.ComponentResourceManager(typeof(PatternGroupFieldsPage));
            this.treeMenu = new System.Windows.Forms.ContextMenu();
            this.RenameMenu = new System.Windows.Forms.MenuItem();
            this.UpMenu = new System.Windows.Forms.MenuItem();
            this.DownMenu = new System.Windows.Forms.MenuItem();
            this.DeleteMenu = new System.Windows.Forms.MenuItem();
            this.btnPut = new System.Windows.Forms.Button();
            this.btnRemove = new System.Windows.Forms.Button();
            this.btnUp = new System.Windows.Forms.Button();
            this.btnDown = new System.Windows.Forms.Button();
            this.helpLabel = new System.Windows.Forms.Label();
            this.lstFields = new System.Windows.Forms.ListBox();
            this.btnPutAll = new System.Windows.Forms.Button();
            this.btnRemoveAll = new System.Windows.Forms.Button();
            this.chkEditor = new System.Windows.Forms.CheckBox();
            this.treeGroups = new C1.Win.C1FlexGrid.C1FlexGrid();
            this.GrpInfoLabel = new dalraRa.Reports.PatternWizardUtilities.CounterLabel();
            ((System.ComponentModel.ISupportInitialize)(this.treeGroups)).BeginInit();
            this.SuspendLayout();
            // 
            // treeMenu
            // 
            this.treeMenu.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.RenameMenu,
            this.UpMenu,
            this.DownMenu,
            this.DeleteMenu});
            // 
            // RenameMenu
            // 
            this.RenameMenu.Index = 0;
            c.ApplyResources(this.RenameMenu, "RenameMenu");
            this.RenameMenu.Click += new System.EventHandler(this.RenameMenu_Click);
            // 
            // UpMenu
            // 
            this.UpMenu.Index = 1;
            c.ApplyResources(this.UpMenu, "UpMenu");
            this.UpMenu.Click += new System.EventHandler(this.btnUp_Click);
            // 
            // DownMenu
            // 
            this.DownMenu.Index = 2;
            c.ApplyResources(this.DownMenu, "DownMenu");
            this.DownMenu.Click += new System.EventHandler(this.btnDown_Click);
            // 
            // DeleteMenu
            // 
            this.DeleteMenu.Index = 3;
            c.ApplyResources(this.DeleteMenu, "DeleteMenu");
            this.DeleteMenu.Click += new System.EventHandler(this.btnRemove_Click);
            // 
            // btnPut
            // 
            c.ApplyResources(this.btnPut, "btnPut");
            this.btnPut.Name = "btnPut";
            this.btnPut.Click += new System.EventHandler(this.btnPut_Click);
            // 
            // btnRemove
            // 
            c.ApplyResources(this.btnRemove, "btnRemove");
            this.btnRemove.Name = "btnRemove";
            this.btnRemove.Click += new System.EventHandler(this.btnRemove_Click);
            // 
            // btnUp
            // 
            c.ApplyResources(this.btnUp, "btnUp");
            this.btnUp.Name = "btnUp";
            this.btnUp.Click += new System.EventHandler(this.btnUp_Click);
            // 
            // btnDown
            // 
            c.ApplyResources(this.btnDown, "btnDown");
            this.btnDown.Name = "btnDown";
            this.btnDown.Click += new System.EventHandler(this.btnDown_Click);
            // 
            // helpLabel
            // 
            c.ApplyResources(this.helpLabel, "helpLabel");
            this.helpLabel.Name = "helpLabel";
            // 
            // lstFields
            // 
            c.ApplyResources(this.lstFields, "lstFields");
            this.lstFields.Name = "lstFields";
            this.lstFields.SelectionMode = System.Windows.Forms.SelectionMode.MultiExtended;
            this.lstFields.SelectedIndexChanged += new System.EventHandler(this.lstFields_SelectedIndexChanged);
            // 
            // btnPutAll
            // 
            c.ApplyResources(this.btnPutAll, "btnPutAll");
            this.btnPutAll.Name = "btnPutAll";
            this.btnPutAll.Click += new System.EventHandler(this.btnPutAll_Click);
            // 
            // btnRemoveAll
            // 
            c.ApplyResources(this.btnRemoveAll, "btnRemoveAll");
            this.btnRemoveAll.Name = "btnRemoveAll";
            this.btnRemoveAll.Click += new System.EventHandler(this.btnRemoveAll_Click);
            // 
            // chkEditor
            // 
            c.ApplyResources(this.chkEditor, "chkEditor");
            this.chkEditor.Name = "chkEditor";
            this.chkEditor.UseVisualStyleBackColor = true;
            // 
            // treeGroups
            // 
            this.treeGroups.AllowDragging = C1.Win.C1FlexGrid.AllowDraggingEnum.None;
            c.ApplyResources(this.treeGroups, "treeGroups");
            this.treeGroups.ExtendLastCol = true;
            this.treeGroups.Name = "treeGroups";
            this.treeGroups.Rows.Count = 0;
            this.treeGroups.Rows.DefaultSize = 17;
            this.treeGroups.Rows.Fixed = 0;
            this.treeGroups.SelectionMode = C1.Win.C1FlexGrid.SelectionModeEnum.RowRange;
            this.treeGroups.StyleInfo = c.GetString("treeGroups.StyleInfo");
            this.treeGroups.Tree.Column = 0;
            this.treeGroups.AfterSelChange += new C1.Win.C1FlexGrid.RangeEventHandler(this.treeGroups_AfterSelChange);
            this.treeGroups.MouseDown += new System.Windows.Forms.MouseEventHandler(this.treeGroups_MouseDown);
            // 
            // GrpInfoLabel
            // 
            c.ApplyResources(this.GrpInfoLabel, "GrpInfoLabel");
            this.GrpInfoLabel.Current = 0;
            this.GrpInfoLabel.Name = "GrpInfoLabel";
            this.GrpInfoLabel.Total = 0;
            // 
            // $this
            // 
            c.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.treeGroups);
            this.Controls.Add(this.chkEditor);
            this.Controls.Add(this.btnRemoveAll);
            this.Controls.Add(this.btnPutAll);
            this.Controls.Add(this.lstFields);
            this.Controls.Add(this.helpLabel);
            this.Controls.Add(this.btnDown);
            this.Controls.Add(this.btnUp);
            this.Controls.Add(this.btnRemove);
            this.Controls.Add(this.btnPut);
            this.Controls.Add(this.GrpInfoLabel);
            this.Name = "PatternGroupFieldsPage";
            ((System.ComponentModel.ISupportInitialize)(this.treeGroups)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

		}
		#endregion

		#region IBA9WizardPage custom interface
		public override bool OnLoad()
		{
			// Selected_Fields must hold an enumerator of FieldListItem.
			IEnumerator enumItems = (IEnumerator) GetResultProperty("Selected_Fields");
			LoadFields(enumItems);

			FieldsGroupCollection groups = GetResultProperty("Template_Groups") as FieldsGroupCollection;
			LoadGroups(groups);

			// Fields and groups must be loaded before this call, because the Groupping setter
			// reads m_groups.Count and MaxFields.
			bool ret = base.OnLoad ();

			// this applies the groupping restored through the Groupping property
			LoadGroupping();

			UpdateGrpInfoLabel();
			return ret;
		}

		public override bool OnBack()
		{
			// Pops the page that pushed itself in its OnNext, so the stack must not be empty here.
			m_BackPage = m_ParentPagesStack.Pop() as IBA9WizardPage;
			return base.OnBack ();
		}

		public override bool OnNext()
		{
			m_ParentPagesStack.Push( this );
			return base.OnNext ();
		}

		protected override void WriteResults ( IPropertySet propertySet )
		{
			if ( null==propertySet )
			{
				return;
			}

			propertySet.SetProperty( "Template_Groups", m_groups );
		}

		public override IBA9WizardPage QueryBackPage()
		{
			return this.m_BackPage;
		}

		#endregion

		#region methods and data to support group page behavior
		// Provides loading of list box from passed enumeration of field list items
		bool LoadFields ( IEnumerator enumItems )
		{
			// load field items list box
			this.m_FieldsIndices.Clear();
			this.lstFields.BeginUpdate();
			this.lstFields.Items.Clear();
			lstFields.DisplayMember = "Heading";
			enumItems.Reset();
			while ( enumItems.MoveNext() )
			{
				FieldListItem item = (FieldListItem) enumItems.Current;
				int listIndex = this.lstFields.Items.Add ( item );
				// Keyed by SumIndex, which is the index stored in the groupping string; a repeated
				// SumIndex makes Hashtable.Add throw.
				this.m_FieldsIndices.Add(item.SumIndex, this.lstFields.Items[listIndex]); // pair - index on itemArrayList
			}
			this.lstFields.EndUpdate();
			// The list must hold at least one field, because selecting index 0 of an empty list
			// throws.
			this.lstFields.SelectedIndex = 0;
			return true;
		}

		// Creates group rows of the tree from the collection of field groups
		void LoadGroups( FieldsGroupCollection groups )
		{
			this.m_groups = groups;
			this.treeGroups.Rows.RemoveRange ( 0, this.treeGroups.Rows.Count );
			this.m_SelectedFieldsCount = 0;
			this.m_AvailableFieldsCount = 0;
			Row rowItem;
			Node item;
			FieldsGroupNode gnode;
			foreach ( FieldsGroup group in this.m_groups )
			{
				rowItem = this.treeGroups.Rows.Add(); rowItem.IsNode = true;
				item = rowItem.Node;
				item.Level = 1; item.Data = (object) group.Name;
				gnode = new FieldsGroupNode ( group );
				// The no-group row cannot be renamed.
				rowItem.AllowEditing = !gnode.NoGroup;
				rowItem.UserData = gnode;
				// Total capacity is the sum of MaxItems. Example: groups of 3 and 5 give 8.
				this.m_AvailableFieldsCount += gnode.MaxItems;
			}
			if ( this.treeGroups.Rows.Count > 0 )
			{
				this.treeGroups.Rows[0].Selected = true;
			}
		}

		// The main function to implement fields groupping described by the groupping string.
		// First it removes all fields from tree
		// Second it fill all groups by fields int their list
		// According to current enumeration of group - for each group:
		//    - find field by index of field item
		//    - find group by item list index
		//    - assign field to group
		int LoadGroupping()
		{
			int newFields = 0;

			// first of all clear selection of listbox of source fields
			this.lstFields.SelectedItems.Clear();
			// count is number of ArrayList items each has info
			for ( int item=0; item<this.m_Groupping.Count; item++ )
			{
				ArrayList itemData = (ArrayList) this.m_Groupping[item];
				string groupName = (string) itemData[0];
				int itemCount = 0;
				Node node = null;
				// Finds the item-th group row, skipping field rows in the count.
				for ( int i=0; i<this.treeGroups.Rows.Count; i++ )
				{
					if ( this.treeGroups.Rows[i].Node.Level == 1 )
					{
						if ( itemCount++ == item )
						{
							node = this.treeGroups.Rows[i].Node;
							break;
						}
					}
				}
				// Entries beyond the number of group rows are ignored.
				if ( null==node )
				{
					break;
				}
				// Selecting the group makes the put below add fields to it.
				node.Select();
				node.Data = groupName;

				FieldsGroup group = this.m_groups[item];
				group.Name = groupName;
				group.Fields.Clear();
				for ( int i=1; i<itemData.Count; i++ )
				{
					int indexOnEditorControl = (int) itemData[i]; // the same as database index
					FieldListItem ff = (FieldListItem) this.m_FieldsIndices[indexOnEditorControl];
					if ( ff!=null )
					{
						// Reuses the put command with a single list selection. If the group is
						// already full, the put continues into the next group with room.
						this.lstFields.SelectedItem = ff;
						btnPut_Click(null, new EventArgs());
						this.lstFields.SelectedItem = null;
						// Indexes with no loaded field are skipped and not counted.
						newFields++;
					}
				}
			}
			this.treeGroups.Rows[0].Selected = true; // select first field of first group
			return newFields; 
		}
		#endregion

		#region Groups related commands handlers
		private void UpdateGrpInfoLabel()
		{
			btnUp.Enabled = btnDown.Enabled = btnRemove.Enabled = false;
			btnRemoveAll.Enabled = this.m_SelectedFieldsCount>0;
			if ( this.treeGroups.Rows.Selected.Count == 0 )
			{
				GrpInfoLabel.Promt = RMW.GetStr("IDS_SELECT_GROUP", this);
				GrpInfoLabel.Total = GrpInfoLabel.Current = 0;
				return;
			}
			Node groupNode = null;
			Node fieldNode = null;
			int groupSel = 0, fieldSel = 0;
			bool isPut = false, isRemove = false;
			Node node;
			foreach ( Row row in this.treeGroups.Rows.Selected )
			{
				node = row.Node;
				if ( node.Level == 1 )
				{
					// Put is possible if any selected group still has room.
					isPut |= ( node.Children < ((FieldsGroupNode)node.Row.UserData).MaxItems );
					isRemove |= ( node.Children>0);
					groupNode = node;
					groupSel++;
				}
				else if ( node.Level == 2 )
				{
					fieldNode = node;
					isRemove |= true;
					fieldSel++;
				}
			}
			// enable/disable menu options Delete
			if ( groupNode!=null && groupSel==1 && fieldSel==0 )
			{
				DeleteMenu.Text = RMW.GetStr("IDS_MENU_CLEAR_GROUP", this);
				DeleteMenu.Enabled = groupNode.Children > 0;
			}
			if ( fieldNode!=null && fieldSel==1 && groupSel==0 )
			{
				btnUp.Enabled = ( fieldNode.GetNode(NodeTypeEnum.PrevSibling) != null );
				btnDown.Enabled = ( fieldNode.GetNode(NodeTypeEnum.NextSibling) != null );
				DeleteMenu.Text = RMW.GetStr("IDS_MENU_DELETE_FIELD", this);
				DeleteMenu.Enabled = true;
			}
			else
			{
				btnUp.Enabled = btnDown.Enabled = false;
			}

			btnRemove.Enabled = isRemove;
			btnPut.Enabled = isPut && this.lstFields.SelectedItems.Count>0 ;
			// Put all stays enabled while fewer fields are placed than the total capacity of all
			// groups.
			btnPutAll.Enabled = ( this.m_SelectedFieldsCount < this.m_AvailableFieldsCount ) && ( this.lstFields.Items.Count>0 );
			UpMenu.Enabled = btnUp.Enabled;
			DownMenu.Enabled = btnDown.Enabled;

			if ( groupSel==1 )
			{
				RenameMenu.Enabled = !((FieldsGroupNode)groupNode.Row.UserData).NoGroup;

				// The label changes only when exactly one group is selected, which makes groupNode
				// non-null here.
				GrpInfoLabel.Promt = groupNode.Data.ToString() + " ";
				GrpInfoLabel.Total = ((FieldsGroupNode)groupNode.Row.UserData).MaxItems;
				GrpInfoLabel.Current = groupNode.Children;
			}
            // Next is enabled only after at least one field is placed.
            Wizard.EnableNext(this.m_SelectedFieldsCount>0);
		}
		// the next method makes actual swap on tree selected fields
		private void SwapItems ( Node n1, Node node2Select )
		{
			// idea: add next sibling of n1 with data of node2Select
			//       add next sibling of node2Select with data of n1
			//       delete node with n1 data
			//       delete node with node2Select data
			Node nTv2 = n1.AddNode ( NodeTypeEnum.NextSibling, node2Select.Data );
			// The copies carry the UserData so ScanGroupsTree still finds a FieldNode on each
			// field row.
			nTv2.Level = 2; nTv2.Row.UserData = node2Select.Row.UserData;
			Node nTv1 = node2Select.AddNode ( NodeTypeEnum.NextSibling, n1.Data );
			nTv1.Level = 2; nTv1.Row.UserData = n1.Row.UserData;
			nTv1.Select();
			n1.RemoveNode();
			node2Select.RemoveNode();
		}
		// Scans all nodes and creates new FieldGroup collection
		private void ScanGroupsTree()
		{
			int group = 0;
			Node fieldNode;
			// scan the tree to create group collection
			foreach ( Row row in this.treeGroups.Rows )
			{
				// Each non-field row is a group, and its position among them indexes m_groups, so
				// the tree's group rows must match m_groups in order and count.
				if ( row.Node.Level != 2 )
				{
					this.m_groups[group].Name = row.Node.Data.ToString();
					this.m_groups[group].Fields.Clear();
					for ( fieldNode = row.Node.GetNode( NodeTypeEnum.FirstChild ); fieldNode != null; fieldNode = fieldNode.GetNode( NodeTypeEnum.NextSibling ) )
					{
						this.m_groups[group].Fields.Add(((FieldNode)fieldNode.Row.UserData).Field);
					}
					group++;
				}
			}
		}

		// Moves selected items from item list box to the same position tree view in 
		// case group has free fields
		// If the terminal group is full - but other items after this group still free,
		// application proloues moving fields into next groups.
		// This is only for haddndling put button command.
		private void SelectFields ( bool SelectAll )
		{
			if ( this.treeGroups.Rows.Selected.Count == 0 )
			{
				return;
			}
			// trys to put in group which handles selected field
			Row part = this.treeGroups.Rows.Selected[0];
			// A selected field row puts into its parent group.
			Node item = part.Node.Level == 1 ? part.Node : part.Node.GetNode( NodeTypeEnum.Parent );
			IEnumerator enumItems = SelectAll ? this.lstFields.Items.GetEnumerator() : this.lstFields.SelectedItems.GetEnumerator() ;
			FieldListItem rel = null;
			enumItems.Reset ();
			while ( enumItems.MoveNext () )
			{
				rel = (FieldListItem) enumItems.Current;
				// find group which has free space
				while ( item != null && item.Children == ((FieldsGroupNode)item.Row.UserData).MaxItems )
				{
					item.Expanded = true;
					item = item.GetNode( NodeTypeEnum.NextSibling );
					UpdateGrpInfoLabel();
				}

				if ( null==item )
				{
					break;
				}

				FieldNode node  = new FieldNode ( rel );
				Node rowNode = item.AddNode ( NodeTypeEnum.LastChild, node.Text );
				rowNode.Level = 2;
				rowNode.Row.UserData = node;
				rowNode.Row.AllowEditing = false; // read only
				// Counts every placed field. The remove handlers decrease it by the same amount,
				// and it drives the Next and put-all states.
				this.m_SelectedFieldsCount++;
			}
			if ( item!=null )
			{
				item.Select();
			}
			else
			{
				this.treeGroups.Rows[0].Selected = true;
			}
			part.Node.Expanded = true;
			UpdateGrpInfoLabel();
		}

		// handler for commands...
		private void btnPut_Click(object sender, System.EventArgs e)
		{
			SelectFields ( false );
		}
		private void btnPutAll_Click(object sender, System.EventArgs e)
		{
			if ( this.treeGroups.Rows.Selected.Count > 0 )
			{
				// Marks the first group row selected before filling from all list items.
				this.treeGroups.Rows[0].Selected = true;
			}
			SelectFields ( true );
		}

		// For node - level = 1 - removes all children nodes ( and fields)
		// For node level = 2 removes one node - for paired node - enables it in fields list
		private void btnRemove_Click(object sender, System.EventArgs e)
		{
			if ( this.treeGroups.Rows.Selected.Count == 0 )
			{
				return;
			}
			// Selecting a group together with one of its fields would otherwise remove and count
			// that field twice.
			ArrayList nodes = new ArrayList(); // collects all nodes and guarantees removing every node once
			Node item, node;
			foreach ( Row part in this.treeGroups.Rows.Selected )
			{
				item = part.Node;
				if ( item.Level == 1 ) // add all children to enabled list
				{
					for ( node = item.GetNode( NodeTypeEnum.FirstChild ); node != null; node = node.GetNode( NodeTypeEnum.NextSibling ) ) 
					{
						if ( ! nodes.Contains ( node ) )
						{
							nodes.Add ( node );
							this.m_SelectedFieldsCount--;
						}
					}
				} 
				else if ( ! nodes.Contains(item) ) // add item
				{
					nodes.Add ( item );
					this.m_SelectedFieldsCount--;
				}
			}
			// Nodes are removed only after collection, so the sibling walk above runs on an
			// unchanged tree.
			foreach ( Node node4remove in nodes )
			{
				node4remove.RemoveNode();
			}
			UpdateGrpInfoLabel();
		}

		private void btnRemoveAll_Click(object sender, System.EventArgs e)
		{
			// remove all nodes - same algorighm
			ArrayList nodes = new ArrayList(); // collects all nodes and guarantees removing every node once
			Node item, node;
			foreach ( Row part in this.treeGroups.Rows )
			{
				item = part.Node;
				if ( item.Level == 1 ) // add all children to enabled list
				{
					for ( node = item.GetNode( NodeTypeEnum.FirstChild ); node != null; node = node.GetNode( NodeTypeEnum.NextSibling ) ) 
					{
						if ( ! nodes.Contains ( node ) )
						{
							nodes.Add ( node );
							this.m_SelectedFieldsCount--;
						}
					}
				} 
			}
			foreach ( Node node4remove in nodes )
			{
				node4remove.RemoveNode();
			}
			UpdateGrpInfoLabel();
		}

		// Swap selected fields in group. The key issue - DataNode contains text to disply that more important
		// then data exchange on textbox.
		private void btnUp_Click(object sender, System.EventArgs e)
		{
			if ( this.treeGroups.Rows.Selected.Count != 1 )
			{
				return;
			}
			// Group rows are not reordered.
			if ( this.treeGroups.Rows.Selected[0].Node.Level == 1 )
			{
				return;
			}
			Node nCurrent = this.treeGroups.Rows.Selected[0].Node;
			Node nPrev = nCurrent.GetNode(NodeTypeEnum.PrevSibling);
			if ( null==nPrev )
			{
				return;
			}
			SwapItems ( nCurrent, nPrev );
			this.treeGroups.Select(); // just event focus
		}

		private void btnDown_Click(object sender, System.EventArgs e)
		{
			if ( this.treeGroups.Rows.Selected.Count != 1 )
			{
				return;
			}
			if ( this.treeGroups.Rows.Selected[0].Node.Level == 1 )
			{
				return;
			}
			Node nCurrent = this.treeGroups.Rows.Selected[0].Node;
			Node nNext = nCurrent.GetNode(NodeTypeEnum.NextSibling);
			if ( null==nNext )
			{
				return;
			}
			SwapItems ( nCurrent, nNext );
			this.treeGroups.Select();
		}

		private void RenameMenu_Click(object sender, System.EventArgs e)
		{
			if ( this.treeGroups.Rows.Selected.Count != 1 )
			{
				return;
			}
			Node node = this.treeGroups.Rows.Selected[0].Node;
			if ( node.Level == 2 )
			{
				node = node.GetNode(NodeTypeEnum.Parent);
			}
			// The no-group row has AllowEditing off, so it is never edited.
			if ( node.Row.AllowEditing )
			{
				this.treeGroups.StartEditing ( node.Row.Index, 0 );
			}
		}

		private void treeGroups_BeforeSelect(object sender, System.Windows.Forms.TreeViewCancelEventArgs e)
		{
			if ( this.treeGroups.Rows.Selected.Count != 1 )
			{
				return;
			}
			this.treeGroups.FinishEditing ( );
		}

		private void treeGroups_AfterSelChange(object sender, RangeEventArgs e)
		{
			UpdateGrpInfoLabel();
		}

		private void treeGroups_MouseDown(object sender, MouseEventArgs e)
		{
			// when mouse event revealed - after selection has been changed - update info label
			UpdateGrpInfoLabel ();
			if ( e.Button == MouseButtons.Right )
			{
				// aware of sequence of mouse_down and before select
				C1.Win.C1FlexGrid.HitTestInfo hti = this.treeGroups.HitTest ( e.Location );

				// Row -1 means the click hit no row, and no menu is shown then.
				if ( hti.Row == -1 )
				{
					return; 
				}
				this.treeMenu.Show ( this.treeGroups, e.Location );
			}
		}

		private void treeGroups_AfterLabelEdit(object sender, System.Windows.Forms.NodeLabelEditEventArgs e)
		{
			if ( null != e.Label )
			{
				FieldsGroupNode node = (FieldsGroupNode) e.Node;
				node.EndEdit(false); // to restore label font
				this.treeGroups.FinishEditing();
				GrpInfoLabel.Promt = e.Label + " ";
			}
		}

		private void lstFields_SelectedIndexChanged ( object sender, System.EventArgs e )
		{
			UpdateGrpInfoLabel();
		}
		#endregion Groups related commands handlers
	} 
}
