using CommandProcessor;

namespace ProgramRelayFbd.Messages.Commands.Master
{
	/// <summary>
	/// Команда получения данных ведомых устройств Modbus.
	/// </summary>
	public sealed class GetSlaveDevicesCommand : Command
	{
		/// <summary>
		/// Takes no data; it asks for all slave devices.
		/// </summary>
		public GetSlaveDevicesCommand()
		{
		}
	}
}
