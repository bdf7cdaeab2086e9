/*
 * Support types for a pattern wizard. FieldListItem describes one field by index, name, heading
 * and alias. FieldsGroup holds a named list of such fields with a field limit. FieldsGroupNode and
 * FieldNode show groups and fields as TreeView nodes. Three CollectionBase-derived collections
 * hold fields, groups and template pattern items in typed form and reject values of any other
 * type. FieldsGroupCollection.ToString flattens the groups into tab- and newline-delimited text.
 */
using System;
using System.Collections;
using BAInterfaces;
using System.Windows.Forms;
using TerritoryDesign;

namespace dalraRa.Reports.PatternWizardUtilities
{
	#region FieldsGroup class
	/// <summary>
	/// Named list of fields; MaxFields and NoGroup are copied onto FieldsGroupNode when a node is
	/// built from the group.
	/// </summary>
	internal class FieldsGroup
	{
		/// <summary>
		/// Created once and exposed read-only by Fields, so callers add and remove fields through
		/// this shared instance.
		/// </summary>
		private FieldListItemCollection m_fields = new FieldListItemCollection();
		public string Name = "";
		public int MaxFields;
		public bool NoGroup;
		public FieldsGroup()
		{
		}
		public FieldsGroup(string name, int maxFields)
		{
			Name = name;
			MaxFields = maxFields;
		}
		
		public FieldListItemCollection Fields
		{
			get 
			{
				return m_fields;
			}
		}
	}
	#endregion

	#region ColumnGroupItem TreeNode class
	internal class FieldsGroupNode : TreeNode
	{
		private bool m_noGrp;
		/// <summary>
		/// Only stored here; nothing in these classes enforces the limit.
		/// </summary>
		private int m_maxItems;
		
		public FieldsGroupNode()
		{
		}
		
		/// <summary>
		/// Copies the group's name, limit and NoGroup flag; the group's fields are not added as
		/// child nodes here.
		/// </summary>
		public FieldsGroupNode(FieldsGroup Group)
		{
			MaxItems = Group.MaxFields;
			Text = Group.Name;
			NoGroup = Group.NoGroup;

		}
		
		public int MaxItems
		{
			get	{return m_maxItems;}
			set {m_maxItems = value;}
		}
		
		public bool NoGroup
		{
			get	{	return m_noGrp;	}
			set {	m_noGrp = value;}
		}

	}
	#endregion

	#region FieldColumns Node
	internal class FieldNode : TreeNode
	{
		private FieldListItem m_item;
		
		/// <summary>
		/// The node text starts as the field heading; a null item throws here because Heading is
		/// read.
		/// </summary>
		public FieldNode(FieldListItem item) : base(item.Heading)
		{
			m_item = item;
		}

		public FieldListItem Field
		{
			get { return m_item;}
			// Replacing the field also updates the displayed text to the new field's heading.
			set 
			{ 
				m_item = value;
				Text = m_item.Heading;
			}
		}
		/// <summary>
		/// Re-reads the heading after it was changed on the same FieldListItem, since the node does
		/// not notice such changes.
		/// </summary>
		public void Refresh()
		{
			Text = m_item.Heading;
		}
	}
	#endregion

	#region PatternListItem class
	/// <summary>
	/// Name and index pair; ToString returns the name so list controls display it.
	/// </summary>
	internal class PatternListItem
	{
		private string m_name; 
		private int m_index;
	
		public PatternListItem(string name, int index)
		{
			m_name = name; m_index = index;
		}
	
		public string Name
		{
			get {	return m_name; 	}
		}
	
		public int Index
		{
			get {	return m_index; 	}
		}
		public override string ToString()
		{
			return m_name;
		}

	}
	#endregion

	#region FieldListItem class
	internal class FieldListItem
	{
		private int m_sumIndex;
		private string m_name;
		private string m_heading;
		private string m_alias;
		
		/// <summary>
		/// The alias starts equal to the heading, and afterwards each can be changed independently.
		/// </summary>
		public FieldListItem(int sumIndex, string name, string heading)
		{
			m_sumIndex = sumIndex; 
			m_name = name; 
			m_heading = heading;
			m_alias = heading;
		}
		public int SumIndex
		{
			get
			{
				return m_sumIndex;
			}
		}
		public string SumName
		{
			get
			{
				return m_name;
			}
		}
		public string Heading
		{
			get
			{
				return m_heading;
			}
			set
			{
				m_heading = value;
			}
		}
		public string Alias
		{
			get
			{
				return m_alias;
			}
			set{m_alias = value;}
		}
		/// <summary>
		/// Returns the alias, not the heading, so list controls show the alias while FieldNode
		/// shows the heading.
		/// </summary>
		public override string ToString()
		{
			return m_alias;
		}
	}
	#endregion

	#region FiledListItemCollection class
	internal class FieldListItemCollection : System.Collections.CollectionBase
	{
		public FieldListItem this[int index]
		{
			get 
			{ 
				return (FieldListItem)List[index]; 
			}
			set 
			{
				List[index] = value;
			}
		}

		public int Add(FieldListItem value)
		{
			return List.Add(value);
		}

		public int IndexOf(FieldListItem value)
		{
			return List.IndexOf(value);
		}

		public void Insert(int index, FieldListItem value)
		{
			List.Insert(index, value); 
		}

		public void Remove(FieldListItem value) 
		{
			List.Remove(value); 
		}

		public bool Contains(FieldListItem value)
		{
			// If value is not of type FieldListItem, this will return false.
			return(List.Contains(value));
		}

		/// <summary>
		/// CollectionBase calls these hooks before changing the list, so throwing here aborts the
		/// insert, remove or set and the list stays as it was.
		/// </summary>
		protected override void OnInsert(int index, Object value)
		{
			if (!(value is FieldListItem))
				throw new System.ArgumentException("value must be of type FieldListItem.", "value");
		}

		protected override void OnRemove(int index, Object value)
		{
			if (!(value is FieldListItem))
				throw new System.ArgumentException("value must be of type FieldListItem.", "value");
		}

		protected override void OnSet(int index, Object oldValue, Object newValue)
		{
			if (!(newValue is FieldListItem))
				throw new System.ArgumentException("newValue must be of type FieldListItem.", "newValue");
		}

		/// <summary>
		/// Also run by CollectionBase for adds, inserts, removes and sets, so a wrong type is
		/// caught even before the specific hooks.
		/// </summary>
		protected override void OnValidate(Object value)
		{
			if (!(value is FieldListItem))
				throw new System.ArgumentException("value must be of type FieldListItem.");
		}
	
	}
	#endregion

	#region FieldGroupItemCollection class
	internal class FieldsGroupCollection : System.Collections.CollectionBase
	{
		public FieldsGroup this[int index]
		{
			get 
			{ 
				return (FieldsGroup)List[index]; 
			}
			set 
			{
				List[index] = value;
			}
		}

		public int Add(FieldsGroup value)
		{
			return List.Add(value);
		}

		public int IndexOf(FieldsGroup value)
		{
			return List.IndexOf(value);
		}

		public void Insert(int index, FieldsGroup value)
		{
			List.Insert(index, value); 
		}

		public void Remove(FieldsGroup value) 
		{
			List.Remove(value); 
		}

		public bool Contains(FieldsGroup value)
		{
			// If value is not of type FieldsGroup, this will return false.
			return(List.Contains(value));
		}
		
		/// <summary>
		/// Groups are separated by newlines and, within a group, the name and each field's SumIndex
		/// by tabs.
		/// </summary>
		public const string DELIMITER_GROUPS = "\n";
		public const string DELIMITER_FIELDS = "\t";
		/// <summary>
		/// Example: group "A" with fields of SumIndex 3 and 5, then group "B" with none, gives
		/// "A\t3\t5\nB". If no group has any field, the result is "" even when groups exist.
		/// </summary>
		public override string ToString()
		{
			string txtGrps = "";
			int cnt = 0;
			for(int i = 0; i < Count; i++)
			{
				FieldsGroup group = this[i];
				cnt += group.Fields.Count;
				string fldGrp = group.Name;
				foreach(FieldListItem field in group.Fields)
				{
					fldGrp += DELIMITER_FIELDS + field.SumIndex;
				}
				txtGrps += (txtGrps == "" ? "" : DELIMITER_GROUPS) + fldGrp;
			}
			return (cnt == 0 ? "" : txtGrps);
		}

		protected override void OnInsert(int index, Object value)
		{
			if (!(value is FieldsGroup))
				throw new System.ArgumentException("value must be of type FieldsGroup.", "value");
		}

		protected override void OnRemove(int index, Object value)
		{
			if (!(value is FieldsGroup))
				throw new System.ArgumentException("value must be of type FieldsGroup.", "value");
		}

		protected override void OnSet(int index, Object oldValue, Object newValue)
		{
			if (!(newValue is FieldsGroup))
				throw new System.ArgumentException("newValue must be of type FieldsGroup.", "newValue");
		}

		protected override void OnValidate(Object value)
		{
			if (!(value is FieldsGroup))
				throw new System.ArgumentException("value must be of type FieldsGroup.");
		}
	
	}
	#endregion

	#region PatternItemCollection
	/// <summary>
	/// Holds IBATemplatePatternItem objects, using the same type checks as the other collections.
	/// </summary>
	internal class PatternItemCollection : System.Collections.CollectionBase
	{
		public IBATemplatePatternItem this[int index]
		{
			get {return (IBATemplatePatternItem)List[index];}
			set {List[index] = value;}
		}
		
		public int Add(IBATemplatePatternItem value)
		{
			return List.Add(value);
		}
		
		public int IndexOf(IBATemplatePatternItem value)
		{
			return List.IndexOf(value);
		}
		
		public void Insert(int index, IBATemplatePatternItem value)
		{
			List.Insert(index, value); 
		}
		
		public void Remove(IBATemplatePatternItem value) 
		{
			List.Remove(value); 
		}
		
		public bool Contains(IBATemplatePatternItem value)
		{
			return(List.Contains(value));
		}
		
		protected override void OnInsert(int index, Object value)
		{
			if (!(value is IBATemplatePatternItem))
				throw new System.ArgumentException("value must be of type IBATemplatePatternItem.", "value");
		}
		
		protected override void OnRemove(int index, Object value)
		{
			if (!(value is IBATemplatePatternItem))
				throw new System.ArgumentException("value must be of type IBATemplatePatternItem.", "value");
		}
		
		protected override void OnSet(int index, Object oldValue, Object newValue)
		{
			if (!(newValue is IBATemplatePatternItem))
				throw new System.ArgumentException("newValue must be of type IBATemplatePatternItem.", "newValue");
		}
		
		protected override void OnValidate(Object value)
		{
			if (!(value is IBATemplatePatternItem))
				throw new System.ArgumentException("value must be of type IBATemplatePatternItem.");
		}
	
	}
	#endregion

}
