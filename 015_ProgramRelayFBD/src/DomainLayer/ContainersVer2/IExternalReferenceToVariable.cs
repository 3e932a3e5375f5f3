/*
 * Contract for a variable binding that comes from outside the program. It can be saved as a
 * snapshot, tied to a device instance and variable, renamed, and resolved to a link point.
 */
namespace ProgramRelayFBD.DomainLayer.ContainersVer2
{
    using System;
    using Jalmenex.DeviceContainersVer2;
    using Jalmenex.DeviceContainersVer2.ValueObjects;
    using Jalmenex.ProgrammableRelay;


    public interface IExternalReferenceToVariable
    {
        object GetSnapshot();

        Guid DeviceInstanceId { get;} 

        Guid BindingVariableUniqueId { get; }

        ReferenceAction ReferenceAction { get; }

        LinkPoint GetLinkPoint(IFindNodeIndexService findNodeIndexService, IContainerRepository containerRepository);

        void ChangeParameterName(string name);
    }
}
