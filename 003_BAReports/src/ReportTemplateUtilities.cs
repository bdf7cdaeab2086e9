/*
 * Deletes and renames report templates in the default repository's report templates folder, with
 * each call scoped by the application's project property.
 */
using System;
using BAInterfaces;
using dalraRa.Common;
using dalraRa.Repository;
using ESRI.ArcGIS.Framework;

namespace dalraRa.Reports
{
    public abstract class ReportTemplateUtilities
    {
        internal static IBAFolder GetItemsFolder()
        {
            return BARepository.Default.ReportTemplatesFolder;
        }

        internal static bool DeleteItems(string[] names, IApplication application)
        {
            // Each name is deleted on its own; a failure is logged and the loop goes on, and the
            // method returns true once the loop ends.
            IBAFolder folder = GetItemsFolder();
            for (int i = 0; i < names.Length; ++i)
            {
                try
                {
                    folder.DeleteItem(names[i], Utilities.GetProjectProperty(application));
                }
                catch (Exception E)
                {
                    Logger.Trace(E.ToString());
                    continue;
                }
            }
            return true;
        }

        internal static void RenameItem(string oldName, string newName, string newTitle, IApplication application)
        {
            try
            {
                // Null or empty names end the call, and any exception below is swallowed, so a
                // missing item leaves everything unchanged. Name and Comments, which holds the
                // title, are written only when they differ.
                if (((oldName == null) || (oldName == "")) || ((newName == null) || (newName == ""))) return;

                IBAFolder folder = GetItemsFolder();
                IBAFolderItem item = folder.GetItem(oldName, Utilities.GetProjectProperty(application));
                if (oldName != newName)
                {
                    item.Name = newName;
                }
                if (item.Comments != newTitle)
                {
                    item.Comments = newTitle;
                }
            }
            catch { }
        }
    }
}
