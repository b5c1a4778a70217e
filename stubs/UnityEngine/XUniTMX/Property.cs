// Stand-in for the X-UniTMX plug-in's Property: one <property> name and its value as written.
namespace X_UniTMX
{
    public class Property
    {
        public string Name { get; private set; }
        public string RawValue { get; private set; }

        internal Property(string name, string rawValue)
        {
            Name = name;
            RawValue = rawValue;
        }
    }
}
