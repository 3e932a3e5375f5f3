/*
 * Immutable message pairing a variable's new register with its variable and device Guids.
 */
using CommandProcessor;

using System;

namespace MasterModbus.Messages.Events
{
	public sealed class VariableRegisterChangedEvent : Event
	{
		/// <summary>
		/// Typed as object, so any value, including null, is stored unchanged.
		/// </summary>
		public object Register
		{
			get;
		}

		public Guid VariableUniqueId
		{
			get;
		}

		public Guid DeviceUniqueId
		{
			get;
		}

		public VariableRegisterChangedEvent(object register, Guid variableUniqueId, Guid deviceUniqueId)
		{
			Register = register;
			VariableUniqueId = variableUniqueId;
			DeviceUniqueId = deviceUniqueId;
		}
	}
}
