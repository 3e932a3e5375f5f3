/*
 * Matches ArrayVariableInfo objects in which every element has references and every such element
 * satisfies the inner specification. The inner specification is required and must not be null.
 */
using DomainTemplates;
using System;
using System.Linq;

namespace ProgramRelayFBD.DomainLayer.VariableDescriptors.VariableReferences.Specifications
{
    internal sealed class ArrayWithElementReferencesSpecification: ISpecification<BaseVariableInfo>
    {
        private readonly ISpecification<BaseVariableInfo> _elementReferencesSpecification;

        public ArrayWithElementReferencesSpecification(ISpecification<BaseVariableInfo> elementReferencesSpecification)
        {
            _elementReferencesSpecification = elementReferencesSpecification ?? throw new ArgumentNullException(nameof(elementReferencesSpecification));
        }

        public bool IsSatisfied(BaseVariableInfo entity)
        {
            if (entity is not ArrayVariableInfo arrayVariable)
            {
                return false;
            }

            var elements = arrayVariable.GetElementsWithReferences().ToList();

            // A partly referenced array fails here. For example, an array of length 4 with only 3
            // referenced elements returns false before the inner check runs.
            if (elements.Count != arrayVariable.ArrayType.GetLength())
            {
                return false;
            }

            return elements.All(element => _elementReferencesSpecification.IsSatisfied(element));
        }
    }
}
