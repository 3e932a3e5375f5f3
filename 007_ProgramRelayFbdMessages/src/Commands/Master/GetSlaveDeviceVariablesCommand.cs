using System;
using CommandProcessor;

namespace ProgramRelayFbd.Messages.Commands.Master
{
	/// <summary>
	/// Команда получения данных переменных ведомого устройства.
	/// </summary>
	public sealed class GetSlaveDeviceVariablesCommand : Command
	{
		/// <summary>
		/// Уникальный идентификатор устройства, переменные которого запрашиваются.
		/// </summary>
		public Guid DeviceUniqueId { get; }

		/// <summary>
		/// Asks for the variables of one slave device by its id.
		/// </summary>
		public GetSlaveDeviceVariablesCommand(Guid deviceUniqueId)
		{
			DeviceUniqueId = deviceUniqueId;
		}
	}
}
