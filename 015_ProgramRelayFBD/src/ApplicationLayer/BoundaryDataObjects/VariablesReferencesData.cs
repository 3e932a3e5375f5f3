/*
 * Holds two parallel read-only lists: the unique id at index i belongs to the visualization
 * reference at the same index.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Jalmenex.ProgrammableRelay;
using ProgramRelayFBD.DomainLayer.ContainersVer2.References;

namespace ProgramRelayFBD.ApplicationLayer.BoundaryDataObjects
{
    public sealed class VariablesReferencesData
    {
        public IReadOnlyList<Guid> VariablesUniqueId { get; }
        public IReadOnlyList<VariableReferenceFromVisualization> VariablesReferences { get; }

        public VariablesReferencesData(IReadOnlyList<Guid> variablesUiniqueId,
            IReadOnlyList<VariableReferenceFromVisualization> references)
        {
            // Unequal counts throw InvalidOperationException, and a null list raises
            // NullReferenceException when its Count is read.
            if (variablesUiniqueId.Count != references.Count)
            {
                throw new InvalidOperationException();
            }

            VariablesUniqueId = variablesUiniqueId;
            VariablesReferences = references;
        }
    }
}
