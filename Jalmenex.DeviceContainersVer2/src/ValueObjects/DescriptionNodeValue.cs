using System;

namespace Jalmenex.DeviceContainersVer2.ValueObjects
{
    /// <summary>
    /// Value of one property of a container parameter's descriptor, for example its default value
    /// M0x06. Equal when the parameter, the property (case ignored) and the value are equal; kept
    /// with the project's models, so it is serializable.
    /// </summary>
    [Serializable]
    public sealed class DescriptionNodeValue : IEquatable<DescriptionNodeValue>
    {
        public DescriptionNodeValue(int parameterId, string propertyName, string value)
            : this(parameterId, propertyName, value, null)
        {
        }

        public DescriptionNodeValue(DescriptionNodeValueSnapshot snapshot)
            : this(snapshot.ParameterId, snapshot.PropertyName, snapshot.Value, snapshot.Name)
        {
        }

        private DescriptionNodeValue(int parameterId, string propertyName, string value, string name)
        {
            ParameterId = parameterId;
            PropertyName = propertyName ?? throw new ArgumentNullException(nameof(propertyName));
            Value = value;
            Name = name;
        }

        /// <summary>
        /// Unique id (M0x0d) of the parameter's descriptor.
        /// </summary>
        public int ParameterId { get; }

        public string PropertyName { get; }

        public string Value { get; }

        /// <summary>
        /// Name of the parameter, when it was kept with the value.
        /// </summary>
        public string Name { get; }

        public DescriptionNodeValueSnapshot CreateSnapshot()
        {
            return new DescriptionNodeValueSnapshot(Value, PropertyName, ParameterId, Name);
        }

        public bool Equals(DescriptionNodeValue other)
        {
            return other != null &&
                   ParameterId == other.ParameterId &&
                   string.Equals(PropertyName, other.PropertyName, StringComparison.OrdinalIgnoreCase) &&
                   string.Equals(Value, other.Value, StringComparison.Ordinal);
        }

        public override bool Equals(object obj) => Equals(obj as DescriptionNodeValue);

        public override int GetHashCode()
        {
            unchecked
            {
                var hash = ParameterId * 397 ^ StringComparer.OrdinalIgnoreCase.GetHashCode(PropertyName);
                return hash * 397 ^ (Value?.GetHashCode() ?? 0);
            }
        }

        public static bool operator ==(DescriptionNodeValue left, DescriptionNodeValue right) => Equals(left, right);

        public static bool operator !=(DescriptionNodeValue left, DescriptionNodeValue right) => !Equals(left, right);

        public override string ToString()
        {
            return ParameterId + "." + PropertyName + "=" + Value;
        }
    }
}
