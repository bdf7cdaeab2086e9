/*
 * Wizard page where the user moves demographic fields between an available set and a selected set,
 * shown either as two list views or as two category trees in C1FlexGrid controls. On load,
 * InitRestoreState builds m_allFields from the online geoenrichment service or from the field
 * layers. It records the first-seen order of each category and field key, restores earlier choices
 * from m_selectedPrev, and puts the remaining fields into m_availableFields. These ArrayLists are
 * the model: FillLV and FillTV rebuild the visible controls from them, and the Add/Remove handlers
 * change the lists before refilling the lists or moving tree nodes. WriteToPropertySet serializes
 * the selection into m_selectedPrev, WriteResults publishes whatever that string last held, and
 * OnNext checks the selection's size and banned names.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Runtime.InteropServices;

using ESRI.ArcGIS.Carto;
using ESRI.ArcGIS.Geodatabase;
using ESRI.ArcGIS.Geometry;
using ESRI.ArcGIS.esriSystem;
using ESRI.ArcGIS.Framework;
using ESRI.ArcGIS.ArcMapUI;

using dalraRa.Common;
using dalraRa.Shared;
using dalraRa.Controls.GPControls;
using dalraRa.Controls.Controls;
using dalraRa.SharedControls;
using dalraRa.Controls;
using GEClient = dalraRa.Common.GEClient;

namespace dalraRa.Reports
{
	/// <summary>
	/// The class is COM-visible under the fixed Guid below, so COM clients identify it by that
	/// value and it must not change.
	/// </summary>
	[ComVisible(true)]
	[Guid("C4419351-95EA-4b35-9CE6-AC9B09E12F3A")]
	public class BenchmarkSelectDemoFieldsPage : dalraRa.Common.BaseWizardPage
	{
		/// <summary>
		/// Static, so it is shared by every instance. OnLoad forces tree mode only on the first
		/// load of any instance and then clears it.
		/// </summary>
		public static bool IsOpenedFirstTime = true;
		/// <summary>
		/// Holds the shared BaseWizardPage.m_blIsTreeView value as it was before OnLoad overrode
		/// it. OnNext writes it back while IsOpenedFirstTime is still true.
		/// </summary>
		public static bool IsTreeModeBeforeOpenning = false;
		private System.ComponentModel.IContainer components;
		private ColumnHeader lvSelField;
		private ColumnHeader lvSelReportName;
		private ColumnHeader clAvailRepName;
		private ColumnHeader clAvailField;
		private FieldsListsControl fieldsListsControl1;
		private FieldsFilterCtrl fieldsFilter;
		private RadioButton rbList;
		private ToolTip toolTip;
		private ContextMenuStrip cmTreeMenuSelected;
		private ToolStripMenuItem expandAllInSelected;
		private ToolStripMenuItem collapseAllInSelected;
		private ListView lvSelectedFields;
		private C1.Win.C1FlexGrid.C1FlexGrid tvSelected;
		private ContextMenuStrip cmTreeMenuAvailable;
		private ToolStripMenuItem expandAllToolInAvailable;
		private ToolStripMenuItem collapseAllInAvailable;
		private RadioButton rbTree;
		private Label label1;
		private ListView lvAvailableFields;
		private C1.Win.C1FlexGrid.C1FlexGrid tvAvailable;
		private Button btnRemoveAll;
		private Button btnRemove;
		private Button btnAddAll;
		private Button btnAdd;
		// контейнери полів
		private bool m_insideFilterChanged;
		/// <summary>
		/// FillTV clears this before each DoEvents and sets it at the end of a fill run under a
		/// filter change. If a newer filter event finishes a nested fill during DoEvents, the outer
		/// fill sees true and returns early.
		/// </summary>
		private bool m_exitFillTV;
		/// <summary>
		/// FSFields chosen by the user, in the order they were added. FillLV shows them in this
		/// order.
		/// </summary>
		private ArrayList m_selectedFields = new ArrayList();
		/// <summary>
		/// FSFields not selected. Together with m_selectedFields it covers m_allFields after
		/// InitRestoreState.
		/// </summary>
		private ArrayList m_availableFields = new ArrayList();
		/// <summary>
		/// Every field loaded for this page. Its order decides list view order and the positions in
		/// the two dictionaries below.
		/// </summary>
		private ArrayList m_allFields = new ArrayList();

		// пошук полей
		private ArrayList m_availItems = new ArrayList();
		/// <summary>
		/// ListViewItem buffers that FillLV rebuilds and SwapDataLV copies into the list views.
		/// </summary>
		private ArrayList m_selItems = new ArrayList();
		/// <summary>
		/// Maps a category to the order in which it first appears in m_allFields. InitParentRow
		/// looks it up by DisplayName and by category node Data, so each displayed category name
		/// must be a key or the Dictionary indexer throws. In online mode DisplayName is set equal
		/// to Category.
		/// </summary>
		private	Dictionary<string, int> m_catName2Position = new Dictionary<string, int>();
		/// <summary>
		/// Maps a field key to its first-seen index in m_allFields. FillTV uses it to keep children
		/// sorted inside a category. Entries are added only when missing, so a key keeps the
		/// position it got first.
		/// </summary>
		private Dictionary<string, int> m_itemName2Position = new Dictionary<string, int>();

		// для графічних операцій
		private delegate void ItemsModifications(C1.Win.C1FlexGrid.Node child);

		/// <summary>
		/// Read from "FSSelectedFieldsLayer" and passed to FillAvailableFiedsList when offline data
		/// is used.
		/// </summary>
		private ESRI.ArcGIS.Carto.IFeatureLayer m_fieldsLayer;
		private bool m_ActiveLV;
		/// <summary>
		/// Read from the "FindSimilarBDSID" result property and used as the second source layer for
		/// the offline field list.
		/// </summary>
		private ESRI.ArcGIS.Carto.IFeatureLayer m_bdsFL;
		/// <summary>
		/// Serialized selection string. The SelectedBDSFields wizard parameter restores it,
		/// RestoreSelectedFiedsList parses it, and WriteToPropertySet rewrites it.
		/// </summary>
		private string m_selectedPrev;
		/// <summary>
		/// Reset to 0 in ReadFromPropertySet and added to the selected count in OnNext's field
		/// limit check.
		/// </summary>
		private int m_FieldCount;
		/// <summary>
		/// OnNext runs its empty-selection, field limit and banned-field checks only when this is
		/// true.
		/// </summary>
		private bool m_limitFieldCount;
		/// <summary>
		/// Fields of the overlay layer. GetBadFields rejects selected fields whose names appear
		/// here.
		/// </summary>
		private IFields m_bannedFields;
		/// <summary>
		/// When true, OnLoad loads m_bannedFields from the "SO.OverlayLayer" result property.
		/// </summary>
		private bool m_banExistingFields;
		/// <summary>
		/// Set when fetching online variables threw and its message was shown. In online mode
		/// OnActivate then skips the generic no-fields warning so the user is not warned twice.
		/// </summary>
		private bool m_notSignedInToAGOErrorWasShown = false;

		public BenchmarkSelectDemoFieldsPage()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
		}

		#region override
		public override bool OnActivate()
		{
			if (m_allFields.Count == 0)
			{
                // The cast needs "UseOnlineData" to be present and boxed as a bool; any other
                // value throws here.
                bool useOnlineData = (Boolean)(m_resultProperties.GetProperty("UseOnlineData"));

                // Warn about missing fields unless the sign-in error has already been shown.
                if (!useOnlineData || !m_notSignedInToAGOErrorWasShown)
                {
                    MsgUtilities.ShowMessage(Handle, RMW.GetStr("IDS_NO_FIELDS", this), (int)MessageBoxIcon.Warning);
                    LockAllControls(true);
                }
			}
			// Every control is re-enabled here. LockAllControls(false) then calls
			// UpdateEnableStatus, which sets the buttons and Next from the current contents.
			LockAllControls(false);

			return true;
		}
		

		public override bool OnLoad()
		{
			// The base load runs first; the page's own setup follows and the base result is
			// returned unchanged.
			bool bResult = base.OnLoad();

			// Next is disabled early. UpdateControls at the end recomputes it from the selected
			// control's contents.
			if (m_allFields.Count == 0 && m_selectedFields.Count == 0)
				Wizard.EnableNext(false);

			//Clear Flexgrids, when the page is loaded
			try
			{
				// Both grids are emptied before InitRestoreState and the fills, so no rows from a
				// previous visit remain. The designer also starts each grid with one row.
				if (tvAvailable.Rows != null && tvAvailable.Rows.Count > 0)
				{
					tvAvailable.Rows.RemoveRange(0, tvAvailable.Rows.Count);
				}
				if (tvSelected.Rows != null && tvSelected.Rows.Count > 0)
				{
					tvSelected.Rows.RemoveRange(0, tvSelected.Rows.Count);
				}

				// Any exception from clearing or restoring is swallowed. The page still loads with
				// whatever lists were built up to that point.
				InitRestoreState();
			}
			catch
			{
			}
			// Captured before the first-time override so OnNext can restore the shared mode.
			IsTreeModeBeforeOpenning = BaseWizardPage.m_blIsTreeView;

			if (IsOpenedFirstTime)
			{
				this.rbTree.Checked = true;
				BaseWizardPage.m_blIsTreeView = true;
			}
			else
			{
				this.rbTree.Checked = BaseWizardPage.m_blIsTreeView;
			}
			IsOpenedFirstTime = false;
			// rbTree_CheckedChanged is called directly because assigning Checked its current value
			// raises no CheckedChanged event. This way the views are swapped and filled on every
			// load.
			this.rbList.Checked = !rbTree.Checked;
			rbTree_CheckedChanged(rbTree, new EventArgs());

			if (m_banExistingFields) 
			{
				// If the overlay layer is missing or is not an IFeatureLayer, m_bannedFields keeps
				// its previous value.
				IFeatureLayer overlayLayer = GetResultProperty("SO.OverlayLayer") as IFeatureLayer;
				if (overlayLayer != null)
					m_bannedFields = overlayLayer.FeatureClass.Fields;
			}
			
			RefillLists();
			UpdateControls();
			return bResult;
		}

		public override void Init(object application, IPropertySet wizardParams, IPropertySet resultProperties)
		{
			// The handlers are attached after base.Init, so the saved-list control reports index
			// changes and save requests to this page.
			base.Init(application, wizardParams, resultProperties);
			this.fieldsListsControl1.onChangeIndex += new FieldsListsControl.MyHandler(fieldsListsControl1_onChangeIndex);
			this.fieldsListsControl1.onSaveUserList += new FieldsListsControl.MyHandler(fieldsListsControl1_onSaveUserList);
		}

		/// <summary>
		/// Collects the Name of each selected field in the visible view into an IArray and passes
		/// it to fieldsListsControl1 as the list to save.
		/// </summary>
		private void fieldsListsControl1_onSaveUserList()
		{
			IArray array = new ESRI.ArcGIS.esriSystem.ArrayClass();

			if (this.rbList.Checked)
			{
				// An item whose Tag is not an FSFields throws inside the try and is skipped, so
				// only real fields reach the array.
				foreach(ListViewItem item in this.lvSelectedFields.Items)
				{
					string val = "";

					try
					{
						val = (item.Tag as FSFields).Name;
						array.Add(val);
					}
					catch{}
				}
			}
			else
			{
				// A row whose Node.Key is not an FSFields throws inside the try and is skipped.
				for (int i = 0; i < this.tvSelected.Rows.Count; i++)
				{
					string val = "";

					try
					{
						val = (this.tvSelected.Rows[i].Node.Key as FSFields).Name;
						array.Add(val);
					}
					catch{}
				}
			}
			
			this.fieldsListsControl1.SetListSelectedFields = array;

		}


		/// <summary>
		/// Applies a saved field list. Remove All runs first so every field is back in the
		/// available control. SelectVisibleFields then marks the list's fields there, and
		/// btnAdd_Click moves exactly the marked ones. A null list does nothing.
		/// </summary>
		private void fieldsListsControl1_onChangeIndex()
		{
			BAInterfaces.IFieldList fieldList = this.fieldsListsControl1.CurrentFieldList;

			if (fieldList == null)
				return;
			IMouseCursor mouseCursor = new MouseCursorClass();

			try
			{
				// The cursor is set to 2 for the whole operation; the finally block always resets
				// it to 0, even when a step fails.
				mouseCursor.SetCursor(2);
				ESRI.ArcGIS.esriSystem.IArray array = fieldList.ListVisibleFields;				
				btnRemoveAll_Click(this, null);
				dalraRa.Controls.ControlUtilities.SelectVisibleFields(array, rbList.Checked, lvAvailableFields, tvAvailable);
				btnAdd_Click(this, null);
			}
			catch{}
			finally
			{
				mouseCursor.SetCursor(0);
			}

		}

		/// <summary>
		/// Wizard parameter "BenchmarkSelectedBDSFields", default empty. It stores and returns
		/// m_selectedPrev with no conversion.
		/// </summary>
		[WizardParamProperty(CustomName = "BenchmarkSelectedBDSFields", DefaultValue = "")]
		public string SelectedBDSFields
		{
			get
			{
				return m_selectedPrev;
			}
			set
			{
				m_selectedPrev = value;
			}
		}
		/// <summary>
		/// etc  gp_params.properties.FindSimilarFieldsOrdinary.PCAFSListView = true
		/// </summary>
		protected override void ReadFromPropertySet(IPropertySet propertySet)
		{
			if (propertySet == null)
				return;
			// Each read has its own try, so a missing or wrongly typed property resets only its
			// own field.
			try
			{
				// The view flag is stored as the strings "true" or "false", the same form
				// WriteToPropertySet writes.
				m_ActiveLV = (string)propertySet.GetProperty(PageName + ".PCAFSListView") == "true";
			}
			catch
			{
                m_ActiveLV = false;
            }
			try
			{
				m_fieldsLayer = (IFeatureLayer)propertySet.GetProperty("FSSelectedFieldsLayer");
			}
			catch
			{
                m_fieldsLayer = null;
            }
			try
			{
				m_bdsFL = (IFeatureLayer)GetResultProperty("FindSimilarBDSID");
			}
			catch
			{
                m_bdsFL = null;
            }

			m_FieldCount = 0;
		}

		protected override void WriteToPropertySet(IPropertySet propertySet)
		{
			try
			{
				if (propertySet == null)
					return;
				SortedList list = new SortedList();
				// The selection is serialized before anything else is written. WriteResults later
				// publishes the same string.
				m_selectedPrev = GPFindSimilarFieldsOrdinaryCtrl.ConvertToString(m_selectedFields);
				propertySet.SetProperty(PageName + ".PCAFSSelectedFields", m_selectedPrev);
				// The current view mode is saved under the page-specific key as a string.
				if (rbList.Checked)
				{
					propertySet.SetProperty(PageName + ".PCAFSListView", "true");
				}
				else
				{
					propertySet.SetProperty(PageName + ".PCAFSListView", "false");
				}
			}
			catch{}
		}



		/// <summary>
		/// Publishes m_selectedPrev as "FindSimilarFields". The value is whatever the last
		/// WriteToPropertySet or SelectedBDSFields setter left.
		/// </summary>
		protected override void WriteResults(IPropertySet propertySet)
		{
			if (propertySet == null)
				return;

			propertySet.SetProperty("FindSimilarFields", m_selectedPrev);
		}
		
		public override bool OnNext()
		{
			// Each failed check below sets bResult to false but does not return, so several
			// warnings can appear in one click.
			bool bResult = base.OnNext();
			if (IsOpenedFirstTime)
				BaseWizardPage.m_blIsTreeView = IsTreeModeBeforeOpenning;
			if (m_limitFieldCount)
			{
				if (m_selectedFields.Count == 0)
				{
					MsgUtilities.ShowMessage(Handle, RMW.GetStr("IDS_SELECTSUMM", this), (int)MessageBoxIcon.Warning);
					bResult = false;
				}

				//PR-12013. Shapefiles and dBase cannot have more than 256 fields, other formats 1024.
				DBUtilities.WorkspaceType workspaceType = DBUtilities.GetCurrentWorkspaceType();
				// Example: 300 selected fields with m_FieldCount 0 in a shapefile or dBase
				// workspace gives 300 > 256, so a warning is shown. The same 300 fields pass in
				// any other workspace type, where the limit is 1024.
				int maxFields = 1024;//default value
				if ((workspaceType == DBUtilities.WorkspaceType.SHPFileWSPath) || (workspaceType == DBUtilities.WorkspaceType.DBaseFileWSPath))
					maxFields = 256;

				if ((m_selectedFields.Count + m_FieldCount) > maxFields)
				{
					MsgUtilities.ShowMessage(Handle, String.Format(RMW.GetStr("IDS_GPERRORTOOMANYFIELDS", this), m_selectedFields.Count + m_FieldCount, maxFields), (int)MessageBoxIcon.Warning);
					bResult = false;
				}

				//PR-8672
				ArrayList badFields = GetBadFields();
				if (badFields.Count > 0)
				{
					string ss = "";
					bool bMore = false;

					// At most 10 names are listed. With 12 bad fields the first 10 appear,
					// followed by "..."; with exactly 10 there is no ellipsis.
					int end = -1;
					if (badFields.Count > 10)
					{
						bMore = true;
						end = 10;
					}
					else
					{
						end = badFields.Count;
					}

					for (int i = 0; i < end; i++)
					{
						ss += "\n";
						ss += (string)(badFields[i]);
					}
					ss += "\n";
					
					if (bMore)
					{
						ss += "...\n";
					}
					
					string str = RMW.GetStr("IDS_BADFIELDS", this);
					// The resource string's placeholder receives the list of names separated by
					// newlines.
					str = String.Format(str, ss);
					MsgUtilities.ShowMessage(Handle, str, (int)MessageBoxIcon.Warning);
					bResult = false;
				}
			}

			return bResult;
		}
		#endregion

		#region UI controls actions
		/////////////////////////
		// TreeView interraction
		/////////////////////////
		//Enables/disable buttons
		private void tvAvailableFields_AfterSelect(object sender, System.Windows.Forms.TreeViewEventArgs e)
		{
			UpdateEnableStatus();
		}

		private void tvSelectedFields_AfterSelect(object sender, System.Windows.Forms.TreeViewEventArgs e)
		{
			UpdateEnableStatus();
		}
		
		//Enables/disable buttons after a selection
		private void tvAvailableFields_Click(object sender, System.EventArgs e)
		{
			UpdateEnableStatus();
		}

		private void lvSelectedFields_Click(object sender, System.EventArgs e)
		{
			UpdateEnableStatus();
		}

		private void lvAvailableFields_Click(object sender, System.EventArgs e)
		{
			UpdateEnableStatus();
		}

		private void tvSelectedFields_Click(object sender, System.EventArgs e)
		{
			UpdateEnableStatus();
		}

		//Selection changes in List View
		private void lvAvailableFields_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			UpdateEnableStatus();
		}

		private void lvSelectedFields_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			UpdateEnableStatus();
		}

		private void rbTree_CheckedChanged(object sender, System.EventArgs e)
		{
			// Only rbTree has a handler. It fires both when rbTree is checked and when choosing
			// rbList unchecks it, so it covers both switches.
			BaseWizardPage.m_blIsTreeView = rbTree.Checked;
			LV2TVChanged(!BaseWizardPage.m_blIsTreeView);
		}

		private void tvAvailableFields_DoubleClick(object sender, System.EventArgs e)
		{
			// Adds the selected fields, then moves focus through btnAdd so that it ends on
			// btnAddAll.
			btnAdd_Click(sender, e);
			btnAdd.Focus();
			btnAddAll.Focus();
		}

		private void tvSelectedFields_DoubleClick(object sender, System.EventArgs e)
		{
			// Removes the selected fields, then moves focus through btnRemove so that it ends on
			// btnRemoveAll.
			btnRemove_Click(sender, e);
			btnRemove.Focus();
			btnRemoveAll.Focus();
		}

		private void lvAvailableFields_DoubleClick(object sender, System.EventArgs e)
		{
			btnAdd_Click(sender, e);
		}

		private void lvSelectedFields_DoubleClick(object sender, System.EventArgs e)
		{
			btnRemove_Click(sender, e);
		}

		/// <summary>
		/// Copies a field row into parentTo as its last level-2 child, carrying the FSFields in
		/// UserData, and optionally removes the source. Unlike FillTV, the copy is appended and not
		/// placed by m_itemName2Position.
		/// </summary>
		private void MoveItem(C1.Win.C1FlexGrid.Row childFrom, C1.Win.C1FlexGrid.Row parentTo, bool removeNode)
		{
			try
			{
				// A null row or a row with no node makes the move a no-op; an exception while
				// checking has the same effect.
				if (childFrom == null || childFrom.Node == null)
					return;
			}
			catch
			{
				return;
			}

			C1.Win.C1FlexGrid.Node oldParent = childFrom.Node.GetNode(C1.Win.C1FlexGrid.NodeTypeEnum.Parent);

			C1.Win.C1FlexGrid.Node nodeTo = null;
			nodeTo = parentTo.Node.AddNode(C1.Win.C1FlexGrid.NodeTypeEnum.LastChild, childFrom.Node.Data);
			nodeTo.Row.IsNode = true;
			nodeTo.Level = 2;
			nodeTo.Row.UserData = childFrom.UserData;
			nodeTo.EnsureVisible();

			if (removeNode)
			{
				C1.Win.C1FlexGrid.Node parent = childFrom.Node.GetNode(C1.Win.C1FlexGrid.NodeTypeEnum.Parent);
				// When the moved field was its category's only child, the whole category node is
				// removed so no empty category remains in the source tree.
				if (parent.Children == 1)
				{
					parent.RemoveNode();
				}
				else
				{
					childFrom.Node.RemoveNode();
				}
			}
		}

		/// <summary>
		/// Returns the level-1 row that matches both the item's DisplayName and its LayerType,
		/// creating one in category order when none exists.
		/// </summary>
		private C1.Win.C1FlexGrid.Row CreateParent(C1.Win.C1FlexGrid.C1FlexGrid tv, FSFields item)
		{
			C1.Win.C1FlexGrid.Row parent = null;
			// check if "categroy" allready exists
			for (int i = 0; i < tv.Rows.Count; i++)
			{
				C1.Win.C1FlexGrid.Row row = tv.Rows[i];
				// The Level == 1 test comes before the cast, so field rows, whose UserData is an
				// FSFields, never reach the enumLayerType cast.
				if (row.Node != null && row.Node.Level == 1 && row.Node.Data.ToString() == item.DisplayName && (enumLayerType)row.UserData == item.LayerType)
				{
					parent = tv.Rows[i];
					break;
				}
			}
			//add if necessery
			if (parent == null)
			{
				//add new category
				parent = InitParentRow(item, tv);
				parent.IsNode = true;
				C1.Win.C1FlexGrid.Node nodeFrom = parent.Node;
				nodeFrom.Level = 1;
				nodeFrom.Data = item.DisplayName;
				parent.UserData = item.LayerType;
			}
			return parent;
		}

		#region Move between sets
		private void ItemAdd(C1.Win.C1FlexGrid.Node child)
		{
			// The target category is found or created in tvSelected before the move. The two
			// ArrayLists are then updated so the model matches the tree.
			MoveItem(child.Row, CreateParent(tvSelected, child.Row.UserData as FSFields), true);

			m_selectedFields.Add(child.Row.UserData);
			m_availableFields.Remove(child.Row.UserData);
		}

		private void ItemRemove(C1.Win.C1FlexGrid.Node child)
		{
			MoveItem(child.Row, CreateParent(tvAvailable, child.Row.UserData as FSFields), true);

			m_selectedFields.Remove(child.Row.UserData);
			m_availableFields.Add(child.Row.UserData);
		}
		#endregion

		/// <summary>
		/// List-mode overloads only change the model; the caller rebuilds the views with FillLV.
		/// </summary>
		private void ItemAdd(FSFields itemObj)
		{
			m_selectedFields.Add(itemObj);
			m_availableFields.Remove(itemObj);
		}

		private void ItemRemove(FSFields itemObj)
		{
			m_selectedFields.Remove(itemObj);
			m_availableFields.Add(itemObj);
		}
		
		/// <summary>
		/// Both grids stop redrawing during the move. The finally block restores redraw even after
		/// the early return on an empty collection.
		/// </summary>
		private void PerformAction(C1.Win.C1FlexGrid.RowCollection items, ItemsModifications function)
		{
			tvSelected.Redraw = false;
			tvAvailable.Redraw = false;
			try
			{
				if (items.Count == 0)
					return;
				ArrayList nodesToMove = new ArrayList();
				// count selected item count
				int selectedItems = 0;
				// This count is 0 when Add All or Remove All have cleared the selection first.
				// Individual field rows are then ignored and only category rows contribute their
				// children, which covers every field.
				for (int i = 0; i < items.Count; i++)
				{
					if (items[i].Selected)
				    		selectedItems++;
				}

				for (int i = 0; i < items.Count; i++)
				{
					C1.Win.C1FlexGrid.Node currentNode = items[i].Node;
					// if a field item is selected
					if (currentNode.Level == 2)
					{
						// if each parent's child is not selected
						C1.Win.C1FlexGrid.Node parent = currentNode.GetNode(C1.Win.C1FlexGrid.NodeTypeEnum.Parent);
						// A selected field is skipped when its category row is also selected,
						// because the category branch already adds all of its children. Contains
						// prevents duplicates either way.
						if (!parent.Row.Selected && selectedItems != 0 && !nodesToMove.Contains(currentNode))
							nodesToMove.Add(currentNode);
					}
					else
					{
						// add all children of these nodes to move 
						for (C1.Win.C1FlexGrid.Node child = currentNode.GetNode(C1.Win.C1FlexGrid.NodeTypeEnum.FirstChild); child != null; child = child.GetNode(C1.Win.C1FlexGrid.NodeTypeEnum.NextSibling))
						{
							if (!nodesToMove.Contains(child))
							{
								nodesToMove.Add(child);
							}
						}
					}
				}

				// move all specified items
				foreach (C1.Win.C1FlexGrid.Node child in nodesToMove)
					function(child);

				tvAvailable.AutoSizeCol(0);
				tvSelected.AutoSizeCol(0);
			}
			catch
			{}
			finally
			{
				tvAvailable.Redraw = true;
				tvSelected.Redraw = true;
			}
		}
		#endregion

		#region Buttons actions
		//Selects a ListView/TreeView index (useful when adding/removing elements)
		private void SelectIndex(int indexToSelect)
		{
			// Only the available control is affected. An index past the end selects the last item,
			// and an empty control selects nothing.
			if (rbList.Checked)
			{
				if (lvAvailableFields.Items.Count > indexToSelect)
				{
					lvAvailableFields.SelectedIndices.Clear();
					lvAvailableFields.Items[indexToSelect].Selected = true;
					lvAvailableFields.Select();
					lvAvailableFields.EnsureVisible(indexToSelect);
				}
				else if (lvAvailableFields.Items.Count > 0)
				{
					lvAvailableFields.SelectedIndices.Clear();
					lvAvailableFields.Items[lvAvailableFields.Items.Count - 1].Selected = true;
					lvAvailableFields.Select();
					lvAvailableFields.EnsureVisible(lvAvailableFields.Items.Count - 1);
				}
			}
			else
			{
				if (tvAvailable.Rows.Count > indexToSelect)
				{
					tvAvailable.Select(indexToSelect, 0);
				}
				else if (tvAvailable.Rows.Count > 0)
				{
					tvAvailable.Select(tvAvailable.Rows.Count - 1, 0);
				}
			}
		}

		//Gets the selected ListView/TreeView index
		private int GetSelectedIndex()
		{
			// Returns -1 when nothing is selected. In tree mode the value is a grid row index,
			// which also counts category rows.
			int firstSelectedIndex = -1;
			if (rbList.Checked)
			{
				if (lvAvailableFields.SelectedIndices.Count > 0)
					firstSelectedIndex = lvAvailableFields.SelectedIndices[0];
			}
			else
			{
				if (tvAvailable.Rows.Selected.Count > 0)
					firstSelectedIndex = tvAvailable.Rows.Selected[0].Index;
			}
			return firstSelectedIndex;
		}

		//Button Add
		private void btnAdd_Click(object sender, System.EventArgs e)
		{
			int firstSelectedIndex = GetSelectedIndex();

			if (rbList.Checked)
			{
				//Move all items from one listview to the other
				foreach (ListViewItem item in lvAvailableFields.SelectedItems)
				{
					ItemAdd(item.Tag as FSFields);
				}
				FillLV();
			}
			else
			{
				PerformAction(tvAvailable.Rows.Selected, ItemAdd);
			}
			

			//Select the next valid item (e.g. if the selection was [1] item2 then [2] next time the selection will be [1] item3)
			if (firstSelectedIndex == -1)
				firstSelectedIndex = 0;
			else if (firstSelectedIndex > 0)
				firstSelectedIndex--;

			SelectIndex(firstSelectedIndex);

			UpdateControls();
		}

		//Button Remove
		private void btnRemove_Click(object sender, System.EventArgs e)
		{
			// The starting index is read from lvSelectedFields in either view mode, and FillLV
			// runs in both modes.
			int currentIndex = -1;

			if (lvSelectedFields.SelectedIndices.Count > 0)
				currentIndex = lvSelectedFields.SelectedIndices[0];
				
			if (rbList.Checked)
			{
				foreach (ListViewItem item in lvSelectedFields.SelectedItems)
				{
					ItemRemove(item.Tag as FSFields);
				}
			}
			else
			{
				PerformAction(tvSelected.Rows.Selected, ItemRemove);
			}
			
			FillLV();

			// Example: a start index of 3 becomes 2 and that item is selected if it still exists,
			// otherwise item 0. Start indexes of 1, 0 or -1 fall through to selecting item 0 when
			// the list has items.
			if (currentIndex > 0)
				currentIndex--;
 			//Select the index of the selected item (or an approximative value)
			if (currentIndex > 0)
			{
				lvSelectedFields.SelectedIndices.Clear();
				if (lvSelectedFields.Items.Count > currentIndex)
				{
					lvSelectedFields.Items[currentIndex].Selected = true;
					lvSelectedFields.Select();
					lvSelectedFields.EnsureVisible(currentIndex);
				}
				else if (lvSelectedFields.Items.Count > 0)
				{
					lvSelectedFields.Items[0].Selected = true;
					lvSelectedFields.Select();
					lvSelectedFields.EnsureVisible(0);
				}
			}
			else if (lvSelectedFields.Items.Count > 0)
			{
				lvSelectedFields.Items[0].Selected = true;
				lvSelectedFields.Select();
				lvSelectedFields.EnsureVisible(0);
			}

			UpdateControls();
		}

        private void DropSelection(C1.Win.C1FlexGrid.RowCollection rows)
        {
            foreach (C1.Win.C1FlexGrid.Row row in rows)
            {
                row.Selected = false;
            }
        }

		//Button Add All
		private void btnAddAll_Click(object sender, System.EventArgs e)
		{
			if (rbList.Checked)
			{
				// Only the items in lvAvailableFields are moved. That control holds only fields
				// that pass the filter, so filtered-out fields stay available.
				foreach (ListViewItem item in lvAvailableFields.Items)
				{
					ItemAdd(item.Tag as FSFields);
				}
				FillLV();
			}
			else
			{
				// Both selections are cleared so PerformAction counts no selected rows and moves
				// every field through the category branch.
				DropSelection(tvSelected.Rows.Selected);
				DropSelection(tvAvailable.Rows.Selected);
				PerformAction(tvAvailable.Rows, ItemAdd);
			}
			UpdateControls();
		}

		//Button Remove All
		private void btnRemoveAll_Click(object sender, System.EventArgs e)
		{
			if (rbList.Checked)
			{
				foreach (ListViewItem item in lvSelectedFields.Items)
				{
					ItemRemove(item.Tag as FSFields);
				}
				FillLV();
			}
			else
			{
				DropSelection(tvSelected.Rows.Selected);
				DropSelection(tvAvailable.Rows.Selected);
				PerformAction(tvSelected.Rows, ItemRemove);
			}
			UpdateControls();
		}

		private void PerformExpandingAll(C1.Win.C1FlexGrid.C1FlexGrid tv, bool expand)
		{
			for (int i = 0; i < tv.Rows.Count; i++)
			{
				// Every row's node is set, covering both category and field rows.
				tv.Rows[i].Node.Expanded = expand;
			}
		}

		private void expandAllInSelected_Click(object sender, System.EventArgs e)
		{
			PerformExpandingAll(tvSelected, true);
		}

		private void collapseAllInSelected_Click(object sender, System.EventArgs e)
		{
			PerformExpandingAll(tvSelected, false);
		}

		private void collapseAllInAvailable_Click(object sender, EventArgs e)
		{
			PerformExpandingAll(tvAvailable, false);
		}

		private void expandAllInAvailable_Click(object sender, EventArgs e)
		{
			PerformExpandingAll(tvAvailable, true);
		}

		#endregion

		#region Filter events
		private void fieldsFilter_FilterChanged(object sender, System.EventArgs e)
		{
			// The flag lets FillTV pump messages and abandon a fill that a newer filter change has
			// replaced. The finally block clears it even when the refill throws.
			m_insideFilterChanged = true;
			try
			{
				RefillLists();
			}
			catch{}
			finally
			{
				m_insideFilterChanged = false;
			}
		}

		private void UpdateControls()
		{
			UpdateEnableStatus();
		}
		#endregion

		#region FillList and FillTV
		private void RefillLists()
		{
			if (this.rbList.Checked)
			{
				FillLV();
			}
			else
			{
				// The available tree is filtered, but the selected tree always shows every
				// selected field.
				FillTV(m_availableFields, tvAvailable, true);
				FillTV(m_selectedFields, tvSelected, false);
			}
			UpdateEnableStatus();
		}

		/// <summary>
		/// Rebuilds both list views from the model. Fields in m_selectedFields are shown regardless
		/// of the filter, and the other fields are shown only if they pass it. Available items keep
		/// the m_allFields order, and selected items are reordered to match m_selectedFields.
		/// </summary>
		private void FillLV()
		{
			this.lvSelectedFields.BeginUpdate();
			this.lvAvailableFields.BeginUpdate();
			try
			{
				m_availItems.Clear();
				m_selItems.Clear(); 
			
				ArrayList ResortSelected = new ArrayList();
				// The keyword length setting is refreshed before any CheckFilter call.
				FilterInfo.MinFilterLengthToCheckKeyword = dalraRa.Common.Utilities.GetFilterMinLengthForKeywords();
				//Create items for all fields and fill the isSelected property
				//All fields
				foreach (FSFields item in m_allFields)
				{
					string key = item.GetKey();
					//Elems in selcted list 
					bool exists = false;

					ListViewItem item1 = new ListViewItem();
					// Keys are compared so the selected FSFields object, not the m_allFields copy,
					// is what ends up in the item's Tag.
					foreach(FSFields selreport in m_selectedFields)
					{
						//Used to have correctly sorted selected element
						if (selreport.GetKey() == key)
						{
							item1.Text = selreport.DisplayName;
							item1.SubItems.Add(selreport.ToString());
							item1.Tag = selreport;
							exists = true;
							ResortSelected.Add(item1);
							break;
						}
					}
					//if unselected exist than add to available fields
					if (!exists && this.fieldsFilter.CheckFilter(item))
					{
						item1.Text = item.DisplayName;
						item1.SubItems.Add(item.ToString());
						item1.Tag = item;
						this.m_availItems.Add(item1);
					}
				}
				//Correctly displaing
				foreach(FSFields item in m_selectedFields)
				{
					for (int i = 0; i < ResortSelected.Count; i++)
					{
						if (((FSFields)((ResortSelected[i] as ListViewItem).Tag)).Name == item.Name)
						{							
							m_selItems.Add(ResortSelected[i]);
							break;
						}
					}
				}

				SwapDataLV(m_selItems, lvSelectedFields);
				SwapDataLV(m_availItems, lvAvailableFields);
			}
			catch{}
			finally
			{
				this.lvSelectedFields.EndUpdate();
				this.lvAvailableFields.EndUpdate();
			}			
		}

		private void SwapDataLV(ArrayList list, ListView lv)
		{
			// The buffer is copied into an array and added in one AddRange after Clear, inside an
			// update block.
			ListViewItem[] items = new ListViewItem[list.Count];
			list.CopyTo(items);

			lv.BeginUpdate();
			lv.Items.Clear();
			lv.Items.AddRange(items);
			lv.EndUpdate();
		}
		#endregion

		#region LV and TV 
		/// <summary>
		/// Creates an empty row in category order. It finds the first existing category whose
		/// position is larger and inserts before it, or appends at the end. Example: with positions
		/// A=0, B=1, C=2 and rows A and C present, B is inserted at C's row index.
		/// </summary>
		private C1.Win.C1FlexGrid.Row InitParentRow(FSFields item, C1.Win.C1FlexGrid.C1FlexGrid tv)
		{
			C1.Win.C1FlexGrid.Row row = null;

			int currentCategory = this.m_catName2Position[item.DisplayName];

			int catPos = 0;
			bool insert = false;
			// first check for current tv-category position
			foreach (C1.Win.C1FlexGrid.Row existingRow in tv.Rows)
			{
				// Field rows are skipped; only category rows take part in the position lookup.
				if (existingRow.Node.Level != 2)
				{
					catPos = this.m_catName2Position[(string)existingRow.Node.Data];
					if (catPos > currentCategory)
					{
						catPos = existingRow.Index;
						insert = true;
						break;
					}
				}
			}
			//it will be added in the row specified in position
			if (insert)
				row = tv.Rows.Insert(catPos);
			else // to add in the end of all rows
				row = tv.Rows.Add();

			return row;
		}

		private void EnableButtons(bool enable)
		{
			btnAdd.Enabled = enable;
			btnAddAll.Enabled = enable;
			btnRemove.Enabled = enable;
			btnRemoveAll.Enabled = enable;			
		}

		/// <summary>
		/// Rebuilds a tree from the list, optionally filtering. Each field goes under its category
		/// row, which is created in category order when missing, and is sorted among siblings by
		/// m_itemName2Position.
		/// </summary>
		private void FillTV(ArrayList list, C1.Win.C1FlexGrid.C1FlexGrid tv, bool useFilter)
		{
			IMouseCursor mouseCursor = new MouseCursorClass();
			tv.Redraw = false;			
				try
			{
				
					System.Windows.Forms.Application.UseWaitCursor = true;
					mouseCursor.SetCursor(2);
					// The buttons are disabled while filling. UpdateEnableStatus, which callers
					// run after a fill, sets their real state.
					EnableButtons(false);

				tv.Rows.RemoveRange(0, tv.Rows.Count);
				FilterInfo.MinFilterLengthToCheckKeyword = dalraRa.Common.Utilities.GetFilterMinLengthForKeywords();

				foreach (FSFields item in list)
				{
					if (!useFilter || this.fieldsFilter.CheckFilter(item))
					{
						//вкладка список, изменил фильтр, в результате необходимо выводить 35400 полей,
						//в результате возвращается мнгновенно false в CheckFilter
						if (this.m_insideFilterChanged)
						{
							this.m_exitFillTV = false;
							System.Windows.Forms.Application.DoEvents();
							if (this.m_exitFillTV)
								return;
						}
						
						// default
						C1.Win.C1FlexGrid.Row parent = null;

						// check if "categroy" allready exists
						foreach (C1.Win.C1FlexGrid.Row existingRow in tv.Rows)
						{
							if (existingRow.Node != null && existingRow.Node.Level == 1 && existingRow.Node.Data.ToString() == item.DisplayName && (enumLayerType)existingRow.UserData == item.LayerType)
							{
								parent = existingRow;
								break;
							}
						}
						//add if necessery
						if (parent == null)
						{
							//add new category
							parent = InitParentRow(item, tv);
							parent.IsNode = true;
							C1.Win.C1FlexGrid.Node node = parent.Node;
							node.Level = 1;
							node.Data = item.DisplayName;
							parent.UserData = item.LayerType;
						}

						//add child sorted
						C1.Win.C1FlexGrid.Node childNode = null;
						string fieldKey = item.GetKey();
						int itemPos = this.m_itemName2Position[fieldKey];
						bool added = false;

						C1.Win.C1FlexGrid.Node lessNode = null;
						for (C1.Win.C1FlexGrid.Node child = parent.Node.GetNode(C1.Win.C1FlexGrid.NodeTypeEnum.FirstChild); child != null; child = child.GetNode(C1.Win.C1FlexGrid.NodeTypeEnum.NextSibling))
						{
							// Example: existing children at positions 1 and 4 and a new item at 3.
							// The first child with a larger position is 4, so the item is added
							// before it, giving 1, 3, 4.
							int childPos = this.m_itemName2Position[(child.Row.UserData as FSFields).GetKey()];
							if (childPos > itemPos)
							{
								lessNode = child;
								added = true;
								break;
							}
						}
						if (added)
							childNode = lessNode.AddNode(C1.Win.C1FlexGrid.NodeTypeEnum.PreviousSibling, item.ToString());
						else
							childNode = parent.Node.AddNode(C1.Win.C1FlexGrid.NodeTypeEnum.NextSibling, item.ToString());
						childNode.Row.UserData = item;
						childNode.Row.IsNode = true;
						childNode.Level = 2;
					}
				}

				tv.AutoSizeCol(0);
				// When a filter change drives the fill, the fill marks itself finished so an
				// outer, interrupted fill returns. It also restores the cursor and buttons itself.
				if (this.m_insideFilterChanged)
				{
					this.m_exitFillTV = true;
					System.Windows.Forms.Application.UseWaitCursor = false;
						mouseCursor.SetCursor(0);
					EnableButtons(true);
				}
			}
			catch{}
			finally
			{
				tv.Redraw = true;

                // Outside a filter change, the finally block restores the cursor and leaves the
                // buttons disabled until the caller's UpdateEnableStatus runs.
                if (!m_insideFilterChanged)
				{
					System.Windows.Forms.Application.UseWaitCursor = false;
					mouseCursor.SetCursor(0);
					EnableButtons(false);
				}
			}
		}
		#endregion

		private void InitRestoreState()
		{
			// PR-9375. Clean the list of aviable fields before loading
			m_availableFields.Clear();

            // The online flag decides the source: geoenrichment variables, or the two feature
            // layers.
            bool useOnlineData = (Boolean)(m_resultProperties.GetProperty("UseOnlineData"));

			if (useOnlineData)
			{
				// fill all demographic fields from AGO BDS
				if (m_allFields == null)
				{
					m_allFields = new ArrayList();
				}
				else
				{
					m_allFields.Clear();
				}

                IEnumerable<Variable> allCountryVars = null;
                try
                {
                    GEClient.CountryInfo ci = GEClient.Geoenrichment.DefaultCountryInfo;
                    // Without a default country the method returns early. m_allFields stays empty
                    // and the position maps and selection are not rebuilt.
                    if (ci == null)
                        return;

                    allCountryVars = GEClient.Geoenrichment.GetAllCountrySummarizations(ci);
                }
                catch (Exception ex)
                {
                    // The error is shown here, and the flag makes OnActivate skip its second,
                    // generic warning.
                    MessageBox.Show(NativeWindow.FromHandle(Handle), ex.Message, WizardUtilities.BAMessageBoxTitle, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    m_notSignedInToAGOErrorWasShown = true;
                }

                foreach (Variable item in allCountryVars)
                {
                    // Only variables flagged as usable in reports become fields.
                    if (item.CanBeUsedInReports)
                    {
                        m_allFields.Add(new FSFields()
                        {
                            Alias = item.Alias,
                            Category = item.Category,
                            DisplayName = item.Category, // instead of item.Category no DB connection to OLE_DB property will be invoked
                            IsDemoField = true,
                            Name = item.Name
                        });
                    }
                }
			}
			else
			{
				// Offline, the helper fills m_allFields by reference from the selected-fields
				// layer and the layer read from "FindSimilarBDSID".
				GPFindSimilarFieldsOrdinaryCtrl.FillAvailableFiedsList(m_fieldsLayer, m_bdsFL, ref m_allFields);
			}

			
			{
				// Example: fields whose categories are Pop, Pop, Income give Pop = 0 and Income =
				// 1; a category already present keeps its earlier number.
				int pos = 0;

				foreach (FSFields item in this.m_allFields)
				{
					if (!this.m_catName2Position.ContainsKey(item.Category))
						this.m_catName2Position.Add(item.Category, pos++);
				}
				pos = 0;
				foreach (FSFields item in this.m_allFields)
				{
					if (!this.m_itemName2Position.ContainsKey(item.GetKey()))
						this.m_itemName2Position.Add(item.GetKey(), pos++);
				}

				//Restore already selected values
				GPFindSimilarFieldsOrdinaryCtrl.RestoreSelectedFiedsList(this.m_selectedPrev, this.m_allFields, ref this.m_selectedFields);
				//Fill the available list
				foreach (FSFields item in this.m_allFields)
				{
					// Available fields are every loaded field not in the restored selection, kept
					// in m_allFields order.
					if (!this.m_selectedFields.Contains(item))
						this.m_availableFields.Add(item);
				}
			}
		}
		private void LV2TVChanged(bool lvActive)
		{
			// Only one pair of controls is visible at a time. Only the visible pair is filled, and
			// the button state is then recomputed for it.
			lvAvailableFields.Visible = lvActive;
			lvSelectedFields.Visible = lvActive;
			tvAvailable.Visible = !lvActive;
			tvSelected.Visible = !lvActive;
			
			if (!lvActive)
			{
				FillTV(m_availableFields, tvAvailable, true);
				FillTV(m_selectedFields, tvSelected, false);
			}
			else
			{
				FillLV();
			}
			UpdateControls();
		}

		/// <summary>
		/// Sets each button from the visible controls: Add and Remove need a selected item, and Add
		/// All and Remove All need any item. Next is enabled only when the selected control has at
		/// least one row or item.
		/// </summary>
		protected void UpdateEnableStatus()
		{
			bool exist_vis = false;
			bool exist_avai = false;
			bool select_avai = false;
			bool select_vis = false;

			if (rbTree.Checked)
			{
				// In tree mode, category rows count too, so a tree holding only category rows
				// still counts as non-empty.
				exist_vis = tvSelected.Rows.Count > 0;
				exist_avai = tvAvailable.Rows.Count > 0;

				select_avai = tvAvailable.Rows.Selected.Count > 0;
				select_vis = tvSelected.Rows.Selected.Count > 0;
			}
			else
			{
				exist_vis = this.lvSelectedFields.Items.Count != 0;
				exist_avai = this.lvAvailableFields.Items.Count != 0;

				select_avai = this.lvAvailableFields.SelectedItems.Count != 0;
				select_vis = this.lvSelectedFields.SelectedItems.Count != 0;
			}
			//Enable/Disable
			btnRemoveAll.Enabled = exist_vis;
			btnAddAll.Enabled = exist_avai;
			btnAdd.Enabled = select_avai;
			btnRemove.Enabled = select_vis;

			Wizard.EnableNext(exist_vis);
		}

		private void LockAllControls(bool lockAll)
		{
			this.lvAvailableFields.Enabled = !lockAll;
			this.lvSelectedFields.Enabled = !lockAll;
			this.tvAvailable.Enabled = !lockAll;
			this.tvSelected.Enabled = !lockAll;

			this.rbTree.Enabled = !lockAll;
			this.rbList.Enabled = !lockAll;

			this.btnAdd.Enabled = !lockAll;
			this.btnAddAll.Enabled = !lockAll;
			this.btnRemove.Enabled = !lockAll;
			this.btnRemoveAll.Enabled = !lockAll;

			// Unlocking does not simply enable every button; UpdateEnableStatus then disables
			// those with nothing to act on.
			if (!lockAll)
				UpdateEnableStatus();
		}
	
		/// <summary>
		/// Returns the aliases of selected fields whose names FindField locates (index 0 or more)
		/// in the banned field set. It returns an empty list when there is no banned set and skips
		/// entries that are not FSFields.
		/// </summary>
		private ArrayList GetBadFields() //PR-8672
		{
			ArrayList bFields = new ArrayList();

			if (m_bannedFields != null)
			{
				for (int i = 0; i < m_selectedFields.Count; i++)
				{
					object obj = m_selectedFields[i];
					FSFields fsFld = obj as FSFields;
					if (fsFld == null)
						continue;
					if (m_bannedFields.FindField(fsFld.Name) >= 0)
						bFields.Add(fsFld.Alias);
				}
			}
			return bFields;
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
			{
				// The designer container owns the context menus and the tooltip, so disposing it
				// releases them.
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region Component Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		///
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(BenchmarkSelectDemoFieldsPage));
			this.lvSelField = new System.Windows.Forms.ColumnHeader();
			this.lvSelReportName = new System.Windows.Forms.ColumnHeader();
			this.clAvailRepName = new System.Windows.Forms.ColumnHeader();
			this.clAvailField = new System.Windows.Forms.ColumnHeader();
			this.rbList = new System.Windows.Forms.RadioButton();
			this.lvAvailableFields = new System.Windows.Forms.ListView();
			this.tvSelected = new C1.Win.C1FlexGrid.C1FlexGrid();
			this.cmTreeMenuSelected = new System.Windows.Forms.ContextMenuStrip(this.components);
			this.expandAllInSelected = new System.Windows.Forms.ToolStripMenuItem();
			this.collapseAllInSelected = new System.Windows.Forms.ToolStripMenuItem();
			this.lvSelectedFields = new System.Windows.Forms.ListView();
			this.tvAvailable = new C1.Win.C1FlexGrid.C1FlexGrid();
			this.cmTreeMenuAvailable = new System.Windows.Forms.ContextMenuStrip(this.components);
			this.expandAllToolInAvailable = new System.Windows.Forms.ToolStripMenuItem();
			this.collapseAllInAvailable = new System.Windows.Forms.ToolStripMenuItem();
			this.rbTree = new System.Windows.Forms.RadioButton();
			this.label1 = new System.Windows.Forms.Label();
			this.btnRemoveAll = new System.Windows.Forms.Button();
			this.btnRemove = new System.Windows.Forms.Button();
			this.btnAddAll = new System.Windows.Forms.Button();
			this.btnAdd = new System.Windows.Forms.Button();
			this.toolTip = new System.Windows.Forms.ToolTip(this.components);
			this.fieldsListsControl1 = new dalraRa.Controls.Controls.FieldsListsControl();
			this.fieldsFilter = new dalraRa.SharedControls.FieldsFilterCtrl();
			((System.ComponentModel.ISupportInitialize)(this.tvSelected)).BeginInit();
			this.cmTreeMenuSelected.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.tvAvailable)).BeginInit();
			this.cmTreeMenuAvailable.SuspendLayout();
			this.SuspendLayout();
			// 
			// lvSelField
			// 
			resources.ApplyResources(this.lvSelField, "lvSelField");
			// 
			// lvSelReportName
			// 
			resources.ApplyResources(this.lvSelReportName, "lvSelReportName");
			// 
			// clAvailRepName
			// 
			resources.ApplyResources(this.clAvailRepName, "clAvailRepName");
			// 
			// clAvailField
			// 
			resources.ApplyResources(this.clAvailField, "clAvailField");
			// 
			// rbList
			// 
			resources.ApplyResources(this.rbList, "rbList");
			this.rbList.Checked = true;
			this.rbList.Name = "rbList";
			this.rbList.TabStop = true;
			this.toolTip.SetToolTip(this.rbList, resources.GetString("rbList.ToolTip"));
			// 
			// lvAvailableFields
			// 
			this.lvAvailableFields.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.clAvailField,
            this.clAvailRepName});
			this.lvAvailableFields.FullRowSelect = true;
			this.lvAvailableFields.GridLines = true;
            resources.ApplyResources(this.lvAvailableFields, "lvAvailableFields");
			this.lvAvailableFields.Name = "lvAvailableFields";
			this.lvAvailableFields.UseCompatibleStateImageBehavior = false;
			this.lvAvailableFields.View = System.Windows.Forms.View.Details;
			this.lvAvailableFields.SelectedIndexChanged += new System.EventHandler(this.lvAvailableFields_SelectedIndexChanged);
			this.lvAvailableFields.DoubleClick += new System.EventHandler(this.lvAvailableFields_DoubleClick);
			this.lvAvailableFields.Click += new System.EventHandler(this.lvAvailableFields_Click);
			// 
			// tvSelected
			// 
			this.tvSelected.AllowDragging = C1.Win.C1FlexGrid.AllowDraggingEnum.None;
            this.tvSelected.AllowEditing = false;
            this.tvSelected.AllowResizing = C1.Win.C1FlexGrid.AllowResizingEnum.None;
			this.tvSelected.AllowSorting = C1.Win.C1FlexGrid.AllowSortingEnum.None;
			resources.ApplyResources(this.tvSelected, "tvSelected");
			this.tvSelected.ContextMenuStrip = this.cmTreeMenuSelected;
			this.tvSelected.ExtendLastCol = true;
			this.tvSelected.Name = "tvSelected";
			this.tvSelected.Rows.Count = 1;
			this.tvSelected.Rows.DefaultSize = 17;
			this.tvSelected.Rows.Fixed = 0;
			this.tvSelected.SelectionMode = C1.Win.C1FlexGrid.SelectionModeEnum.ListBox;
			this.tvSelected.StyleInfo = resources.GetString("tvSelected.StyleInfo");
			this.tvSelected.Tree.Column = 0;
			this.tvSelected.Click += new System.EventHandler(this.tvSelectedFields_Click);
			this.tvSelected.DoubleClick += new System.EventHandler(this.tvSelectedFields_DoubleClick);
			// 
			// cmTreeMenuSelected
			// 
			this.cmTreeMenuSelected.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.expandAllInSelected,
            this.collapseAllInSelected});
			this.cmTreeMenuSelected.Name = "contextMenuStrip1";
			resources.ApplyResources(this.cmTreeMenuSelected, "cmTreeMenuSelected");
			// 
			// expandAllInSelected
			// 
			this.expandAllInSelected.Name = "expandAllInSelected";
			resources.ApplyResources(this.expandAllInSelected, "expandAllInSelected");
			this.expandAllInSelected.Click += new System.EventHandler(this.expandAllInSelected_Click);
			// 
			// collapseAllInSelected
			// 
			this.collapseAllInSelected.Name = "collapseAllInSelected";
			resources.ApplyResources(this.collapseAllInSelected, "collapseAllInSelected");
			this.collapseAllInSelected.Click += new System.EventHandler(this.collapseAllInSelected_Click);
			// 
			// lvSelectedFields
			// 
			this.lvSelectedFields.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.lvSelField,
            this.lvSelReportName});
			this.lvSelectedFields.FullRowSelect = true;
			this.lvSelectedFields.GridLines = true;
            resources.ApplyResources(this.lvSelectedFields, "lvSelectedFields");
			this.lvSelectedFields.Name = "lvSelectedFields";
			this.lvSelectedFields.UseCompatibleStateImageBehavior = false;
			this.lvSelectedFields.View = System.Windows.Forms.View.Details;
			this.lvSelectedFields.SelectedIndexChanged += new System.EventHandler(this.lvSelectedFields_SelectedIndexChanged);
			this.lvSelectedFields.DoubleClick += new System.EventHandler(this.lvSelectedFields_DoubleClick);
			this.lvSelectedFields.Click += new System.EventHandler(this.lvSelectedFields_Click);
			// 
			// tvAvailable
			// 
			this.tvAvailable.AllowDragging = C1.Win.C1FlexGrid.AllowDraggingEnum.None;
            this.tvAvailable.AllowEditing = false;
            this.tvAvailable.AllowResizing = C1.Win.C1FlexGrid.AllowResizingEnum.None;
			this.tvAvailable.AllowSorting = C1.Win.C1FlexGrid.AllowSortingEnum.None;
			resources.ApplyResources(this.tvAvailable, "tvAvailable");
			this.tvAvailable.ContextMenuStrip = this.cmTreeMenuAvailable;
			this.tvAvailable.ExtendLastCol = true;
			this.tvAvailable.Name = "tvAvailable";
			this.tvAvailable.Rows.Count = 1;
			this.tvAvailable.Rows.DefaultSize = 17;
			this.tvAvailable.Rows.Fixed = 0;
			this.tvAvailable.SelectionMode = C1.Win.C1FlexGrid.SelectionModeEnum.ListBox;
			this.tvAvailable.ShowSort = false;
			this.tvAvailable.StyleInfo = resources.GetString("tvAvailable.StyleInfo");
			this.tvAvailable.Tree.Column = 0;
			this.tvAvailable.Click += new System.EventHandler(this.tvAvailableFields_Click);
			this.tvAvailable.DoubleClick += new System.EventHandler(this.tvAvailableFields_DoubleClick);
			// 
			// cmTreeMenuAvailable
			// 
			this.cmTreeMenuAvailable.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.expandAllToolInAvailable,
            this.collapseAllInAvailable});
			this.cmTreeMenuAvailable.Name = "contextMenuStrip1";
			resources.ApplyResources(this.cmTreeMenuAvailable, "cmTreeMenuAvailable");
			// 
			// expandAllToolInAvailable
			// 
			this.expandAllToolInAvailable.Name = "expandAllToolInAvailable";
			resources.ApplyResources(this.expandAllToolInAvailable, "expandAllToolInAvailable");
			this.expandAllToolInAvailable.Click += new System.EventHandler(this.expandAllInAvailable_Click);
			// 
			// collapseAllInAvailable
			// 
			this.collapseAllInAvailable.Name = "collapseAllInAvailable";
			resources.ApplyResources(this.collapseAllInAvailable, "collapseAllInAvailable");
			this.collapseAllInAvailable.Click += new System.EventHandler(this.collapseAllInAvailable_Click);
			// 
			// rbTree
			// 
			resources.ApplyResources(this.rbTree, "rbTree");
			this.rbTree.Name = "rbTree";
			this.toolTip.SetToolTip(this.rbTree, resources.GetString("rbTree.ToolTip"));
			this.rbTree.CheckedChanged += new System.EventHandler(this.rbTree_CheckedChanged);
			// 
			// label1
			// 
			resources.ApplyResources(this.label1, "label1");
			this.label1.Name = "label1";
			// 
			// btnRemoveAll
			// 
			resources.ApplyResources(this.btnRemoveAll, "btnRemoveAll");
			this.btnRemoveAll.Name = "btnRemoveAll";
			this.btnRemoveAll.Click += new System.EventHandler(this.btnRemoveAll_Click);
			// 
			// btnRemove
			// 
			resources.ApplyResources(this.btnRemove, "btnRemove");
			this.btnRemove.Name = "btnRemove";
			this.btnRemove.Click += new System.EventHandler(this.btnRemove_Click);
			// 
			// btnAddAll
			// 
			resources.ApplyResources(this.btnAddAll, "btnAddAll");
			this.btnAddAll.Name = "btnAddAll";
			this.btnAddAll.Click += new System.EventHandler(this.btnAddAll_Click);
			// 
			// btnAdd
			// 
			resources.ApplyResources(this.btnAdd, "btnAdd");
			this.btnAdd.Name = "btnAdd";
			this.btnAdd.Click += new System.EventHandler(this.btnAdd_Click);
			// 
			// fieldsListsControl1
			// 
			resources.ApplyResources(this.fieldsListsControl1, "fieldsListsControl1");
			this.fieldsListsControl1.Name = "fieldsListsControl1";
			// 
			// fieldsFilter
			// 
			this.fieldsFilter.FilterString = "";
			resources.ApplyResources(this.fieldsFilter, "fieldsFilter");
			this.fieldsFilter.MatchCase = false;
			this.fieldsFilter.Name = "fieldsFilter";
			this.fieldsFilter.FilterChanged += new dalraRa.SharedControls.FieldsFilterCtrl.OnFilterChanged(this.fieldsFilter_FilterChanged);
			// 
			// BenchmarkSelectDemoFieldsPage
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.fieldsListsControl1);
			this.Controls.Add(this.rbList);
			this.Controls.Add(this.fieldsFilter);
			this.Controls.Add(this.lvSelectedFields);
			this.Controls.Add(this.tvAvailable);
			this.Controls.Add(this.tvSelected);
			this.Controls.Add(this.lvAvailableFields);
			this.Controls.Add(this.rbTree);
			this.Controls.Add(this.label1);
			this.Controls.Add(this.btnAdd);
			this.Controls.Add(this.btnAddAll);
			this.Controls.Add(this.btnRemove);
			this.Controls.Add(this.btnRemoveAll);
			this.Name = "BenchmarkSelectDemoFieldsPage";
			((System.ComponentModel.ISupportInitialize)(this.tvSelected)).EndInit();
			this.cmTreeMenuSelected.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.tvAvailable)).EndInit();
			this.cmTreeMenuAvailable.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion

	}
}
