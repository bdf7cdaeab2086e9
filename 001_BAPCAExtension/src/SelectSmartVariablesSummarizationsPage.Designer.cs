namespace dalraRa.Analysis
{
    partial class SelectSmartVariablesSummarizationsPage
    {
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.Integration.ElementHost elementHost;
        private dalraRa.Controls.VariableMultiSelector variableMultiSelector;
        private System.Windows.Forms.Label availableFieldsLabel;
        private System.Windows.Forms.Label selectedFieldsLabel;
        private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.ErrorProvider errorProvider;

        #region Component Designer generated code

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.availableFieldsLabel = new System.Windows.Forms.Label();
            this.selectedFieldsLabel = new System.Windows.Forms.Label();
            this.elementHost = new System.Windows.Forms.Integration.ElementHost();
            this.variableMultiSelector = new dalraRa.Controls.VariableMultiSelector();
            this.panel1 = new System.Windows.Forms.Panel();
            this.errorProvider = new System.Windows.Forms.ErrorProvider(this.components);
            this.panel1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.errorProvider)).BeginInit();
            this.SuspendLayout();
            // 
            // availableFieldsLabel
            // 
            this.availableFieldsLabel.AutoSize = true;
            this.availableFieldsLabel.Dock = System.Windows.Forms.DockStyle.Left;
            this.availableFieldsLabel.Location = new System.Drawing.Point(0, 0);
            this.availableFieldsLabel.Name = "availableFieldsLabel";
            this.availableFieldsLabel.Size = new System.Drawing.Size(102, 13);
            this.availableFieldsLabel.TabIndex = 1;
            this.availableFieldsLabel.Text = "availableFieldsLabel";
            // 
            // selectedFieldsLabel
            // 
            this.selectedFieldsLabel.AutoSize = true;
            this.selectedFieldsLabel.Dock = System.Windows.Forms.DockStyle.Right;
            this.selectedFieldsLabel.Location = new System.Drawing.Point(585, 0);
            this.selectedFieldsLabel.Name = "selectedFieldsLabel";
            this.selectedFieldsLabel.Size = new System.Drawing.Size(100, 13);
            this.selectedFieldsLabel.TabIndex = 2;
            this.selectedFieldsLabel.Text = "selectedFieldsLabel";
            this.selectedFieldsLabel.TextAlign = System.Drawing.ContentAlignment.TopRight;
            // 
            // elementHost
            // 
            this.elementHost.Location = new System.Drawing.Point(3, 22);
            this.elementHost.Name = "elementHost";
            this.elementHost.Size = new System.Drawing.Size(685, 315);
            this.elementHost.TabIndex = 0;
            this.elementHost.Child = this.variableMultiSelector;
            // 
            // panel1
            // 
            this.panel1.Controls.Add(this.selectedFieldsLabel);
            this.panel1.Controls.Add(this.availableFieldsLabel);
            this.panel1.Location = new System.Drawing.Point(3, 3);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(685, 23);
            this.panel1.TabIndex = 3;
            // 
            // errorProvider
            // 
            this.errorProvider.ContainerControl = this;
            // 
            // SelectSmartVariablesSummarizationsPage
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.elementHost);
            this.Controls.Add(this.panel1);
            this.Name = "SelectSmartVariablesSummarizationsPage";
            this.Size = new System.Drawing.Size(691, 340);
            this.panel1.ResumeLayout(false);
            this.panel1.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.errorProvider)).EndInit();
            this.ResumeLayout(false);
        }

        #endregion
    }
}
