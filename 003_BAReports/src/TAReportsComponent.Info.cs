using ESRI.ArcGIS.esriSystem;
using ESRI.ArcGIS.Geoprocessing;
using dalraRa.Common;

namespace dalraRa.Reports
{
    // The component's names and its run on the geoprocessing engine in the background: the part of TAReportsComponent
    // that its other file calls and does not hold.
    public partial class TAReportsComponent
    {
        public override string Name { get { return "Territory Reports"; } }
        public override string Caption { get { return "Territory Reports"; } }

        /// <summary>Runs the reports script with the tool's parameters; OnPostExecute then handles the reports it lists.</summary>
        private void ExecuteInBackground(IPropertySet resultProperties, IPropertySet wizardParams)
        {
            // Parameters are validated before their values are collected.
            ValidateParameters(resultProperties);
            IVariantArray values = new VarArrayClass();
            for (int i = 0; i < m_outParameters.Count; i++)
            {
                string text = ((IGPParameter)m_outParameters.get_Element(i)).Value.GetAsText();
                // An empty or null value is passed as "#", the geoprocessing mark for an unset
                // argument. For example, C:\a.shp, "" and true become C:\a.shp, # and true.
                values.Add(string.IsNullOrEmpty(text) ? "#" : text);
            }
            var process = new BAComponentProcess(SCRIPT_NAME, values);
            // resultProperties is captured so that OnPostExecute gets the run's own settings.
            process.ComponentExecuted += (self, e) => OnPostExecute(self, e, resultProperties);
            new BAComponentProcessor().Execute(process);
        }
    }
}
