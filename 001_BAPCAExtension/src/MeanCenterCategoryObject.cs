/*
 * Registers the Mean Store Center analysis under the Analyses category with an index, an embedded
 * bitmap and a localized hint and caption.
 */
using System;
using System.Runtime.InteropServices;

using dalraRa.Common;

namespace dalraRa.Analysis
{
	[Guid("6AE61335-269D-49ee-A407-2DAE6EC4F280")]
	[ComVisible(true)]
	public class MeanCenterCategoryObject : BaseCategoryObject
	{
		public MeanCenterCategoryObject()
		{
			this.INDEX = 40;
			this.CATEGORY = "Analyses";
			this.NAME = "Mean Store Center";
			this.SUBCATEGORY = "Mean Store Center";
			this.BITMAP_ID = "dalraRa.Analysis.res.Analysis_Mean_Store_Center.bmp";
			// PGUID repeats the Guid attribute on this class.
			this.PGUID = "6AE61335-269D-49ee-A407-2DAE6EC4F280";
			this.HINT = RMW.GetStr("IDS_MEANCENTER_HINT", this);
			this.CAPTION = RMW.GetStr("IDS_MEANCENTER_CAPTION", this);
		}
	}
}
