/*
 * Specification satisfied when a Series200 device has any interface at all, of whatever type.
 * Devices of any other family return false.
 */
using System.Linq;
using DomainTemplates;
using Jalmenex.ProgrammableRelay;
using Jalmenex.ProgrammableRelay.Series200;

namespace ProgramRelayFBD.DomainLayer.Specifications;

public class DeviceWithInterfaceModulesSpecification : ISpecification<DeviceDescription>
{
  public bool IsSatisfied(DeviceDescription entity)
  {
    if (entity.DeviceFamily is not Series200System series200)
    {
      return false;
    }

    return series200.DeviceInterfaces.Any();
  }
}
