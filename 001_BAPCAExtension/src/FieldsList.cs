/*
 * Collection of field lists that serializes as a VISIBILITYFIELDSLISTS root element.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace dalraRa.Analysis
{
    [XmlRootAttribute("VISIBILITYFIELDSLISTS")]
    public class FieldsList : List<FieldList>
    {
    }
}
