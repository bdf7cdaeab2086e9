namespace dalraRa.Reports.res
{
    /// <summary>The strings of res/localization.resx that the pages read by name.</summary>
    internal class localization
    {
        private static global::System.Resources.ResourceManager resourceMan;

        internal static global::System.Resources.ResourceManager ResourceManager
        {
            get
            {
                if (object.ReferenceEquals(resourceMan, null))
                    resourceMan = new global::System.Resources.ResourceManager("dalraRa.Reports.res.localization", typeof(localization).Assembly);
                return resourceMan;
            }
        }

        internal static string IDS_LOADING { get { return ResourceManager.GetString("IDS_LOADING"); } }
        internal static string IDS_ESRI_REPORTS { get { return ResourceManager.GetString("IDS_ESRI_REPORTS"); } }
        internal static string IDS_MY_REPORTS { get { return ResourceManager.GetString("IDS_MY_REPORTS"); } }
        internal static string IDS_SHARED_PORTAL_REPORTS { get { return ResourceManager.GetString("IDS_SHARED_PORTAL_REPORTS"); } }
        internal static string IDS_UNKNOWN_SELECTION_WAY { get { return ResourceManager.GetString("IDS_UNKNOWN_SELECTION_WAY"); } }
        internal static string IDS_AVAILABLE_FIELDS_TITLE { get { return ResourceManager.GetString("IDS_AVAILABLE_FIELDS_TITLE"); } }
        internal static string IDS_SELECTED_FIELDS_TITLE { get { return ResourceManager.GetString("IDS_SELECTED_FIELDS_TITLE"); } }
        internal static string IDS_LOCATOR_MISSING_FIELD { get { return ResourceManager.GetString("IDS_LOCATOR_MISSING_FIELD"); } }
        internal static string IDS_PREMIUM_REPORT_ERROR { get { return ResourceManager.GetString("IDS_PREMIUM_REPORT_ERROR"); } }
    }
}
