// Stand-in for the NanoXML parser bundled with X-UniTMX: one attribute's name and value.
namespace X_UniTMX
{
    public class NanoXMLAttribute
    {
        public string Name { get; private set; }
        public string Value { get; private set; }

        internal NanoXMLAttribute(string name, string value)
        {
            Name = name;
            Value = value;
        }
    }
}
