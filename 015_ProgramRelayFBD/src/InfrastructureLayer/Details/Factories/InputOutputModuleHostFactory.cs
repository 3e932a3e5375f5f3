/*
 * Creates input/output module hosts bound to the device description given at construction, and
 * each call to Create returns a new host over that same description.
 */
using Jalmenex.ExternalInterfaces.Interfaces;
using Jalmenex.ProgrammableRelay;
using InputOutputModuleHost = ProgramRelayFBD.InfrastructureLayer.Adapters.Serialization.InputOutputModuleHost;

namespace ProgramRelayFBD.InfrastructureLayer.Details.Factories;

public class InputOutputModuleHostFactory : IModuleHostFactory
{
	private readonly DeviceDescription _deviceDescription;

	public InputOutputModuleHostFactory(DeviceDescription deviceDescription)
	{
		_deviceDescription = deviceDescription;
	}

	public IModuleHost Create()
	{
		return new InputOutputModuleHost(_deviceDescription);
	}
}
