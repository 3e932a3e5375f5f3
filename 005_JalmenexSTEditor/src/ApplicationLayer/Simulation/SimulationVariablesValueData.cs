using System.Collections.Generic;
using System.Linq;

namespace Jalmenex.STEditor.ApplicationLayer.Simulation
{
	/// <summary>
	/// New values of a source file's simulated variables: entry i of the values belongs to entry i
	/// of the attributes.
	/// </summary>
	public sealed class SimulationVariablesValueData
	{
		public SimulationVariablesValueData(string sourceFileId, IEnumerable<string> variableUniqueAttributes, IEnumerable<byte[]> variableValues)
		{
			SourceFileId = sourceFileId;
			VariableUniqueAttributes = variableUniqueAttributes.ToArray();
			VariableValues = variableValues.ToArray();
		}

		public string SourceFileId { get; }
		public IReadOnlyList<string> VariableUniqueAttributes { get; }
		public IReadOnlyList<byte[]> VariableValues { get; }
	}
}
