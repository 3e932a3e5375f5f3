/*
 * Specification satisfied only when a device description's family is a Series200System or a
 * subtype of it; any other family, or null, fails.
 */
using DomainTemplates;
using Jalmenex.ProgrammableRelay;
using Jalmenex.ProgrammableRelay.Series200;

namespace ProgramRelayFBD.DomainLayer.Specifications;

public class DeviceContainerVer1Specification : ISpecification<DeviceDescription>
{
  public bool IsSatisfied(DeviceDescription entity)
  {
    return entity.DeviceFamily is Series200System;
  }
}
