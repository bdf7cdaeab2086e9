/*
 * Links two layer pickers to three field pickers. The point layer feeds the group field, and the
 * boundary layer feeds both the ID and name fields. A change in either layer runs UpdateFields,
 * which reloads all three field lists and re-checks Next. Next needs a point layer, a boundary
 * layer and a non-empty boundary ID field. The group and name fields are not required. The
 * ResultProperty getters read the pickers each time they are called. Both selection check boxes
 * also take a wizard parameter whose default is false.
 */
using System.Drawing;
using System.Windows.Forms;
using dalraRa.Common;
using dalraRa.Controls.Controls;
using dalraRa.Controls.GPControls;
using ESRI.ArcGIS.Carto;
using ESRI.ArcGIS.Geodatabase;

namespace dalraRa.Reports
{
    /// <summary>
    /// The layers of the Summarize Points report: the points (and the field they are grouped by) and the
    /// boundaries they are summarized in (with their ID and name fields), each kept to its selection where asked.
    /// </summary>
    public class SummarizePointsLayersPage : BaseWizardPage
    {
        /// <summary>
        /// The point picker is limited to point datasets and the boundary picker to polygon
        /// datasets.
        /// </summary>
        private readonly LayersComboboxCtrl ctlPointLayer = new LayersComboboxCtrl { Name = "ctlPointLayer", Location = new Point(204, 24), Size = new Size(268, 24), DatasetType = DatasetTypes.Point };
        private readonly CheckBox chkSelectedPoints = new CheckBox { Name = "chkSelectedPoints", Text = "Use selected points only", Location = new Point(204, 50), Size = new Size(268, 20) };
        /// <summary>
        /// Only the group field picker sets NoneFieldPresent, and its value is not part of the Next
        /// check.
        /// </summary>
        private readonly TVCombobox ctlGroupField = new TVCombobox { Name = "ctlGroupField", Location = new Point(204, 92), Size = new Size(268, 24), NoneFieldPresent = true };
        private readonly LayersComboboxCtrl ctlBoundaryLayer = new LayersComboboxCtrl { Name = "ctlBoundaryLayer", Location = new Point(204, 140), Size = new Size(268, 24), DatasetType = DatasetTypes.Polygon };
        private readonly CheckBox chkSelectedBoundaries = new CheckBox { Name = "chkSelectedBoundaries", Text = "Use selected boundaries only", Location = new Point(204, 166), Size = new Size(268, 20) };
        private readonly TVCombobox ctlIDField = new TVCombobox { Name = "ctlIDField", Location = new Point(204, 208), Size = new Size(268, 24) };
        private readonly TVCombobox ctlNameField = new TVCombobox { Name = "ctlNameField", Location = new Point(204, 254), Size = new Size(268, 24) };

        public SummarizePointsLayersPage()
        {
            Utilities.InitUICulture();
            Size = new Size(480, 300);
            Controls.AddRange(new Control[] {
                new Label { Text = "Point layer:", Location = new Point(204, 6), Size = new Size(268, 16) }, ctlPointLayer, chkSelectedPoints,
                new Label { Text = "Group points by:", Location = new Point(204, 74), Size = new Size(268, 16) }, ctlGroupField,
                new Label { Text = "Boundary layer:", Location = new Point(204, 122), Size = new Size(268, 16) }, ctlBoundaryLayer, chkSelectedBoundaries,
                new Label { Text = "Boundary ID field:", Location = new Point(204, 190), Size = new Size(268, 16) }, ctlIDField,
                new Label { Text = "Boundary name field:", Location = new Point(204, 236), Size = new Size(268, 16) }, ctlNameField });
            ctlPointLayer.OnSelectedDatasetChanged += (s, e) => UpdateFields();
            ctlBoundaryLayer.OnSelectedDatasetChanged += (s, e) => UpdateFields();
        }

        public override bool OnLoad()
        {
            // The pickers get the application before the base load runs and before UpdateFields
            // reads their layers.
            ctlPointLayer.Application = m_application;
            ctlBoundaryLayer.Application = m_application;
            bool result = base.OnLoad();
            UpdateFields();
            return result;
        }

        private void UpdateFields()
        {
            // A chosen dataset that is not ITableFields gives the pickers null fields.
            ctlGroupField.Fields = ctlPointLayer.SelectedDataset as ITableFields;
            ctlIDField.Fields = ctlBoundaryLayer.SelectedDataset as ITableFields;
            ctlNameField.Fields = ctlBoundaryLayer.SelectedDataset as ITableFields;
            // Layer changes can fire before the page is attached to a wizard. In that case only
            // the field lists are refreshed.
            if (Wizard != null)
                Wizard.EnableNext(PointLayer != null && BoundariesLayer != null && BoundaryIDFieldName.Length > 0);
        }

        [ResultProperty]
        public IFeatureLayer PointLayer { get { return ctlPointLayer.SelectedDataset as IFeatureLayer; } }

        [ResultProperty]
        [WizardParamProperty(DefaultValue = false)]
        public bool UseSelectedPoints { get { return chkSelectedPoints.Checked; } set { chkSelectedPoints.Checked = value; } }

        [ResultProperty]
        public string PointGroupFieldName { get { return ctlGroupField.SelectedFieldName; } }

        [ResultProperty]
        public IFeatureLayer BoundariesLayer { get { return ctlBoundaryLayer.SelectedDataset as IFeatureLayer; } }

        [ResultProperty]
        [WizardParamProperty(DefaultValue = false)]
        public bool UseSelectedBoundaries { get { return chkSelectedBoundaries.Checked; } set { chkSelectedBoundaries.Checked = value; } }

        [ResultProperty]
        public string BoundaryIDFieldName { get { return ctlIDField.SelectedFieldName; } }

        [ResultProperty]
        public string BoundaryNameFieldName { get { return ctlNameField.SelectedFieldName; } }
    }
}
