// Stand-in for the X-UniTMX plug-in's PropertyCollection: the <properties> of a map, layer or tile; names match without regard to case.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Xml.Linq;

namespace X_UniTMX
{
    public class PropertyCollection : IEnumerable<Property>
    {
        private readonly List<Property> _properties = new List<Property>();

        internal PropertyCollection(XElement owner)
        {
            XElement properties = owner != null ? owner.Element("properties") : null;
            if (properties == null)
            {
                return;
            }
            foreach (XElement property in properties.Elements("property"))
            {
                _properties.Add(new Property((string)property.Attribute("name"), (string)property.Attribute("value") ?? property.Value));
            }
        }

        internal bool Contains(string name)
        {
            return Find(name) != null;
        }

        internal string GetString(string name)
        {
            Property property = Find(name);
            if (property == null)
            {
                throw new KeyNotFoundException("No property " + name + ".");
            }
            return property.RawValue;
        }

        internal int GetInt(string name)
        {
            return int.Parse(GetString(name), CultureInfo.InvariantCulture);
        }

        private Property Find(string name)
        {
            return _properties.Find(p => string.Equals(p.Name, name, StringComparison.OrdinalIgnoreCase));
        }

        public IEnumerator<Property> GetEnumerator()
        {
            return _properties.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
