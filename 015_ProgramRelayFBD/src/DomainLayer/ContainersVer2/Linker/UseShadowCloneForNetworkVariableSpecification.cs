/*
 * Decides whether a set of variable references allows a shadow clone: true only when there is at
 * least one external reference and every external one is a ReadT or ReadW action.
 */
using System.Collections.Generic;
using System.Linq;
using DomainTemplates;
using Jalmenex.General;
using Jalmenex.ProgrammableRelay;
using ReferenceAction = Jalmenex.ProgrammableRelay.ReferenceAction;

namespace ProgramRelayFBD.DomainLayer.ContainersVer2.Linker
{
  public sealed class UseShadowCloneForNetworkVariableSpecification : ISpecification<IEnumerable<BaseReferenceToVariableDescriptor>>
  {
    public bool IsSatisfied(IEnumerable<BaseReferenceToVariableDescriptor> references)
    {
      var networkReferences = references.Where(item => item.IsExternal()).ToList();
      // Needed because All on an empty list returns true.
      if (networkReferences.Count == 0)
      {
        return false;
      }

      return networkReferences.All(item =>
        item.ReferenceAction == ReferenceAction.ReadT ||
        item.ReferenceAction == ReferenceAction.ReadW);
    }
  }
}
