namespace dalraRa.Analysis
{
    partial class DesireLinesDistanceFieldPage
    {
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.Container components = null;

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose( bool disposing )
        {
            if( disposing )
            {
                if (components != null) 
                {
                    components.Dispose();
                }
            }
            base.Dispose( disposing );
        }

        #region Component Designer generated code
        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DesireLinesDistanceFieldPage));
            this.rbtExistingField = new System.Windows.Forms.RadioButton();
            this.rbtNewField = new System.Windows.Forms.RadioButton();
            this.tbxNewDistanceField = new System.Windows.Forms.TextBox();
            this.label1 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.cmbUnits = new System.Windows.Forms.ComboBox();
            this.cbxExistingDistanceField = new dalraRa.Controls.GPControls.TVCombobox();
            this.label3 = new System.Windows.Forms.Label();
            this.methodCtrl = new dalraRa.Controls.Controls.DistanceCalculateMethodCtrl();
            this.chbAddDistance = new System.Windows.Forms.CheckBox();
            ((System.ComponentModel.ISupportInitialize)(this.bitmapPicBox)).BeginInit();
            this.SuspendLayout();
            // 
            // rbtExistingField
            // 
            resources.ApplyResources(this.rbtExistingField, "rbtExistingField");
            this.rbtExistingField.Name = "rbtExistingField";
            this.rbtExistingField.TabStop = true;
            this.rbtExistingField.CheckedChanged += new System.EventHandler(this.rbtExistingField_CheckedChanged);
            // 
            // rbtNewField
            // 
            resources.ApplyResources(this.rbtNewField, "rbtNewField");
            this.rbtNewField.Name = "rbtNewField";
            this.rbtNewField.TabStop = true;
            this.rbtNewField.CheckedChanged += new System.EventHandler(this.rbtNewField_CheckedChanged);
            // 
            // tbxNewDistanceField
            // 
            resources.ApplyResources(this.tbxNewDistanceField, "tbxNewDistanceField");
            this.tbxNewDistanceField.Name = "tbxNewDistanceField";
            this.tbxNewDistanceField.TextChanged += new System.EventHandler(this.tbxNewDistanceField_TextChanged);
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // label2
            // 
            resources.ApplyResources(this.label2, "label2");
            this.label2.Name = "label2";
            // 
            // cmbUnits
            // 
            this.cmbUnits.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            resources.ApplyResources(this.cmbUnits, "cmbUnits");
            this.cmbUnits.Name = "cmbUnits";
            // 
            // cbxExistingDistanceField
            // 
            resources.ApplyResources(this.cbxExistingDistanceField, "cbxExistingDistanceField");
            this.cbxExistingDistanceField.Fields = null;
            this.cbxExistingDistanceField.FieldsFilter = BAInterfaces.tvComboBoxFieldsFilters.EVERY_FIELD;
            this.cbxExistingDistanceField.Name = "cbxExistingDistanceField";
            this.cbxExistingDistanceField.NoneFieldPresent = false;
            this.cbxExistingDistanceField.SelectedFieldName = "";
            this.cbxExistingDistanceField.SelectedIndex = -1;
            this.cbxExistingDistanceField.SelectedName = "";
            this.cbxExistingDistanceField.ShowBDSSummarizations = false;
            this.cbxExistingDistanceField.ShowSummarizations = false;
            // 
            // label3
            // 
            resources.ApplyResources(this.label3, "label3");
            this.label3.Name = "label3";
            // 
            // methodCtrl
            // 
            this.methodCtrl.CalculateMethod = BACommonInterfacesLib.esriDistanceCalcType.esriDriveTime;
            resources.ApplyResources(this.methodCtrl, "methodCtrl");
            this.methodCtrl.Name = "methodCtrl";
            this.methodCtrl.StraightLineOnly = false;
            this.methodCtrl.MethodChange += new dalraRa.Controls.Controls.DistanceCalculateMethodCtrl.MethodChangeEventHandler(this.methodCtrl_MethodChange);
            // 
            // chbAddDistance
            // 
            resources.ApplyResources(this.chbAddDistance, "chbAddDistance");
            this.chbAddDistance.Name = "chbAddDistance";
            this.chbAddDistance.CheckedChanged += new System.EventHandler(this.chbAddDistance_CheckedChanged);
            // 
            // DesireLinesDistanceFieldPage
            // 
            resources.ApplyResources(this, "$this");
            this.Controls.Add(this.chbAddDistance);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.methodCtrl);
            this.Controls.Add(this.cmbUnits);
            this.Controls.Add(this.rbtExistingField);
            this.Controls.Add(this.cbxExistingDistanceField);
            this.Controls.Add(this.rbtNewField);
            this.Controls.Add(this.tbxNewDistanceField);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.label1);
            this.Name = "DesireLinesDistanceFieldPage";
            this.Load += new System.EventHandler(this.DesireLinesDistanceFieldPage_Load);
            this.Controls.SetChildIndex(this.label1, 0);
            this.Controls.SetChildIndex(this.label2, 0);
            this.Controls.SetChildIndex(this.tbxNewDistanceField, 0);
            this.Controls.SetChildIndex(this.rbtNewField, 0);
            this.Controls.SetChildIndex(this.cbxExistingDistanceField, 0);
            this.Controls.SetChildIndex(this.rbtExistingField, 0);
            this.Controls.SetChildIndex(this.cmbUnits, 0);
            this.Controls.SetChildIndex(this.methodCtrl, 0);
            this.Controls.SetChildIndex(this.label3, 0);
            this.Controls.SetChildIndex(this.chbAddDistance, 0);
            ((System.ComponentModel.ISupportInitialize)(this.bitmapPicBox)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion

        private System.Windows.Forms.TextBox tbxNewDistanceField;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Label label2;
        private enum eWay:short
        {
            UseExisitngField = 0,
            CreateNewField = 1
        }
        private System.Windows.Forms.RadioButton rbtExistingField;
        private ESRI.ArcGIS.Carto.IGeoFeatureLayer m_custLayer = null;
        private System.Windows.Forms.RadioButton rbtNewField;
        private dalraRa.Controls.GPControls.TVCombobox cbxExistingDistanceField;
        private bool m_addChecked = false;
        private System.Windows.Forms.ComboBox cmbUnits;
        private System.Windows.Forms.Label label3;
        private dalraRa.Controls.Controls.DistanceCalculateMethodCtrl methodCtrl;
        private System.Windows.Forms.CheckBox chbAddDistance;
        private DesireLinesDistanceFieldPage.eWay m_way;

        private string m_distanceField = "";
        private System.Windows.Forms.ErrorProvider m_errorProvider;
        private ESRI.ArcGIS.esriSystem.esriUnits m_units = ESRI.ArcGIS.esriSystem.esriUnits.esriMiles;
        private BACommonInterfacesLib.esriDistanceCalcType m_CalculateMethod;
    }
}
