/*
 * Links a set of option controls, usually radio buttons, to a name, a hint text and an image held
 * in parallel lists, so the page's group box always shows the hint and picture for the selected
 * option. Subclasses register options through SubmitRadioButtonToImage. Checking a button calls
 * rb_CheckedChanged, which finds the button's position and assigns CurrentItemIndex. That setter
 * updates the label, the picture and the checked state together. m_ignoreEvents keeps the setter
 * from re-entering through the CheckedChanged event it raises itself. OnLoad runs the same path
 * once so the display matches whichever button starts out checked.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Collections;
using System.Windows.Forms;
using ESRI.ArcGIS.esriSystem;
using ESRI.ArcGIS.Carto;
using ESRI.ArcGIS.Geodatabase;
using ESRI.ArcGIS.Geometry;
using ESRI.ArcGIS.Catalog;
using ESRI.ArcGIS.Framework;
using ESRI.ArcGIS.Geoprocessing;

using dalraRa.Common;
using dalraRa.Repository;
using dalraRa.Metadata;

using eSRI = ESRI.ArcGIS.esriSystem;
using geom = ESRI.ArcGIS.Geometry;

namespace dalraRa.CommonPages
{
	public class BaseDynamicTextImagePage : BaseDynamicImagePage
	{
		protected System.Windows.Forms.GroupBox	groupBox;
		protected System.Windows.Forms.PictureBox bitmapPicBox;
		protected System.Windows.Forms.Label hintLabel;
        protected bool m_selectionModified = false;
		protected Controls.Controls.HelpLinkControl helpLinkControl;

		/// <summary>
		/// These four lists are parallel: entry i in each belongs to the same option, so they are
		/// only added to or cleared together.
		/// </summary>
		protected ArrayList m_Names = new ArrayList ();
		protected ArrayList m_Hints = new ArrayList ();
		protected ArrayList m_Bitmaps = new ArrayList ();
		protected List<Control> m_managingControls = new List<Control> ();
		/// <summary>
		/// -1 means no option is selected; CurrentItemIndex also falls back to it when given an
		/// index that is out of range.
		/// </summary>
		protected int m_currentOptionIndex = -1;

		public BaseDynamicTextImagePage() 
		{
			//We need to always init UI culture
			Utilities.InitUICulture();

			//Call designer required function
			InitializeComponent();
		}

		public override bool OnLoad ()
		{
			bool b = base.OnLoad ();
			// Syncs the hint and image with whichever radio button is already checked when the
			// page loads.
			rb_CheckedChanged (this, new EventArgs ());
			return b;
		}

		protected bool m_ignoreEvents = false;

		private void rb_CheckedChanged (object sender, EventArgs e)
		{
			// This flag is set while CurrentItemIndex checks a button itself, so the
			// CheckedChanged event that follows is ignored instead of recursing.
			if (m_ignoreEvents)
				return;
			int _iNewItemIndex = GetIndexOfCheckedRadioButton ();
			// This class sets the flag but never clears it, so after one real change it stays
			// true.
			if (_iNewItemIndex != CurrentItemIndex)
				m_selectionModified = true;
			CurrentItemIndex = _iNewItemIndex;
		}

		private int GetIndexOfCheckedRadioButton ()
		{
			// The position returned is also the index into the name, hint and bitmap lists;
			// entries that are not radio buttons, null entries included, are skipped.
			for (int i = 0; i < m_managingControls.Count; i++)
			{
				if ((m_managingControls[i] as RadioButton) != null)
					if ((m_managingControls[i] as RadioButton).Checked)
						return i;
			}
			return -1;
		}

		protected void SubmitRadioButtonToImage (RadioButton rb, string name, string hint, Image image)
		{
			m_Names.Add (name);
			m_Hints.Add (hint);
			m_Bitmaps.Add (image);
			m_managingControls.Add (rb);
            // A null button is still added so the lists stay aligned, but no handler is attached,
            // so that option can only be chosen through CurrentItemIndex or CurrentName.
            if (rb != null)
                rb.CheckedChanged += new EventHandler(rb_CheckedChanged);
		}

		protected void UnsubmitAllRadioButtons ()
		{
			m_Names.Clear ();
			m_Hints.Clear ();
			m_Bitmaps.Clear ();
			for (int i=0; i<m_managingControls.Count; i++)
			{
				if ((m_managingControls[i] as RadioButton) != null)
					(m_managingControls[i] as RadioButton).CheckedChanged -= rb_CheckedChanged;
			}
			m_managingControls.Clear ();
		}

		protected Image CurrentImage
		{
			get { return bitmapPicBox.Image; }
		}
		protected string CurrentHintText
		{
			get { return hintLabel.Text; }
		}

        private string m_name = "";
		protected virtual string CurrentName
		{
            get
            {
                return m_name;
            }
			set
			{
				// With an empty list the setter does nothing; an unknown name falls back to the
				// first option, so setting "C" when the names are "A" and "B" selects index 0.
				if (m_Names.Count == 0) return ;
				int iIndex = m_Names.IndexOf (value);
				if (iIndex < 0 )
                    iIndex = 0;
				CurrentItemIndex = iIndex;
			}
		}
		protected string CurrentCaption
		{
			get 
			{
				// This throws when CurrentItemIndex is -1 or past the end of the list;
				// DefaultItemName catches that.
				RadioButton rb = m_managingControls[CurrentItemIndex] as RadioButton;
				if (rb == null) return string.Empty;
				return rb.Text;
			}
		}
		protected virtual int CurrentItemIndex
		{
			get { return m_currentOptionIndex; }
			set
			{
				// An index of -1 or one past the end makes the first list access throw; the catch
				// resets the index to -1 and leaves the hint label and picture unchanged.
				try
				{
					m_ignoreEvents = true;
					m_currentOptionIndex = value;
					m_name = (string) m_Names[m_currentOptionIndex];
					hintLabel.Text = (string) m_Hints[m_currentOptionIndex];
					bitmapPicBox.Image = (Image) m_Bitmaps [m_currentOptionIndex];
					RadioButton rb = m_managingControls[m_currentOptionIndex] as RadioButton;
					// Checking the button raises CheckedChanged, which m_ignoreEvents turns into a
					// no-op.
					if (rb != null)
						rb.Checked = true;
					m_ignoreEvents = false;
				}
				catch
				{
					m_currentOptionIndex = -1;
					m_ignoreEvents = false;
				}
			}
		}

		#region Component Designer generated code
		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(BaseDynamicTextImagePage));
            this.groupBox = new System.Windows.Forms.GroupBox();
            this.helpLinkControl = new dalraRa.Controls.Controls.HelpLinkControl();
            this.bitmapPicBox = new System.Windows.Forms.PictureBox();
            this.hintLabel = new System.Windows.Forms.Label();
            this.groupBox.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.bitmapPicBox)).BeginInit();
            this.SuspendLayout();
            // 
            // groupBox
            // 
            resources.ApplyResources(this.groupBox, "groupBox");
            this.groupBox.Controls.Add(this.helpLinkControl);
            this.groupBox.Controls.Add(this.bitmapPicBox);
            this.groupBox.Controls.Add(this.hintLabel);
            this.groupBox.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
            this.groupBox.Name = "groupBox";
            this.groupBox.TabStop = false;
            // 
            // helpLinkControl
            // 
            resources.ApplyResources(this.helpLinkControl, "helpLinkControl");
            this.helpLinkControl.Name = "helpLinkControl";
            // 
            // bitmapPicBox
            // 
            resources.ApplyResources(this.bitmapPicBox, "bitmapPicBox");
            this.bitmapPicBox.Name = "bitmapPicBox";
            this.bitmapPicBox.TabStop = false;
            // 
            // hintLabel
            // 
            resources.ApplyResources(this.hintLabel, "hintLabel");
            this.hintLabel.MinimumSize = new System.Drawing.Size(176, 140);
            this.hintLabel.Name = "hintLabel";
            // 
            // BaseDynamicTextImagePage
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.groupBox);
            this.Name = "BaseDynamicTextImagePage";
            this.groupBox.ResumeLayout(false);
            this.groupBox.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.bitmapPicBox)).EndInit();
            this.ResumeLayout(false);

        }
		#endregion

		public GroupBox GroupBoxMain
		{
			get { return groupBox; }
		}
	}
}
