/*
 * Represents an array variable as a collapsible parent row in the watch panel. It holds no value
 * of its own, and ElementViewModels holds the child rows. Toggling expansion shows or hides all
 * the children together. Of the value overrides, ResetModifiedValue only clears the modified flag,
 * UpdateValueFromProgram throws, and the others do nothing.
 */
using System;
using System.Collections.Generic;
using System.Windows.Input;
using CommunityToolkit.Mvvm.Input;
using Jalmenex.ProgrammableRelay;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.Simulation.ViewModels;

internal sealed class ArrayVariableViewModel : BaseVariableViewModel
{
    public override string Name => VariableInfo.NameVariable;
    public override object Value { get; set; }
    /// <summary>
    /// Gives the range text from GetRangesAsString, a space, then the element type's description.
    /// </summary>
    public override string TypeDescription => ArrayType.GetRangesAsString() + " " + GetTypeDescription(ArrayType.ElementType);
    public string ExpandButtonIcon => IsExpanded ? "-" : "+";
    public System.Windows.Input.ICommand SelectVariableCommand { get; }
    public System.Windows.Input.ICommand ExpandArrayCommand { get; }
    public ArrayType ArrayType => ((IArrayVariableInfo)VariableInfo).ArrayType;
    public List<BaseVariableViewModel> ElementViewModels { get; }
    public bool IsExpanded { get; set; } = true;

    public ArrayVariableViewModel(BaseVariableInfo variableInfo, bool isUsedInSimulation) : base(variableInfo, isUsedInSimulation)
    {
        this.VariableInfo = variableInfo;

        // Rejects any variable info that is not an array, since ArrayType casts VariableInfo to
        // IArrayVariableInfo.
        if (variableInfo is not IArrayVariableInfo _)
        {
            throw new NotSupportedException(nameof(variableInfo));
        }

        ElementViewModels = new List<BaseVariableViewModel>();
        SelectVariableCommand = new RelayCommand(SelectVariable);
        ExpandArrayCommand = new RelayCommand(ExpandArray);
    }

    private void ExpandArray()
    {
        // The row starts expanded, so the first toggle collapses it; visibility is pushed to each
        // child rather than derived from IsExpanded.
        IsExpanded = !IsExpanded;

        foreach (var elementViewModel in ElementViewModels)
        {
            elementViewModel.IsVisible = IsExpanded;
        }

        OnPropertyChanged(nameof(IsExpanded));
        OnPropertyChanged(nameof(ExpandButtonIcon));
    }

    public override void InitializeValue(object value)
    {
    }

    public override void ResetModifiedValue(object value)
    {
        IsModified = false;
    }

    public override void ResetToDefault()
    {
    }

    public override void UpdateValueFromProgram(object value)
    {
        throw new NotSupportedException();
    }
}
