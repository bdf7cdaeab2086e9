/*
 * A wizard page that lets the user choose principal-component or ordinary similarity search, an
 * optional positive eigenvalue bound and a number of sites. ReadFromPropertySet loads the four
 * settings into fields, with defaults. OnLoad pushes those fields into the controls.
 * WriteToPropertySet reads the controls back and stores them under keys prefixed with PageName,
 * and WriteResults publishes them under fixed result keys. Each radio, checkbox and text change
 * runs CheckControlsState, which checks the enabled text boxes, shows errors through the
 * ErrorProvider and enables the wizard's Next button only when both boxes pass.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.ComponentModel;
using System.Runtime.InteropServices;
using ESRI.ArcGIS.esriSystem;
using dalraRa.Common;
using dalraRa.Controls.GPControls;

namespace dalraRa.Analysis
{
    [Guid("1F7EE2FD-211C-4d7f-98E9-B25012564BC9")]
    [ComVisible(true)]
    public class FindSimilarWayPage : dalraRa.CommonPages.BaseDynamicTextImagePage
    {
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.Windows.Forms.GroupBox panel1;
        private System.Windows.Forms.RadioButton rbOrd;
        private System.Windows.Forms.RadioButton rbPCA;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.GroupBox panel2;
        private System.Windows.Forms.Label label5;
        private System.Windows.Forms.CheckBox cbBound;
        private ErrorProvider errorProvider1;
        private TextBox numOfSitesTextBox;
        private TextBox eigenValueTextBox;
        private System.ComponentModel.IContainer components;
        
        /// <summary>
        /// Whether the user bound on eigenvalues is on; it is only honoured together with PCA mode.
        /// </summary>
        private bool m_useBound;
        /// <summary>
        /// Eigenvalue bound; 1.0 is the value used whenever no bound is applied.
        /// </summary>
        private double m_boundVal = 1.0;
        /// <summary>
        /// Number of sites as last read from the property set; 0 when the key is absent or
        /// unreadable.
        /// </summary>
        private int m_featNum;
        private bool m_usePCA = true;

        /// <summary>
        /// InitUICulture runs ahead of InitializeComponent, where the ComponentResourceManager
        /// applies resources. FillImageAndTextLists needs the radio buttons that
        /// InitializeComponent creates.
        /// </summary>
        public FindSimilarWayPage()
        {
            Utilities.InitUICulture();
            InitializeComponent();
            FillImageAndTextLists();
        }

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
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
            this.components = new System.ComponentModel.Container();
            ComponentResourceManager resources = new ComponentResourceManager(typeof(dalraRa.Analysis.FindSimilarWayPage));
            this.panel1 = new System.Windows.Forms.GroupBox();
            this.rbOrd = new System.Windows.Forms.RadioButton();
            this.rbPCA = new System.Windows.Forms.RadioButton();
            this.label1 = new System.Windows.Forms.Label();
            this.panel2 = new System.Windows.Forms.GroupBox();
            this.eigenValueTextBox = new System.Windows.Forms.TextBox();
            this.numOfSitesTextBox = new System.Windows.Forms.TextBox();
            this.label5 = new System.Windows.Forms.Label();
            this.cbBound = new System.Windows.Forms.CheckBox();
            this.errorProvider1 = new System.Windows.Forms.ErrorProvider(this.components);
            this.panel1.SuspendLayout();
            this.panel2.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.errorProvider1)).BeginInit();
            this.SuspendLayout();
            // 
            // panel1
            // 
            this.panel1.Controls.Add(this.rbOrd);
            this.panel1.Controls.Add(this.rbPCA);
            this.panel1.Controls.Add(this.label1);
            resources.ApplyResources(this.panel1, "panel1");
            this.panel1.Name = "panel1";
            this.panel1.TabStop = false;
            // 
            // rbOrd
            // 
            resources.ApplyResources(this.rbOrd, "rbOrd");
            this.rbOrd.Name = "rbOrd";
            this.rbOrd.CheckedChanged += new System.EventHandler(this.rbOrd_CheckedChanged);
            // 
            // rbPCA
            // 
            this.rbPCA.Checked = true;
            resources.ApplyResources(this.rbPCA, "rbPCA");
            this.rbPCA.Name = "rbPCA";
            this.rbPCA.TabStop = true;
            this.rbPCA.CheckedChanged += new System.EventHandler(this.rbPCA_CheckedChanged);
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // panel2
            // 
            this.panel2.Controls.Add(this.eigenValueTextBox);
            this.panel2.Controls.Add(this.numOfSitesTextBox);
            this.panel2.Controls.Add(this.label5);
            this.panel2.Controls.Add(this.cbBound);
            resources.ApplyResources(this.panel2, "panel2");
            this.panel2.Name = "panel2";
            this.panel2.TabStop = false;
            // 
            // eigenValueTextBox
            // 
            resources.ApplyResources(this.eigenValueTextBox, "eigenValueTextBox");
            this.eigenValueTextBox.Name = "eigenValueTextBox";
            this.eigenValueTextBox.TextChanged += new System.EventHandler(this.eigenValueTextBox_TextChanged);
            // 
            // numOfSitesTextBox
            // 
            resources.ApplyResources(this.numOfSitesTextBox, "numOfSitesTextBox");
            this.numOfSitesTextBox.Name = "numOfSitesTextBox";
            this.numOfSitesTextBox.TextChanged += new System.EventHandler(this.numOfSitesTextBox_TextChanged);
            // 
            // label5
            // 
            resources.ApplyResources(this.label5, "label5");
            this.label5.Name = "label5";
            // 
            // cbBound
            // 
            resources.ApplyResources(this.cbBound, "cbBound");
            this.cbBound.Name = "cbBound";
            this.cbBound.CheckedChanged += new System.EventHandler(this.cbBound_CheckedChanged);
            // 
            // errorProvider1
            // 
            this.errorProvider1.ContainerControl = this;
            resources.ApplyResources(this.errorProvider1, "errorProvider1");
            // 
            // FindSimilarWayPage
            // 
            resources.ApplyResources(this, "$this");
            this.Controls.Add(this.panel2);
            this.Controls.Add(this.panel1);
            this.Name = "FindSimilarWayPage";
            this.Controls.SetChildIndex(this.panel1, 0);
            this.Controls.SetChildIndex(this.panel2, 0);
            this.panel1.ResumeLayout(false);
            this.panel2.ResumeLayout(false);
            this.panel2.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.errorProvider1)).EndInit();
            this.ResumeLayout(false);

        }
        #endregion

        /// <summary>
        /// Copies the fields filled by ReadFromPropertySet into the controls; the base result is
        /// passed through unchanged.
        /// </summary>
        public override bool OnLoad()
        {
            bool val = base.OnLoad();

            try
            {
                this.rbPCA.Checked = m_usePCA;
                this.rbOrd.Checked = !m_usePCA;
                // Called explicitly because setting Checked to the value it already holds raises
                // no CheckedChanged, so enabled states would otherwise stay at their designer
                // defaults.
                rbPCA_CheckedChanged(null, null);

                // Runs after the radio handler, which may have reset the text to "1", so the
                // stored bound wins.
                this.eigenValueTextBox.Text = m_boundVal.ToString();
                this.numOfSitesTextBox.Text = m_featNum.ToString();
                this.cbBound.Checked = m_useBound;
            }
            catch
            {
                // Falls back to PCA mode with the bound checkbox usable, and the site count
                // editable only if the bound box is ticked.
                this.rbPCA.Checked = true;
                this.cbBound.Enabled = true;
                this.numOfSitesTextBox.Enabled = cbBound.Checked;
            }

            return val;
        }

        /// <summary>
        /// Each key is read in its own try. A missing key or a value that does not unbox to the
        /// expected type falls back to that setting's default without disturbing the others; for
        /// example a non-int FSNumFeat gives 0.
        /// </summary>
        protected override void ReadFromPropertySet(ESRI.ArcGIS.esriSystem.IPropertySet propertySet)
        {
            if (propertySet == null)
                return;

            try
            {
                m_usePCA = (bool)(propertySet.GetProperty(this.PageName + ".FSUsePCAAnalysis"));
            }
            catch
            {
                m_usePCA = true;
            }

            try
            {
                m_useBound = (bool)(propertySet.GetProperty(this.PageName + ".FSUsePCAEigenBounds"));
            }
            catch
            {
                m_useBound = false;
            }

            try
            {
                m_boundVal = (double)(propertySet.GetProperty(this.PageName + ".FSUsePCAEigenBoundsVal"));
            }
            catch
            {
                m_boundVal = 1.0;
            }

            try
            {
                m_featNum = (int)(propertySet.GetProperty(this.PageName + ".FSNumFeat"));
            }
            catch
            {
                m_featNum = 0;
            }
        }

        /// <summary>
        /// Refreshes the fields from the controls before writing, so WriteResults later sees these
        /// values.
        /// </summary>
        protected override void WriteToPropertySet(ESRI.ArcGIS.esriSystem.IPropertySet propertySet)
        {
            if (propertySet == null)
                return;
            
            m_usePCA = rbPCA.Checked;
            m_useBound = cbBound.Checked;

            // The text is parsed only when the bound box is ticked; unticked, or text such as
            // "abc", both store 1.0.
            if (m_useBound)
            {
                m_boundVal = 1.0;
                try
                {
                    m_boundVal = Convert.ToDouble(eigenValueTextBox.Text);
                }
                catch { ;}
            }
            else
                m_boundVal = 1.0;

            propertySet.SetProperty(this.PageName + ".FSUsePCAEigenBoundsVal", m_boundVal);
            propertySet.SetProperty(this.PageName + ".FSUsePCAAnalysis", m_usePCA);

            // 2 is written when the site text does not parse as an int, even if the box is
            // disabled.
            int numFeat = 2;

            try
            {
                numFeat = Convert.ToInt32(numOfSitesTextBox.Text);
            }
            catch { ;}

            propertySet.SetProperty(this.PageName + ".FSNumFeat", numFeat);

            if (m_usePCA)
            {
                propertySet.SetProperty(this.PageName + ".FindSimilarWay", dalraRa.Common.FindSimilarWay.PrincipalComponents);
            }
            else
            {
                propertySet.SetProperty(this.PageName + ".FindSimilarWay", dalraRa.Common.FindSimilarWay.StandartCalculation);
            }

            // Stored as true only when both PCA and the bound are on, so ordinary mode always
            // reloads with no bound.
            propertySet.SetProperty(this.PageName + ".FSUsePCAEigenBounds", (m_usePCA && m_useBound));
        }

        /// <summary>
        /// The method and bound come from the fields set by the last WriteToPropertySet or
        /// ReadFromPropertySet, while the site count is parsed from the text box again with the
        /// same default of 2.
        /// </summary>
        protected override void WriteResults(ESRI.ArcGIS.esriSystem.IPropertySet propertySet)
        {
            if (propertySet == null)
                return;

            if (m_usePCA)
            {
                propertySet.SetProperty("FindSimilarUsingPCAOrOrdinaryWay", Common.FindSimilarWay.PrincipalComponents);
            }
            else
            {
                propertySet.SetProperty("FindSimilarUsingPCAOrOrdinaryWay", Common.FindSimilarWay.StandartCalculation);
            }

            int numFeat = 2;

            try
            {
                numFeat = Convert.ToInt32(numOfSitesTextBox.Text);
            }
            catch { ;}

            propertySet.SetProperty("FindSimilarOutputFeaturesNum", numFeat);
            propertySet.SetProperty("FindSimilarUserDefBounds", m_useBound);
            propertySet.SetProperty("FindSimilarUserDefBoundsValue", m_boundVal);
        }

    /// <summary>
    /// The bound checkbox and site count are usable only in PCA mode, and the eigenvalue box only
    /// when PCA and the bound are both on. When the eigenvalue box turns inactive, its text goes
    /// back to "1" to match the 1.0 default; for example, switching to ordinary with "2.5" entered
    /// leaves "1".
    /// </summary>
    private void rbPCA_CheckedChanged(object sender, System.EventArgs e)
    {
      this.cbBound.Enabled = this.rbPCA.Checked;
      this.eigenValueTextBox.Enabled = this.rbPCA.Checked && this.cbBound.Checked;

      if (!this.rbPCA.Checked || !cbBound.Checked)
        eigenValueTextBox.Text = "1";

      this.numOfSitesTextBox.Enabled = this.rbPCA.Checked;
      this.CheckControlsState();
    }

    /// <summary>
    /// Same logic as rbPCA_CheckedChanged, so a change seen on either radio button produces the
    /// same state.
    /// </summary>
    private void rbOrd_CheckedChanged(object sender, System.EventArgs e)
    {
      this.cbBound.Enabled = this.rbPCA.Checked;
      this.eigenValueTextBox.Enabled = this.rbPCA.Checked && this.cbBound.Checked;

      if (!this.rbPCA.Checked || !cbBound.Checked)
        eigenValueTextBox.Text = "1";

      this.numOfSitesTextBox.Enabled = this.rbPCA.Checked;
      this.CheckControlsState();
    }

    private void cbBound_CheckedChanged(object sender, System.EventArgs e)
    {
      // Unlike the radio handlers, unticking here disables the eigenvalue box but keeps its text.
      this.eigenValueTextBox.Enabled = this.cbBound.Enabled && this.rbPCA.Checked && cbBound.Checked;
      this.CheckControlsState();
    }

    private void CheckControlsState()
    {
      bool invalBS = false;

      // A disabled box has its error cleared in the else branch, so it never blocks Next.
      if (numOfSitesTextBox.Enabled) //number of sites should be checked only if it is Enabled
      {
        double Value = -1.0;
        int IntValue = -1;

        string content = numOfSitesTextBox.Text;
        bool b1 = true;

        //first try to Convert Text to Double
        try
        {
          // Parsing as double first separates non-numeric text from non-integer numbers: "abc"
          // fails here, while "2.5" passes here and fails the int parse below.
          Value = Convert.ToDouble(content);
        }
        catch
        {
          invalBS = true;
          b1 = false;
          this.errorProvider1.SetError(numOfSitesTextBox, RMW.GetStr("IDS_VALUE_SHOULD_BE_NUMERIC", this));
        }

        if (b1)//if Text is numerical, try to Convert Text to Int
        {
          bool b2 = true;

          try
          {
            IntValue = Convert.ToInt32(content);
          }
          catch
          {
            b2 = false;
            invalBS = true;
            this.errorProvider1.SetError(numOfSitesTextBox, RMW.GetStr("IDS_VALUE_SHOULD_BE_INTEGER", this)); 
          }

          if (b2)   //if Text is Int, then check what was corresponding Double value Int and if they are equal - integer is valid
          {
            // Both values come from the same string, so the first test compares equal parses.
            // Values below 3 are rejected: "2" fails, "3" passes.
            if((Math.Abs(IntValue - Value) > 0.0) || (IntValue < 3))
            {
              invalBS = true;
              this.errorProvider1.SetError(numOfSitesTextBox, RMW.GetStr("IDS_VALUE_SHOULD_BE_INTEGERGT3", this));  
            }
            else
              this.errorProvider1.SetError(numOfSitesTextBox, "");
          }
        }
      }
      else
        this.errorProvider1.SetError(numOfSitesTextBox, "");

      if (eigenValueTextBox.Enabled) //bounds should be checked only if it is Enabled
      {
        double value = -1.0;

        string content = eigenValueTextBox.Text;
        bool b1 = true;

        //first try to Convert Text to Double
        try
        {
          value = Convert.ToDouble(content);
        }
        catch
        {
          invalBS = true;
          b1 = false;
          this.errorProvider1.SetError(eigenValueTextBox, RMW.GetStr("IDS_VALUE_SHOULD_BE_NUMERIC", this));
        }

        if (b1)//if Text is numerical, check that it is positive
        {
          // Zero and negatives are rejected: "0" and "-1" both show the positive-value error.
          if (value <= 0.0)
          {
            invalBS = true;
            this.errorProvider1.SetError(eigenValueTextBox, RMW.GetStr("IDS_VALUE_SHOULD_BE_POSITIVE", this)); 
          }
          else
            this.errorProvider1.SetError(eigenValueTextBox, "");
        }
      }
      else
        this.errorProvider1.SetError(eigenValueTextBox, "");

      // Next is enabled only when neither enabled box produced an error in this pass.
      this.Wizard.EnableNext(!invalBS);
    }

    protected void FillImageAndTextLists()
    {
        // Both radio buttons register the same embedded bitmap, each with its own hint.
        SubmitRadioButtonToImage(this.rbPCA, "", RMW.GetStr("IDS_FIND_SIMILAR_PRINCIPAL_HINT", this), new System.Drawing.Bitmap(base.GetType().Assembly.GetManifestResourceStream("dalraRa.Analysis.res.Analysis_Find_Similar_Rings.bmp")));
        SubmitRadioButtonToImage(this.rbOrd, "", RMW.GetStr("IDS_FIND_SIMILAR_CONVENTIONAL_HINT", this), new System.Drawing.Bitmap(base.GetType().Assembly.GetManifestResourceStream("dalraRa.Analysis.res.Analysis_Find_Similar_Rings.bmp")));
    }

    /// <summary>
    /// Any edit revalidates at once, so Next follows the text as it is typed.
    /// </summary>
    private void numOfSitesTextBox_TextChanged(object sender, EventArgs e)
    {
      this.CheckControlsState();
    }

    private void eigenValueTextBox_TextChanged(object sender, EventArgs e)
    {
      this.CheckControlsState();
    }
    }
}
