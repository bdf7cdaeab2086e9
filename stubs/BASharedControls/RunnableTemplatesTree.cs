// Stand-in for the product's shared WPF template tree (dalraRa.SharedControls.RunnableTemplatesTree) and the template
// names it lists (dalraRa.ReportTemplates.TemplateId / TemplateHeader). WPF is compiled here, never run (no WPF under Mono).
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;
using dalraRa.ReportTemplates;

namespace dalraRa.ReportTemplates
{
    /// <summary>Names a report template: its name, its kind ("Custom", "Fusion", "Blank", "extern:…") and, for a file, its path.
    /// Written as "name|type|path" where a template is kept as text.</summary>
    public struct TemplateId
    {
        public TemplateId(string name, string type, string path)
        {
            Name = name;
            Type = type;
            Path = path;
        }

        public string Name { get; private set; }
        public string Type { get; private set; }
        public string Path { get; private set; }

        public override string ToString()
        {
            return Name + "|" + Type + "|" + Path;
        }

        public static bool TryParse(string text, out TemplateId id)
        {
            string[] parts = text == null ? new string[0] : text.Split('|');
            id = parts.Length == 3 && parts[0].Length > 0 ? new TemplateId(parts[0], parts[1], parts[2].Length > 0 ? parts[2] : null) : default(TemplateId);
            return id.Name != null;
        }

        public static TemplateId Parse(string text)
        {
            TemplateId id;
            if (!TryParse(text, out id))
                throw new System.FormatException("Not a report template: " + text);
            return id;
        }
    }

    /// <summary>A template as a list shows it: its id, category and title.</summary>
    public class TemplateHeader
    {
        public TemplateHeader(string name, string type, string category, string title, string path = null)
        {
            Id = new TemplateId(name, type, path);
            Category = category;
            Title = title;
        }

        public TemplateId Id { get; private set; }
        public string Category { get; private set; }
        public string Title { get; private set; }
    }
}

namespace dalraRa.SharedControls
{
    /// <summary>The templates that can be run, grouped by category; the selected one is named by its id.</summary>
    public class RunnableTemplatesTree : TreeView
    {
        public void LoadTemplates(IEnumerable<TemplateHeader> templates, string defaultTemplate)
        {
            Items.Clear();
            foreach (IGrouping<string, TemplateHeader> category in templates.GroupBy(t => t.Category ?? ""))
            {
                var node = new TreeViewItem { Header = category.Key };
                foreach (TemplateHeader template in category)
                    node.Items.Add(new TreeViewItem { Header = template.Title, Tag = template.Id, IsSelected = template.Id.Name == defaultTemplate });
                Items.Add(node);
            }
        }

        public TemplateId Selected
        {
            get
            {
                var item = SelectedItem as TreeViewItem;
                return item != null && item.Tag is TemplateId ? (TemplateId)item.Tag : default(TemplateId);
            }
            set
            {
                foreach (TreeViewItem node in Items)
                    foreach (TreeViewItem item in node.Items)
                        item.IsSelected = item.Tag is TemplateId && ((TemplateId)item.Tag).Equals(value);
            }
        }
    }
}
