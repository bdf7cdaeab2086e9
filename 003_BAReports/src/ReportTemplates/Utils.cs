/*
 * Backs up a report template folder into a sibling backup tree before the template is replaced.
 * The fixed report files are moved out of the folder, and the static images named in the
 * template's metadata are copied, leaving them in place.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Diagnostics.CodeAnalysis;

using dalraRa.Repository;
using dalraRa.ReportTemplates;
using dalraRa.Common;

using FileContainer = dalraRa.ReportingCoreBase.FileContainer;
using FileBasedFileContainer = dalraRa.ReportingCoreBase.FileBasedFileContainer;

namespace dalraRa.Reports.ReportTemplates
{
    internal class Utils
    {
        /// <summary>
        /// Returns with backupDirectory null when the folder is missing or empty, otherwise sets it
        /// to the backup folder that was used.
        /// </summary>
        internal static void BackupReportTemplate(string targetDirectory, out string backupDirectory)
        {
            backupDirectory = null;
            if (!Directory.Exists(targetDirectory) || Win32.PathIsDirectoryEmpty(targetDirectory))
            {
                return;
            }

            string baseDirectory = BARepository.Default.ReportTemplatesFolder.Path + "_backup";
            int indexSuffix = 1;
            // Trailing backslashes are trimmed first, otherwise GetFileName would return an empty
            // name for a path such as Templates\Sales\.
            string templateFolderName = Path.GetFileName(targetDirectory.TrimEnd('\\'));
            backupDirectory = Path.Combine(baseDirectory, templateFolderName);
            // Picks the first unused name, for example Sales, then Sales_backup1, then
            // Sales_backup2, so an earlier backup is never written into.
            while (Directory.Exists(backupDirectory))
            {
                backupDirectory = Path.Combine(baseDirectory, templateFolderName + "_backup" + indexSuffix);
                indexSuffix++;
            }

            string[] filesToMove = { "report.xml", "metadata.xml", "calc_summs.bds", "objects.xml", "ReportTemplate.rpt" };
            ////Images as well

            var imagesToMove = new List<string>();
            try
            {
                // If the metadata cannot be read, the exception is swallowed and no images are
                // copied, but the fixed files are still moved.
                var fusionMeta = FusionReportMeta.Deserialize(new ReportingCoreBase.FileBasedFileContainer(targetDirectory), null);
                foreach (StaticImageMeta imgMeta in fusionMeta.StaticImages)
                {
                    imagesToMove.Add(imgMeta.Name);
                }
            }
            catch
            {
                ////Do nothing
            }

            if (!Directory.Exists(backupDirectory))
            {
                Directory.CreateDirectory(backupDirectory);
            }

            foreach (var file in filesToMove.Select(f => new { FileName = f, Move = true })
                .Concat(imagesToMove.Select(f => new { FileName = f, Move = false})))
            {
                string sourcePath = Path.Combine(targetDirectory, file.FileName);
                if (!File.Exists(sourcePath))
                {
                    continue;
                }

                // Image names may include a subfolder, so the target's own parent folder is
                // created as needed, not just the backup root.
                string targetPath = Path.Combine(backupDirectory, file.FileName);
                var targetDirPath = Path.GetDirectoryName(targetPath);
                if (!Directory.Exists(targetDirPath))
                {
                    Directory.CreateDirectory(targetDirPath);
                }

                try
                {
                    if (file.Move)
                    {
                        File.Move(sourcePath, targetPath);
                    }
                    else
                    {
                        File.Copy(sourcePath, targetPath);    
                    }
                }
                catch
                {
                    // If the move or copy fails, one plain copy is tried instead, and if that also
                    // fails the file is skipped without any error reaching the caller.
                    try
                    {
                        File.Copy(sourcePath, targetPath);
                    }
                    catch
                    {
                        ////Do nothing
                    }
                }
            }
        }
    }
}
