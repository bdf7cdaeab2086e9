namespace dalraRa.Reports
{
    partial class BenchmarkPreviewPage
    {
        private System.ComponentModel.IContainer components;

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(BenchmarkPreviewPage));
            this.lvPreview = new dalraRa.Common.ListViewEx();
            this.contextMenu1 = new System.Windows.Forms.ContextMenu();
            this.mZoomTo = new System.Windows.Forms.MenuItem();
            this.mSelect = new System.Windows.Forms.MenuItem();
            this.mRemove = new System.Windows.Forms.MenuItem();
            this.mRefresh = new System.Windows.Forms.MenuItem();
            this.mPanTo = new System.Windows.Forms.MenuItem();
            this.SuspendLayout();
            // 
            // lvPreview
            // 
            this.lvPreview.ContextMenu = this.contextMenu1;
            resources.ApplyResources(this.lvPreview, "lvPreview");
            this.lvPreview.FullRowSelect = true;
            this.lvPreview.GridLines = true;
            this.lvPreview.Name = "lvPreview";
            this.lvPreview.ScrollPosXY = new System.Drawing.Point(0, 0);
            this.lvPreview.UseCompatibleStateImageBehavior = false;
            this.lvPreview.View = System.Windows.Forms.View.Details;
            this.lvPreview.ColumnClick += new System.Windows.Forms.ColumnClickEventHandler(this.lvPreview_ColumnClick);
            this.lvPreview.ColumnWidthChanged += new System.Windows.Forms.ColumnWidthChangedEventHandler(this.lvPreview_ColumnWidthChanged);
            // 
            // contextMenu1
            // 
            this.contextMenu1.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.mZoomTo,
            this.mSelect,
            this.mRemove,
            this.mRefresh,
            this.mPanTo});
            // 
            // mZoomTo
            // 
            this.mZoomTo.Index = 0;
            resources.ApplyResources(this.mZoomTo, "mZoomTo");
            this.mZoomTo.Click += new System.EventHandler(this.mZoomTo_Click);
            // 
            // mSelect
            // 
            this.mSelect.Index = 1;
            resources.ApplyResources(this.mSelect, "mSelect");
            this.mSelect.Click += new System.EventHandler(this.mSelect_Click);
            // 
            // mRemove
            // 
            this.mRemove.Index = 2;
            resources.ApplyResources(this.mRemove, "mRemove");
            this.mRemove.Click += new System.EventHandler(this.mRemove_Click);
            // 
            // mRefresh
            // 
            this.mRefresh.Index = 3;
            resources.ApplyResources(this.mRefresh, "mRefresh");
            this.mRefresh.Click += new System.EventHandler(this.mRefresh_Click);
            // 
            // mPanTo
            // 
            this.mPanTo.Index = 4;
            resources.ApplyResources(this.mPanTo, "mPanTo");
            this.mPanTo.Click += new System.EventHandler(this.mPanTo_Click);
            // 
            // BenchmarkPreviewPage
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.lvPreview);
            this.Name = "BenchmarkPreviewPage";
            this.ResumeLayout(false);
        }

        #endregion

        private dalraRa.Common.ListViewEx lvPreview;
        private System.Windows.Forms.ContextMenu contextMenu1;
        private System.Windows.Forms.MenuItem mZoomTo;
        private System.Windows.Forms.MenuItem mSelect;
        private System.Windows.Forms.MenuItem mRemove;
        private System.Windows.Forms.MenuItem mRefresh;
        private System.Windows.Forms.MenuItem mPanTo;
    }
}
