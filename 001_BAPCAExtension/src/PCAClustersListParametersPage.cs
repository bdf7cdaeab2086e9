/*
 * A wizard page that collects three values: whether to edit clusters, whether to create a field
 * list, and the list's name. Its attributes publish these under the keys "EditClusters",
 * "PCA_CreateFieldsList" and "ListName", which PCAClassesComponent.Execute reads. Each name change
 * or checkbox change checks the name against the existing field lists held by a lazily created
 * manager. The result is shown as an error icon and decides whether the wizard's Next button is
 * enabled. DefaultName suggests a free name by adding a number to a base name. Static helpers give
 * resource strings with a fallback and a file dialog filter for .vcd files.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

using ESRI.ArcGIS.esriSystem;

using dalraRa.Common;
using dalraRa.CommonPages;
using BAInterfaces;

namespace dalraRa.Analysis
{
    public class PCAClustersListParametersPage : BaseStaticTextImagePage
    {
        /// <summary>
        /// A wildcard pattern for .vcd files; the same extension appears in
        /// FileDialogFilterForVcdFiles.
        /// </summary>
        public const string FileDialogDefaultExtensionForVcdFiles = "*.vcd";
        /// <summary>
        /// Backing cache for the FieldListManager property; it is null until that property is first
        /// read.
        /// </summary>
        private IFieldListManager __FieldListManager = null;

        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.TextBox tbListName;
        private System.Windows.Forms.ErrorProvider m_errorProvider;
        private CheckBox chbEditClusters;
        private CheckBox chbCreateFieldList;
        private Label label1;
        private SaveFileDialog saveFileDialog1;

        public PCAClustersListParametersPage()
        {
            InitializeComponent();

            Hint = RMW.GetStr("IDS_SMART_VARIABLES_CLUSTER_VARIABLES_OPTIONS_HINT", this);
        }

        /// <summary>
        /// Defaults to false, and its result key matches the "EditClusters" key read by Execute.
        /// </summary>
        [Common.WizardParamProperty(DefaultValue = false)]
        [Common.ResultProperty(LinkedTo = "EditClusters")]
        public bool EditClusters
        {
            get { return this.chbEditClusters.Checked; }
            set { this.chbEditClusters.Checked = value; }
        }

        [Common.WizardParamProperty(DefaultValue = false)]
        [Common.ResultProperty(LinkedTo = "PCA_CreateFieldsList")]
        public bool CreateFieldList
        {
            get { return this.chbCreateFieldList.Checked; }
            set { this.chbCreateFieldList.Checked = value; }
        }

        /// <summary>
        /// No LinkedTo is given, so this result key matches the property name "ListName", which
        /// Execute reads as the list name.
        /// </summary>
        [Common.WizardParamProperty]
        [Common.ResultProperty]
        public string ListName
        {
            get { return this.tbListName.Text; }
            set { this.tbListName.Text = value; }
        }

        public override void Init(object application, IPropertySet wizardParams, IPropertySet resultProperties)
        {
            base.Init(application, wizardParams, resultProperties);

            // Sets a free default name as soon as the page is initialized.
            this.ListName = this.DefaultName();
        }

        public override bool OnLoad()
        {
            bool result = base.OnLoad();

            bool listNameAlreadyExists = false;

            // Runs again on every load because lists may have been created since the name was
            // chosen. A name that is empty or already taken is replaced by a default.
            if (!string.IsNullOrEmpty(this.ListName))
            {
                IFieldListManager fieldManager = this.FieldListManager;

                for (int i = 0; i < fieldManager.GetListsFields.Count; i++)
                {
                    IFieldList existingList = fieldManager.GetListsFields.get_Element(i) as IFieldList;

                    if (existingList.Name == this.ListName)
                    {
                        listNameAlreadyExists = true;
                        break;
                    }
                }
            }

            if (string.IsNullOrEmpty(this.ListName) || listNameAlreadyExists)
            {
                this.ListName = this.DefaultName();
            }
            // Calls the handler directly so the text box state and the Next button match the
            // restored checkbox value.
            this.chbCreateFieldList_CheckedChanged(this.chbCreateFieldList, new EventArgs());
            this.UpdateEnabledStateOfNextButton();
            return result;
        }

        /// <summary>
        /// Starts from IOUtilities.GetNameTemplate of the current name, or "Custom list" when the
        /// name is blank. If that exact name is taken, it adds the smallest free number from 1. For
        /// example, with "Custom list" and "Custom list1" taken it returns "Custom list2". If the
        /// base name itself is free, it is returned unchanged even when numbered names exist.
        /// </summary>
        private string DefaultName()
        {
            string NameTemplate = (this.ListName != null && this.ListName.Trim() != "")
                                    ? IOUtilities.GetNameTemplate(this.ListName)
                                    : GetResourceString("IDS_PCA_DEFAULT_FIELD_LIST_NAME", "Custom list");
            List<string> namesOfSuitableLists = new List<string>();
            IFieldListManager fieldManager = this.FieldListManager;
            for (int i = 0; i < fieldManager.GetListsFields.Count; i++)
            {
                IFieldList existingList = fieldManager.GetListsFields.get_Element(i) as IFieldList;
                if (existingList.Name.StartsWith(NameTemplate))
                {
                    namesOfSuitableLists.Add(existingList.Name);
                }
            }
            int counter = 1;
            if (namesOfSuitableLists.Contains(NameTemplate))
            {
                while (namesOfSuitableLists.Contains(NameTemplate + counter.ToString())) counter++;
                NameTemplate += counter.ToString();
            }
            return NameTemplate;
        }

        /// <summary>
        /// Fails with IDS_FIELDS_LIST_NAME_IS_EMPTY for a null or empty name. Fails with
        /// IDS_FIELDS_LIST_ALREADY_EXISTS when the name exactly matches an existing list, using a
        /// case-sensitive comparison.
        /// </summary>
        private bool IsListNameCorrect(string name, out string errorID)
        {
            errorID = string.Empty;
            bool result = !String.IsNullOrEmpty(name);
            if (result)
            {
                IFieldListManager fieldManager = this.FieldListManager;
                for (int i = 0; i < fieldManager.GetListsFields.Count; i++)
                {
                    IFieldList existingList = fieldManager.GetListsFields.get_Element(i) as IFieldList;
                    if (existingList.Name == name)
                    {
                        result = false;
                        errorID = "IDS_FIELDS_LIST_ALREADY_EXISTS";
                        break;
                    }
                }
            }
            else
            {
                errorID = "IDS_FIELDS_LIST_NAME_IS_EMPTY";
            }
            return result;
        }

        private void UpdateEnabledStateOfNextButton()
        {
            string errorID;
            // A valid name sets a null error, which clears the icon. Next is enabled only while
            // the error text is empty.
            this.m_errorProvider.SetError(this.tbListName, (!IsListNameCorrect(ListName, out errorID)) ? RMW.GetStr(errorID,this) : null);
            // Wizard can be null before the page is attached, and then only the error icon is
            // updated.
            if (Wizard != null) Wizard.EnableNext(String.IsNullOrEmpty(this.m_errorProvider.GetError(this.tbListName)));
        }

        private void m_textBoxListName_TextChanged(object sender, EventArgs e)
        {
            this.UpdateEnabledStateOfNextButton();
        }

        /// <summary>
        /// Creates the factory from a fixed COM CLSID and calls Update only when the manager is
        /// first created; later reads reuse the cached lists. It throws BAException when the
        /// factory or manager cannot be obtained.
        /// </summary>
        private IFieldListManager FieldListManager
        {
            get
            {
                if (this.__FieldListManager == null)
                {
                    Type fieldListManagerType = ComRegistry.GetTypeFromCLSID(new Guid("0D82591D-579C-4be4-806A-05314F94DE8F"));
                    IFieldListManagerFactory factory = Activator.CreateInstance(fieldListManagerType) as IFieldListManagerFactory;
                    if (factory != null)
                    {
                        this.__FieldListManager = factory.GetFieldListManager;
                        this.__FieldListManager.Update();
                    }
                }
                if (this.__FieldListManager == null) throw new Common.BAException(GetResourceString("IDS_PCA_EXCEPTION_MSG_UNABLE_TO_CREATE_FIELD_LIST_MANAGER", "Unable to create FieldListManager"));
                return this.__FieldListManager;
            }
        }

        private void chbCreateFieldList_CheckedChanged(object sender, EventArgs e)
        {
            // The name box can be edited only while a field list is to be created; validation is
            // then run again.
            this.tbListName.Enabled = this.chbCreateFieldList.Checked;
            this.UpdateEnabledStateOfNextButton();
        }

        /// <summary>
        /// Any exception from the resource lookup is swallowed and valueIfAbsent is returned
        /// instead.
        /// </summary>
        public static string GetResourceString(string id, string valueIfAbsent)
        {
            try
            {
                return dalraRa.Common.RMW.GetStr(id, typeof(PCAClustersListParametersPage));
            }
            catch
            {
                return valueIfAbsent;
            }
        }

        public static string FileDialogFilterForVcdFiles
        {
            get
            {
                string VcdFilesTitle = PCAClustersListParametersPage.GetResourceString("IDS_PCA_BROWSE_VCD_FILE_TITLE_FOR_VCD_FILES", "Variable Cluster Definition XML Files");
                string AllXmlFilesTitle = PCAClustersListParametersPage.GetResourceString("IDS_PCA_BROWSE_VCD_FILE_TITLE_FOR_XML_FILES", "XML Files");
                string AllFilesTitle = PCAClustersListParametersPage.GetResourceString("IDS_PCA_BROWSE_VCD_FILE_TITLE_FOR_ALL_FILES", "All Files");
                // The filter is description|pattern pairs in this order: .vcd files, .xml files,
                // all files, for example "... (*.vcd)|*.vcd|XML Files (*.xml)|*.xml|All Files
                // (*.*)|*.*".
                return VcdFilesTitle + " (*.vcd)|*.vcd|" + AllXmlFilesTitle + " (*.xml)|*.xml|" + AllFilesTitle + " (*.*)|*.*";
            }
        }

        /// <summary>
        /// Disposes the components container, which holds the ErrorProvider, then lets the base
        /// page dispose the rest.
        /// </summary>
        protected override void Dispose( bool disposing )
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose( disposing );
        }

        /// <summary>
        /// Designer layout code. It also wires TextChanged and CheckedChanged, which keep the name
        /// validation up to date.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(PCAClustersListParametersPage));
            this.tbListName = new System.Windows.Forms.TextBox();
            this.m_errorProvider = new System.Windows.Forms.ErrorProvider(this.components);
            this.chbEditClusters = new System.Windows.Forms.CheckBox();
            this.chbCreateFieldList = new System.Windows.Forms.CheckBox();
            this.label1 = new System.Windows.Forms.Label();
            this.saveFileDialog1 = new System.Windows.Forms.SaveFileDialog();
            ((System.ComponentModel.ISupportInitialize)(this.bitmapPicBox)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.m_errorProvider)).BeginInit();
            this.SuspendLayout();
            // 
            // tbListName
            // 
            resources.ApplyResources(this.tbListName, "tbListName");
            this.tbListName.Name = "tbListName";
            this.tbListName.TextChanged += new System.EventHandler(this.m_textBoxListName_TextChanged);
            // 
            // m_errorProvider
            // 
            this.m_errorProvider.ContainerControl = this;
            // 
            // chbEditClusters
            // 
            resources.ApplyResources(this.chbEditClusters, "chbEditClusters");
            this.chbEditClusters.Name = "chbEditClusters";
            this.chbEditClusters.UseVisualStyleBackColor = true;
            // 
            // chbCreateFieldList
            // 
            resources.ApplyResources(this.chbCreateFieldList, "chbCreateFieldList");
            this.chbCreateFieldList.Name = "chbCreateFieldList";
            this.chbCreateFieldList.UseVisualStyleBackColor = true;
            this.chbCreateFieldList.CheckedChanged += new System.EventHandler(this.chbCreateFieldList_CheckedChanged);
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // PCAClustersListParametersPage
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.label1);
            this.Controls.Add(this.chbCreateFieldList);
            this.Controls.Add(this.chbEditClusters);
            this.Controls.Add(this.tbListName);
            this.Name = "PCAClustersListParametersPage";
            
            this.Controls.SetChildIndex(this.tbListName, 0);
            this.Controls.SetChildIndex(this.chbEditClusters, 0);
            this.Controls.SetChildIndex(this.chbCreateFieldList, 0);
            this.Controls.SetChildIndex(this.label1, 0);
            ((System.ComponentModel.ISupportInitialize)(this.bitmapPicBox)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.m_errorProvider)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }
    }
}
