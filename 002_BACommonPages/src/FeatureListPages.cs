/*
 * Defines two value types that pair an ID with a Name and differ only in which of the two their
 * ToString returns.
 */
using System.Windows.Forms;
using ESRI.ArcGIS.Geodatabase;
using ESRI.ArcGIS.Carto;
using dalraRa.Controls.GPControls;
using ESRI.ArcGIS.esriSystem;

namespace dalraRa.CommonPages
{
  /// <summary>
  /// ToString returns ID, so a list box or combo box shows this item by its ID.
  /// </summary>
  public struct StoreIDFeatureItem
  {
    public string ID;
    public string Name;

    public override string ToString()
    {
      return this.ID;
    }
  }

  /// <summary>
  /// ToString returns Name, so the same ID/Name pair is shown by its name.
  /// </summary>
  public struct StoreNameFeatureItem
  {
    public string ID;
    public string Name;

    public override string ToString()
    {
      return this.Name;
    }
  }
}
