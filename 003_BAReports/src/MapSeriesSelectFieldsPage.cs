/*
 * A wizard page for a map series report that collects a page orientation and a set of header
 * fields with aliases, held in an embedded header-selection control. On load it passes the
 * BoundaryLayer result to that control and then initializes it. Each header array is exposed
 * twice: raw as a shared result, and as an XML string for wizard parameters whose setter writes
 * the decoded array back into the control. Editing an alias re-checks whether the wizard's Next
 * button is enabled.
 */
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using dalraRa.CommonPages;
using dalraRa.Common;
using ESRI.ArcGIS.Carto;

namespace dalraRa.Reports
{
    [
        Guid("1157950E-870C-4cd8-A73F-42282173D3F2"),
        ComVisible(true)
    ]
    public class MapSeriesSelectFieldsPage : BaseStaticTextImagePage
    {
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.RadioButton portraitRB;
        private System.Windows.Forms.RadioButton landscapeRB;
        private MapSeriesSelectHeadersCtrl gpSelectHeadersCtrl;

        public MapSeriesSelectFieldsPage()
        {
            //
            // Required for Windows Form Designer support
            //
            this.InitializeComponent();
            this.Image = new Bitmap(GetType().Assembly.GetManifestResourceStream("dalraRa.Reports.res.Reports_Map_Layout_Report_Series.bmp"));
        }
        public override bool OnLoad()
        {
            bool retVal = base.OnLoad();
            // The `as` cast turns a result that is not an IFeatureLayer into null, and the layer
            // is assigned before Init runs.
            gpSelectHeadersCtrl.BoundaryLayer = GetResultProperty("BoundaryLayer") as IFeatureLayer;
            this.gpSelectHeadersCtrl.Init();
            return retVal;
        }
        public override bool OnNext()
        {
            return base.OnNext();
        }
        
        /// <summary>
        /// False means portrait, since the getter reads only the landscape button.
        /// </summary>
        [WizardParamProperty]
        [SharedResultProperty(LinkedTo = "ReportMapSeriesOrientationPortrait")]
        public bool ReportMapSeriesOrientationLandscape
        {
            get { return this.landscapeRB.Checked; }
            // Both buttons are set explicitly so the pair never disagrees, even if the setter runs
            // before they are shown.
            set
            {
                this.landscapeRB.Checked = value;
                this.portraitRB.Checked = !value;
            }
        }

        [SharedResultProperty(LinkedTo = "ReportMapSeriesHeaderFields")]
        public string[] ReportMapSeriesHeaderFields
        {
            get { return this.gpSelectHeadersCtrl.HeaderFields; }
        }

        /// <summary>
        /// The getter and setter round-trip the control's array through XML, so a stored parameter
        /// replaces the whole array rather than merging into it.
        /// </summary>
        [WizardParamProperty]
        public string ReportMapSeriesHeaderFieldsSerialized
        {
            get
            {
                return Utilities.SerializeToXml<string[]>(this.gpSelectHeadersCtrl.HeaderFields);
            }
            set
            {
                string[] hdrs = Utilities.DeserializeFromXml<string[]>(value);
                this.gpSelectHeadersCtrl.HeaderFields = hdrs;
            }
        }

        [SharedResultProperty(LinkedTo = "ReportMapSeriesHeaderAliases")]
        public string[] ReportMapSeriesHeaderAliases
        {
            get { return this.gpSelectHeadersCtrl.HeaderAliases; }
        }

        [WizardParamProperty]
        public string ReportMapSeriesHeaderAliasesSerialized
        {
            get
            {
                return Utilities.SerializeToXml<string[]>(this.gpSelectHeadersCtrl.HeaderAliases);
            }
            set
            {
                string[] hdrAliases = Utilities.DeserializeFromXml<string[]>(value);
                this.gpSelectHeadersCtrl.HeaderAliases = hdrAliases;
            }
        }

        /// <summary>
        /// One flag per header slot, in the same order as the field and alias arrays.
        /// </summary>
        [SharedResultProperty(LinkedTo = "ReportMapSeriesHeaderFieldsChecked")]
        public bool[] ReportMapSeriesHeaderFieldsCheckState
        {
            get { return this.gpSelectHeadersCtrl.FieldsCheckState; }
        }
        [WizardParamProperty]
        public string ReportMapSeriesHeaderFieldsCheckStateSerialized
        {
            get
            {
                return Utilities.SerializeToXml<bool[]>(this.gpSelectHeadersCtrl.FieldsCheckState);
            }
            set
            {
                bool[] cs = Utilities.DeserializeFromXml<bool[]>(value);
                this.gpSelectHeadersCtrl.FieldsCheckState = cs;
            }
        }

        private void gpSelectHeadersCtrl_HeaderAliasChanged(object sender, System.EventArgs e)
        {
            // when page becomes invalid, the next is disabled
            int currIdx = gpSelectHeadersCtrl.GetCurrentIndex();
            // Slot 0 never gates Next, and neither does a disabled slot. For example, if slot 2 is
            // enabled and its alias is cleared, Next is disabled until the alias is non-empty
            // again.
            if(currIdx >=1 && gpSelectHeadersCtrl.IsHeaderEnabled(currIdx))
            {
                Wizard.EnableNext(!string.IsNullOrEmpty(gpSelectHeadersCtrl.GetHeaderAliasByIdx(currIdx)));
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Five slots start out with only the first checked and every field and alias empty. Each
        /// SetChildIndex(…, 0) moves that control to the front, so the header control ends up first
        /// in the collection.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MapSeriesSelectFieldsPage));
            this.label1 = new System.Windows.Forms.Label();
            this.label4 = new System.Windows.Forms.Label();
            this.portraitRB = new System.Windows.Forms.RadioButton();
            this.landscapeRB = new System.Windows.Forms.RadioButton();
            this.gpSelectHeadersCtrl = new MapSeriesSelectHeadersCtrl();
            ((System.ComponentModel.ISupportInitialize)(this.bitmapPicBox)).BeginInit();
            this.SuspendLayout();
            // 
            // hintLabel
            // 
            resources.ApplyResources(this.hintLabel, "hintLabel");
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // label4
            // 
            resources.ApplyResources(this.label4, "label4");
            this.label4.Name = "label4";
            // 
            // portraitRB
            // 
            resources.ApplyResources(this.portraitRB, "portraitRB");
            this.portraitRB.Checked = true;
            this.portraitRB.Name = "portraitRB";
            this.portraitRB.TabStop = true;
            this.portraitRB.UseVisualStyleBackColor = true;
            // 
            // landscapeRB
            // 
            resources.ApplyResources(this.landscapeRB, "landscapeRB");
            this.landscapeRB.Name = "landscapeRB";
            this.landscapeRB.UseVisualStyleBackColor = true;
            // 
            // gpSelectHeadersCtrl
            // 
            resources.ApplyResources(this.gpSelectHeadersCtrl, "gpSelectHeadersCtrl");
            this.gpSelectHeadersCtrl.BoundaryLayer = null;
            this.gpSelectHeadersCtrl.FieldsCheckState = new bool[] {
                true,
                false,
                false,
                false,
                false};
            this.gpSelectHeadersCtrl.HeaderAliases = new string[] {
                "",
                "",
                "",
                "",
                ""};
            this.gpSelectHeadersCtrl.HeaderFields = new string[] {
                "",
                "",
                "",
                "",
                ""};
            this.gpSelectHeadersCtrl.Name = "gpSelectHeadersCtrl";
            this.gpSelectHeadersCtrl.HeaderAliasChanged += new System.EventHandler(this.gpSelectHeadersCtrl_HeaderAliasChanged);
            // 
            // MapSeriesSelectFieldsPage
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.gpSelectHeadersCtrl);
            this.Controls.Add(this.landscapeRB);
            this.Controls.Add(this.portraitRB);
            this.Controls.Add(this.label4);
            this.Controls.Add(this.label1);
            this.Name = "MapSeriesSelectFieldsPage";
            this.Controls.SetChildIndex(this.label1, 0);
            this.Controls.SetChildIndex(this.label4, 0);
            this.Controls.SetChildIndex(this.portraitRB, 0);
            this.Controls.SetChildIndex(this.landscapeRB, 0);
            this.Controls.SetChildIndex(this.gpSelectHeadersCtrl, 0);
            ((System.ComponentModel.ISupportInitialize)(this.bitmapPicBox)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
