namespace Jalmenex.ExternalInterfaces.Interfaces
{
    /// <summary>
    /// Value of a property of a parameter that the user changed in a container.
    /// </summary>
    public sealed class DescriptionNodeValueData
    {
        public DescriptionNodeValueData(int parameterId, string propertyName, string value)
        {
            ParameterId = parameterId;
            PropertyName = propertyName;
            Value = value;
        }

        public int ParameterId { get; }

        public string PropertyName { get; }

        public string Value { get; }
    }
}
