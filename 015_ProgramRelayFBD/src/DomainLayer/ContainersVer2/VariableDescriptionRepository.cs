/*
 * Keeps variable descriptions grouped by the UniqueId of their variable info, so parameter
 * descriptors can be built from them later.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace ProgramRelayFBD.DomainLayer.ContainersVer2
{
    public sealed class VariableDescriptionRepository
    {
        private readonly Dictionary<Guid, ICollection<VariableDescription>>
            _variableDescriptions;

        public VariableDescriptionRepository()
        {
            _variableDescriptions = new Dictionary<Guid, ICollection<VariableDescription>>();
        }

        public void AddDescriptions(BaseVariableInfo variableInfo, IEnumerable<VariableDescription> descriptions)
        {
            // Dictionary.Add throws ArgumentException if this UniqueId was already added by either
            // method. The sequence is copied with ToList.
            _variableDescriptions.Add(variableInfo.UniqueId, descriptions.ToList());
        }

        public void AddDescription(BaseVariableInfo variableInfo, VariableDescription description)
        {
            // Stores a one-element array, which cannot grow: Add on the returned collection throws
            // NotSupportedException.
            _variableDescriptions.Add(variableInfo.UniqueId, new[] { description });
        }

        public ICollection<VariableDescription> FindByVariableInfo(BaseVariableInfo variableInfo)
        {
            ICollection<VariableDescription> descriptions;
            // Returns null rather than an empty collection for unknown ids, and BuildByVariable
            // relies on that to build a fallback description.
            if (!_variableDescriptions.TryGetValue(variableInfo.UniqueId, out descriptions))
                return null;

            return descriptions;
        }
    }
}
