// Stand-in for the product's shared WPF controls (dalraRa.SharedControls): a list that groups its items
// by category and filters them by text. WPF is compiled here, never run (no WPF under Mono).
using System.Windows.Controls;
using WinForms = System.Windows.Forms;


namespace dalraRa.SharedControls
{
    public enum CategorizedViewMode { Linear, Categorized }

    /// <summary>What a filter text is matched against: a category and the item's text.</summary>
    public interface IFilterInfo
    {
        string Category { get; }
        string Text { get; }
    }

    public class FilterInfo : IFilterInfo
    {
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
        public bool MatchCase { get; set; }
        public string Filter { get { return FilterString; } }
    }
}
