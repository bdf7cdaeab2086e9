namespace dalraRa.Reports
{
    partial class BoundaryLayerPage
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.Container components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(BoundaryLayerPage));
            dalraRa.Controls.GPControls.GPBoundaryLayerCtrl.TradeAreaInfo tradeAreaInfo = new dalraRa.Controls.GPControls.GPBoundaryLayerCtrl.TradeAreaInfo();
            this.blCtrl = new dalraRa.Controls.GPControls.GPBoundaryLayerCtrl();
            this.panel1 = new System.Windows.Forms.Panel();
            ((System.ComponentModel.ISupportInitialize)(this.bitmapPicBox)).BeginInit();
            this.panel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // hintLabel
            // 
            resources.ApplyResources(this.hintLabel, "hintLabel");
            // 
            // blCtrl
            // 
            tradeAreaInfo.BoundaryIndex = 0;
            tradeAreaInfo.BoundaryName = "";
            tradeAreaInfo.BoundaryPath = null;
            tradeAreaInfo.Header1FieldName = null;
            tradeAreaInfo.Header2FieldName = null;
            tradeAreaInfo.IDFieldName = "";
            tradeAreaInfo.IsTDLayer = false;
            tradeAreaInfo.RingIDFieldName = "";
            tradeAreaInfo.StoreIDFieldName = "";
            tradeAreaInfo.TerritoryLevelName = "";
            tradeAreaInfo.UseSelectedOnly = true;
            this.blCtrl.Boundary = tradeAreaInfo;
            this.blCtrl.CancelEvents = false;
            this.blCtrl.CanOpenFromFile = false;
            this.blCtrl.FirstRun = false;
            this.blCtrl.IsTDLayer = false;
            resources.ApplyResources(this.blCtrl, "blCtrl");
            this.blCtrl.Name = "blCtrl";
            this.blCtrl.NoneItemText = null;
            this.blCtrl.ShowNoneValue = false;
            this.blCtrl.ShowSummarizationOptions = true;
            this.blCtrl.TerritoryLevel = "";
            this.blCtrl.UseSelected = true;
            this.blCtrl.UseTradeAreaLayersOnly = false;
            this.blCtrl.ValidateLayerEvent += new dalraRa.Controls.GPControls.GPBoundaryLayerCtrl.ValidateLayer(this.blCtrl_ValidateLayerEvent);
            // 
            // panel1
            // 
            resources.ApplyResources(this.panel1, "panel1");
            this.panel1.Controls.Add(this.blCtrl);
            this.panel1.Name = "panel1";
            // 
            // BoundaryLayerPage
            // 
            resources.ApplyResources(this, "$this");
            this.Controls.Add(this.panel1);
            this.Name = "BoundaryLayerPage";
            this.Controls.SetChildIndex(this.panel1, 0);
            ((System.ComponentModel.ISupportInitialize)(this.bitmapPicBox)).EndInit();
            this.panel1.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.Panel panel1;
    }
}
