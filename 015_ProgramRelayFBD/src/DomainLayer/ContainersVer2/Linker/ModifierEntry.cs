/*
 * A value object that pairs a modifier name with its value. It is created directly, or from a
 * DescriptionNodeValue's property name and value, and it compares by both name and value.
 */
using System;
using System.Collections.Generic;
using DomainTemplates;
using Jalmenex.DeviceContainersVer2.ValueObjects;

namespace ProgramRelayFBD.DomainLayer.ContainersVer2.Linker
{
    public sealed class ModifierEntry : ValueObject<ModifierEntry>
    {
        public ModifierEntry(string modifier, string value)
        {
            Modifier = modifier;
            Value = value;
        }

        public static ModifierEntry FromDescriptionNodeValue(DescriptionNodeValue nodeValue)
        {
            return new ModifierEntry(nodeValue.PropertyName, nodeValue.Value);
        }

        public string Modifier { get; }
        public string Value { get; }

        /// <summary>
        /// Compares names only, case-sensitively under the invariant culture, and ignores Value:
        /// (A,1) and (A,2) match here but not under full equality. A null other throws.
        /// </summary>
        public bool EqualsByModifierName(ModifierEntry other)
        {
            return string.Equals(Modifier, other.Modifier, StringComparison.InvariantCulture);
        }

        /// <summary>
        /// Name first, then value; both must match for two entries to be equal.
        /// </summary>
        protected override IEnumerable<object> GetEqualityAttributes()
        {
            yield return Modifier;
            yield return Value;
        }

        public override string ToString()
        {
            return $"{nameof(ModifierEntry)} [{nameof(Modifier)}={Modifier}, {nameof(Value)}={Value}]";
        }
    }
}
