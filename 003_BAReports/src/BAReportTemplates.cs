/*
 * Locates report template folders and lists the templates that can be run or edited for the
 * current dataset. Folders come from dataset properties, from the report templates folder, or, for
 * ids whose type starts with "extern:", from per-application registry values under the current
 * dataset's ExternalReports key in HKEY_CURRENT_USER. FindTemplate turns an id into a directory
 * through FindDir and then picks its metadata file name. The listing methods are lazy iterators,
 * so the disk and registry are read only while the caller enumerates.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using dalraRa.Common;
using dalraRa.ReportingCoreBase;
using dalraRa.ReportTemplates;
using dalraRa.Repository;
using Microsoft.Win32;

namespace dalraRa.Reports
{
    public class BAReportTemplates
    {
        /// <summary>
        /// Pairs an install folder with a user folder. Contains, Name and Names look only at the
        /// install side, Create writes only to the user side, and OpenRead prefers a user copy over
        /// the install copy.
        /// </summary>
        private class DualDirectory : FileContainer , IDirectory
		{
            public DualDirectory(FileContainer installDirectory, FileContainer userDirectory)
			{
				InstallDirectory = installDirectory;
				UserDirectory = userDirectory;
			}
			public FileContainer InstallDirectory { get; private set; }
			public FileContainer UserDirectory { get; private set; }
			/// <summary>
			/// The cast requires UserDirectory to implement IDirectory.
			/// </summary>
			string IDirectory.Directory => ((IDirectory)UserDirectory).Directory;

			public override FileContainer Clone()
			{
				// Clones both halves so the copy keeps the same install and user pairing.
				return new DualDirectory(InstallDirectory.Clone(), UserDirectory.Clone());
			}
			public override bool Contains(string name)
			{
				return InstallDirectory.Contains(name);
			}
			public override Stream Create(string name)
			{
				return UserDirectory.Create(name);
			}
			public override string Name => InstallDirectory.Name;
			public override string[] Names => InstallDirectory.Names;
			public override Stream OpenRead(string name)
			{
				return UserDirectory.Contains(name) ? UserDirectory.OpenRead(name) : InstallDirectory.OpenRead(name);
			}
			public override string ToString()
			{
				return UserDirectory.ToString();
			}
		}

        private const string externPrefix = "extern:";
        private const string externPathSeparator = "\\";

		/// <summary>
		/// Returns null only on the extern branch: when there is no registry key, fewer than two
		/// path parts, or no subkey for the application. Every other type gets a container.
		/// </summary>
		private static FileContainer FindDir(TemplateId id)
		{
			if (id.Type.StartsWith(externPrefix))
			{
				var keyExtern = GetExternKey();
				if (keyExtern == null)
				{
					return null;
				}
				// Example: "extern:App\Reports\Sales" splits into [App, Reports, Sales]. App names
				// the registry subkey and Reports\Sales is the relative folder. Because empty
				// entries are removed, "extern:App\" leaves one part and returns null.
				var path = id.Type.Substring(externPrefix.Length).Split(new[] { externPathSeparator }, StringSplitOptions.RemoveEmptyEntries);
				if (path.Length < 2)
				{
					return null;
				}
				var externPath = new string[path.Length - 1];
				Array.Copy(path, 1, externPath, 0, externPath.Length);
				var keyApp = keyExtern.OpenSubKey(path[0]);
				if (keyApp == null)
				{
					return null;
				}
				var installDir = (string)keyApp.GetValue("InstallDir");
				var installPath = Path.Combine(externPath);
				var installAbsolutePath = Path.Combine(installDir, installPath);
				var userDir = (string)keyApp.GetValue("UserDir");
				// The user folder nests the same relative path under HomePath\UserDir, so a user
				// copy sits at the same relative place as the install copy.
				var userAbsolutePath = Path.Combine(Path.Combine(BARepository.HomePath, userDir), installPath);
				return new DualDirectory(new FileBasedFileContainer(installAbsolutePath), new FileBasedFileContainer(userAbsolutePath));
			}
			// Any unlisted type, including the "Custom" and "Standard" headers produced below,
			// resolves to a subfolder of the report templates folder named by id.Name.
			switch (id.Type)
            {
                case "Blank":
                    var prefix = Utilities.GetTemplatePatternsFolderPath();
                    return new FileBasedFileContainer(Path.Combine(prefix, id.Name));
                case "Fusion":
                    return new FileBasedFileContainer(Path.Combine(GetFolderPath("FusionTemplatesDir"), id.Name));
                case "Segmentation":
                    return new FileBasedFileContainer(Path.Combine(GetFolderPath("SegReportTemplatesDir"), id.Name));
                default:
                    return new FileBasedFileContainer(Path.Combine(Utilities.GetReportTemplatesFolderPath(), id.Name));
            }
		}
		/// <summary>
		/// Returns false only when FindDir gives null, which happens only for extern ids. It does
		/// not check that the folder exists.
		/// </summary>
		public static bool FindTemplate(TemplateId id, out FileContainer directory, out string fileName)
		{
			directory = FindDir(id);
			if (directory == null)
			{
				fileName = null;
				return false;
			}

			// A "fusion metadata.xml" file takes precedence over "metadata.xml".
			if (directory.Contains("fusion metadata.xml"))
			{
				fileName = "fusion metadata.xml";
			}
			else
			{
				fileName = "metadata.xml";
			}

			return true;
		}

        /// <summary>
        /// Yields in three groups: patterns (if requested), then the report templates folder, then
        /// the Fusion templates folder. Each header type is one that FindDir can map back to the
        /// folder it came from.
        /// </summary>
        internal static IEnumerable<TemplateHeader> GetRunnableTemplates(bool includePatterns)
        {
            if (includePatterns)
            {
                foreach (var templ in EnumerateTemplates("PatternsDir"))
                {
                    if (templ.Name == "Blank Report")
                        continue;
                    // Patterns are typed "Blank", so FindDir looks them up under the template
                    // patterns folder.
                    yield return new TemplateHeader(templ.Name, "Blank", templ.Category, templ.Title);
                }
            }

			var dir = Utilities.GetReportTemplatesFolderPath();
			foreach (var folder in Directory.EnumerateDirectories(dir))
		    {
			    var meta = FusionReportMetaHeader.FromDirectory(folder);
			    if (meta == null)
			    {
				    continue;
			    }
			    switch (meta.Type)
			    {
				    case "Fusion":
				    case "Custom":
						// Fusion and Custom folders here are both reported as "Custom", with the
						// name also used as the title.
						yield return new TemplateHeader(meta.Name, "Custom", meta.Category, meta.Name);
					    continue;
					case "Standard":
						if (meta.IsSpecial)
						{
							continue;
						}
						yield return new TemplateHeader(meta.Name, meta.Type, meta.Category, meta.Title);
					    continue;
				}
				// Other types are listed only when the folder has a "fusion metadata.xml". The
				// name, category and title are taken from that file, while the type is kept from
				// the folder header.
				if (meta.Directory.Contains("fusion metadata.xml"))
			    {
				    var official = FusionReportMetaHeader.FromFile(meta.Directory, "fusion metadata.xml");
				    yield return new TemplateHeader(official.Name, meta.Type, official.Category, official.Title);
			    }
			}
            foreach (var fit in EnumerateTemplates("FusionTemplatesDir"))
            {
                yield return new TemplateHeader(fit.Name, "Fusion", fit.Category, fit.Title);
            }
		}

		/// <summary>
		/// Lists each file in the DC folder whose extension is ".xml" in any letter case and whose
		/// header parses. The file path is passed as the last header argument.
		/// </summary>
		public static IEnumerable<TemplateHeader> GetEditableDCs()
		{
			var location = GetDCFolder();
			foreach (var xml in Directory.EnumerateFiles(location))
			{
				if (Path.GetExtension(xml).ToLower() != ".xml")
				    continue;
				var meta = FusionReportMetaHeader.FromFile(xml);
				if (meta == null)
				    continue;
			    yield return new TemplateHeader(meta.Name, "Custom", meta.Category, meta.Title, xml);
			}
		}
		public static string GetDCFolder()
		{
			var ds = BAPropertiesUtilities.GetCurrentDatasetProperties();
			var location = (string)ds.GetProperty("DCFolder");
			return location;
		}

        public static IEnumerable<TemplateHeader> GetEditableTemplates()
        {
            // Standard, Fusion and Segmentation templates are offered for editing only when this
            // global flag is set. Custom templates and external templates are always offered.
            var allowStandard = GlobalProperties.EnableEditingSpecialReports;

            var dir = Utilities.GetReportTemplatesFolderPath();
            foreach (var folder in Directory.EnumerateDirectories(dir))
            {
                var meta = FusionReportMetaHeader.FromDirectory(folder);
                if (meta == null)
                {
                    continue;
                }
                switch (meta.Type)
                {
                    case "Fusion":
                    case "Custom":
                        yield return new TemplateHeader(meta.Name, "Custom", meta.Category, meta.Name);
                        continue;
                }
                if (!allowStandard)
                {
                    continue;
                }
                yield return new TemplateHeader(meta.Name, meta.Type, meta.Category, meta.Name);
            }
            if (allowStandard)
            {
                foreach (var fit in EnumerateTemplates("FusionTemplatesDir"))
                {
                    yield return new TemplateHeader(fit.Name, "Fusion", fit.Category, fit.Name);
                }
                foreach (var seg in EnumerateTemplates("SegReportTemplatesDir"))
                {
                    yield return new TemplateHeader(seg.Name, "Segmentation", seg.Category, seg.Name);
                }
            }

            // No key means there are no external templates, so iteration simply ends.
            var key = GetExternKey();
            if (key == null)
            {
                yield break;
            }
            foreach (var appKeyName in key.GetSubKeyNames())
            {
                var appKey = key.OpenSubKey(appKeyName);
                var installDir = (string)appKey.GetValue("InstallDir");
                var userPath = new List<string> { appKeyName };
                // userPath is one shared list that EnumDirsRecursively pushes to and pops from.
                // The join below must run at yield time, before iteration resumes. Example:
                // Install\Reports\Sales holding report.xml under app "App" gives the type
                // "extern:App\Reports\Sales".
                foreach (var templateDir in EnumDirsRecursively(installDir, userPath))
                {
                    var meta = FusionReportMetaHeader.FromDirectory(templateDir);
                    yield return new TemplateHeader(meta.Name, externPrefix + string.Join(externPathSeparator, userPath), meta.Category, meta.Title);
                }
            }
        }

	    private static RegistryKey GetExternKey()
	    {
		    // The key path includes the current dataset id, so external templates are registered
		    // per user and per dataset.
		    var externKeyPath = $"{BARegistryUtilities.BA_KEY_PATH}\\{BARegistryUtilities.BA_DATASETS_KEY_NAME}\\{DatasetUtilities.CurrentDatasetID}\\ExternalReports";
		    return BARegistryUtilities.GetKey(RegistryRoots.HKeyCurrentUser, externKeyPath);
		}

		/// <summary>
		/// Depth-first walk that appends each subfolder name before checking and recursing, then
		/// removes it afterwards. A folder holding report.xml is yielded and is still searched for
		/// nested templates.
		/// </summary>
		private static IEnumerable<string> EnumDirsRecursively(string root, List<string> userPath)
		{
			foreach (var subDir in Directory.EnumerateDirectories(root))
			{
				userPath.Add(Path.GetFileName(subDir));
				if (File.Exists(Path.Combine(subDir, "report.xml")))
				{
					yield return subDir;
				}
				foreach (var sub in EnumDirsRecursively(subDir, userPath))
				{
					yield return sub;
				}
				userPath.RemoveAt(userPath.Count - 1);
			}
		}

	    /// <summary>
	    /// Folders whose header cannot be read are skipped.
	    /// </summary>
	    private static IEnumerable<FusionReportMetaHeader> EnumerateTemplates(string folderProperty)
		{
			var dirName = GetFolderPath(folderProperty);
			foreach (var folder in Directory.EnumerateDirectories(dirName))
			{
				var meta = FusionReportMetaHeader.FromDirectory(folder);
				if (meta == null)
				{
					continue;
				}
				yield return meta;
			}
		}
		private static string GetFolderPath(string folderProperty)
		{
			BARegistryUtilities.CheckDatasetProperty(folderProperty);
			// The property value is cast to string, so it must be a string or null.
			return (string)BARegistryUtilities.GetDatasetProperty(folderProperty);
		}
	}
}
