/*
 * Carries a request to change an observed variable and models its possible outcomes as subclasses
 * of one abstract result. The outcomes are swapping for another variable, swapping for an array
 * together with its elements, or cancelling. Callers tell the outcomes apart by the concrete
 * result type.
 */
using System.Collections.Generic;

namespace ProgramRelayFBD.ApplicationLayer.Simulation.BoundaryObjects
{
	public sealed class ChangeObservedVariableCommand
	{
		public BaseVariableInfo CurrentVariable { get; }

		public ChangeObservedVariableCommand(
			BaseVariableInfo currentVariable)
		{
			CurrentVariable = currentVariable;
		}
	}

    /// <summary>
    /// The protected constructor means only derived result types can be created, and this public
    /// base is the only part of the hierarchy visible outside the assembly.
    /// </summary>
    public abstract class ChangeObservedVariableResult
    {
		protected ChangeObservedVariableResult()
		{
		}
    }

	internal sealed class ChangeObservedVariableToOtherVariableResult : ChangeObservedVariableResult
	{
		public BaseVariableInfo VariableToDelete { get; }

		public BaseVariableInfo VariableToAdd { get; }

		public ChangeObservedVariableToOtherVariableResult(
			BaseVariableInfo variableToDelete,
			BaseVariableInfo variableToAdd)
		{
			VariableToDelete = variableToDelete;
			VariableToAdd = variableToAdd;
		}
	}

	internal sealed class ChangeObservedVariableToArrayResult : ChangeObservedVariableResult
	{
		public BaseVariableInfo VariableToDelete { get; }

		public BaseVariableInfo ArrayToAdd { get; }

		public IReadOnlyList<BaseVariableInfo> ArrayElementsToAdd { get; }

		public ChangeObservedVariableToArrayResult(
			BaseVariableInfo variableToDelete,
			BaseVariableInfo arrayToAdd,
			IReadOnlyList<BaseVariableInfo> arrayElementsToAdd)
		{
			VariableToDelete = variableToDelete;
			ArrayToAdd = arrayToAdd;
			ArrayElementsToAdd = arrayElementsToAdd;
		}
	}

	internal sealed class ChangeObservedVariableWasCanceledResult : ChangeObservedVariableResult
	{
		public ChangeObservedVariableWasCanceledResult()
		{
		}
	}
}
