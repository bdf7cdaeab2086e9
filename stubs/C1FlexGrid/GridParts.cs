// Stands in for ComponentOne's C1FlexGrid: its enums, ranges, event arguments, rows, columns and outline-tree nodes.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;

namespace C1.Win.C1FlexGrid
{
    public enum AllowDraggingEnum { None, Columns, Rows, Both }
    public enum AllowResizingEnum { None, Columns, Rows, Both }
    public enum AllowSortingEnum { None, SingleColumn, MultiColumn }
    public enum SelectionModeEnum { Default, Cell, CellRange, Row, RowRange, Column, ColumnRange, ListBox }
    [Flags] public enum EditFlags { None = 0 }
    public enum TextAlignEnum { LeftTop, LeftCenter, LeftBottom, CenterTop, CenterCenter, CenterBottom, RightTop, RightCenter, RightBottom }
    // PreviousSibling and Data are the spellings two callers use; Data adds a child like LastChild.
    public enum NodeTypeEnum { Root, Parent, FirstChild, LastChild, FirstSibling, LastSibling, PrevSibling, NextSibling, PreviousSibling = PrevSibling, Data = 8 }

    public struct CellRange
    {
        readonly int r1, c1, r2, c2, rowCount, colCount;
        internal CellRange(int r1, int c1, int r2, int c2, int rowCount, int colCount)
        { this.r1 = r1; this.c1 = c1; this.r2 = r2; this.c2 = c2; this.rowCount = rowCount; this.colCount = colCount; }
        public int TopRow => r1;
        public int BottomRow => r2;
        public int LeftCol => c1;
        public int RightCol => c2;
        public bool IsValid => r1 >= 0 && c1 >= 0 && r2 < rowCount && c2 < colCount;
        internal bool Same(CellRange o) => r1 == o.r1 && c1 == o.c1 && r2 == o.r2 && c2 == o.c2;
    }

    public class RangeEventArgs : EventArgs
    {
        public RangeEventArgs(CellRange oldRange, CellRange newRange) { OldRange = oldRange; NewRange = newRange; }
        public CellRange OldRange { get; }
        public CellRange NewRange { get; }
    }
    public delegate void RangeEventHandler(object sender, RangeEventArgs e);

    public class HitTestInfo
    {
        internal HitTestInfo(int row, int column) { Row = row; Column = column; }
        public int Row { get; }
        public int Column { get; }
    }

    public class GridTree
    {
        readonly C1FlexGrid grid;
        int column = -1;
        internal GridTree(C1FlexGrid grid) { this.grid = grid; }
        /// <summary>The column that shows the outline (indent and +/- box); -1 for none.</summary>
        public int Column { get => column; set { column = value; grid.Changed(true); } }
    }

    public class Column
    {
        internal C1FlexGrid grid;
        internal int width = -1;
        internal Column(C1FlexGrid grid) { this.grid = grid; }
        public string Name { get; set; }
        public int Index => grid.Cols.list.IndexOf(this);
    }

    public class ColCollection
    {
        readonly C1FlexGrid grid;
        internal readonly List<Column> list = new List<Column>();
        int fixedCols, defaultSize = 100;
        internal ColCollection(C1FlexGrid grid) { this.grid = grid; list.Add(new Column(grid)); }
        public int Count
        {
            get => list.Count;
            set
            {
                while (list.Count < value) list.Add(new Column(grid));
                if (list.Count > value) list.RemoveRange(value, list.Count - value);
                grid.Changed(true);
            }
        }
        public int Fixed { get => fixedCols; set { fixedCols = value; grid.Changed(true); } }
        public int DefaultSize { get => defaultSize; set { defaultSize = value; grid.Changed(true); } }
        public Column this[int index] => list[index];
        public Column this[string name]
        {
            get
            {
                foreach (Column c in list)
                    if (string.Equals(c.Name, name, StringComparison.OrdinalIgnoreCase)) return c;
                throw new ArgumentException("No column named '" + name + "' in the grid (columns and their names come from ColumnInfo).");
            }
        }
    }

    public class Row
    {
        internal C1FlexGrid grid;          // null once removed from the grid
        internal object[] cells = new object[0];
        internal Dictionary<int, Image> images;
        internal bool isNode, collapsed, selected, hasKids;
        internal int level, index, height = -1;
        Node node;
        internal Row(C1FlexGrid grid) { this.grid = grid; }

        public object this[int col]
        {
            // Getting a column outside the row's stored cells returns null in this stub, including
            // a negative one, where C1FlexGrid throws for a column index out of range.
            get => col >= 0 && col < cells.Length ? cells[col] : null;
            set
            {
                if (col >= cells.Length) Array.Resize(ref cells, col + 1);
                cells[col] = value;
                grid?.Changed(false);
            }
        }
        public int Index => grid == null ? -1 : grid.IndexOf(this);
        public object UserData { get; set; }
        public bool AllowEditing { get; set; } = true;
        public bool ImageAndText { get; set; } = true;
        public TextAlignEnum TextAlign { get; set; } = TextAlignEnum.LeftCenter;
        public bool IsNode { get => isNode; set { isNode = value; grid?.Changed(true); } }
        /// <summary>The row as an outline node; null when the row is not a node.</summary>
        public Node Node => isNode ? (node ?? (node = new Node(this))) : null;
        public bool Selected { get => grid != null && grid.IsRowSelected(this); set => grid?.SetRowSelected(this, value); }
    }

    public class RowCollection : IEnumerable
    {
        readonly C1FlexGrid grid;
        internal readonly List<Row> list;
        readonly bool live;
        int fixedRows, defaultSize = 17;
        internal RowCollection(C1FlexGrid grid, List<Row> list, bool live) { this.grid = grid; this.list = list; this.live = live; }

        public int Count
        {
            get => list.Count;
            set
            {
                Live();
                while (list.Count < value) grid.InsertRow(list.Count);
                if (list.Count > value) grid.RemoveRows(value, list.Count - value);
            }
        }
        public int Fixed { get => fixedRows; set { Live(); fixedRows = value; grid.Changed(true); } }
        public int DefaultSize { get => defaultSize; set { Live(); defaultSize = value; grid.Changed(true); } }
        public Row this[int index] => list[index];
        public Row Add() { Live(); return grid.InsertRow(list.Count); }
        public Row Insert(int index) { Live(); return grid.InsertRow(index); }
        public void RemoveRange(int index, int count) { Live(); grid.RemoveRows(index, count); }
        /// <summary>The selected rows, in grid order (a copy).</summary>
        public RowCollection Selected => grid.SelectedRows();
        public IEnumerator GetEnumerator() { for (int i = 0; i < list.Count; i++) yield return list[i]; }
        void Live() { if (!live) throw new NotSupportedException("This row collection is a read-only list of selected rows."); }
    }

    public class Node
    {
        internal Node(Row row) { Row = row; }
        public Row Row { get; }
        C1FlexGrid Grid => Row.grid;
        int TreeCol => Grid == null ? 0 : Math.Max(Grid.Tree.Column, 0);

        public int Level { get => Row.level; set { Row.level = value; Grid?.Changed(true); } }
        /// <summary>The content of the node's cell in the tree column.</summary>
        public object Data { get => Row[TreeCol]; set => Row[TreeCol] = value; }
        /// <summary>The key of the node: its row's UserData.</summary>
        public object Key { get => Row.UserData; set => Row.UserData = value; }
        public int Children => Grid == null ? 0 : Grid.ChildIndexes(Row.Index).Count;
        public bool Collapsed { get => Row.collapsed; set { Row.collapsed = value; Grid?.Changed(true); } }
        public bool Expanded { get => !Collapsed; set => Collapsed = !value; }
        public Node GetNode(NodeTypeEnum type) => Grid?.GetNode(Row, type);
        public Node AddNode(NodeTypeEnum type, object data)
        {
            if (Grid == null) throw new InvalidOperationException("The node's row is no longer in the grid.");
            return Grid.AddNode(Row, type, data);
        }
        public void RemoveNode() => Grid?.RemoveNode(Row);
        public void EnsureVisible() => Grid?.EnsureNodeVisible(Row);
        public void Select() => Grid?.Select(Row.Index, TreeCol);
    }
}
