using System;
using CommandProcessor;

namespace VisualizationContext.Messages.Commands
{
	/// <summary>
	/// Asks the visualization to run the command behind the toolbar button with the given ID.
	/// </summary>
	public sealed class ExecuteToolbarCommand : Command {
		public Guid CommandUId { get; }
		public ExecuteToolbarCommand(Guid commandUId) => CommandUId = commandUId;
	}
}
