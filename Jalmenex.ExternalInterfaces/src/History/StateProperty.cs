namespace Jalmenex.ExternalInterfaces.History
{
    /// <summary>
    /// A property by name and the value that it is to get back.
    /// </summary>
    public class StateProperty
    {
        public StateProperty(string name, object value)
        {
            Name = name;
            Value = value;
        }

        public string Name { get; }

        public object Value { get; set; }
    }
}
