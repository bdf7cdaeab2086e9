/*
 * Serializable, named list of field names with a warning flag, stored in XML as a VISIBILITYLIST
 * element. Through IFieldList it exposes its names as an ESRI array and a fixed category number.
 */
using System.Collections.Generic;
using System.Xml.Serialization;
using BAInterfaces;

namespace dalraRa.Analysis
{
    [XmlTypeAttribute("VISIBILITYLIST")]
    public class FieldList : IFieldList   
    {
        [XmlAttributeAttribute("ShowWarning")]
        public bool ShowWarning
        {
            get;
            set;
        }

        [XmlAttributeAttribute("name")]
        public string Name
        {
            get;
            set;
        }

        [XmlArrayAttribute("FIELDS")]
        public List<Field> Fields
        {
            get;
            set;
        }

        public FieldList()
        {
            // Starts with an empty list so ListVisibleFields and callers that index Fields work
            // even when no FIELDS element was read.
            Fields = new List<Field>();
        }

        #region IFieldList Members

        public int CategoryNumber
        {
            get { return 0; }
        }

        public ESRI.ArcGIS.esriSystem.IArray ListVisibleFields
        {
            get
            {
                // Builds a new array on each get, holding the Name of every Field in list order,
                // duplicates included.
                var visibleFields = new ESRI.ArcGIS.esriSystem.ArrayClass();
                foreach (var visibleField in Fields)
                {
                    visibleFields.Add(visibleField.Name);
                }
                
                return visibleFields;
            }
        }

        #endregion
    }

}
