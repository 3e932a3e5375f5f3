/*
 * Satisfied when any of the variable's references is external; a variable without references
 * fails.
 */
using System.Linq;
using DomainTemplates;

namespace ProgramRelayFBD.DomainLayer.VariableDescriptors.Specifications
{
  public sealed class VariableWithExternalReferences : ISpecification<BaseVariableInfo>
  {
    public bool IsSatisfied(BaseVariableInfo entity)
    {
      return entity.GetReferences().Any(item => item.IsExternal());
    }
  }
}
