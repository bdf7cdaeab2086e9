/*
 * Lets the user choose numeric fields of the wizard's point layer. OnLoad feeds that layer to the
 * embedded fields control, and FieldsList reads and writes the chosen fields as a result and
 * wizard parameter.
 */
using System.Collections.Generic;
using System.Windows.Forms;
using dalraRa.Common;
using ESRI.ArcGIS.Carto;
using ESRI.ArcGIS.Geodatabase;

namespace dalraRa.Reports
{
  public partial class SummarizePointsFieldsPage : BaseWizardPage
  {

    public SummarizePointsFieldsPage()
    {
      Utilities.InitUICulture();
      InitializeComponent();
      // The ({0}/{1}) slots are left unformatted in both prompts for the fields control to fill.
      fieldsColumnsControl1.Prompt1 = res.localization.IDS_AVAILABLE_FIELDS_TITLE + " ({0}/{1})"; 
      fieldsColumnsControl1.Prompt2 = res.localization.IDS_SELECTED_FIELDS_TITLE + " ({0}/{1})"; 
      // Replaces the "Others" category name set in InitializeComponent.
      fieldsColumnsControl1.DefaultCategoryName = "Fields";
    }

    public override bool OnLoad()
    {
      bool valid = base.OnLoad();
      // If the "PointLayer" result is missing or not a feature layer, null reaches the control.
      IFeatureLayer layer = GetResultProperty("PointLayer") as IFeatureLayer;
      fieldsColumnsControl1.Fields = layer as ITableFields;
      // Narrows the designer's non-system filter to numeric fields only.
      fieldsColumnsControl1.FieldsFilter = FieldsColumnsControl.FCFieldsFilters.fcffNumericFields;
      fieldsColumnsControl1.onChangeState += new FieldsColumnsControl.myHandler(validNext);
      return valid;
    }

    /// <summary>
    /// List of selected fields.
    /// </summary>
    [ResultProperty]
    [WizardParamProperty]
    public string FieldsList
    {
      get { return fieldsColumnsControl1.FieldsList; }
      set { fieldsColumnsControl1.FieldsList = value; }
    }

    private void validNext()
    {
    }

    /// <summary>
    /// Text to display at the top of the page control.
    /// </summary>
    public string CaptionText
    {
      get { return lblCaption.Text; }
      set { lblCaption.Text = value; }
    }
  }
}
