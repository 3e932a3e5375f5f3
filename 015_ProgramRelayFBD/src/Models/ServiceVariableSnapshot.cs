/*
 * Immutable pair of a variable snapshot and its description snapshot, both set once by the
 * constructor and exposed read-only.
 */
using ProgramRelayFBD.DomainLayer.VariableDescriptors;
using Jalmenex.ProgrammableRelay;

namespace ProgramRelayFBD.Models
{
    public sealed class ServiceVariableSnapshot
    {
        public VariableSnapshot VariableSnapshot { get; }
        public VariableDescriptionSnapshot DescriptionSnapshot { get; }
        public ServiceVariableSnapshot(VariableSnapshot variableSnapshot, VariableDescriptionSnapshot descriptionSnapshot)
        {
            VariableSnapshot = variableSnapshot;
            DescriptionSnapshot = descriptionSnapshot;
        }
    }
}
