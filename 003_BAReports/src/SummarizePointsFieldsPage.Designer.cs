namespace dalraRa.Reports
{
  partial class SummarizePointsFieldsPage
  {
    /// <summary> 
    /// Required designer variable.
    /// </summary>
    private System.ComponentModel.IContainer components = null;
    private System.Windows.Forms.Label lblCaption;
    private FieldsColumnsControl fieldsColumnsControl1;

    /// <summary> 
    /// Clean up any resources being used.
    /// </summary>
    /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
    protected override void Dispose(bool disposing)
    {
      if (disposing && (components != null))
      {
        components.Dispose();
      }
      base.Dispose(disposing);
    }

    #region Component Designer generated code

    /// <summary> 
    /// Required method for Designer support - do not modify 
    /// the contents of this method with the code editor.
    /// </summary>
    private void InitializeComponent()
    {
      System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SummarizePointsFieldsPage));
      this.lblCaption = new System.Windows.Forms.Label();
      this.fieldsColumnsControl1 = new dalraRa.Reports.FieldsColumnsControl();
      this.SuspendLayout();
      // 
      // lblCaption
      // 
      resources.ApplyResources(this.lblCaption, "lblCaption");
      this.lblCaption.Name = "lblCaption";
      // 
      // fieldsColumnsControl1
      // 
      resources.ApplyResources(this.fieldsColumnsControl1, "fieldsColumnsControl1");
      this.fieldsColumnsControl1.DefaultCategoryName = "Others";
      this.fieldsColumnsControl1.DisplayTreeView = true;
      this.fieldsColumnsControl1.FieldsFilter = dalraRa.Reports.FieldsColumnsControl.FCFieldsFilters.fcffNonSystemFields;
      this.fieldsColumnsControl1.FieldsList = "";
      this.fieldsColumnsControl1.Name = "fieldsColumnsControl1";
      // 
      // SummarizePointsFieldsPage
      // 
      resources.ApplyResources(this, "$this");
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.Controls.Add(this.fieldsColumnsControl1);
      this.Controls.Add(this.lblCaption);
      this.Name = "SummarizePointsFieldsPage";
      this.ResumeLayout(false);
      this.PerformLayout();
    }

    #endregion
  }
}
