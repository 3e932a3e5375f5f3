/*
 * Value object holding a variable's name, description and display name; two instances are equal
 * when all three match.
 */
using System;
using System.Collections.Generic;
using DomainTemplates;

namespace ProgramRelayFBD.DomainLayer.ST
{
    public sealed class VariableMetaData : ValueObject<VariableMetaData>
    {
        /// <exception cref="ArgumentNullException"><paramref name="variableName"/> is null, empty or consists of whitespaces only.</exception>
        public VariableMetaData(string variableName, string description, string displayName = null)
        {
            if (string.IsNullOrWhiteSpace(variableName))
            {
                throw new ArgumentNullException(nameof(variableName));
            }

            Description = description;
            VariableName = variableName;
            // Only null falls back to the variable name, so an empty display name is kept.
            // Metadata built with display name "X" for variable "X" equals metadata built with no
            // display name.
            DisplayName = displayName ?? variableName;
        }

        public string VariableName { get; }

        public string Description { get; }

        public string DisplayName { get; }

        protected override IEnumerable<object> GetEqualityAttributes()
        {
            yield return VariableName;
            yield return Description;
            yield return DisplayName;
        }
    }
}
