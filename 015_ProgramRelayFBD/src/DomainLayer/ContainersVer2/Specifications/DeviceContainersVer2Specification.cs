/*
 * Tells whether a device description belongs to the ContainersVer2System family by checking the
 * runtime type of DeviceFamily; a null family gives false.
 */
namespace ProgramRelayFBD.DomainLayer.ContainersVer2.Specifications
{
    using Jalmenex.ProgrammableRelay;
    using Jalmenex.ProgrammableRelay.ContainersVer2;

    internal class DeviceContainersVer2Specification : DomainTemplates.ISpecification<DeviceDescription>
    {
        public bool IsSatisfied(DeviceDescription entity)
        {
            return entity.DeviceFamily is ContainersVer2System;
        }
    }
}
