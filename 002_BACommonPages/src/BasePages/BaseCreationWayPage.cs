/*
 * Builds a wizard page whose options are radio buttons created at runtime and stacked below
 * mainLabel, to the right of the inherited group box. Each button is registered with the base
 * class's parallel lists, so selecting it shows its hint and image. DefaultItemName and
 * DefaultReportName derive suggested names from the caption of the selected button.
 * WriteToPropertySet blanks the stored item and report names once the user has changed the
 * selection.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Text;
using System.Windows.Forms;
using ESRI.ArcGIS.esriSystem;
using ESRI.ArcGIS.Carto;
using ESRI.ArcGIS.Geodatabase;
using ESRI.ArcGIS.Geometry;
using ESRI.ArcGIS.Catalog;
using ESRI.ArcGIS.Framework;
using ESRI.ArcGIS.Geoprocessing;

using dalraRa.Repository;
using dalraRa.Metadata;
using dalraRa.Common;
using BAInterfaces;

using eSRI = ESRI.ArcGIS.esriSystem;
using geom = ESRI.ArcGIS.Geometry;

namespace dalraRa.CommonPages.BasePages
{
	public class BaseCreationWayPage : CommonPages.BaseDynamicTextImagePage
	{
        /// <summary>
        /// Layout values in pixels: buttons are 300 wide and placed 28 apart, 19 to the right of
        /// the group box and 8 below mainLabel.
        /// </summary>
        protected const int RADIO_BUTTON_WIDTH = 300;
        protected const int RADIO_BUTTON_HEIGHT = 28;

        protected const int GRAPHICS_INDENT = 19;
        protected const int RADIO_BUTTONS_INDENT = 0;
        protected const int TEXT_INDENT = 8;

        private System.Windows.Forms.Label mainLabel;

		public BaseCreationWayPage() 
		{
			//We need to always init UI culture
			Utilities.InitUICulture();

			//Call designer required function
			InitializeComponent();
		}

		#region Component Designer generated code
		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
            System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(BaseCreationWayPage));
            this.mainLabel = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // mainLabel
            // 
            this.mainLabel.AccessibleDescription = resources.GetString("mainLabel.AccessibleDescription");
            this.mainLabel.AccessibleName = resources.GetString("mainLabel.AccessibleName");
            this.mainLabel.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("mainLabel.Anchor")));
            this.mainLabel.AutoSize = ((bool)(resources.GetObject("mainLabel.AutoSize")));
            this.mainLabel.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("mainLabel.Dock")));
            this.mainLabel.Enabled = ((bool)(resources.GetObject("mainLabel.Enabled")));
            this.mainLabel.Font = ((System.Drawing.Font)(resources.GetObject("mainLabel.Font")));
            this.mainLabel.Image = ((System.Drawing.Image)(resources.GetObject("mainLabel.Image")));
            this.mainLabel.ImageAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("mainLabel.ImageAlign")));
            this.mainLabel.ImageIndex = ((int)(resources.GetObject("mainLabel.ImageIndex")));
            this.mainLabel.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("mainLabel.ImeMode")));
            this.mainLabel.Location = ((System.Drawing.Point)(resources.GetObject("mainLabel.Location")));
            this.mainLabel.Name = "mainLabel";
            this.mainLabel.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("mainLabel.RightToLeft")));
            this.mainLabel.Size = ((System.Drawing.Size)(resources.GetObject("mainLabel.Size")));
            this.mainLabel.TabIndex = ((int)(resources.GetObject("mainLabel.TabIndex")));
            this.mainLabel.Text = resources.GetString("mainLabel.Text");
            this.mainLabel.TextAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("mainLabel.TextAlign")));
            this.mainLabel.Visible = ((bool)(resources.GetObject("mainLabel.Visible")));
            // 
            // BaseCreationWayPage
            // 
            this.AccessibleDescription = resources.GetString("$this.AccessibleDescription");
            this.AccessibleName = resources.GetString("$this.AccessibleName");
            this.AutoScroll = ((bool)(resources.GetObject("$this.AutoScroll")));
            this.AutoScrollMargin = ((System.Drawing.Size)(resources.GetObject("$this.AutoScrollMargin")));
            this.AutoScrollMinSize = ((System.Drawing.Size)(resources.GetObject("$this.AutoScrollMinSize")));
            this.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("$this.BackgroundImage")));
            this.Controls.Add(this.mainLabel);
            this.Enabled = ((bool)(resources.GetObject("$this.Enabled")));
            this.Font = ((System.Drawing.Font)(resources.GetObject("$this.Font")));
            this.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("$this.ImeMode")));
            this.Location = ((System.Drawing.Point)(resources.GetObject("$this.Location")));
            this.Name = "BaseCreationWayPage";
            this.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("$this.RightToLeft")));
            this.Size = ((System.Drawing.Size)(resources.GetObject("$this.Size")));
            this.Controls.SetChildIndex(this.mainLabel, 0);
            this.ResumeLayout(false);

        }

        #endregion

        protected override void WriteToPropertySet(IPropertySet propertySet)
        {
            base.WriteToPropertySet (propertySet);
            if (propertySet == null) return;
            // Once the selection has changed, the ItemName and OutputReportName entries are
            // overwritten with empty strings after the base has written its values.
            if (m_selectionModified)
            {
                propertySet.SetProperty ("ItemName", "");
                propertySet.SetProperty ("OutputReportName", "");
            }
        }        

        protected RadioButton CreateRadioButton (string radioName, string name, string caption, string hint, Image image)
		{
            int _left = GroupBoxMain.Left + GroupBoxMain.Width + GRAPHICS_INDENT;
            int _top = mainLabel.Top + mainLabel.Height + TEXT_INDENT;
            // For example, the third button, with two already registered, sits 56 pixels below the
            // first.
            _top += RADIO_BUTTON_HEIGHT * m_managingControls.Count;
           
			RadioButton rb = new RadioButton();
			rb.Text = caption;
            rb.Size = new Size(RADIO_BUTTON_WIDTH, RADIO_BUTTON_HEIGHT);
            rb.Checked = false;
            rb.Location = new Point(_left, _top);
			// Tag holds the index this button gets in the parallel lists, since
			// SubmitRadioButtonToImage appends it next.
			rb.Tag = m_managingControls.Count;
            rb.Name = radioName;

			this.Controls.Add (rb);
			SubmitRadioButtonToImage (rb, name, hint, image);
			return rb;
		}

        protected RadioButton CreateRadioButton (IBA9ComponentInfo info, Image image)
        {
            // The control name is the runtime type name of info.
            RadioButton rb = CreateRadioButton (info.GetType().Name, info.Name, info.Caption, info.Hint, image);
            helpLinkControl.AddHelpLink (rb);
            return rb;
        }

		[SharedResultProperty (LinkedTo="DefaultName")]
		public string DefaultItemName
		{
			get 
			{
				try
				{
                    // RemovePeranthesis is used only when the caption contains "("; with no valid
                    // selection, CurrentCaption throws and an empty string is returned.
                    string _caption = CurrentCaption;
                    if (_caption.IndexOf("(") < 0)
                        return _caption;
                    return UtilitiesDesktop.RemovePeranthesis(_caption);
				}
				catch{}
				return "";
			}
		}
		[SharedResultProperty (LinkedTo="DefaultReportName")]
		public string DefaultReportName
		{
			get 
			{
				try
				{
					// A caption of "Parcels" gives "Parcels Report"; with no selection this gives
					// " Report", because DefaultItemName returns an empty string.
					return DefaultItemName + " Report";
				}
				catch{}
				return "";
			}
		}

		public string MainLabel
		{
			set { mainLabel.Text = value; }
		}
	}
}
