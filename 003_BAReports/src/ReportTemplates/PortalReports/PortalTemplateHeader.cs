/*
 * Pairs a portal user item with its template header in two readonly fields, so the two can be
 * passed around together.
 */
using dalraRa.ReportTemplates;

namespace dalraRa.Reports.ReportTemplates.PortalReports
{
    internal class PortalTemplateHeader
    {
        public readonly PortalConnection.UserItem portalItem;
        public readonly TemplateHeader templateHeader;

        public PortalTemplateHeader(PortalConnection.UserItem userItem, TemplateHeader header)
        {
            portalItem = userItem;
            templateHeader = header;
        }
    }
}
