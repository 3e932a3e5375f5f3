/*
 * Defines how compiled user programs and firmware are written to a device; both operations are
 * asynchronous and report success as a bool.
 */
namespace ProgramRelayFBD.DomainLayer.Interfaces
{
	using global::System;
	using global::System.Collections.Generic;
	using global::System.IO;
	using global::System.Threading.Tasks;
	using global::Jalmenex.ExternalInterfaces;
	using global::Jalmenex.ExternalInterfaces.Interfaces;
	using global::Jalmenex.ProgrammableRelay;
	using global::ProgramRelayFBD.DomainLayer.Compilers;

	/// <summary>Предоставляет функциональность взаимодействия компилятора программ и устройств.</summary>
	public interface IBuildEnvironment
	{
		/// <summary>
		/// The implementation shown compiles first and returns true only when its programming
		/// dialog ends with Yes.
		/// </summary>
		Task<bool> WriteUserProgram(BaseCompiler compiler, IProgrammingController programmingController, IProgrammingView programmingView, DeviceDescription deviceDescription,
			IEnumerable<IConfigurationParameters> configurationParameters, IMessageStreamOut errorStreamOut);

		Task<bool> WritingFirmwareAsync(Stream stream, IProgrammingController programmingController, String version, IMessageStreamOut errorStreamOut);
	}
}
