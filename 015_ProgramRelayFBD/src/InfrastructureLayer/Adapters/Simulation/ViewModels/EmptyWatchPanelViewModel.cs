/*
 * Null-object IWatchPanelPresenter: a single shared instance that reports itself invisible and
 * returns empty variable lists. It reports that it contains no variable and ignores every add,
 * initialize, update, reset and remove call. It can stand in wherever a presenter is required but
 * no watch panel exists, so callers need no null checks.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ProgramRelayFBD.ApplicationLayer.Simulation;
using ProgramRelayFBD.Models;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.Simulation.ViewModels;

internal sealed class EmptyWatchPanelViewModel : IWatchPanelPresenter
{
    public static EmptyWatchPanelViewModel Instance { get; } = new EmptyWatchPanelViewModel();

    public bool IsVisible => false;

    /// <summary>
    /// Both events are declared only to satisfy the interface; this class never raises them.
    /// </summary>
    public event EventHandler<ObservedVariableAddedEventArgs> VariableWasAddedFromPanel;

    public event EventHandler<ObservedVariableValueChangedEventArgs> VariableValueChangedByUser;

    /// <summary>
    /// The private constructor makes Instance the only object of this type.
    /// </summary>
    private EmptyWatchPanelViewModel()
    { }

    public IEnumerable<BaseVariableInfo> GetObservedVariables() => Enumerable.Empty<BaseVariableInfo>();

    public IEnumerable<BaseVariableInfo> GetModifiedVariables() => Enumerable.Empty<BaseVariableInfo>();

    public void AddStandardVariable(BaseVariableInfo variable)
    { }

    public void AddArrayVariable(BaseVariableInfo arrayVariable, IEnumerable<BaseVariableInfo> arrayElements)
    { }

    public bool ContainsVariableByUniqueId(Guid variableUniqueId) => false;

    public void InitializeStandardVariableValue(BaseVariableInfo variable, object newValue)
    { }

    public void InitializeArrayVariableValue(BaseVariableInfo variable, IReadOnlyList<object> elementValues)
    { }

    public void UpdateStandardVariableValue(BaseVariableInfo variable, object newValue)
    { }

    public void UpdateArrayVariableValue(BaseVariableInfo variable, IReadOnlyList<object> elementValues)
    { }

    public void RemoveVariableById(Guid variableUniqueId)
    { }

    public void ResetVariableValuesToDefault()
    { }

    public void ResetStandardVariableValueIfModified(BaseVariableInfo variable, object newValue)
    { }

    public void ResetArrayVariableValueIfModified(BaseVariableInfo variable, IReadOnlyList<object> elementValues)
    { }

    public void Reset()
    { }
}
