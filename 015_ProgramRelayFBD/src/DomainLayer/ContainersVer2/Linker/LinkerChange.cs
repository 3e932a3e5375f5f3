/*
 * A value object that describes one linker change: a modifier entry, the parameter location it
 * concerns, and the action to take.
 */
using System.Collections.Generic;
using DomainTemplates;
using Jalmenex.ProgrammableRelay.ContainersVer2;

namespace ProgramRelayFBD.DomainLayer.ContainersVer2.Linker
{
    public sealed class LinkerChange : ValueObject<LinkerChange>
    {
        public LinkerChangeAction Action { get; }
        public ModifierEntry Modifier { get; }
        public ParameterLocation ParameterLocation { get; }

        /// <summary>
        /// Only code in the same assembly can create instances.
        /// </summary>
        internal LinkerChange(ModifierEntry modifier, ParameterLocation parameterLocation, LinkerChangeAction action)
        {
            Modifier = modifier;
            ParameterLocation = parameterLocation;
            Action = action;
        }

        /// <summary>
        /// All three members, Action included, take part in equality.
        /// </summary>
        protected override IEnumerable<object> GetEqualityAttributes()
        {
            yield return Modifier;
            yield return ParameterLocation;
            yield return Action;
        }

        /// <summary>
        /// Action is left out of the text, so two changes that differ only in action print the
        /// same.
        /// </summary>
        public override string ToString()
        {
            return string.Format(
                "{0} [{1}={2}, {3}={4}]",
                nameof(LinkerChange),
                nameof(Modifier),
                Modifier,
                nameof(ParameterLocation),
                ParameterLocation);
        }
    }
}
