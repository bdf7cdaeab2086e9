using System;
using System.Linq;
using System.Windows.Forms;
using dalraRa.Controls.GPControls;
using dalraRa.ReportTemplates;
using Carto = ESRI.ArcGIS.Carto;

namespace dalraRa.Reports
{
    // The controls of the simple parameters (a check box, a text box) and the update of a parameter's controls when
    // the layer parameter it depends on changes: the part of ParameterControl that its other file calls and does not hold.
    public partial class ParameterControl
    {
        private Control CreateControlForBool()
        {
            // Only a boxed true checks the box, so a null or non-bool value shows unchecked
            // instead of throwing.
            var check = new CheckBox { Checked = Equals(m_parameter.Value, true) };
            check.CheckedChanged += (s, e) => m_parameter.Value = check.Checked;
            return check;
        }

        private Control CreateControlForUseSelectedFeatures()
        {
            // The use-selected-features parameter is edited with the same check box as a plain
            // bool parameter.
            return CreateControlForBool();
        }

        private Control CreateControlForString()
        {
            // A null value shows as an empty box; a value that is not a string makes this cast
            // throw.
            var text = new TextBox { Text = (string)m_parameter.Value ?? "" };
            text.TextChanged += (s, e) =>
            {
                m_parameter.Value = text.Text;
                UpdateStateOfNextButton();
            };
            return text;
        }

        /// <summary>Lists the fields of the layer now chosen in this parameter's field pickers, keeping the fields
        /// chosen where the layer has them.</summary>
        public void UpdateControlAtChangingParameterItDependsFrom()
        {
            var fields = m_parameter as FieldsParameter;
            if (fields != null)
            {
                var layerParam = SetOfParametersControl.FindParameterByName(fields.LayerParameter) as LayerParameter;
                // The layer is null when no parameter has that name or it is not a LayerParameter,
                // and the field controls are then updated with that null layer.
                Carto.IFeatureLayer layer = layerParam == null ? null : UnpackLayer(layerParam.Value);
                // A fields parameter names no field role, so no field of the layer's metadata is preferred.
                foreach (var item in m_fieldsControlToIndexOfFieldMeta.Where(x => x.Key is TVCombobox))
                    UpdateFieldControl((TVCombobox)item.Key, fields, item.Value.IndexOfFieldMeta, layer, null);
            }
            else if (m_parameter is LocatorStoresFilterParameter)
                OnPropertyChanged(m_parameter, LocatorStoresFilterParameter.IDFieldProperty);
            UpdateStateOfNextButton();
        }
    }
}
