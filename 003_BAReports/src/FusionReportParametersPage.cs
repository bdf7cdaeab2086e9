/*
 * Lets the user edit the parameters of a chosen report template on a wizard page. OnLoad locates
 * the template from SelectedTemplateId, deserializes its meta and overlays values from
 * ParametersXml only when the saved name matches the meta name. It then hands the parameters to
 * the parameter control and gives the meta to the owning component. OnNext copies control edits
 * back into the parameters and checks each locator's store field mappings, staying on the page if
 * one is missing. The ParametersXml setter only stores the string, so it must be set before OnLoad
 * to have any effect.
 */
using BAInterfaces;
using ESRI.ArcGIS.Geodatabase;
using dalraRa.Common;
using dalraRa.CommonPages;
using System;
using System.ComponentModel;
using System.Linq;
using System.Text;
using System.Xml;

namespace dalraRa.Reports
{
    public class FusionReportParametersPage : BaseStaticTextImagePage
    {
        /// <summary>
        /// Holds the loaded meta's name; it tags the XML written by ParametersXml and decides
        /// whether incoming XML belongs to this template.
        /// </summary>
        string m_reportMetaName;
        private dalraRa.ReportTemplates.Parameter[] m_parameters;
        /// <summary>
        /// Raw XML received from the wizard; it is read only in OnLoad.
        /// </summary>
        private string m_parametersXml;
        private IContainer components;
        private SetOfParametersControl setOfParametersControl1;

        public FusionReportParametersPage()
        {
            InitializeComponent();
        }

        [Common.WizardParamProperty("SelectedTemplateId")]
        public string SelectedTemplateId { get; set; }

        [Common.WizardParamProperty]
        public string ParametersXml
        {
            get
            {
                // The getter rebuilds XML from the current parameter objects rather than returning
                // what was set; before OnLoad runs, the name is null and no parameters are
                // written.
                ParametersValues v = new ParametersValues();
                v.Name = m_reportMetaName;
                if (m_parameters != null)
                {
                    foreach (dalraRa.ReportTemplates.Parameter p in m_parameters)
                    {
                        // clone the parameters
                        dalraRa.ReportTemplates.Parameter p1 = (dalraRa.ReportTemplates.Parameter)dalraRa.ReportTemplates.MetaElement.CreateInstance(p.GetType());
                        // Only Name and Value are copied into a new instance of the same runtime
                        // type, so the serialized output carries just these two.
                        p1.Name = p.Name;
                        p1.Value = p.Value;
                        v.Parameters.Add(p1);
                    }
                }
                return v.ToXml();
            }
            set { m_parametersXml = value; }
        }

        public override bool IsSizeable
        {
            get
            {
                return true;
            }
        }

        public override void Init(object newVal, ESRI.ArcGIS.esriSystem.IPropertySet wizardParams, ESRI.ArcGIS.esriSystem.IPropertySet resultProperties)
        {
            base.Init(newVal, wizardParams, resultProperties);
        }

        public override bool OnLoad()
        {
            base.OnLoad();

            ReportingCoreBase.FileContainer container;
            string templatePath;
            // SelectedTemplateId must parse as a template id; FindTemplate returns the container
            // and path used for deserialization.
            BAReportTemplates.FindTemplate(dalraRa.ReportTemplates.TemplateId.Parse(SelectedTemplateId), out container, out templatePath);
            dalraRa.ReportTemplates.FusionReportMeta meta = dalraRa.ReportTemplates.FusionReportMeta.Deserialize(container, templatePath, null);
            m_reportMetaName = meta.Name;

            // A null or empty string yields an empty set with a null Name, so values saved for a
            // different template are ignored and the template defaults are kept.
            ParametersValues parameters = ParametersValues.FromXml(m_parametersXml);
            bool loadParameters = (parameters.Name == m_reportMetaName);

            var parametersMeta = meta.Parameters;
            m_parameters = new dalraRa.ReportTemplates.Parameter[parametersMeta.Count];
            int count = 0;
            foreach (dalraRa.ReportTemplates.Parameter parameter in parametersMeta)
            {
                // A clone of the template default is stored under OriginalValueProperty before any
                // saved value overwrites Value, so the default remains available afterwards.
                parameter.SetValue(ParameterControl.OriginalValueProperty,
                    dalraRa.ReportTemplates.CloneHelper.Clone(parameter.Value, parametersMeta));
                dalraRa.ReportTemplates.Parameter p1;
                // A saved value replaces the default only when the names match, the parameter's
                // name is a key in the saved set and the saved value is non-null; a null saved
                // value keeps the default.
                if (loadParameters && parameter != null && parameters.Parameters.TryGetValue(parameter.Name, out p1))
                {
                    // set the value only if in the parametersXml  
                    var val = p1.Value;
                    if (val != null)
                        parameter.Value = p1.Value;
                }
                // load the parameters
                m_parameters[count++]= parameter;
            }

            // Owner is cast with as, so a different owner type gets null here and the meta is not
            // shared.
            if (FusionReportsComponent != null)
            {
                FusionReportsComponent.Meta = meta;
            }
            if (m_parameters != null)
            {
                setOfParametersControl1.Init(m_parameters);
            }
            return true;
        }

        /// <summary>
        /// Returns false with a localized message for the first locator whose store field mapping
        /// names a field that FindField reports as -1 on the store feature class. Locators with no
        /// feature class are skipped, and errMsg stays empty on success.
        /// </summary>
        private bool ValidateParameters(out string errMsg)
        {
            errMsg = string.Empty;

            // FX3.54306 - Make sure the stores field aliases match store fields
            var calculators = FusionReportsComponent.Meta.Calculators;
            // Only locator metas among the calculators have store field mappings to check.
            var locators = calculators.ToArray().Where(x => x is dalraRa.ReportTemplates.LocatorMeta);
            foreach (dalraRa.ReportTemplates.LocatorMeta locator in locators)
            {
                var fc = locator.Stores.GetFeatureClass();
                if (fc == null)
                    continue;
                var storeFields = locator.StoreFields.ToArray();
                var missingField = storeFields.FirstOrDefault(x => fc.FindField(x.MapTo) == -1);
                if (missingField != null)
                {
                    errMsg = string.Format(res.localization.IDS_LOCATOR_MISSING_FIELD, missingField.MapTo, locator.Stores.Text);
                    return false;
                }
            }
            return true;
        }

        public override bool OnNext()
        {
            // This must run before validation so the parameters hold the user's edits rather than
            // the loaded values.
            setOfParametersControl1.UpdateValuesOfParameters();

            // Validate
            string errMsg;
            if (!ValidateParameters(out errMsg))
            {
                MsgUtilities.ShowErrorMessage(0, errMsg);
                return false; //stop at current page
            }

            return base.OnNext();
        }

        FusionReportsComponent FusionReportsComponent
        {
            get { return ((IBA9WizardPage2)this).Owner as FusionReportsComponent; }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// SetChildIndex 0 puts the parameter control at the front of the z-order, above the
        /// inherited hint label and picture box.
        /// </summary>
        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(FusionReportParametersPage));
            this.setOfParametersControl1 = new SetOfParametersControl();
            ((ISupportInitialize)(this.bitmapPicBox)).BeginInit();
            this.SuspendLayout();
            // 
            // hintLabel
            // 
            resources.ApplyResources(this.hintLabel, "hintLabel");
            // 
            // setOfParametersControl1
            // 
            resources.ApplyResources(this.setOfParametersControl1, "setOfParametersControl1");
            this.setOfParametersControl1.Name = "setOfParametersControl1";
            // 
            // FusionReportParametersPage
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.setOfParametersControl1);
            this.Name = "FusionReportParametersPage";
            this.Controls.SetChildIndex(this.setOfParametersControl1, 0);
            ((ISupportInitialize)(this.bitmapPicBox)).EndInit();
            this.ResumeLayout(false);
        }

        // This class is used to serialize/deserialize parameters
        class ParametersValues : dalraRa.ReportTemplates.MetaElement
        {
            /// <summary>
            /// The registered meta property that holds the parameter collection, used by GetValue
            /// and SetValue below.
            /// </summary>
            private static readonly dalraRa.ReportTemplates.MetaProperty ParametersProperty;

            /// <summary>
            /// Registers the property and the type with the meta framework before any instance is
            /// created.
            /// </summary>
            static ParametersValues()
            {
                Type type = typeof(ParametersValues);
                ParametersProperty = dalraRa.ReportTemplates.MetaProperty.Register("Parameters", type, typeof(dalraRa.ReportTemplates.MetaCollection<dalraRa.ReportTemplates.Parameter>));
                RegisterType(type);
            }

            /// <summary>
            /// Null or empty input gives an empty set; otherwise the document element is read into
            /// the Parameters collection.
            /// </summary>
            public static ParametersValues FromXml(string xml)
            {
                var parametersValues = new ParametersValues();
                if (!String.IsNullOrEmpty(xml))
                {
                    XmlDocument xmlDocument = new XmlDocument();
                    xmlDocument.LoadXml(xml);
                    parametersValues.ReadXml(xmlDocument.DocumentElement, parametersValues.Parameters);
                }
                return parametersValues;
            }

            /// <summary>
            /// Starts with an empty collection so that ToXml and the getter loop have a list to
            /// work with.
            /// </summary>
            public ParametersValues() 
            {
                Parameters = new dalraRa.ReportTemplates.MetaCollection<dalraRa.ReportTemplates.Parameter>();
            }
            public dalraRa.ReportTemplates.MetaCollection<dalraRa.ReportTemplates.Parameter> Parameters
            {
                get { return (dalraRa.ReportTemplates.MetaCollection<dalraRa.ReportTemplates.Parameter>)GetValue(ParametersProperty); }
                private set { SetValue(ParametersProperty, value); }
            }
            /// <summary>
            /// Writes XML without a declaration and with indentation; disposing the writer flushes
            /// it, so the builder is read only after the using block ends.
            /// </summary>
            public string ToXml()
            {
                XmlWriterSettings settings = new XmlWriterSettings { OmitXmlDeclaration = true, Indent = true };
                StringBuilder sb = new StringBuilder();

                using (XmlWriter xmlWriter = XmlWriter.Create(sb, settings))
                {
                    WriteXml(xmlWriter);
                }

                return sb.ToString();
            }
        }
    }
}
