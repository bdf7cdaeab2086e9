/*
 * Shows the report template tree in a wizard and fills it when the control is built outside the
 * designer and a dataset is loaded. The constructor reads the dataset's default overview template
 * setting, loads the runnable templates into the tree, and the TemplatesTreeView property then
 * hands that tree to callers.
 */
using System.ComponentModel;
using System.Windows.Controls;
using dalraRa.ReportingCoreBase;
using FileBasedFileContainer = dalraRa.ReportingCoreBase.FileBasedFileContainer;
using FileContainer = dalraRa.ReportingCoreBase.FileContainer;
using System.Diagnostics.CodeAnalysis;
using dalraRa.Common;
using dalraRa.SharedControls;

namespace dalraRa.Reports.ReportTemplates
{
	/// <summary>
	/// Interaction logic for ReportTemplateSelectorForWizard.xaml
	/// </summary>
	public partial class ReportTemplateSelectorForWizard : UserControl
	{
		public ReportTemplateSelectorForWizard()
		{
			this.InitializeComponent();

			// Skipping this block leaves the tree empty in the designer and when no dataset is
			// present, because the lookups below need the current dataset.
			if (!DesignerProperties.GetIsInDesignMode(this) && DatasetUtilities.IsDatasetAvailable)
			{
				string defaultTemplate = null;

				var rtask = DatasetUtilities.CurrentDataset.Tasks.FindTaskByID("Reports");
				var subTask = rtask.SubTasks.FindTaskByID("Reports.Fusion");
				// When the Reports.Fusion subtask is missing, defaultTemplate stays null and the
				// tree gets no default.
				if (subTask != null)
				{
					defaultTemplate = subTask.SimpleProperties.GetValueByName("Editor.DefaultOverviewTemplate");
				}

				this.templatesTreeView.LoadTemplates(BAReportTemplates.GetRunnableTemplates(false), defaultTemplate);
			}
		}

		public RunnableTemplatesTree TemplatesTreeView
		{
			get
			{
				return this.templatesTreeView;
			}
		}
	}
}
