/*
 * Lets the user pick a different variable to observe and reports the outcome. Choosing nothing or
 * an empty variable cancels, a non-array variable gives a plain swap, and an array gives a swap
 * that also lists the array's elements.
 */
using System.Linq;
using Jalmenex.ProgrammableRelay;
using ProgramRelayFBD.ApplicationLayer.Simulation.BoundaryObjects;

namespace ProgramRelayFBD.ApplicationLayer.Simulation;

internal class ChangeObservedVariableService
{
  private readonly IVariableSource _variableSource;

  private readonly ISelectSimulationVariableService _selectSimulationVariableService;

  public ChangeObservedVariableService(IVariableSource variableSource, ISelectSimulationVariableService selectSimulationVariableService)
  {
    _variableSource = variableSource;
    _selectSimulationVariableService = selectSimulationVariableService;
  }

  public ChangeObservedVariableResult ChangeObservedVariable(ChangeObservedVariableCommand command)
  {
    var variable = _selectSimulationVariableService.SelectVariable(command.CurrentVariable);
    if (variable == null || variable.IsEmpty)
    {
      return new ChangeObservedVariableWasCanceledResult();
    }

    if (!(variable is IArrayVariableInfo))
    {
      return new ChangeObservedVariableToOtherVariableResult(command.CurrentVariable, variable);
    }

    BaseVariableInfo[] elements;
    // Array inputs or outputs supply their own elements, while other arrays are looked up in the
    // variable source by id. In both cases any item that isn't a BaseVariableInfo is dropped.
    if (variable is IArrayInputOutputVariableInfo arrayInputOutputVariableInfo)
    {
      elements = arrayInputOutputVariableInfo.GetElements().OfType<BaseVariableInfo>().ToArray();
    }
    else
    {
      elements = _variableSource.GetArrayElements(variable.UniqueId).OfType<BaseVariableInfo>().ToArray();
    }

    return new ChangeObservedVariableToArrayResult(command.CurrentVariable, variable, elements);
  }
}
