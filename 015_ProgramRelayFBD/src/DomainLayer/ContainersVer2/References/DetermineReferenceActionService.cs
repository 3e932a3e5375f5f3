/*
 * Reduces a set of references of one kind to a single ReferenceAction for the variable. Each
 * overload lists its input once and returns None when the list is empty. It throws
 * NotSupportedException on any mix of actions it does not accept.
 */
namespace ProgramRelayFBD.DomainLayer.ContainersVer2.References
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using Jalmenex.ProgrammableRelay;
    using ProgramRelayFBD.DomainLayer.ContainersVer2.References.Master;

    public sealed class DetermineReferenceActionService
    {
        internal ReferenceAction DetermineByReferencesFromVisualization(
            IEnumerable<VariableReferenceFromVisualization> references)
        {
            // Materialised once so that Count, Any and All all see the same items.
            var variableReferences = references.ToList();
            if (variableReferences.Count == 0)
            {
                return ReferenceAction.None;
            }

            // One ReadWrite entry decides the result, so {Read, ReadWrite} gives ReadWrite.
            // Otherwise every entry must be Read, and {Read, Write} throws.
            if (!variableReferences.Any(item => item.ReferenceAction == ReferenceAction.ReadWrite))
            {
                if (!variableReferences.All(item => item.ReferenceAction == ReferenceAction.Read))
                {
                    throw new NotSupportedException();
                }

                return ReferenceAction.Read;
            }

            return ReferenceAction.ReadWrite;
        }

        internal ReferenceAction DetermineByReferencesFromMasterModbus(
            IEnumerable<VariableAsCommandReferenceFromVariable> references)
        {
            var variableReferences = references.ToList();
            if (variableReferences.Count == 0)
            {
                return ReferenceAction.None;
            }

            // Only Read is allowed here, so a non-empty set either yields Read or throws.
            if (variableReferences.Any(item => item.ReferenceAction != ReferenceAction.Read))
            {
                throw new NotSupportedException();
            }

            return ReferenceAction.Read;
        }

        internal ReferenceAction DetermineByReferencesFromMasterModbus(
            IEnumerable<VariableReferenceFromSlaveDevice> references)
        {
            var variableReferences = references.ToList();
            if (variableReferences.Count == 0)
            {
                return ReferenceAction.None;
            }

            // Keyed on Write: {Read, Write} gives Write, all Read gives Read, and {ReadWrite}
            // alone throws because it is neither Write nor Read.
            if (!variableReferences.Any(item => item.ReferenceAction == ReferenceAction.Write))
            {
                if (!variableReferences.All(item => item.ReferenceAction == ReferenceAction.Read))
                {
                    throw new NotSupportedException();
                }

                return ReferenceAction.Read;
            }

            return ReferenceAction.Write;
        }
    }
}
