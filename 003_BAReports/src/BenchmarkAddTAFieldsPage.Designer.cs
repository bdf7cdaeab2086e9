namespace dalraRa.Reports
{
    partial class BenchmarkAddTAFieldsPage
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(BenchmarkAddTAFieldsPage));
            this.label1 = new System.Windows.Forms.Label();
            this.lbAvailable = new System.Windows.Forms.ListBox();
            this.lbSelected = new System.Windows.Forms.ListBox();
            this.rightBtn = new System.Windows.Forms.Button();
            this.leftAllBtn = new System.Windows.Forms.Button();
            this.rightAllBtn = new System.Windows.Forms.Button();
            this.leftBtn = new System.Windows.Forms.Button();
            this.fieldsListsControl1 = new dalraRa.Controls.Controls.FieldsListsControl();
            this.fieldsFilterCtrl1 = new dalraRa.SharedControls.FieldsFilterCtrl();
            this.SuspendLayout();
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // lbAvailable
            // 
            this.lbAvailable.FormattingEnabled = true;
            resources.ApplyResources(this.lbAvailable, "lbAvailable");
            this.lbAvailable.Name = "lbAvailable";
            this.lbAvailable.SelectionMode = System.Windows.Forms.SelectionMode.MultiExtended;
            this.lbAvailable.DoubleClick += new System.EventHandler(this.rightBtn_Click);
            // 
            // lbSelected
            // 
            this.lbSelected.FormattingEnabled = true;
            resources.ApplyResources(this.lbSelected, "lbSelected");
            this.lbSelected.Name = "lbSelected";
            this.lbSelected.SelectionMode = System.Windows.Forms.SelectionMode.MultiExtended;
            this.lbSelected.DoubleClick += new System.EventHandler(this.leftBtn_Click);
            // 
            // rightBtn
            // 
            resources.ApplyResources(this.rightBtn, "rightBtn");
            this.rightBtn.Name = "rightBtn";
            this.rightBtn.Click += new System.EventHandler(this.rightBtn_Click);
            // 
            // leftAllBtn
            // 
            resources.ApplyResources(this.leftAllBtn, "leftAllBtn");
            this.leftAllBtn.Name = "leftAllBtn";
            this.leftAllBtn.Click += new System.EventHandler(this.leftAllBtn_Click);
            // 
            // rightAllBtn
            // 
            resources.ApplyResources(this.rightAllBtn, "rightAllBtn");
            this.rightAllBtn.Name = "rightAllBtn";
            this.rightAllBtn.Click += new System.EventHandler(this.rightAllBtn_Click);
            // 
            // leftBtn
            // 
            resources.ApplyResources(this.leftBtn, "leftBtn");
            this.leftBtn.Name = "leftBtn";
            this.leftBtn.Click += new System.EventHandler(this.leftBtn_Click);
            // 
            // fieldsListsControl1
            // 
            resources.ApplyResources(this.fieldsListsControl1, "fieldsListsControl1");
            this.fieldsListsControl1.Name = "fieldsListsControl1";
            // 
            // fieldsFilterCtrl1
            // 
            this.fieldsFilterCtrl1.FilterString = "";
            resources.ApplyResources(this.fieldsFilterCtrl1, "fieldsFilterCtrl1");
            this.fieldsFilterCtrl1.MatchCase = false;
            this.fieldsFilterCtrl1.Name = "fieldsFilterCtrl1";
            this.fieldsFilterCtrl1.FilterChanged += new dalraRa.SharedControls.FieldsFilterCtrl.OnFilterChanged(this.fieldsFilterCtrl1_FilterChanged);
            // 
            // BenchmarkAddTAFieldsPage
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.fieldsListsControl1);
            this.Controls.Add(this.fieldsFilterCtrl1);
            this.Controls.Add(this.rightBtn);
            this.Controls.Add(this.leftAllBtn);
            this.Controls.Add(this.rightAllBtn);
            this.Controls.Add(this.leftBtn);
            this.Controls.Add(this.lbSelected);
            this.Controls.Add(this.lbAvailable);
            this.Controls.Add(this.label1);
            this.Name = "BenchmarkAddTAFieldsPage";
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion

        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.ListBox lbAvailable;
        private System.Windows.Forms.ListBox lbSelected;
        private System.Windows.Forms.Button rightBtn;
        private System.Windows.Forms.Button leftAllBtn;
        private System.Windows.Forms.Button rightAllBtn;
        private System.Windows.Forms.Button leftBtn;
        private dalraRa.SharedControls.FieldsFilterCtrl fieldsFilterCtrl1;
        private dalraRa.Controls.Controls.FieldsListsControl fieldsListsControl1;
    }
}
