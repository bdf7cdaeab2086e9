/*
 * Registers the Find Similar analysis as a COM-visible category entry; its constructor fills the
 * base category object's index, category, names, bitmap resource, GUID and localized hint and
 * caption.
 */
using System;
using System.Runtime.InteropServices;
using BAInterfaces;

namespace dalraRa.Analysis
{
    [ComVisible(true), Guid("C13200FA-2E34-46c7-93A4-4C9D038C5119")]
    public class FindSimilarCategoryObject : dalraRa.Common.BaseCategoryObject
    {
        public FindSimilarCategoryObject()
        { 
            INDEX = 30; 
            CATEGORY = "Analyses"; 
            NAME = "Find Similar";
            SUBCATEGORY = "Find Similar"; 
            BITMAP_ID = "dalraRa.Analysis.res.Analysis_Find_Similar_Rings.bmp" ;
            // PGUID repeats the class's own Guid attribute value.
            PGUID = "C13200FA-2E34-46c7-93A4-4C9D038C5119";
            HINT = dalraRa.Common.RMW.GetStr("IDS_FINDSIMILAR_HINT", this);
            CAPTION = dalraRa.Common.RMW.GetStr("IDS_FINDSIMILAR_CAPTION", this);
        }

    }
}
