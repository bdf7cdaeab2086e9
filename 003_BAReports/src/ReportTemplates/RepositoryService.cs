/*
 * Serves report templates, data collection files and report backups through an asynchronous
 * repository interface. Each method does its work synchronously and returns a completed task, and
 * the cancellation token is never consulted. Template lookups go through
 * BAReportTemplates.FindTemplate, and a found container is wrapped in a DirectContainerHandle.
 * Data collection files are addressed by building a path in the data collection folder. The
 * default template name comes from the current dataset's Reports.Fusion subtask, and the pack
 * dialogs turn a chosen file into a folder handle plus a bare file name.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Windows.Forms;
 
using dalraRa.Common;
using dalraRa.ReportTemplates;

namespace dalraRa.Reports.ReportTemplates
{
    using FileBasedFileContainer = dalraRa.ReportingCoreBase.FileBasedFileContainer;
    using FileContainer = dalraRa.ReportingCoreBase.FileContainer;
    
    internal class RepositoryService : IRepositoryService
    {
        public System.Threading.Tasks.Task<IEnumerable<TemplateHeader>> GetRunnableTemplates(System.Threading.CancellationToken? cancellationToken = null)
        {
            // The list is built synchronously with an argument of true, while the wizard's
            // selector passes false for the same call.
            return System.Threading.Tasks.Task.FromResult(BAReportTemplates.GetRunnableTemplates(true));
        }
        
        public System.Threading.Tasks.Task<TemplateId> GetDefaultTemplate(System.Threading.CancellationToken? cancellationToken = null)
        {
            return System.Threading.Tasks.Task.FromResult(this.GetDefaultTemplatePrivate());
        }

        /// <summary>
        /// Reads the Editor.DefaultOverviewTemplate property of the Reports.Fusion subtask and
        /// wraps it as a template name with no further identifying parts. Without that subtask the
        /// result is the default value of TemplateId.
        /// </summary>
        private TemplateId GetDefaultTemplatePrivate()
        {
            var rtask = DatasetUtilities.CurrentDataset.Tasks.FindTaskByID("Reports");
            var subTask = rtask.SubTasks.FindTaskByID("Reports.Fusion");
            if (subTask != null)
            {
                return new TemplateId(subTask.SimpleProperties.GetValueByName("Editor.DefaultOverviewTemplate"), null, null);
            }

            return default(TemplateId);
        }

        public System.Threading.Tasks.Task<IEnumerable<TemplateHeader>> GetEditableTemplates(System.Threading.CancellationToken? cancellationToken = null)
        {
            return System.Threading.Tasks.Task.FromResult(BAReportTemplates.GetEditableTemplates());
        }

        /// <summary>
        /// Creating and opening resolve the same way, so a template that FindTemplate cannot locate
        /// gives a task whose result is null.
        /// </summary>
        public System.Threading.Tasks.Task<FileContainerHandle> CreateTemplate(TemplateId id, System.Threading.CancellationToken? cancellationToken = null)
        {
            return System.Threading.Tasks.Task.FromResult(this.GetTemplateHandle(id));
        }
        
        public System.Threading.Tasks.Task<FileContainerHandle> OpenTemplate(TemplateId id, System.Threading.CancellationToken? cancellationToken = null)
        {
            return System.Threading.Tasks.Task.FromResult(this.GetTemplateHandle(id));
        }

        public System.Threading.Tasks.Task<IEnumerable<TemplateHeader>> GetEditableDCs(System.Threading.CancellationToken? cancellationToken = null)
        {
            return System.Threading.Tasks.Task.FromResult(BAReportTemplates.GetEditableDCs());
        }
        
        public System.Threading.Tasks.Task<FileContainerHandle> OpenDC(TemplateId id, System.Threading.CancellationToken? cancellationToken = null)
        {
            return System.Threading.Tasks.Task.FromResult(this.GetDCHandle(id));
        }

        public System.Threading.Tasks.Task<FileContainerHandle> CreateDC(TemplateId id, System.Threading.CancellationToken? cancellationToken = null)
        {
            return System.Threading.Tasks.Task.FromResult(this.GetDCHandle(id));
        }
        
        /// <summary>
        /// Builds the file path from the name alone, for example a name of Sales gives Sales.xml
        /// inside the data collection folder. The file is not checked for existence, so Create and
        /// Open return the same kind of handle.
        /// </summary>
        private FileContainerHandle GetDCHandle(TemplateId id)
        {
            var directoryPath = BAReportTemplates.GetDCFolder();
            var filePath = Path.Combine(directoryPath, id.Name + ".xml");
            FileContainer fContainer = new dalraRa.ReportTemplates.SingleFileContainer(filePath);
            return new DirectContainerHandle(fContainer);
        }
        
        private FileContainerHandle GetTemplateHandle(TemplateId id)
        {
            FileContainer fContainer;
            string directoryPath;
            if (BAReportTemplates.FindTemplate(id, out fContainer, out directoryPath))
            {
                return new DirectContainerHandle(fContainer);
            }

            return null;
        }
        
        public System.Threading.Tasks.Task<bool> TemplateExists(TemplateId id, System.Threading.CancellationToken? cancellationToken = null)
        {
            return System.Threading.Tasks.Task.FromResult(this.TemplateExistsPrivate(id));
        }

        /// <summary>
        /// Being found is not enough: the container must also list at least one name, so an empty
        /// template folder counts as absent.
        /// </summary>
        private bool TemplateExistsPrivate(TemplateId id)
        {
            FileContainer fContainer;
            string directoryPath;
            return BAReportTemplates.FindTemplate(id, out fContainer, out directoryPath) && fContainer.Names.Any();
        }

        public System.Threading.Tasks.Task<string> BackupTemplate(FileContainer directory, System.Threading.CancellationToken? cancellationToken = null)
        {
            return System.Threading.Tasks.Task.FromResult(this.BackupTemplatePrivate(directory));
        }

        /// <summary>
        /// Hands the container's underlying directory path to the backup routine and returns the
        /// folder the files went to. The cast requires the container to implement IDirectory,
        /// otherwise it throws InvalidCastException.
        /// </summary>
        private string BackupTemplatePrivate(FileContainer directory)
        {
            string outDir;
            ReportUtilities.BackupReportTemplate(((dalraRa.ReportingCoreBase.IDirectory)directory).Directory, out outDir);
            return outDir;
        }

        public bool OpenPackDialog(IntPtr hwndOwner, out FileContainerHandle dirHandle, out string fileName)
        {
            return this.PackDialog(new OpenFileDialog(), hwndOwner, out dirHandle, out fileName);
        }

        public bool SavePackDialog(IntPtr hwndOwner, out FileContainerHandle dirHandle, out string fileName)
        {
            return this.PackDialog(new SaveFileDialog(), hwndOwner, out dirHandle, out fileName);
        }
        
        /// <summary>
        /// Shared by the open and save dialogs, which show only .xml files and are owned by the
        /// given window handle.
        /// </summary>
        private bool PackDialog(System.Windows.Forms.FileDialog dialog, IntPtr hwndOwner, out FileContainerHandle dirHandle, out string fileName)
        {
            dialog.Filter = "Enrichment Pack Files|*.xml";
            bool success = dialog.ShowDialog(new WindowObject(hwndOwner)) == DialogResult.OK;
            if (success)
            {
                // Splits the chosen path, so choosing Packs\a.xml yields a handle on the Packs
                // folder and the file name a.xml.
                dirHandle = new DirectContainerHandle(new FileBasedFileContainer(Path.GetDirectoryName(dialog.FileName)));
                fileName = Path.GetFileName(dialog.FileName);
            }
            else
            {
                // On cancel both outputs are null and the method returns false.
                dirHandle = null;
                fileName = null;
            }

            return success;
        }

        /// <summary>
        /// Opens the built-in blank template by its fixed name and group, so the result is null
        /// when that template cannot be found.
        /// </summary>
        public async System.Threading.Tasks.Task<FileContainerHandle> OpenBlankTemplate(System.Threading.CancellationToken? cancellationToken = null)
        {
            var tid = new TemplateId("Blank Report", "Blank", null);
            return await this.OpenTemplate(tid);
        }
    }
}
