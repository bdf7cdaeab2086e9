/*
 * An empty base wizard page that sets the UI culture, builds itself from its resources, and
 * disposes its component container before handing disposal on to BaseWizardPage.
 */
using System.ComponentModel;
using System.Drawing;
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
	public class BaseDynamicImagePage : BaseWizardPage
	{
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

        public BaseDynamicImagePage() 
		{
			//We need to always init UI culture
			Utilities.InitUICulture();

			//Call designer required function
			InitializeComponent();
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				// components is never assigned in this class, so it stays null and only
				// base.Dispose does any work.
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Component Designer generated code
		private void InitializeComponent()
		{
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(BaseDynamicImagePage));
            this.SuspendLayout();
            // 
            // BaseDynamicImagePage
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Name = "BaseDynamicImagePage";
            this.ResumeLayout(false);


		}
		#endregion
	}
}
