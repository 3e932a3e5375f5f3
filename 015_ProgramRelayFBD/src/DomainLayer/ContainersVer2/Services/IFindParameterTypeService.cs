/*
 * Declares a lookup that finds the parameter type for a variable referenced from a container
 * parameter.
 */
using Jalmenex.DeviceContainersVer2.ValueObjects;
using ProgramRelayFBD.DomainLayer.ContainersVer2.ValueObjects;

namespace ProgramRelayFBD.DomainLayer.ContainersVer2.Services
{
    public interface IFindParameterTypeService
    {
        ParameterType FindByReferenceFromContainer(VariableReferenceFromContainerParameter reference);
    }
}
