using System;
using System.Collections.Generic;
using DomainTemplates;

namespace Jalmenex.DeviceContainersVer2.ValueObjects
{
    /// <summary>
    /// A property value that the linker file sets for one node of a container, for example
    /// M0x06, the default value.
    /// </summary>
    public sealed class Modifier : ValueObject<Modifier>
    {
        private const string DefaultValueName = "M0x06";

        public Modifier(string name, string value)
        {
            Name = name ?? throw new ArgumentNullException(nameof(name));
            Value = value;
        }

        public string Name { get; }

        public string Value { get; }

        public bool IsDefaultValue()
        {
            return string.Equals(Name, DefaultValueName, StringComparison.OrdinalIgnoreCase);
        }

        protected override IEnumerable<object> GetEqualityAttributes()
        {
            yield return Name;
            yield return Value;
        }
    }
}
