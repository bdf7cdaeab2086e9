/*
 * Collects up to three ring values expressed as percentages of customers, plus a flag for using
 * centroids, and exposes them through wizard parameter and result properties. Controls are created
 * in Init rather than in the constructor, so every property accessor needs Init to have run first.
 * The ring values are stored in the ring control's Radii list and are converted to and from a
 * string or a RingsDefinition through StaticRingsCollection. Next is enabled only while the
 * control reports valid values.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Runtime.InteropServices;

using ESRI.ArcGIS.esriSystem;
using ESRI.ArcGIS.Geometry;
using ESRI.ArcGIS.Carto;

using dalraRa.Common;
using dalraRa.Controls.Controls;
using dalraRa.Controls;
using dalraRa.Shared;
using Utilities = dalraRa.Common.Utilities;

namespace dalraRa.CommonPages
{
    [ClassInterface(ClassInterfaceType.None)]
    [Guid("63AA1FD8-B798-401c-BDC0-F4B4149587AD")]
    public partial class CustomersPercentagePage : dalraRa.Common.BaseStaticTextImagePage
	{
        /// <summary>
        /// Passes straight through to the ring control's input style, which the designer also sets
        /// to 3.
        /// </summary>
        [WizardParamProperty(DefaultValue=3)]
        public int RingAmountStyle
        {
            get { return ringPercentageControl.RingsInputStyle; }
            set { ringPercentageControl.RingsInputStyle = value; }
        }
        [WizardParamProperty]
        public string RingSizes
        {
            get
            {
                StaticRingsCollection s;
                s = new StaticRingsCollection(ringPercentageControl.Radii);
                return s.ToString();
            }
            set
            {
                // A null or empty string falls back to "40; 60; 80", the same values Init uses as
                // control defaults.
                if (value == null || value == "")
                    value = "40; 60; 80";
                ringPercentageControl.Radii = new StaticRingsCollection(value).Rings;
            }
        }
        /// <summary>
        /// A new RingsDefinition is built from the current radii on every read, so it reflects the
        /// latest edits.
        /// </summary>
        [ResultProperty(LinkedTo="RingsDefinition")]
        public RingsDefinition RingsDef
        {
            get
            {
                StaticRingsCollection s;
                s = new StaticRingsCollection(ringPercentageControl.Radii);
                return new RingsDefinition(s);
            }
        }
        [ResultProperty(LinkedTo="UseCentroids")]
        [WizardParamProperty(DefaultValue=false)]
        public bool UseCentroids
        {
            get { return chkUseCentroids.Checked; }
            set{ chkUseCentroids.Checked = value;}
        }
		/// <summary>
		/// Left empty because InitializeComponent is called from Init.
		/// </summary>
		public CustomersPercentagePage()
		{}

        #region IWizardPage Members
        public override void Init(object application, IPropertySet wizardParams, IPropertySet resultProperties)
        {
            Utilities.InitUICulture();
            InitializeComponent();
            base.Init (application, wizardParams, resultProperties);
            // The radio buttons are indented by one and a half prompt heights; a 20-pixel label
            // gives an indent of 30.
            ringPercentageControl.RadioButtonsIndent = (int)(lblPercentagePrompt.Height*1.5);
            ringPercentageControl.UsePercentageUnits = true;
            // A missing resource makes GetManifestResourceStream return null and the Bitmap
            // constructor throw; the empty catch then leaves the remaining images unset while
            // keeping any loaded before the failure.
            try
            {
                // Initialize images for radio buttons
                System.Reflection.Assembly _assembly = GetType().Assembly;
                ringPercentageControl.OneRingImage = new Bitmap(_assembly.GetManifestResourceStream("dalraRa.CommonPages.res.Customers_OneRing.bmp"));
                ringPercentageControl.TwoRingsImage = new Bitmap(_assembly.GetManifestResourceStream("dalraRa.CommonPages.res.Customers_TwoRings.bmp"));
                ringPercentageControl.ThreeRingsImage = new Bitmap(_assembly.GetManifestResourceStream("dalraRa.CommonPages.res.Customers_ThreeRings.bmp"));

            }
                //  all exception passed...
            catch
            {
            }
            // These defaults replace the designer's 1, 3 and 5, matching the percentage units set
            // above.
            ringPercentageControl.FirstDefValue = "40";
            ringPercentageControl.SecondDefValue = "60";
            ringPercentageControl.ThirdDefValue = "80";
            Hint = RMW.GetStr("IDS_CUSTPERCENTAGEPAGE_HINT", this);
        }

        /// <summary>
        /// Next follows the validity of the values after every change to the ring set.
        /// </summary>
        private void ringPercentageControl_OnRadiusSetChanged(object sender, EventArgs e)
        {
            if(Wizard != null)
                Wizard.EnableNext( ringPercentageControl.AreRadiusesValid());
        }
        #endregion
    }
}
