/*
 * A factory builds an IParametersContainerModuleHost from a DeviceDescription and three
 * collaborating services. The services are passed on each call rather than injected once, so every
 * host can be built with its own name generator, parameter path generator and variable selector.
 */
using Jalmenex.ExternalInterfaces.Interfaces;
using Jalmenex.ProgrammableRelay;
using ProgramRelayFBD.DomainLayer.ContainersVer2;

namespace ProgramRelayFBD.ApplicationLayer.ContainersVer2;

public interface IParameterContainerHostFactory
{
    IParametersContainerModuleHost
        CreateParameterContainerHost(DeviceDescription description, IGenerateContainerNameService containerNameGenerator, IGenerateContainerParameterPathService containerParameterPathGenerator, ISelectVariableFromContainersService selectVariableFromContainersService);
}
