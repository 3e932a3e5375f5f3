/*
 * Matches only StandardVariableInfo descriptors whose NameVariable is null. Any other descriptor
 * type returns false, whatever its name.
 */
using DomainTemplates;
using Jalmenex.ProgrammableRelay;

namespace ProgramRelayFBD.DomainLayer.VariableDescriptors.Specifications
{
    internal class StandardVariableNameIsNullSpecification: ISpecification<IVariableDescriptor>
    {
        public bool IsSatisfied(IVariableDescriptor entity)
        {
            if(entity is not StandardVariableInfo standardVariableInfo)
            {
                return false;
            }
            return standardVariableInfo.NameVariable == null;
        }
    }
}
