/*
 * Holds one field name, read from and written to the name attribute of a FIELD element.
 */
using System.Xml.Serialization;

namespace dalraRa.Analysis
{
    [XmlTypeAttribute("FIELD")]
    public class Field
    {
        [XmlAttributeAttribute("name")]
        public string Name
        {
            get;
            set;
        }
    }
}
