// The host's part (the map program, ArcMap with Business Analyst) for trying the components, and no more:
// it creates the map program's stand-in application, loads the CSV layers of data/ into the focus map with the BA
// metadata the host would give them, opens a BA project folder, and runs the wizard of a component (named on the
// command line, or picked from a list); after Finish it shows what the component wrote in the project folder.
// With --catalog it plays the catalog's part instead: it lists the active project's reports and hands the ones picked
// to the reports' catalog UI.
//
//   example.exe [ComponentClassName | --catalog] [--projects DIR] [--project NAME] [--set NAME=VALUE]...
// --set gives one of the BA settings the map program keeps (e.g. EnableCrystalReports=false), stored as the string given.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Windows.Forms;
using BAInterfaces;
using dalraRa.Common;
using dalraRa.Repository;
using ESRI.ArcGIS.ArcMapUI;
using ESRI.ArcGIS.Carto;
using ESRI.ArcGIS.Catalog;
using ESRI.ArcGIS.esriSystem;
using ESRI.ArcGIS.Framework;
using ESRI.ArcGIS.Geodatabase;

namespace example
{
    internal static class Program
    {
        private static readonly string ExeFolder = AppDomain.CurrentDomain.BaseDirectory;
        private static ApplicationClass s_app;

        [STAThread]
        private static int Main(string[] args)
        {
            string componentName = null, projectsDir = null, projectName = null;
            bool catalog = false;
            var settings = new List<string[]>();
            for (int i = 0; i < args.Length; i++)
            {
                if (args[i] == "--projects" && i + 1 < args.Length)
                    projectsDir = args[++i];
                else if (args[i] == "--project" && i + 1 < args.Length)
                    projectName = args[++i];
                else if (args[i] == "--catalog")
                    catalog = true;
                else if (args[i] == "--set" && i + 1 < args.Length && args[i + 1].IndexOf('=') > 0)
                    settings.Add(args[++i].Split(new[] { '=' }, 2));
                else if (args[i].StartsWith("--"))
                {
                    Console.Error.WriteLine("usage: example.exe [ComponentClassName | --catalog] [--projects DIR] [--project NAME] [--set NAME=VALUE]...");
                    return 1;
                }
                else
                    componentName = args[i];
            }

            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);

            // The map program with its layers.
            s_app = new ApplicationClass();
            UtilitiesDesktop.SetApplication(s_app);
            LoadLayers(Path.Combine(ExeFolder, "data"));

            // The BA project folder and the active project.
            if (string.IsNullOrEmpty(projectsDir))
                projectsDir = Environment.GetEnvironmentVariable("BA_REPOSITORY");
            if (string.IsNullOrEmpty(projectsDir))
                projectsDir = Path.Combine(ExeFolder, "BA Projects");
            BARepository.Default = new BARepository(Path.GetFullPath(projectsDir));
            BAPropertiesUtilities.GetBAGlobalProperties().SetProperty("ActiveProject", projectName ?? "Default Project");
            foreach (string[] setting in settings)
                BAPropertiesUtilities.GetBAGlobalProperties().SetProperty(setting[0], setting[1]);
            // The report templates the example ships go into the repository's templates folder.
            foreach (string template in Directory.GetDirectories(Path.Combine(ExeFolder, "data", "Report Templates")))
                foreach (string file in Directory.GetFiles(template))
                    File.Copy(file, Path.Combine(Directory.CreateDirectory(Path.Combine(BARepository.Default.ReportTemplatesFolder.Path, Path.GetFileName(template))).FullName, Path.GetFileName(file)), true);
            if (catalog)
                return ShowCatalog(projectName ?? "Default Project");

            List<Assembly> parts = LoadParts();
            if (componentName != null)
            {
                // Only the types of that name are looked into: Mono refuses a class for good once one of its fields'
                // types (a WPF control) failed to load, and the component may name such a page.
                List<Type> named = parts.SelectMany(TypesOf)
                    .Where(t => t.FullName == componentName || string.Equals(t.Name, componentName, StringComparison.OrdinalIgnoreCase))
                    .Where(t => IsConcrete(t, typeof(BaseComponent))).ToList();
                Type type = named.FirstOrDefault(t => t.FullName == componentName || t.Name == componentName) ?? named.FirstOrDefault();
                if (type == null)
                {
                    Console.Error.WriteLine("No component named " + componentName + "; run without arguments to list them.");
                    return 1;
                }
                return RunComponent(type);
            }

            List<Type> components = parts.SelectMany(TypesOf)
                .Where(t => IsConcrete(t, typeof(BaseComponent)))
                .OrderBy(t => t.FullName).ToList();
            Dictionary<Type, string> captions = ListComponentsAndCategories(parts, components);
            return ShowPicker(components, captions);
        }

        /// <summary>Each CSV of the folder becomes a feature layer of the focus map, with the BA metadata of its role.</summary>
        private static void LoadLayers(string folder)
        {
            if (!Directory.Exists(folder))
            {
                Console.Error.WriteLine("No data folder: " + folder);
                return;
            }
            IMap map = ((IMxDocument)s_app.Document).FocusMap;
            foreach (string path in Directory.GetFiles(folder, "*.csv").OrderByDescending(p => p))
            {
                var layer = new FeatureLayerClass();
                layer.FeatureClass = new FeatureClassCsv(path);
                IPropertySet md = ((IMetadata)layer).Metadata;
                switch (Path.GetFileNameWithoutExtension(path).ToLowerInvariant())
                {
                    case "stores":
                        md.SetProperty("Esri/BusinessAnalyst/LayerType", "Target");
                        md.SetProperty("Esri/BusinessAnalyst/IDField", "STORE_ID");
                        md.SetProperty("Esri/BusinessAnalyst/NameField", "NAME");
                        break;
                    case "customers":
                        md.SetProperty("Esri/BusinessAnalyst/LayerType", "esriAnalysisLayer");
                        md.SetProperty("Esri/BusinessAnalyst/LinkField", "STORE_ID");
                        break;
                    case "trade_areas":
                        md.SetProperty("Esri/BusinessAnalyst/LayerType", "Trade_Area");
                        md.SetProperty("Esri/BusinessAnalyst/StoreIDField", new object[] { "STORE_ID" });
                        break;
                    case "block_groups":
                        md.SetProperty("Esri/BusinessAnalyst/LayerType", "BDS");
                        break;
                }
                map.AddLayer(layer);   // added on top: loading in reverse keeps the files' order in the map
            }
        }

        /// <summary>The parts' assemblies: BACommonPages, BAReports, and BAPCAExtension if it lies beside the exe.</summary>
        private static List<Assembly> LoadParts()
        {
            var parts = new List<Assembly>();
            foreach (string name in new[] { "BACommonPages", "BAReports", "BAPCAExtension" })
            {
                string file = Path.Combine(ExeFolder, name + ".dll");
                if (!File.Exists(file))
                    continue;
                try { parts.Add(Assembly.LoadFrom(file)); }
                catch (Exception ex) { Console.Error.WriteLine("Cannot load " + name + ": " + ex.Message); }
            }
            return parts;
        }

        private static IEnumerable<Type> TypesOf(Assembly assembly)
        {
            try { return assembly.GetTypes(); }
            catch (ReflectionTypeLoadException ex) { return ex.Types.Where(t => t != null); }
        }

        /// <summary>Whether the type is a concrete class deriving from the base; false for a type Mono cannot load
        /// (one holding WPF controls, which do not exist under Mono).</summary>
        private static bool IsConcrete(Type t, Type baseType)
        {
            try { return t.IsClass && !t.IsAbstract && baseType.IsAssignableFrom(t); }
            catch (TypeLoadException) { return false; }
        }

        /// <summary>Prints the components and analysis categories; returns each component's caption.</summary>
        private static Dictionary<Type, string> ListComponentsAndCategories(List<Assembly> parts, List<Type> components)
        {
            var captions = new Dictionary<Type, string>();
            Console.WriteLine("Components:");
            foreach (Type t in components)
            {
                string category, caption;
                try
                {
                    var c = (BaseComponent)Activator.CreateInstance(t, true);
                    category = c.Category;
                    caption = c.Caption;
                }
                catch (Exception ex)
                {
                    category = "?";
                    caption = "(cannot create: " + Inner(ex).Message + ")";
                }
                captions[t] = caption;
                Console.WriteLine("  {0}\t{1}\t{2}", t.FullName, category, caption);
            }

            // Analysis categories: found by name, as the type may not exist.
            Type baseCategory = AppDomain.CurrentDomain.GetAssemblies().SelectMany(TypesOf)
                .FirstOrDefault(t => t.FullName == "dalraRa.Common.BaseCategoryObject");
            Console.WriteLine("Analysis categories:");
            if (baseCategory == null)
            {
                Console.WriteLine("  (none: there is no dalraRa.Common.BaseCategoryObject)");
                return captions;
            }
            foreach (Type t in parts.SelectMany(TypesOf).Where(t => IsConcrete(t, baseCategory)).OrderBy(t => t.FullName))
            {
                string text;
                try
                {
                    object o = Activator.CreateInstance(t, true);
                    text = Member(o, "Category", "CATEGORY") + "\t" + Member(o, "Caption", "CAPTION");
                }
                catch (Exception ex) { text = "?\t(cannot create: " + Inner(ex).Message + ")"; }
                Console.WriteLine("  {0}\t{1}", t.FullName, text);
            }
            return captions;
        }

        /// <summary>The first public or protected property or field of the given names, as text.</summary>
        private static string Member(object o, params string[] names)
        {
            const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.FlattenHierarchy;
            foreach (string name in names)
            {
                PropertyInfo p = o.GetType().GetProperty(name, flags);
                if (p != null && p.GetIndexParameters().Length == 0)
                    return Convert.ToString(p.GetValue(o, null));
                FieldInfo f = o.GetType().GetField(name, flags);
                if (f != null)
                    return Convert.ToString(f.GetValue(o));
            }
            return "";
        }

        private static Exception Inner(Exception ex)
        {
            return ex is TargetInvocationException && ex.InnerException != null ? ex.InnerException : ex;
        }

        /// <summary>A window listing the components; Run runs the one picked. Returns the last run's exit code.</summary>
        private static int ShowPicker(List<Type> components, Dictionary<Type, string> captions)
        {
            int exitCode = 0;
            var list = new ListBox();
            var run = new Button { Text = "Run", Name = "runButton" };
            foreach (Type t in components)
                list.Items.Add(t.Name + "  -  " + captions[t]);
            if (components.Count > 0)
                list.SelectedIndex = 0;
            else
                list.Items.Add("(no components found in the parts beside example.exe)");
            run.Enabled = components.Count > 0;
            EventHandler runPicked = (s, e) =>
            {
                if (list.SelectedIndex >= 0 && list.SelectedIndex < components.Count)
                    exitCode = RunComponent(components[list.SelectedIndex]);
            };
            run.Click += runPicked;
            list.DoubleClick += runPicked;
            RunListWindow("Business Analyst components", list, run);
            return exitCode;
        }

        /// <summary>Runs a window of the list with the buttons under it (the last one answers Enter) and Close, which
        /// (or Escape) ends it.</summary>
        private static void RunListWindow(string title, ListBox list, params Button[] buttons)
        {
            var form = new Form { Text = title, ClientSize = new Size(520, 400), StartPosition = FormStartPosition.CenterScreen };
            list.Location = new Point(8, 8);
            list.Size = new Size(504, 346);
            list.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            list.IntegralHeight = false;
            var close = new Button { Text = "Close" };
            close.Click += (s, e) => form.Close();
            int right = 512;
            foreach (Button button in buttons.Concat(new[] { close }).Reverse())
            {
                button.Location = new Point(right - button.Width, 364);
                button.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
                right -= button.Width + 6;
            }
            form.Controls.Add(list);
            form.Controls.AddRange(buttons);
            form.Controls.Add(close);
            form.AcceptButton = buttons.Last();
            form.CancelButton = close;
            Application.Run(form);
        }

        /// <summary>The catalog's part for the project's reports (the report folders of its Reports folder): Export,
        /// Properties, Export data and Open hand the reports picked to the reports' catalog UI, as the catalog hands them
        /// (an IEnumGxObject of report items; Properties and Open take the first).</summary>
        private static int ShowCatalog(string projectName)
        {
            var reports = (BAFolder)BARepository.Default.GetProject(projectName).ReportsFolder;
            List<BAReportItem> items = reports.Children.OfType<BAReportItem>().Where(r => Directory.Exists(r.FullName)).ToList();
            Console.WriteLine("Reports of " + reports.Path + ":");
            var list = new ListBox { SelectionMode = SelectionMode.MultiExtended };
            foreach (BAReportItem item in items)
            {
                Console.WriteLine("  " + item.Name);
                list.Items.Add(item.Name);
            }
            if (items.Count > 0)
                list.SelectedIndex = 0;
            IBAReportsCatalogUI ui = new dalraRa.Reports.BAReportsCatalogUI();
            Func<string, Action<BAReportItem[]>, Button> action = (text, act) =>
            {
                var button = new Button { Text = text, Width = 90, Enabled = items.Count > 0 };
                button.Click += (s, e) =>
                {
                    BAReportItem[] picked = list.SelectedIndices.Cast<int>().Select(i => items[i]).ToArray();
                    if (picked.Length == 0)
                        return;
                    int logged = dalraRa.StandInLog.Entries.Count;
                    Console.WriteLine(text + " " + string.Join(", ", picked.Select(r => r.Name)));
                    try { act(picked); }
                    catch (Exception ex) { MessageBox.Show(Inner(ex).Message, text); }
                    foreach (string entry in dalraRa.StandInLog.Entries.Skip(logged))
                        Console.WriteLine("  " + entry);
                };
                return button;
            };
            RunListWindow("Reports of " + projectName, list,
                action("Export...", picked => ui.ExportReports(new Selection(picked), 0)),
                action("Properties...", picked => ui.DisplayProperties(picked[0], 0)),
                action("Export data...", picked => ui.ExportReportsData(new Selection(picked), 0)),
                action("Open", picked => Console.WriteLine("  opened: " + ui.OpenReport(picked[0].ReportFilename, projectName, s_app))));
            return 0;
        }

        /// <summary>The catalog's selection of report items.</summary>
        private sealed class Selection : IEnumGxObject
        {
            private readonly IGxObject[] m_items;
            private int m_next;
            public Selection(IGxObject[] items) { m_items = items; }
            public void Reset() { m_next = 0; }
            public IGxObject Next() { return m_next < m_items.Length ? m_items[m_next++] : null; }
        }

        /// <summary>Runs the component's wizard; on Finish (OK) prints and shows the files it wrote under the repository.</summary>
        private static int RunComponent(Type type)
        {
            string root = BARepository.Default.Root;
            Dictionary<string, DateTime> before = Snapshot(root);
            BAManagedWizardImpl dlg;
            try
            {
                var component = (BaseComponent)Activator.CreateInstance(type, true);
                dlg = new BAManagedWizardImpl(component, s_app, new PropertySetClass());
                dlg.ShowDialog();
            }
            catch (Exception ex)
            {
                ex = Inner(ex);
                Console.WriteLine(type.FullName + " failed: " + ex);
                ShowText(type.Name + ": error", type.FullName + " failed:\r\n" + ex);
                return 1;
            }

            if (dlg.DialogResult != DialogResult.OK)
            {
                string text = dlg.Error != null ? "Error: " + dlg.Error : "Cancelled";
                Console.WriteLine(text);
                return 1;
            }

            var report = new StringBuilder();
            report.AppendLine(type.FullName + ": finished.");
            report.AppendLine("Files written or changed under " + root + ":");
            Dictionary<string, DateTime> after = Snapshot(root);
            int count = 0;
            foreach (KeyValuePair<string, DateTime> file in after.OrderBy(f => f.Key))
            {
                DateTime old;
                if (before.TryGetValue(file.Key, out old) && old == file.Value)
                    continue;
                count++;
                report.AppendLine();
                report.AppendLine("== " + file.Key.Substring(root.Length).TrimStart(Path.DirectorySeparatorChar) + (before.ContainsKey(file.Key) ? " (changed)" : " (new)"));
                byte[] bytes = File.ReadAllBytes(file.Key);
                if (bytes.Contains((byte)0))
                    report.AppendLine("(binary, " + bytes.Length + " bytes)");
                else
                    report.AppendLine(Encoding.UTF8.GetString(bytes).TrimEnd());
            }
            if (count == 0)
                report.AppendLine("(none)");
            report.AppendLine();
            report.AppendLine("What the stand-ins were asked:");
            foreach (string entry in dalraRa.StandInLog.Entries)
                report.AppendLine("  " + entry);
            Console.WriteLine(report);
            ShowText(type.Name + ": result", report.ToString());
            return 0;
        }

        private static Dictionary<string, DateTime> Snapshot(string root)
        {
            if (!Directory.Exists(root))
                return new Dictionary<string, DateTime>();
            return Directory.GetFiles(root, "*", SearchOption.AllDirectories).ToDictionary(f => f, File.GetLastWriteTimeUtc);
        }

        private static void ShowText(string title, string text)
        {
            var form = new Form { Text = title, ClientSize = new Size(640, 480), StartPosition = FormStartPosition.CenterScreen };
            var box = new TextBox
            {
                Multiline = true, ReadOnly = true, ScrollBars = ScrollBars.Both, WordWrap = false, Dock = DockStyle.Fill,
                Font = new Font(FontFamily.GenericMonospace, 9f), Text = text.Replace("\r\n", "\n").Replace("\n", "\r\n")
            };
            form.Controls.Add(box);
            form.Shown += (s, e) => box.Select(0, 0);
            form.ShowDialog();
        }
    }
}
