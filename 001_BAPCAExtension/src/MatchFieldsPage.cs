/*
 * Lets the user pair fields of the potential-sites layer (left grid) with numeric fields of the
 * master-sites layer (right grid), and keeps those pairs in an FSFieldsMap shown in a third grid.
 * OnLoad reads the layers and the selected-fields string from earlier wizard results, rebuilds the
 * selected field list, drops pairs that no longer fit, and then fills all three grids and sets the
 * button states. Linking, unlinking and opening a .fmp file change m_fieldsMap and then rebuild
 * the grids. Row UserData holds either an integer index or the category tag for group header rows.
 * The map reaches the wizard as text through FieldMapString.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using System.Collections;
using System.IO;

using ESRI.ArcGIS.Carto;
using ESRI.ArcGIS.Geodatabase;

using BDSLib;

using C1.Win.C1FlexGrid;

using dalraRa.Controls.GPControls;
using dalraRa.Common;
using dalraRa.GpFunctions;



namespace dalraRa.Analysis
{
	public class MatchFieldsPage : BaseWizardPage
	{
		private System.Windows.Forms.Label label1;
		private C1.Win.C1FlexGrid.C1FlexGrid leftFG;
		private C1.Win.C1FlexGrid.C1FlexGrid rightFG;
		private System.Windows.Forms.Panel panel1;
		private System.Windows.Forms.RadioButton listViewRbt;
		private System.Windows.Forms.RadioButton treeViewRbt;
		private System.Windows.Forms.Button linkButton;
		private C1.Win.C1FlexGrid.C1FlexGrid matchedFieldsFG;
		private System.Windows.Forms.Button unlinkButton;
		private System.Windows.Forms.Button openFMPButton;
		private System.Windows.Forms.Button saveFMPFile;

		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components = null;

		/// <summary>
		/// Stored as UserData on group header rows, while data rows hold integer indices; handlers
		/// compare UserData.ToString() against it so that they never cast a header's string to int.
		/// </summary>
		private const string c_categoryTag = "Category";

		private IFeatureLayer m_masterSitesLayer = null;
		private IFeatureLayer m_potentialSitesLayer = null;
	
		/// <summary>
		/// Left grid rows store indices into this list, so those indices are valid only while the
		/// list is unchanged after the last grid rebuild.
		/// </summary>
		private System.Collections.ArrayList m_selectedFields = null;

		private FSFieldsMap m_fieldsMap = new FSFieldsMap();

		/// <summary>
		/// True while the grids are rebuilt, so that SelChange events raised by removing and adding
		/// rows skip UpdateEnabledStatus.
		/// </summary>
		private bool m_disableEvents = false;

		#region Constructor

		public MatchFieldsPage()
		{
			InitializeComponent();
		}

		#endregion

		#region --------------------------- Event Handlers ---------------------------

		/// <summary>
		/// m_selectedFields must be filled before ThinOutFieldMap, because its hash of valid
		/// left-side names is built from that list; thinning before the rebuild keeps stale pairs
		/// out of the matched grid.
		/// </summary>
		override public bool OnLoad()
		{
			bool result = base.OnLoad();

			m_masterSitesLayer = GetResultProperty("FindSimilarMSLayer") as IFeatureLayer;
			m_potentialSitesLayer = GetResultProperty("FindSimilarSitesLayer") as IFeatureLayer;
			IFeatureLayer bdsIDLayer = GetResultProperty("FindSimilarBDSID") as IFeatureLayer;
			string selFieldsString = (string)GetResultProperty("FindSimilarFields");

			System.Collections.ArrayList availableFields = new System.Collections.ArrayList();
			GPFindSimilarFieldsOrdinaryCtrl.FillAvailableFiedsList(m_potentialSitesLayer, bdsIDLayer, ref availableFields);

			m_selectedFields = new System.Collections.ArrayList();
			GPFindSimilarFieldsOrdinaryCtrl.RestoreSelectedFiedsList(selFieldsString, availableFields, ref m_selectedFields);


			ThinOutFieldMap();

			UpdateAllTreeViews();

			UpdateEnabledStatus();

			return result;
		}

		private void treeViewRbt_CheckedChanged(object sender, System.EventArgs e)
		{
			UpdateAllTreeViews();
		}

		private void leftFG_SelChange(object sender, System.EventArgs e)
		{
			// Update unlink button
			UpdateEnabledStatus();
		}

		private void rightFG_SelChange(object sender, System.EventArgs e)
		{
			// Update unlink button
			UpdateEnabledStatus();
		}

		private void linkButton_Click(object sender, System.EventArgs e)
		{
			// The left UserData is an index into m_selectedFields, and the right UserData is a
			// field index in the master layer's Fields collection.
			object leftIndexObj = this.leftFG.Rows[leftFG.Selection.TopRow].UserData;
			object rightIndexObj = this.rightFG.Rows[rightFG.Selection.TopRow].UserData;

			if (leftIndexObj.ToString() == c_categoryTag || rightIndexObj.ToString() == c_categoryTag)
				return;

			// This cast is reached only after header rows have been rejected above, since their
			// UserData is a string.
			int leftIndex = (int)leftIndexObj;
			int rightIndex = (int)rightIndexObj;

			FSFields fsFields = (FSFields)m_selectedFields[leftIndex];

			IField field = m_masterSitesLayer.FeatureClass.Fields.get_Field(rightIndex);

			// The pair is stored by field names rather than row indices. After the rebuild the
			// left field no longer appears in the left grid, because UpdateLeftTreeView skips
			// names already on the left side of a pair.
			m_fieldsMap.AddFieldsPair(fsFields.Name, field.Name);
			
			UpdateAllTreeViews();
			UpdateEnabledStatus();
		}

		private void unlinkButton_Click(object sender, System.EventArgs e)
		{
			// The UserData is the pair's position in m_fieldsMap; it stays current because the
			// grid is rebuilt after every change to the map.
			object index = this.matchedFieldsFG.Rows[matchedFieldsFG.Selection.TopRow].UserData;
			if (index.ToString() == c_categoryTag)
				return;

			int selInd = (int)index;
			m_fieldsMap.RemoveAt(selInd);

			UpdateAllTreeViews();
			UpdateEnabledStatus();
		}

		private void saveFMPFile_Click(object sender, System.EventArgs e)
		{
			SaveFileDialog saveFileDialog = new SaveFileDialog();
			saveFileDialog.Filter = "Field Map files (*.fmp)|*.fmp|All files (*.*)|*.*";
			saveFileDialog.FilterIndex = 1 ;
			saveFileDialog.RestoreDirectory = true ;

			if(saveFileDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK) 
			{
				Stream fileStream;

				if((fileStream = saveFileDialog.OpenFile()) != null) 
				{
					// WriteLine appends a line terminator after the serialized map text.
					string strFMFile = m_fieldsMap.GetAsText();

					TextWriter sw = new StreamWriter(fileStream);
					sw.WriteLine(strFMFile);
					sw.Close();

					sw = null;

					fileStream.Close();
				}
			}
		}

		private void openFMPButton_Click(object sender, System.EventArgs e)
		{
			OpenFileDialog openFileDialog = new OpenFileDialog();
			openFileDialog.Filter = "Field Map files (*.fmp)|*.fmp|All files (*.*)|*.*" ;
			openFileDialog.FilterIndex = 1 ;
			openFileDialog.RestoreDirectory = true ;

			if(openFileDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK) 
			{

				Stream fileStream;
				
				if((fileStream = openFileDialog.OpenFile()) != null) 
				{
					TextReader sr = new StreamReader(fileStream); 

					string fmFile = sr.ReadToEnd();
					sr.Close();
					sr = null;

					fileStream.Close();

					// SetAsText replaces the map with the file's pairs; thinning afterwards drops
					// pairs that name fields this page's layers do not offer.
					m_fieldsMap.SetAsText(fmFile);

					ThinOutFieldMap();

					UpdateAllTreeViews();
					UpdateEnabledStatus();
				}
			}
		}

		private void matchedFieldsFG_SelChange(object sender, System.EventArgs e)
		{
			UpdateEnabledStatus();
		}

		#endregion


		#region --------------------------- Private Methods ---------------------------

		/// <summary>
		/// Link is enabled only when both the left and right grids have a selection (TopRow &gt;=
		/// 0) and neither top row is a header. Unlink is enabled only when the matched grid's top
		/// selected row is a data row.
		/// </summary>
		private void UpdateEnabledStatus()
		{
			if (m_disableEvents)
				return;

			bool disableLink = false;
			CellRange sel = leftFG.Selection;
			if (sel.TopRow >= 0)
			{
				sel = rightFG.Selection;
				if (sel.TopRow >= 0)
				{
					object leftUserData = this.leftFG.Rows[leftFG.Selection.TopRow].UserData;
					object rightUserData = this.rightFG.Rows[rightFG.Selection.TopRow].UserData;

					if (leftUserData.ToString() == c_categoryTag || rightUserData.ToString() == c_categoryTag)
						disableLink = true;
				}
				else
					disableLink = true;
			}
			else
				disableLink = true;

			linkButton.Enabled = !disableLink;


			bool disableUnlink = false;
			sel = matchedFieldsFG.Selection;
			if (sel.TopRow >= 0)
			{
				object tmp = this.matchedFieldsFG.Rows[matchedFieldsFG.Selection.TopRow].UserData;
				if (tmp.ToString() == c_categoryTag)
					disableUnlink = true;
			}
			else
				disableUnlink = true;

			unlinkButton.Enabled = !disableUnlink;

		}

		/// <summary>
		/// Removes pairs whose right field is missing from the master layer or whose left field is
		/// not in m_selectedFields. Hashtable.Add throws if two selected fields share a name.
		/// </summary>
		private void ThinOutFieldMap()
		{
			Hashtable availFieldsHash = new Hashtable();
			for (int i = 0; i < m_selectedFields.Count; i++)
			{
				FSFields fsFields = (FSFields)m_selectedFields[i];
				availFieldsHash.Add(fsFields.Name, fsFields);
			}

			IFields masterSitesFields = m_masterSitesLayer.FeatureClass.Fields;

			// Delete fields from m_fieldsMap that are not available anymore
			int numRemoved = 0;
			// The count is read once and numRemoved shifts the index back after each RemoveAt.
			// Example: with 3 pairs where pair 0 is removed, i = 1 then reads index 0, which now
			// holds the old pair 1.
			for (int i = 0, count = m_fieldsMap.Count; i < count; i++)
			{
				FieldsPair fp = m_fieldsMap[i - numRemoved];

				if (masterSitesFields.FindField(fp.RightField) == -1 || !availFieldsHash.Contains(fp.LeftField))
				{
					m_fieldsMap.RemoveAt(i - numRemoved);
					numRemoved++;
				}
			}
		}

		/// <summary>
		/// Lists selected fields that are not demo fields, have no same-named field in the master
		/// layer and are not already matched. In tree mode they are grouped under category rows:
		/// the BDS category for BDS layers, otherwise the layer name. Exceptions are swallowed,
		/// leaving a partly filled grid, and Redraw is always restored.
		/// </summary>
		private void UpdateLeftTreeView()
		{
			this.leftFG.Redraw = false;

			try
			{
				// Clear the tree view
				this.leftFG.Rows.RemoveRange(0, this.leftFG.Rows.Count);
		
				Hashtable nodeHash = new Hashtable();

                string layerName = m_potentialSitesLayer.Name;
				IFields fields = m_potentialSitesLayer.FeatureClass.Fields;

				// Check if it's BDS
				bool isLayerBDS = Utilities.IsLayerBDS(m_potentialSitesLayer);
				IBDSReader bdsReader = null;
				if (isLayerBDS)
					bdsReader = Utilities.GetBDSReader(m_potentialSitesLayer);

				for (int i = 0, count = m_selectedFields.Count; i < count; i++)
				{
					FSFields selFields = (FSFields)m_selectedFields[i];

					if (selFields.IsDemoField)
						continue;

					// Check if field already in the field map
					if (m_masterSitesLayer.FeatureClass.FindField(selFields.Name) != -1)
						continue;
					if (m_fieldsMap.FindByLeftField(selFields.Name) != -1)
						continue;


					Row row = null;

					// A selected field missing from the potential layer gets no row, so the stored
					// indices can skip values.
					int fieldInd = fields.FindField(selFields.Name) ;
					if (fieldInd != -1)
					{
						IField field = fields.get_Field(fieldInd);
						string category = (isLayerBDS) ? UtilitiesDesktop.GetCategory(field, bdsReader) : layerName;

						if (this.treeViewRbt.Checked)
						{
							Node parent = null;
							if (!nodeHash.ContainsKey(category))
							{
								Row catRow = leftFG.Rows.Add();
								catRow.IsNode = true;
								parent = catRow.Node;
								catRow.UserData = c_categoryTag;
								catRow[0] = category;
								nodeHash[category] = parent;
							}
							else
								parent = (Node)nodeHash[category];

							Node node = parent.AddNode(NodeTypeEnum.Data, i);
							row = node.Row;
						}
						else
							row = leftFG.Rows.Add();

						string fieldAlias = selFields.Alias;
						row[0] = fieldAlias;
						// Stores the index into m_selectedFields, not the row position;
						// linkButton_Click relies on this.
						row.UserData = i;
					}
				}
			}
			catch
			{
			}
			finally
			{
				// Visualize
				this.leftFG.Redraw = true;
			}
		}

		/// <summary>
		/// Lists only the numeric fields of the master layer, grouped by category as in the left
		/// grid.
		/// </summary>
		private void UpdateRightTreeView()
		{
			this.rightFG.Redraw = false;

			try
			{
				// Clear the tree view
				this.rightFG.Rows.RemoveRange(0, this.rightFG.Rows.Count);
		
				Hashtable nodeHash = new Hashtable();

                string layerName = m_masterSitesLayer.Name;
                IFields fields = m_masterSitesLayer.FeatureClass.Fields;

				// Check if it's BDS
                bool isLayerBDS = Utilities.IsLayerBDS(m_masterSitesLayer);
				IBDSReader bdsReader = null;
				if (isLayerBDS)
                    bdsReader = Utilities.GetBDSReader(m_masterSitesLayer);

				for (int i = 0, count = fields.FieldCount; i < count; i++)
				{
					IField field = fields.get_Field(i);
					
					if (!DBUtilities.IsFieldNumeric(field))
						continue;

					Row row = null;

					int fieldInd = fields.FindField(field.Name );
					if (fieldInd != -1)
					{
						string category = (isLayerBDS) ? UtilitiesDesktop.GetCategory(field, bdsReader) : layerName;

						if (this.treeViewRbt.Checked)
						{
							Node parent = null;
							if (!nodeHash.ContainsKey(category))
							{
								Row catRow = rightFG.Rows.Add();
								catRow.IsNode = true;
								parent = catRow.Node;
								catRow.UserData = c_categoryTag;
								catRow[0] = category;
								nodeHash[category] = parent;
							}
							else
								parent = (Node)nodeHash[category];

							Node node = parent.AddNode(NodeTypeEnum.Data, i);
							row = node.Row;
						}
						else
							row = rightFG.Rows.Add();

                        // BDS layers show the alias that the BDS reader returns; other layers show
                        // the raw field name.
                        string fieldAlias = (isLayerBDS) ? Utilities.GetFieldAliasFromBDS(bdsReader, field.Name) : field.Name; 
						row[0] = fieldAlias;
						// Stores the field index that linkButton_Click passes to get_Field.
						row.UserData = i;
					}
				}
			}
			catch
			{
			}
			finally
			{
				// Visualize
				this.rightFG.Redraw = true;
			}
		}



		/// <summary>
		/// In tree mode every pair sits under a single "Matched Fields" header. Each row reads
		/// "left &lt; - &gt; right" and stores its index in m_fieldsMap.
		/// </summary>
		private void UpdateMatchedFieldsTreeView()
		{
			this.matchedFieldsFG.Redraw = false;

			try
			{
				// Clear the tree view
				this.matchedFieldsFG.Rows.RemoveRange(0, this.matchedFieldsFG.Rows.Count);
		
				Hashtable nodeHash = new Hashtable();
		
				string category = "Matched Fields";

				for (int i = 0, count = m_fieldsMap.Count; i < count; i++)
				{
					FieldsPair fp = m_fieldsMap[i];

					Row row = null;

					if (this.treeViewRbt.Checked)
					{
						Node parent = null;
						if (!nodeHash.ContainsKey(category))
						{
							Row catRow = matchedFieldsFG.Rows.Add();
							catRow.IsNode = true;
							parent = catRow.Node;
							catRow.UserData = c_categoryTag;
							catRow[0] = category;
							nodeHash[category] = parent;
						}
						else
							parent = (Node)nodeHash[category];

						Node node = parent.AddNode(NodeTypeEnum.Data, i);
						row = node.Row;
					}
					else
						row = matchedFieldsFG.Rows.Add();

					string fieldAlias = fp.LeftField + " < - > " + fp.RightField;

					row[0] = fieldAlias;
					row.UserData = i;
				}
			}
			catch
			{
			}
			finally
			{
				// Visualize
				this.matchedFieldsFG.Redraw = true;
			}
		}
		
		/// <summary>
		/// Each caller calls UpdateEnabledStatus once after this method, because selection events
		/// are suppressed while the flag is set.
		/// </summary>
		private void UpdateAllTreeViews()
		{
			m_disableEvents = true;

			UpdateLeftTreeView();
			UpdateRightTreeView();
			UpdateMatchedFieldsTreeView();

			m_disableEvents = false;
		}


		#endregion

		#region Wizard Property Overrides

		/// <summary>
		/// The getter serializes the current map. The setter ignores null or empty strings, so an
		/// empty wizard value keeps the existing pairs.
		/// </summary>
		[ResultProperty(LinkedTo="FindSimilarFieldsMap")]
		[WizardParamProperty()]
		public string FieldMapString
		{
			get
			{
				// --- Wizard -> Get
				return m_fieldsMap.GetAsText();
			}
			set
			{
				// --- Wizard -> Set
				if (value != "" && value != null)
					m_fieldsMap.SetAsText(value);
			}
		}


		#endregion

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




		/// <summary>
		/// All three grids start with no rows and no fixed rows, and show the tree in column 0.
		/// treeViewRbt starts checked, so grouped view is the default. Only treeViewRbt has a
		/// CheckedChanged handler; selecting listViewRbt in the same panel unchecks it, which
		/// triggers the rebuild.
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MatchFieldsPage));
			this.label1 = new System.Windows.Forms.Label();
			this.leftFG = new C1.Win.C1FlexGrid.C1FlexGrid();
			this.rightFG = new C1.Win.C1FlexGrid.C1FlexGrid();
			this.panel1 = new System.Windows.Forms.Panel();
			this.listViewRbt = new System.Windows.Forms.RadioButton();
			this.treeViewRbt = new System.Windows.Forms.RadioButton();
			this.linkButton = new System.Windows.Forms.Button();
			this.matchedFieldsFG = new C1.Win.C1FlexGrid.C1FlexGrid();
			this.unlinkButton = new System.Windows.Forms.Button();
			this.openFMPButton = new System.Windows.Forms.Button();
			this.saveFMPFile = new System.Windows.Forms.Button();
			((System.ComponentModel.ISupportInitialize)(this.leftFG)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.rightFG)).BeginInit();
			this.panel1.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.matchedFieldsFG)).BeginInit();
			this.SuspendLayout();
			// 
			// label1
			// 
			resources.ApplyResources(this.label1, "label1");
			this.label1.Name = "label1";
			// 
			// leftFG
			// 
			resources.ApplyResources(this.leftFG, "leftFG");
			this.leftFG.ExtendLastCol = true;
			this.leftFG.Name = "leftFG";
			this.leftFG.Rows.Count = 0;
			this.leftFG.Rows.DefaultSize = 17;
			this.leftFG.Rows.Fixed = 0;
			this.leftFG.SelectionMode = C1.Win.C1FlexGrid.SelectionModeEnum.CellRange;
			this.leftFG.StyleInfo = resources.GetString("leftFG.StyleInfo");
			this.leftFG.Tree.Column = 0;
			this.leftFG.SelChange += new System.EventHandler(this.leftFG_SelChange);
			// 
			// rightFG
			// 
			resources.ApplyResources(this.rightFG, "rightFG");
			this.rightFG.ExtendLastCol = true;
			this.rightFG.Name = "rightFG";
			this.rightFG.Rows.Count = 0;
			this.rightFG.Rows.DefaultSize = 17;
			this.rightFG.Rows.Fixed = 0;
			this.rightFG.SelectionMode = C1.Win.C1FlexGrid.SelectionModeEnum.CellRange;
			this.rightFG.StyleInfo = resources.GetString("rightFG.StyleInfo");
			this.rightFG.Tree.Column = 0;
			this.rightFG.SelChange += new System.EventHandler(this.rightFG_SelChange);
			// 
			// panel1
			// 
			resources.ApplyResources(this.panel1, "panel1");
			this.panel1.Controls.Add(this.listViewRbt);
			this.panel1.Controls.Add(this.treeViewRbt);
			this.panel1.Name = "panel1";
			// 
			// listViewRbt
			// 
			resources.ApplyResources(this.listViewRbt, "listViewRbt");
			this.listViewRbt.Name = "listViewRbt";
			this.listViewRbt.UseVisualStyleBackColor = true;
			// 
			// treeViewRbt
			// 
			resources.ApplyResources(this.treeViewRbt, "treeViewRbt");
			this.treeViewRbt.Checked = true;
			this.treeViewRbt.Name = "treeViewRbt";
			this.treeViewRbt.TabStop = true;
			this.treeViewRbt.UseVisualStyleBackColor = true;
			this.treeViewRbt.CheckedChanged += new System.EventHandler(this.treeViewRbt_CheckedChanged);
			// 
			// linkButton
			// 
			resources.ApplyResources(this.linkButton, "linkButton");
			this.linkButton.Name = "linkButton";
			this.linkButton.UseVisualStyleBackColor = true;
			this.linkButton.Click += new System.EventHandler(this.linkButton_Click);
			// 
			// matchedFieldsFG
			// 
			resources.ApplyResources(this.matchedFieldsFG, "matchedFieldsFG");
			this.matchedFieldsFG.ExtendLastCol = true;
			this.matchedFieldsFG.Name = "matchedFieldsFG";
			this.matchedFieldsFG.Rows.Count = 0;
			this.matchedFieldsFG.Rows.DefaultSize = 17;
			this.matchedFieldsFG.Rows.Fixed = 0;
			this.matchedFieldsFG.SelectionMode = C1.Win.C1FlexGrid.SelectionModeEnum.CellRange;
			this.matchedFieldsFG.StyleInfo = resources.GetString("matchedFieldsFG.StyleInfo");
			this.matchedFieldsFG.Tree.Column = 0;
			this.matchedFieldsFG.SelChange += new System.EventHandler(this.matchedFieldsFG_SelChange);
			// 
			// unlinkButton
			// 
			resources.ApplyResources(this.unlinkButton, "unlinkButton");
			this.unlinkButton.Name = "unlinkButton";
			this.unlinkButton.UseVisualStyleBackColor = true;
			this.unlinkButton.Click += new System.EventHandler(this.unlinkButton_Click);
			// 
			// openFMPButton
			// 
			resources.ApplyResources(this.openFMPButton, "openFMPButton");
			this.openFMPButton.Name = "openFMPButton";
			this.openFMPButton.Click += new System.EventHandler(this.openFMPButton_Click);
			// 
			// saveFMPFile
			// 
			resources.ApplyResources(this.saveFMPFile, "saveFMPFile");
			this.saveFMPFile.Name = "saveFMPFile";
			this.saveFMPFile.Click += new System.EventHandler(this.saveFMPFile_Click);
			// 
			// MatchFieldsPage
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.openFMPButton);
			this.Controls.Add(this.saveFMPFile);
			this.Controls.Add(this.unlinkButton);
			this.Controls.Add(this.linkButton);
			this.Controls.Add(this.panel1);
			this.Controls.Add(this.rightFG);
			this.Controls.Add(this.matchedFieldsFG);
			this.Controls.Add(this.leftFG);
			this.Controls.Add(this.label1);
			this.Name = "MatchFieldsPage";
			((System.ComponentModel.ISupportInitialize)(this.leftFG)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.rightFG)).EndInit();
			this.panel1.ResumeLayout(false);
			this.panel1.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.matchedFieldsFG)).EndInit();
			this.ResumeLayout(false);

		}
	}
}
