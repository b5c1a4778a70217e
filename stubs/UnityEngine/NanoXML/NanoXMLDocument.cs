// Stand-in for the NanoXML parser bundled with X-UniTMX: the document's root element, read through System.Xml.
using System.Xml.Linq;

namespace X_UniTMX
{
    public class NanoXMLDocument
    {
        public NanoXMLNode RootNode { get; private set; }

        public NanoXMLDocument(string xmlString)
        {
            RootNode = new NanoXMLNode(XDocument.Parse(xmlString).Root);
        }
    }
}
