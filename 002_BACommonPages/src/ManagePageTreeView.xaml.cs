using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using ESRI.ArcGIS.Catalog;
using dalraRa.Repository;
using dalraRa.Shared;
using dalraRa.SharedControls;

namespace dalraRa.CommonPages
{
    /// <summary>
    /// ManagePageTreeView control - provides functional features of the master file list.
    /// </summary>
    public partial class ManagePageTreeView
    {
        private bool multipleProjects;
        private Dictionary<int, ImageSource> icons = new Dictionary<int, ImageSource>();
        private bool multipleFolders;

        /// <summary>
        /// Construct the ManagePageTreeView coontrol.
        /// </summary>
        public ManagePageTreeView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Gets or sets value indicating whether project grouping is to be performed.
        /// </summary>
        public bool MultipleProjects
        {
            get
            {
                return multipleProjects;
            }
            set
            {
                // Setting the same value again is a no-op, so Mode is recomputed only on a real
                // change.
                if (multipleProjects == value)
                    return;

                multipleProjects = value;
                UpdateMode();
            }
        }

        /// <summary>
        /// Gets or sets value indicating whether folder grouping is to be performed.
        /// </summary>
        public bool MultipleFolders
        {
            get
            {
                return multipleFolders;
            }
            set
            {
                if (multipleFolders == value)
                    return;

                multipleFolders = value;
                UpdateMode();
            }
        }

        private void UpdateMode()
        {
            Mode = multipleFolders || multipleProjects ? CategorizedViewMode.Categorized : CategorizedViewMode.Linear;
        }

        /// <summary>
        /// Provides the category object associated with the given item.
        /// </summary>
        /// <param name="item">Master file item</param>
        /// <returns>Associated category</returns>
        protected override object[] GetCategory(object item)
        {
            // Returning null means no grouping, which matches the Linear mode set by UpdateMode.
            if (!multipleProjects && !multipleFolders)
                return null;

            // There is at most one project and one folder, and the project comes before the folder
            // in the category path.
            List<object> root = new List<object>(2);
            BAFolderItem folderItem = (BAFolderItem)item;
            if (multipleProjects)
            {
                BAProject project = folderItem.Project;
                // An item with no project is grouped by its folder alone. If only project grouping
                // is on, it gets an empty category path.
                if (project != null)
                    root.Add(project);
            }

            if (multipleFolders)
                root.Add(folderItem.Folder);

            return root.ToArray();
        }


        /// <summary>
        /// Gets the view of the item that appears within the tree
        /// </summary>
        /// <param name="item">the underlying master file object</param>
        /// <returns>The view</returns>
        protected override object GetItemView(object item)
        {
            // The item must implement both IGxObjectUI and IGxObject; otherwise the calls below
            // throw.
            IGxObjectUI uiObject = item as IGxObjectUI;
            int handle = uiObject.SmallImage;
            ImageSource image;
            // Each small-image handle is converted to a WPF bitmap once and then reused. Entries
            // are never removed, so the cache grows with every distinct handle seen.
            if (!icons.TryGetValue(handle, out image))
            {
                image = Imaging.CreateBitmapSourceFromHBitmap(
                    (IntPtr)handle,
                    IntPtr.Zero,
                    System.Windows.Int32Rect.Empty,
                    BitmapSizeOptions.FromEmptyOptions());

                icons.Add(handle, image);
            }

            return new ManagePageTreeViewItem(((IGxObject)item).Name, image);
        }

        /// <summary>
        /// Gets data used when filtering is applied.
        /// </summary>
        /// <param name="item">filter item</param>
        /// <returns>data to filter against</returns>
        protected override IFilterInfo GetFilterInfo(object item)
        {
            // Filtering matches against the item's name only.
            return new FilterInfo(null, ((IGxObject)item).Name);
        }

        private void ContextMenu_Opened(object sender, RoutedEventArgs e)
        {
            bool anySelected = SelectedItems.OfType<object>().Any();
            deleteMenuItem.IsEnabled = anySelected;
            // Properties is enabled only when exactly one item is selected. Skip(1).Any() checks
            // for a second item without counting the whole selection.
            propertiesMenuItem.IsEnabled = anySelected && !SelectedItems.OfType<object>().Skip(1).Any();
        }
    }

    internal class ManagePageTreeViewItem
    {
        public ManagePageTreeViewItem(string text, ImageSource icon)
        {
            Icon = icon;
            Text = text;
        }

        public ImageSource Icon { get; private set; }

        public string Text { get; private set; }
    }
}
