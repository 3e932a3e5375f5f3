/*
 * Specification satisfied when a device description's family is a DefaultSystem instance or any
 * subtype of it.
 */
using DomainTemplates;
using Jalmenex.ProgrammableRelay;

namespace ProgramRelayFBD.DomainLayer.Specifications;

public class DefaultDeviceFamilySpecification : ISpecification<DeviceDescription>
{
  public bool IsSatisfied(DeviceDescription entity)
  {
    return entity.DeviceFamily is DefaultSystem;
  }
}
