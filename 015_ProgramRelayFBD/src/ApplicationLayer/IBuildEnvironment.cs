/*
 * Asynchronously writes the user program to a device, using the given compiler, programming
 * controller and view, device description, configuration parameters and messenger. The bool result
 * reports the outcome.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Jalmenex.ExternalInterfaces;
using Jalmenex.ExternalInterfaces.Interfaces;
using Jalmenex.ProgrammableRelay;
using ProgramRelayFBD.DomainLayer.Compilers;
using ProgramRelayFBD.Behaviors;

namespace ProgramRelayFBD.ApplicationLayer
{
    public interface IBuildEnvironment
    {
        Task<bool> WriteUserProgram(BaseCompiler compiler, IProgrammingController programmingController, IProgrammingView programmingView, DeviceDescription deviceDescription, IEnumerable<IConfigurationParameters> configurationParameters, IMessageStreamOut messenger);
    }
}
