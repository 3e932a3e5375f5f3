/*
 * Command naming a simulation toolbar button by Guid, the same kind of key that
 * AddSimulationToolbarButtonCommand carries.
 */
using System;
using CommandProcessor;

namespace ProgramRelayFbd.Messages.Commands.Simulator
{
	public sealed class RemoveSimulationToolbarButtonCommand : Command
	{
        public Guid CommandUniqueId { get; }

		public RemoveSimulationToolbarButtonCommand(Guid commandUniqueId)
		{
			CommandUniqueId = commandUniqueId;
		}
	}
}
