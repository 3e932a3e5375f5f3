/*
 * Holds the result of a simulation step as five parallel lists, where position i in every list
 * describes the same stored variable. SimulateFunctionBlockService fills all five from one
 * snapshot of the repository, in the same order.
 */
using System.Collections.Generic;
using System.Linq;

namespace Jalmenex.STEditor.ApplicationLayer.Simulation
{
	public sealed class SimulateFunctionBlockResponce
	{
		public SimulateFunctionBlockResponce(
			IEnumerable<int> variableIndexes,
			IEnumerable<int> functionBlockInstanceIds,
			IEnumerable<byte[]> variableValues,
			IEnumerable<int> elementTypeSizes,
			IEnumerable<string> sourceFileIds)
		{
			// ToArray runs each incoming sequence once here, so lazy projections from the caller
			// are evaluated at construction and later reads see fixed values.
			SourceFileIds = sourceFileIds.ToArray();
			ElementTypeSizes = elementTypeSizes.ToArray();
			VariableIndexes = variableIndexes.ToArray();
			FunctionBlockInstanceIds = functionBlockInstanceIds.ToArray();
			VariableValues = variableValues.ToArray();
		}

		public IReadOnlyList<int> VariableIndexes { get; }
		public IReadOnlyList<int> FunctionBlockInstanceIds { get; }
		public IReadOnlyList<byte[]> VariableValues { get; }
		/// <summary>
		/// For array variables this is the size of one element, not of the whole array.
		/// </summary>
		public IReadOnlyList<int> ElementTypeSizes { get; }
		public IReadOnlyList<string> SourceFileIds { get; }
	}
}
