// Stand-in for the NanoXML parser bundled with X-UniTMX: an element with its name, child elements and attributes.
using System.Collections.Generic;
using System.Xml.Linq;

namespace X_UniTMX
{
    public class NanoXMLNode
    {
        private readonly XElement _element;

        public string Name { get; private set; }
        public List<NanoXMLNode> SubNodes { get; private set; }

        internal NanoXMLNode(XElement element)
        {
            _element = element;
            Name = element.Name.LocalName;
            SubNodes = new List<NanoXMLNode>();
            foreach (XElement child in element.Elements())
            {
                SubNodes.Add(new NanoXMLNode(child));
            }
        }

        // Null when the element has no attribute of that name.
        public NanoXMLAttribute GetAttribute(string name)
        {
            XAttribute attribute = _element.Attribute(name);
            return attribute != null ? new NanoXMLAttribute(name, attribute.Value) : null;
        }
    }
}
