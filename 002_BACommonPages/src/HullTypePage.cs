/*
 * Lets the user choose one of four hull shapes with radio buttons and whether the trade areas are
 * donut-shaped or overlapped with a checkbox. The choice is packed into a single integer, an even
 * base per hull type plus 1 for donut, giving indices 0 to 7. Those indices select an entry in
 * eight-element arrays of bitmaps and hint texts shown in the group box. Any radio or checkbox
 * change recomputes the integer and refreshes the picture and hint. Init creates the controls and
 * the arrays, so it must run before the properties or OnLoad are used.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Runtime.InteropServices;

using dalraRa.Common;

using ESRI.ArcGIS.esriSystem;

namespace dalraRa.CommonPages
{
	[ClassInterface(ClassInterfaceType.None)]
	[Guid("64F51BE1-4493-47dc-B073-F65BFF4BC043")]
	public partial class HullTypePage : dalraRa.Common.BaseWizardPage
	{
		public HullTypePage() { }

        /// <summary>
        /// The bases are spaced by two so that adding Donut (1) yields a distinct odd index; for
        /// example, Splines with donut is 7.
        /// </summary>
        private enum HullType
        {
            Simple = 0,
            Amoeba = 2,
            Detailed = 4,
            Splines = 6
        }

		/// <summary>
		/// For value 5 (Detailed plus donut), optDetailed is checked and 5 &amp; 1 sets chkDonut.
		/// Each Checked change fires opt_CheckedChanged, which rebuilds m_hullType from the
		/// controls, so the final assignment restores the value that was passed. A value outside 0
		/// to 7 checks no radio button, but its low bit still drives the checkbox.
		/// </summary>
		[WizardParamProperty(DefaultValue=HullType.Splines)]
		public int HullTypeParam
		{
			get{return m_hullType;}
			set
			{
				m_hullType = value;
				if( m_hullType == (int)HullType.Simple || m_hullType == (int)HullType.Simple + (int)OverlapType.Donut)
					optSimple.Checked = true;
				if( m_hullType==(int)HullType.Amoeba || m_hullType == (int)HullType.Amoeba + (int)OverlapType.Donut)
					optComplex.Checked = true;
				if( m_hullType==(int)HullType.Detailed || m_hullType == (int)HullType.Detailed + (int)OverlapType.Donut)
					optDetailed.Checked = true;
                if (m_hullType == (int)HullType.Splines || m_hullType == (int)HullType.Splines + (int)OverlapType.Donut)
                    optSplines.Checked = true;
                if ((value & (int)OverlapType.Donut) > 0)
					chkDonut.Checked = true;
				else
					chkDonut.Checked = false;
				m_hullType = value;
			}
		}
		/// <summary>
		/// Reports only the overlap kind, taken from the checkbox.
		/// </summary>
		[ResultProperty(LinkedTo="RingTypeIndex")]
		public int RingType
		{
			get
			{
				if(chkDonut.Checked) 
					return(int)OverlapType.Donut;
				return (int)OverlapType.Overlapped;
			}
		}
		/// <summary>
		/// Maps the radio buttons to the shared MetadataValues hull types, falling through to
		/// Splines when none of the first three is checked.
		/// </summary>
		[ResultProperty(LinkedTo="AnalysisType")]
		public int AnalysisType
		{
			get
			{
				if(optSimple.Checked)
					return (int)MetadataValues.HullType.Simple;
				if(optComplex.Checked)
					return (int)MetadataValues.HullType.Amoeba;
				if(optDetailed.Checked)
					return (int)MetadataValues.HullType.Detailed;
				return (int)MetadataValues.HullType.Splines;
			}
		}

		/// <summary>
		/// Starts at 1 and keeps that value until the property setter or a control change replaces
		/// it.
		/// </summary>
		protected int m_hullType	= 1;
		protected Bitmap[] m_bitmaps;
		protected string[] m_hints;

        #region IWizardPage Members
		public override void Init(object application, IPropertySet wizardParams, IPropertySet resultProperties)
		{
            dalraRa.Common.Utilities.InitUICulture();
            InitializeComponent();
			base.Init (application, wizardParams, resultProperties);

			// Hints follow the packed index: even entries describe overlapped areas and odd
			// entries donut areas, in pairs for Simple, Amoeba, Detailed and Splines.
			m_hints=new string[]{dalraRa.Common.RMW.GetStr("IDS_GENERALIZED_OVERLAPPED", typeof (HullTypePage)),
                dalraRa.Common.RMW.GetStr("IDS_GENERALIZED_DONUT_TRADE", typeof (HullTypePage)),
                dalraRa.Common.RMW.GetStr("IDS_OVERLAPPED_TRADE_AREAS", typeof (HullTypePage)) + "\r\n"+dalraRa.Common.RMW.GetStr("IDS_THIS_APPROACH_JOINS", typeof (HullTypePage)), 
                dalraRa.Common.RMW.GetStr("IDS_DONUT_TRADE_AREAS_ARE", typeof (HullTypePage)) + "\r\n"+dalraRa.Common.RMW.GetStr("IDS_THIS_APPROACH_JOINS", typeof (HullTypePage)), 
                dalraRa.Common.RMW.GetStr("IDS_DETAILED_OVERLAPPED", typeof (HullTypePage)) + "\r\n"+dalraRa.Common.RMW.GetStr("IDS_THIS_APPROACH_JOINS2", typeof (HullTypePage)), 
                dalraRa.Common.RMW.GetStr("IDS_DETAILED_DONUT_TRADE", typeof (HullTypePage)) + "\r\n"+dalraRa.Common.RMW.GetStr("IDS_THIS_APPROACH_JOINS2", typeof (HullTypePage)),
                dalraRa.Common.RMW.GetStr("IDS_OVERLAPPED_TRADE_AREAS", typeof (HullTypePage)) + "\r\n"+dalraRa.Common.RMW.GetStr("IDS_THIS_APPROACH_JOINS3", typeof (HullTypePage)), 
                dalraRa.Common.RMW.GetStr("IDS_DONUT_TRADE_AREAS_ARE2", typeof (HullTypePage)) + "\r\n"+dalraRa.Common.RMW.GetStr("IDS_THIS_APPROACH_JOINS3", typeof (HullTypePage))};
			// Each picture appears twice because the image depends only on the hull type, not on
			// the donut bit.
			string[] _bitmapName = new string[8]{"dalraRa.CommonPages.res.HullTypeSimple.bmp","dalraRa.CommonPages.res.HullTypeSimple.bmp",
												 "dalraRa.CommonPages.res.HullTypeAmoeba.bmp","dalraRa.CommonPages.res.HullTypeAmoeba.bmp",
												 "dalraRa.CommonPages.res.HullTypeDetailed.bmp","dalraRa.CommonPages.res.HullTypeDetailed.bmp",
                                                 "dalraRa.CommonPages.res.HullTypeSplines.bmp", "dalraRa.CommonPages.res.HullTypeSplines.bmp"};
			
			m_bitmaps = new Bitmap[_bitmapName.Length];
			for(int i=0; i<_bitmapName.Length; i++)
			{
				try
				{
					System.Reflection.Assembly _assembly = this.GetType().Assembly;
					m_bitmaps[i] = new Bitmap(_assembly.GetManifestResourceStream(_bitmapName[i]));
				}
				catch
				{
                    // A failed load is replaced with a blank 50 by 50 bitmap, so no entry in the
                    // array is left null.
                    m_bitmaps[i] = new Bitmap(50, 50);
				}
			}
		}

		public override bool OnLoad()
		{
			bool retVal = base.OnLoad();
			
			SetLabelAndBitmap();

			return retVal;
		}

		#endregion

		/// <summary>
		/// When no radio button is checked, the base keeps its previous value, and the donut bit
		/// can still be added to it.
		/// </summary>
		protected void UpdateHullTypeValue()
		{
			if(optSimple.Checked)
				m_hullType = (int)HullType.Simple;
			else if(optComplex.Checked)
				m_hullType = (int)HullType.Amoeba;
			else if(optDetailed.Checked)
				m_hullType = (int)HullType.Detailed;
            else if(optSplines.Checked)
                m_hullType = (int)HullType.Splines;		
			if(chkDonut.Checked)
				m_hullType |= (int)OverlapType.Donut;
		}
		protected void SetLabelAndBitmap()
		{
			// The entries at index m_hullType are shown; index 3 (Amoeba with donut) shows
			// HullTypeAmoeba.bmp and the donut trade area hint.
			if(m_bitmaps!=null && m_bitmaps.Length>=m_hullType)
				bitmapPicBox.Image = m_bitmaps[m_hullType];

			if(m_hints!=null && m_hints.Length>=m_hullType)
				hintLabel.Text = dalraRa.Common.RMW.ReplaceCustAndStoreToAlias(m_hints[m_hullType]);
		}

		/// <summary>
		/// This handler is shared by all four radio buttons and the checkbox, so switching radio
		/// buttons runs it once for the button being cleared and once for the button being checked.
		/// </summary>
		private void opt_CheckedChanged(object sender, System.EventArgs e)
		{
			UpdateHullTypeValue();
			SetLabelAndBitmap();
		}
        
        /// <summary>
        /// These values are added to the hull base, so the donut choice occupies the low bit of the
        /// packed index.
        /// </summary>
        enum OverlapType
		{
			Overlapped = 0, Donut = 1
		}
	}
}
