/*
 * Immutable command result holding one node index, set only through the constructor.
 */
using CommandProcessor;

namespace VisualizationContext.Messages.CommandResults {
	public sealed class GetNodeIndexByVariableResult : CommandResult {
		public int NodeIndex { get; }
		public GetNodeIndexByVariableResult(int nodeIndex) => NodeIndex = nodeIndex;
	}
}
