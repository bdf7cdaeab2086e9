/*
 * Implements the wizard page for managing report templates on top of the shared manage-page
 * behavior. It lists the templates folder and offers create, modify and rename actions, plus a
 * special-template action when the global setting allows it, and passes rename and delete on to
 * the template utilities. Before leaving the page for a modify action, it checks that a custom
 * template's source still exists: a pattern folder for older versions, or a .bds file for 3.x. For
 * a missing .bds file it lets the user pick a new one and saves that path into the metadata. When
 * navigation goes ahead, it resets the shared parent page stack to this page.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using System.IO;
using ESRI.ArcGIS.esriSystem;
using dalraRa.Common;
using dalraRa.Repository;
using dalraRa.ReportingRuntime;
using dalraRa.CommonPages;
using BAInterfaces;

namespace dalraRa.Reports
{
	[ComVisible(true)]
	[Guid("9A461EA0-DF26-4461-B5A9-25E3C3E18F54")]
	public class TemplateManagePage : BaseManagePage
	{
		/// <summary>
		/// Shared with later wizard pages through ParentPages; OnNext empties it and leaves only
		/// this page in it.
		/// </summary>
		Stack m_ParentPagesStack = new Stack();
		/// <summary>
		/// Stays null until ShowSpecialReports reads the global setting for the first time.
		/// </summary>
		bool? showSpecialReports = null;
		public TemplateManagePage()
		{
			// this means that showButton is disabled
			enableShowButton = false;
		}

		[WizardParamProperty(CustomName="ReturnToEditor")]
		public bool BackToEditor
		{
			// Published to the wizard as ReturnToEditor; this page never asks to return.
			get { return false; }			
		}

		[WizardParamProperty(CustomName="ParentPages")]
		public Stack ParentPages
		{
			get { return m_ParentPagesStack; }
			set
			{
				// A null assignment is ignored, so the stack reference is never null.
				if (value != null)
				{
					m_ParentPagesStack = value;
				}
			}
		}

		public override bool OnNext()
		{
			// check the template source only when a template is modified
			if (ManageAction == (int)DatasetActions.Modify)
			{
				BAReportTemplateItem item = SelectedItem as BAReportTemplateItem;
				if (item != null && item.Metadata != null)
				{
					// Only non-special custom templates have a source to verify; standard and
					// special templates go straight to the stack reset.
					if (!item.Metadata.TemplateInfo.IsSpecial && item.Metadata.TemplateInfo.Type == esriBAReportTemplateType.esriBAReportTemplateCustom)
					{
						var info = item.Metadata;						

						if (info.TemplateInfo.Version != esriBAReportTemplateVersion.esriBAReportTemplateVersion3x)
						{
							// version is 2 or 2.5 - pattern
							// the pattern name is retrieved from the metadata parameters
							string pattern = null;
							try
							{
								// A COMException from this lookup counts as a missing pattern
								// entry, shows an error and keeps the user on the page.
								pattern = ((SessionParameters)info).Parameters.GetProperty("Custom reports.PatternSelectPage.SelectedPatternName") as string;
							}
							catch (System.Runtime.InteropServices.COMException)
							{
								MessageBox.Show(RMW.GetStr("IDS_PATTERN_ENTRY_NOT_FOUND", this), WizardUtilities.BAMessageBoxTitle, MessageBoxButtons.OK, MessageBoxIcon.Error);
								return false;
							}
							// The patterns folder is tried first, then the repository's report
							// templates folder; navigation is blocked only when neither one
							// contains the pattern directory.
							string pattenPath = System.IO.Path.Combine(Utilities.GetTemplatePatternsFolderName(), pattern);
							if (!Directory.Exists(pattenPath))
							{
								pattenPath = System.IO.Path.Combine(BARepository.Default.ReportTemplatesFolder.Path, pattern);
							}

							if (!Directory.Exists(pattenPath))
							{
								MessageBox.Show(String.Format(RMW.GetStr("IDS_PATTERN_NOT_FOUND", this), pattern), WizardUtilities.BAMessageBoxTitle, MessageBoxButtons.OK, MessageBoxIcon.Error);
								return false;
							}
						}
						else
						{
							// version is 3.x - .bds
							// BDS location is stored in metadata because it needed at template edit
							// there will be a check if it exists and if not look for it
							if (!System.IO.File.Exists(info.TemplateInfo.BdsFileName))
							{
								// Searches by file name alone, so a .bds moved to another folder
								// can still be offered; the first match, or null when there is
								// none, seeds the locate dialog.
								string newBdsName = ReportFrameworkUtilities.FindBds(System.IO.Path.GetFileName(info.TemplateInfo.BdsFileName)).FirstOrDefault();
								if (LocateBdsFileForm.Show(ref newBdsName) == DialogResult.OK)
								{
									// The new path is saved into the metadata in its folder, so
									// the next check finds the file; cancelling the dialog keeps
									// the user on this page.
									info.TemplateInfo.BdsFileName = newBdsName;
									info.Serialize(info.FolderPath);
								}
								else
								{
									return false;
								}
							}
						}
					}
				}
			}

			// Reached for every action, and for modify only after the source checks pass.
			m_ParentPagesStack.Clear();
			m_ParentPagesStack.Push(this);

			return base.OnNext();
		}

		protected override void WriteResults(IPropertySet propertySet)
		{
			base.WriteResults(propertySet);

			if (propertySet == null)
			{
				return;
			}

			// Written under a result name that differs from the property, using the cached global
			// setting, after the base results.
			propertySet.SetProperty("EnableEditingNonCustomReports", ShowSpecialReports);
		}
		protected override void SpecializeDialog()
		{
			groupBox1.Text = RMW.GetStr("IDS_TEMPLATES", this);		

			// The instruction text is two resource strings joined together.
			label1.Text = RMW.GetStr("IDS_SELECT_ONE_OR_MORE4", this) + RMW.GetStr("IDS_OTE_THAT_YOU_CANNOT2", this);
            MSG_ALL_ITEMS_WILL_BE_DELETED = RMW.GetStr("IDS_MSG_MANAGE_TEMPLATES_DELETE", typeof(TemplateManagePage));
		}

		protected override IBAFolder Folder(IBAProject project)
		{
			return ReportTemplateUtilities.GetItemsFolder();
		}

		protected override ManageActionClass[] ItemsActions
		{
			get
			{
				// Actions are built in display order; the fourth is added only when special
				// reports are enabled and uses DatasetActions.None with a literal caption rather
				// than a resource string.
				ArrayList actions = new ArrayList();
				actions.Add(new ManageActionClass(RMW.GetStr("IDS_CREATE4", this),
					DatasetActions.Create, true, false, false, true));
				actions.Add(new ManageActionClass(RMW.GetStr("IDS_MODIFY_TEMPLATE_ACTION_TITLE", this),
					DatasetActions.Modify, false, false));
				actions.Add(new ManageActionClass(RMW.GetStr("IDS_RENAME_OR_EDIT", this),
					DatasetActions.Rename, false, false));
				if (ShowSpecialReports)
				{
					actions.Add(new ManageActionClass("Create special template",
					DatasetActions.None, true, false));
				}

				ManageActionClass[] result = new ManageActionClass[actions.Count];
				actions.CopyTo(result);
				return result;
			}
		}

		protected override DialogResult ShowRenameDialog(string name, string comments, IBAFolder folder, 
			out string newName, out string newTitle)
		{
			// Looks the item up in the templates folder, not the folder argument, to prefill the
			// dialog with the stored title.
			IBAFolder reportsBaseFolder = ReportTemplateUtilities.GetItemsFolder();
			IBAFolderItem folderItem = reportsBaseFolder.GetItem(name, Utilities.GetProjectProperty());
			BAReportTemplateItem item = folderItem as BAReportTemplateItem;
			string title = item.Metadata.TemplateInfo.Title;

			ReportNameTitleDlg dlg = new ReportNameTitleDlg(name, title);
			DialogResult result = dlg.ShowDialog();
			// Name and title are returned even when the dialog is cancelled; the caller decides
			// from the dialog result.
			newName = dlg.ReportName;
			newTitle = dlg.ReportTitle;

			return result;
		}

		protected override void RenameItem(string itemName, string newName, 
			string newTitle, string projectName)
		{
			ReportTemplateUtilities.RenameItem(itemName, newName, newTitle, m_application);
		}

		protected override void DeleteItems(string[] names, string projectName)
		{
			ReportTemplateUtilities.DeleteItems(names, m_application);
		}

		#region Properties
		private bool ShowSpecialReports
		{
			get
			{
				// Read once per page instance, so a later change to the global setting does not
				// affect an open page.
				if (!showSpecialReports.HasValue)
				{
					showSpecialReports = GlobalProperties.EnableEditingSpecialReports;
				}
				return showSpecialReports.Value;
			}
		}
		#endregion 

		#region Windows Form Designer generated code

		/// <summary>
		/// Applies the localized layout resources to the page.
		/// </summary>
		private void InitializeComponent()
		{
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(TemplateManagePage));
            this.SuspendLayout();
            // 
            // $this
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Name = "TemplateManagePage";
            this.ResumeLayout(false);

		}
		#endregion
	}
}
