/*
 * Defines a COM-visible desire-lines category object whose constructor fills the inherited
 * category fields with fixed values and localized name, hint and caption strings.
 */
using System;
using System.Runtime.InteropServices;
using dalraRa.Common;

namespace dalraRa.Analysis
{
    [ComVisible(true)]
    [Guid("8F2EFF9E-2261-4d6b-BCF5-4527653B2BFA")]
    public class DesireLinesCategoryObject : BaseCategoryObject
    {
        public DesireLinesCategoryObject()
        {
            INDEX = 20;
            CATEGORY = "Analyses";
            NAME = RMW.GetStr("IDS_DESIRELINES", this);
            SUBCATEGORY = "Desire Lines";
            BITMAP_ID = "dalraRa.Analysis.res.Analysis_Desire_Lines.bmp";
            // Same GUID as this class's own Guid attribute.
            PGUID = "8F2EFF9E-2261-4d6b-BCF5-4527653B2BFA";
            HINT = RMW.GetStr("IDS_DESIRELINES_HINT", this);
            CAPTION = RMW.GetStr("IDS_DESIRELINES_CAPTION", this);
        }
    }
}
