/*
 * Converts filter settings between two pairs of enums: SitesFilterType and
 * LocatorStoresFilterType, and SelectionWay and LocatorPointsFilterType. Each pair has one method
 * for each direction. Each method maps a member to the member with the same name, so converting a
 * mapped value and then converting it back gives the original value.
 */
using System;
using dalraRa.Controls.Controls;
using static dalraRa.Common.BusinessLocationSelector;
using dalraRa.ReportTemplates;

namespace dalraRa.Reports
{
    public class EnumConverter
    {
        /// <summary>
        /// Maps each of the four site filter modes by name; ToSitesFilterType undoes it, so
        /// ByGeography becomes ByGeography and turns back into ByGeography.
        /// </summary>
        public static LocatorStoresFilterType ToLocatorStoresFilterType(SitesFilterType sitesFilterType)
        {
            switch (sitesFilterType)
            {
                case SitesFilterType.All:
                    return LocatorStoresFilterType.All;
                case SitesFilterType.ByCategory:
                    return LocatorStoresFilterType.ByCategory;
                case SitesFilterType.ByNameAddress:
                    return LocatorStoresFilterType.ByNameAddress;
                case SitesFilterType.ByGeography:
                    return LocatorStoresFilterType.ByGeography;

                // Any value without a case, such as an integer cast to the enum, ends here; the
                // exception has no message or parameter name.
                default:
                    throw new ArgumentException();
            }
        }

        /// <summary>
        /// Inverse of ToLocatorStoresFilterType, handling the same four members, so a new member
        /// needs a case in both methods.
        /// </summary>
        public static SitesFilterType ToSitesFilterType(LocatorStoresFilterType locatorStoresFilterType)
        {
            switch (locatorStoresFilterType)
            {
                case LocatorStoresFilterType.All:
                    return SitesFilterType.All;
                case LocatorStoresFilterType.ByCategory:
                    return SitesFilterType.ByCategory;
                case LocatorStoresFilterType.ByNameAddress:
                    return SitesFilterType.ByNameAddress;
                case LocatorStoresFilterType.ByGeography:
                    return SitesFilterType.ByGeography;

                default:
                    throw new ArgumentException();
            }
        }

        /// <summary>
        /// Handles three members; ToBusinessLocationSelectorWay is its inverse, and a value missing
        /// from either method makes the round trip throw ArgumentException.
        /// </summary>
        public static LocatorPointsFilterType ToLocatorPointsFilterType(SelectionWay selectionWay)
        {
            switch (selectionWay)
            {
                case SelectionWay.ByAddress:
                    return LocatorPointsFilterType.ByAddress;
                case SelectionWay.ByRectangle:
                    return LocatorPointsFilterType.ByRectangle;
                case SelectionWay.All:
                    return LocatorPointsFilterType.All;

                default:
                    throw new ArgumentException();
            }
        }

        public static SelectionWay ToBusinessLocationSelectorWay(LocatorPointsFilterType filterType)
        {
            switch (filterType)
            {
                case LocatorPointsFilterType.ByAddress:
                    return SelectionWay.ByAddress;
                case LocatorPointsFilterType.ByRectangle:
                    return SelectionWay.ByRectangle;
                case LocatorPointsFilterType.All:
                    return SelectionWay.All;

                default:
                    throw new ArgumentException();
            }
        }

    }
}
