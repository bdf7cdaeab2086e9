using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Windows.Forms;

namespace dalraRa.Reports
{
    public class ListViewColumnSorter : IComparer
    {
        public int Column { get; set; }
        public SortOrder Order { get; set; }

        public int Compare(object x, object y)
        {
            int compareResult;
            ListViewItem listviewX, listviewY;

            // Cast the objects to be compared to ListViewItem objects
            listviewX = (ListViewItem)x;
            listviewY = (ListViewItem)y;

            // Compare the two items
            ListViewItem.ListViewSubItem xsubItem, ysubItem;

            // Column must be a valid subitem index for every item.
            xsubItem = listviewX.SubItems[Column];
            ysubItem = listviewY.SubItems[Column];

            // Sorting uses each subitem's Tag, not its Text. Tags must be mutually comparable or
            // this throws; a null tag sorts first.
            compareResult = Comparer.Default.Compare(xsubItem.Tag, ysubItem.Tag);
            double doubleX, doubleY;

            if (xsubItem.Tag is string &&
                ysubItem.Tag is string &&
                    double.TryParse(
                        xsubItem.Tag as string, 
                        NumberStyles.Any, 
                        CultureInfo.CurrentCulture, 
                        out doubleX)
                    && double.TryParse(
                        ysubItem.Tag as string, 
                        NumberStyles.Any, 
                        CultureInfo.CurrentCulture, 
                        out doubleY)
                )
            {
                // When both tags parse as numbers in the current culture, the numeric result
                // replaces the text one, so "9" sorts before "10".
                compareResult = Comparer<double>.Default.Compare(doubleX, doubleY);
            }


            // Calculate correct return value based on object comparison
            switch (Order)
            {
                case SortOrder.Descending:
                    // Descending sort is selected, return negative result of compare operation
                    compareResult = -compareResult;
                    break;
                case SortOrder.Ascending:
                    // Ascending sort is selected, return normal result of compare operation
                    break;
                // With SortOrder.None, every pair compares equal.
                default:
                    // Return '0' to indicate they are equal
                    compareResult = 0;
                    break;
            }

            return compareResult;
        }
    }
}
