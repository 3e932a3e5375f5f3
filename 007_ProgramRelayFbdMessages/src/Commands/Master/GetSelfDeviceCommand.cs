using CommandProcessor;

namespace ProgramRelayFbd.Messages.Commands.Master
{
	/// <summary>
	/// Команда получения данных устройства, связанного с проектом.
	/// </summary>
	public sealed class GetSelfDeviceCommand : Command
	{
		/// <summary>
		/// Takes no data; the device is the one tied to the project.
		/// </summary>
		public GetSelfDeviceCommand()
		{
		}
	}
}
