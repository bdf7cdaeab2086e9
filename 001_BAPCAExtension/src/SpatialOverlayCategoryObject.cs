/*
 * Category entry for spatial overlay analyses. The constructor fills the identity fields inherited
 * from BaseCategoryObject, including index, bitmap resource and localized hint and caption.
 * Enabled adds an online-access check on top of the base rule.
 */
#region Usings

using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using Microsoft.Win32;

using ESRI.ArcGIS.esriSystem;
using ESRI.ArcGIS.Carto;
using ESRI.ArcGIS.ArcMapUI;
using ESRI.ArcGIS.Display;
using ESRI.ArcGIS.Geometry;
using ESRI.ArcGIS.Geodatabase;
using ESRI.ArcGIS.Geoprocessing;
using ESRI.ArcGIS.Framework;

using dalraRa.Common;

#endregion


namespace dalraRa.Analysis
{
    [Guid("3523CB33-2D34-4839-B2D7-E84C72837484")]
    [ComVisible(true)]
    public class SpatialOverlayCategoryObject : BaseCategoryObject
    {
        #region Ctor

        public SpatialOverlayCategoryObject()
        {
            INDEX = 50;
            CATEGORY = "Analyses";
            NAME = "Spatial Overlay";
            SUBCATEGORY = "Spatial Overlay";
            BITMAP_ID = "dalraRa.Analysis.res.Analysis_Spatial_Overlay.bmp";
            // PGUID matches this class's own Guid attribute.
            PGUID = "3523CB33-2D34-4839-B2D7-E84C72837484";
            HINT = RMW.GetStr("IDS_SPATIALOVERLAY_HINT", this);
            CAPTION = RMW.GetStr("IDS_SPATIALOVERLAY_CAPTION", this);
        }

        #endregion

        #region overridden members

        public override bool Enabled
        {
            get
            {
                // Enabled when online tasks use the alternate URL or an organizational account is
                // signed in; otherwise the base class decides.
                if (GlobalProperties.OnlineTasksUseAltURL)
                {
                    return true;
                }

                return (AGOUtilities.SignedInWithOrganizationalAccount) || base.Enabled;
            }
        }
        #endregion
    }
}
