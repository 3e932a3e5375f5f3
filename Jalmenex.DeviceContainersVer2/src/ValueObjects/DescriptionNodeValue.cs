using System;
using System.Collections.Generic;
using DomainTemplates;

namespace Jalmenex.DeviceContainersVer2.ValueObjects
{
    /// <summary>
    /// Value of one property of a container parameter's descriptor, for example its default value
    /// M0x06. Equal when the parameter, the property (case ignored) and the value are equal.
    /// </summary>
    [Serializable]
    public sealed class DescriptionNodeValue : ValueObject<DescriptionNodeValue>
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

        protected override IEnumerable<object> GetEqualityAttributes()
        {
            yield return ParameterId;
            yield return PropertyName.ToUpperInvariant();
            yield return Value;
        }

        public override string ToString()
        {
            return ParameterId + "." + PropertyName + "=" + Value;
        }
    }
}
