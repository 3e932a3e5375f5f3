/*
 * Holds one parsed property line as an immutable name, optional attribute and value, and splits a
 * raw key into those parts. Two instances are equal only when all three parts match ordinally, and
 * the hash mixes the same three parts so it agrees with that equality.
 */
using System;

namespace Jalmenex.DeviceContainersVer2
{
    /// <summary>
    /// A NAME&lt;ATTRIBUTE&gt;=VALUE line of a description section; the attribute is optional.
    /// </summary>
    internal sealed class DescriptionItemProperty : IEquatable<DescriptionItemProperty>
    {
        public DescriptionItemProperty(string name, string attribute, string value)
        {
            Name = name;
            Attribute = attribute;
            Value = value;
        }

        public string Name { get; }

        public string Attribute { get; }

        public string Value { get; }

        /// <summary>
        /// Rebuilds the raw key from its parts, so a property parsed from VALUE&lt;0x012c&gt; gives
        /// back VALUE&lt;0x012c&gt;; with no attribute it is just the name.
        /// </summary>
        public string Key => Attribute == null ? Name : Name + "<" + Attribute + ">";

        public static DescriptionItemProperty Parse(string key, string value)
        {
            if (string.IsNullOrEmpty(key))
            {
                throw new ArgumentException(nameof(key));
            }

            // At least one character must come before '<' and the key must end with '>':
            // VALUE<0x012c> splits into VALUE and 0x012c, while <x> or A<b stay whole as the name
            // with no attribute.
            var open = key.IndexOf('<');
            if (open > 0 && key[key.Length - 1] == '>')
            {
                return new DescriptionItemProperty(key.Substring(0, open), key.Substring(open + 1, key.Length - open - 2), value);
            }

            return new DescriptionItemProperty(key, null, value);
        }

        public bool Equals(DescriptionItemProperty other)
        {
            return other != null &&
                   string.Equals(Name, other.Name, StringComparison.Ordinal) &&
                   string.Equals(Attribute, other.Attribute, StringComparison.Ordinal) &&
                   string.Equals(Value, other.Value, StringComparison.Ordinal);
        }

        public override bool Equals(object obj) => Equals(obj as DescriptionItemProperty);

        public override int GetHashCode()
        {
            unchecked
            {
                var hash = Name.GetHashCode();
                hash = hash * 397 ^ (Attribute?.GetHashCode() ?? 0);
                return hash * 397 ^ (Value?.GetHashCode() ?? 0);
            }
        }
    }
}
