/*
 * Password value object that treats an empty string the same as null: the constructor stores an
 * empty string as null, and Equals(string) maps an empty argument to null before an ordinal,
 * case-sensitive comparison.
 */
using System;
using System.Collections.Generic;
using DomainTemplates;

namespace ProgramRelayFBD.DomainLayer.ValueObjects
{
    public class Password : ValueObject<Password>, IEquatable<string>
    {
        public string Value { get; }

        public bool IsDefined
        {
            get
            {
                return !string.IsNullOrEmpty(Value);
            }
        }

        public Password(string value = null)
        {
            Value = value == string.Empty ? null : value;
        }

        protected override IEnumerable<object> GetEqualityAttributes()
        {
            yield return Value;
        }

        public bool Equals(string other)
        {
            // Example: new Password("").Equals(null) and .Equals("") are both true, while "abc"
            // does not equal "ABC".
            return string.Equals(other == string.Empty ? null : other, Value, StringComparison.Ordinal);
        }
    }
}
