// Stand-in for the product's shared WPF controls (dalraRa.SharedControls): a list that groups its items
// by category and filters them by text. WPF is compiled here, never run (no WPF under Mono).
using System.Windows.Controls;
using WinForms = System.Windows.Forms;


namespace dalraRa.SharedControls
{
    public enum CategorizedViewMode { Linear, Categorized, Collapsed, Flat = Linear, Tree = Categorized, ListAllReverseOrder = Linear, TreeBoth = Categorized }

    /// <summary>What a filter text is matched against: a category and the item's text.</summary>
    public interface IFilterInfo
    {
        string Category { get; }
        string Text { get; }
    }

    public class FilterInfo : IFilterInfo
    {
        /// <summary>How long a filter text must be before it is matched against categories too.</summary>
        public static int MinFilterLengthToCheckKeyword = 3;

        public FilterInfo(string category, string text)
        {
            Category = category;
            Text = text;
        }

        public string Category { get; private set; }
        public string Text { get; private set; }
    }

    public abstract class CategorizedView : ListBox
    {
        public CategorizedViewMode Mode { get; set; }

        /// <summary>The text the items are filtered by.</summary>
        public string Filter { get; set; }

        public new event System.EventHandler SelectionChanged;

        protected override void OnSelectionChanged(SelectionChangedEventArgs e)
        {
            base.OnSelectionChanged(e);
            if (SelectionChanged != null)
                SelectionChanged(this, System.EventArgs.Empty);
        }

        protected abstract object[] GetCategory(object item);
        protected abstract object GetItemView(object item);
        protected abstract IFilterInfo GetFilterInfo(object item);
    }
}

namespace dalraRa.SharedControls
{
    /// <summary>A filter text box with a "match case" option.</summary>
    public class FieldsFilterCtrl : WinForms.UserControl
    {
        public delegate void OnFilterChanged(object sender, System.EventArgs e);
        public event OnFilterChanged FilterChanged;

        private readonly WinForms.TextBox m_text = new WinForms.TextBox { Dock = WinForms.DockStyle.Fill };

        public FieldsFilterCtrl()
        {
            Height = 21;
            Controls.Add(m_text);
            m_text.TextChanged += (s, e) => { if (FilterChanged != null) FilterChanged(this, System.EventArgs.Empty); };
        }

        public string FilterString { get { return m_text.Text; } set { m_text.Text = value; } }

        /// <summary>Whether the item passes the filter: its text (or, for a long enough filter, its category)
        /// holds the filter text.</summary>
        public bool CheckString(string text)
        {
            return CheckFilter(text);
        }

        public bool CheckFilter(object item)
        {
            string filter = FilterString;
            if (string.IsNullOrEmpty(filter))
                return true;
            System.StringComparison c = MatchCase ? System.StringComparison.Ordinal : System.StringComparison.OrdinalIgnoreCase;
            IFilterInfo info = item as IFilterInfo;
            string text = info != null ? info.Text : System.Convert.ToString(item);
            if (text != null && text.IndexOf(filter, c) >= 0)
                return true;
            return info != null && filter.Length >= FilterInfo.MinFilterLengthToCheckKeyword
                && info.Category != null && info.Category.IndexOf(filter, c) >= 0;
        }
        public bool MatchCase { get; set; }
        public string Filter { get { return FilterString; } }
    }
}

namespace dalraRa.Controls
{
    using dalraRa.SharedControls;

    /// <summary>How a MultiSelector groups, shows and enables its items.</summary>
    public abstract class ViewCategorizer
    {
        public abstract object[] GetCategory(object item);
        public abstract object GetItemView(object item);
        public abstract bool IsItemEnabled(object item);
    }

    /// <summary>Two lists, the items available and those selected; items are moved between them.</summary>
    public class MultiSelector : UserControl
    {
        private readonly System.Collections.ObjectModel.ObservableCollection<object> m_selected = new System.Collections.ObjectModel.ObservableCollection<object>();

        public MultiSelector()
        {
            m_selected.CollectionChanged += (s, e) => { if (SelectionChanged != null) SelectionChanged(this, System.EventArgs.Empty); };
        }

        public ViewCategorizer Categorizer { get; set; }
        public System.Collections.IEnumerable AvailableItems { get; set; }
        public System.Func<object, object> AvailableItemKeySelector { get; set; }
        public System.Func<object, object> SelectedItemKeySelector { get; set; }
        /// <summary>Makes the selected item from an available one, when they differ.</summary>
        public System.Func<object, object> SelectedItemFactory { get; set; }
        public System.Windows.Media.ImageSource Icon { get; set; }
        public CategorizedViewMode LeftMode { get; set; }
        public CategorizedViewMode RightMode { get; set; }

        /// <summary>The items selected, in their order; a change raises SelectionChanged.</summary>
        public System.Collections.IList SelectedItems { get { return m_selected; } }

        public event System.EventHandler SelectionChanged;

        /// <summary>Shows the available items again after they changed.</summary>
        public void ResetItemsView() { }
    }
}
