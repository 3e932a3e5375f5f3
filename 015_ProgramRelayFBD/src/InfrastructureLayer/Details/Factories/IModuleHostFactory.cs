/*
 * Contract for obtaining an IModuleHost through a parameterless Create call.
 */
using Jalmenex.ExternalInterfaces.Interfaces;

namespace ProgramRelayFBD.InfrastructureLayer.Details.Factories;
public interface IModuleHostFactory
{
    IModuleHost Create();
}
