/*
 * Collection of field lists with the same root element, which the smart-variables page loads from
 * and saves to its defaults file.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace dalraRa.Analysis
{
    [XmlRootAttribute("VISIBILITYFIELDSLISTS")]
    public class SmartVariablesFieldsList : List<FieldList>
    {
    }
}
