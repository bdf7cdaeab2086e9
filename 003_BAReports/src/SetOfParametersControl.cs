/*
 * Init replaces all parameter controls, placing each new one at the previous control's bottom. A
 * control without a main control gets no row. The dependency map links a layer parameter's name to
 * the parameters that depend on it. GetDependentControls uses that map to find the controls to
 * update. Next is enabled only when each parameter is optional or has a value. That check needs
 * the control to sit inside a wizard page.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using dalraRa.Common;
using dalraRa.ReportTemplates;

namespace dalraRa.Reports
{
    /// <summary>
    /// The parameters of a report template, one ParameterControl each, stacked in a scrolling panel; it knows which
    /// parameters depend on a layer parameter and lets the wizard on only when every parameter that is not optional has a value.
    /// </summary>
    public class SetOfParametersControl : UserControl
    {
        private Parameter[] m_parameters = new Parameter[0];
        /// <summary>
        /// Maps a layer parameter name to the parameters that depend on it. AddDependency does not
        /// check for duplicates.
        /// </summary>
        private readonly Dictionary<string, List<Parameter>> m_dependencies = new Dictionary<string, List<Parameter>>();

        public SetOfParametersControl()
        {
            AutoScroll = true;
        }

        public void Init(Parameter[] parameters)
        {
            m_parameters = parameters;
            // The map is cleared so links from the previous parameter set do not remain.
            m_dependencies.Clear();
            // A snapshot is taken because Controls cannot change while it is being enumerated.
            foreach (Control c in Controls.OfType<ParameterControl>().ToArray())
            {
                Controls.Remove(c);
                c.Dispose();
            }
            int top = 0;
            foreach (Parameter p in parameters)
            {
                // Each control starts at the previous control's bottom, or at 0 for the first.
                var control = new ParameterControl { Top = top };
                control.Parameter = p;
                Controls.Add(control);
                // A dropped control does not advance top, so the next control takes its place. Its
                // parameter stays in m_parameters and still counts in the Next check.
                if (control.MainControl == null)
                {
                    Controls.Remove(control);
                    continue;
                }
                top = control.Bottom;
            }
            UpdateStateOfNextButton();
        }

        public Parameter FindParameterByName(string name)
        {
            // Finds the first parameter with exactly this name, comparing case-sensitively.
            // Returns null if none matches.
            return m_parameters.FirstOrDefault(p => p.Name == name);
        }

        public bool DoesDependencyExist(string layerParameterName, Parameter parameter)
        {
            List<Parameter> dependents;
            return m_dependencies.TryGetValue(layerParameterName, out dependents) && dependents.Contains(parameter);
        }

        public void AddDependency(string layerParameterName, Parameter parameter)
        {
            if (!m_dependencies.ContainsKey(layerParameterName))
                m_dependencies[layerParameterName] = new List<Parameter>();
            m_dependencies[layerParameterName].Add(parameter);
        }

        /// <summary>The controls of the parameters that depend on the named layer parameter.</summary>
        public IEnumerable<ParameterControl> GetDependentControls(string layerParameterName)
        {
            // Only controls currently shown are searched, matched by the parameter they hold.
            return Controls.OfType<ParameterControl>().Where(c => DoesDependencyExist(layerParameterName, c.Parameter));
        }

        /// <summary>Takes each control's state into its parameter.</summary>
        public void UpdateValuesOfParameters()
        {
            foreach (ParameterControl c in Controls.OfType<ParameterControl>())
                c.UpdateParameterValueUsingControlState();
        }

        public void UpdateStateOfNextButton()
        {
            var page = WizardUtilities.FindParentControlOfType<BaseWizardPage>(this);
            // Until the control sits inside a wizard page, no page is found and nothing changes.
            if (page != null)
                page.Wizard.EnableNext(m_parameters.All(p => p.IsOptional || HasValue(p)));
        }

        private static bool HasValue(Parameter p)
        {
            var fields = p as FieldsParameter;
            if (fields != null)
                return fields.Value != null && fields.Value.Length == fields.Count && fields.Value.All(f => f != null && !string.IsNullOrEmpty(f.Name));
            var layer = p as LayerParameter;
            if (layer != null)
                return layer.Value != null && layer.Value.GetFeatureLayer() != null;
            // For other parameters, any non-null value counts, including false, except an empty
            // string.
            return p.Value != null && !(p.Value is string && ((string)p.Value).Length == 0);
        }
    }
}
