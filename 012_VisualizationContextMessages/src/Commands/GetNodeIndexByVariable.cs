/*
 * Immutable command carrying one variable's Guid identifier, set only through the constructor and
 * exposed read-only.
 */
using System;
using CommandProcessor;
using VisualizationContext.Messages.CommandResults;

namespace VisualizationContext.Messages.Commands
{
	public sealed class GetNodeIndexByVariable : Command {
		public Guid VariableUniqueId { get; }
		public GetNodeIndexByVariable(Guid variableUniqueId) => VariableUniqueId = variableUniqueId;
	}
}
