/*
 * Matches variables whose UniqueId is one of the ids given at construction. Those ids are copied
 * into an array once, so later changes to the source sequence have no effect, and each check is a
 * linear search.
 */
using DomainTemplates;
using System;
using System.Collections.Generic;
using System.Linq;

namespace ProgramRelayFBD.DomainLayer.VariableDescriptors.Specifications
{
    internal sealed class CopingVariableSpecification : ISpecification<BaseVariableInfo>
    {
        private readonly Guid[] _copiedVariables;

        public CopingVariableSpecification(IEnumerable<Guid> copiedVariables)
        {
            _copiedVariables = copiedVariables.ToArray();
        }

        public bool IsSatisfied(BaseVariableInfo entity)
        {
           return _copiedVariables.Contains(entity.UniqueId);
        }
    }
}
