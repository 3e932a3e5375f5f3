/*
 * Common base for watch-panel rows. It works out read-only and virtual status from the variable
 * info once, at construction. Text colour comes from those flags plus the modified and selected
 * state. It exposes events for selection requests and for user value changes. Subclasses use
 * Validator and Formatter, which start null and are supplied through ChangeValidator and
 * ChangeFormatter, and they set IsModified and then announce it through ValueForegroundColor.
 */
using System;
using System.ComponentModel;
using System.Reflection;
using System.Windows.Media;
using Color = System.Windows.Media.Color;
using MVP;
using Jalmenex.ProgrammableRelay;
using ProgramRelayFBD.DomainLayer.VariableDescriptors.Specifications;
using ProgramRelayFBD.InfrastructureLayer.Adapters.Simulation.WatchPanel;
using ProgramRelayFBD.InfrastructureLayer.Adapters.Validation;
using ProgramRelayFBD.Models;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.Simulation.ViewModels;

internal abstract class BaseVariableViewModel : BaseViewModel
{
    private static readonly Color RealVariableForeground = Color.FromRgb(0, 0, 0);
    private static readonly Color ReadOnlyVariableForeground = Color.FromRgb(100, 100, 100);
    private static readonly Color ChangedByUserForeground = Color.FromRgb(255, 0, 0);
    private static readonly Color ChangedByUserSelectedForeground = Color.FromRgb(165, 42, 42);

    protected BaseVariableViewModel(BaseVariableInfo variableInfo, bool isUsedInSimulation)
    {
        VariableInfo = variableInfo;
        // IsReadonly is assigned before IsVirtual, so IsVariableReadonly calls IsVariableVirtual
        // directly instead of reading the property.
        IsReadonly = IsVariableReadonly(isUsedInSimulation);
        IsVirtual = IsVariableVirtual();
        ForegroundColor = IsReadonly ? ReadOnlyVariableForeground : RealVariableForeground;
    }

    public abstract string Name { get; }
    public abstract object Value { get; set; }
    public abstract string TypeDescription { get; }

    public BaseVariableInfo VariableInfo { get; init; }

    public event EventHandler VariableSelectionStarted;

    public event EventHandler VariableValueChangedByUser;

    public bool IsVisible
    {
        get
        {
            return _isVisible;
        }
        set
        {
            _isVisible = value;
            OnPropertyChanged(nameof(IsVisible));
        }
    }

    public bool IsSelected
    {
        get
        {
            return _isSelected;
        }
        set
        {
            _isSelected = value;
            // Only ValueForegroundColor is raised, because a modified value uses a different
            // colour when selected; no IsSelected notification is sent.
            OnPropertyChanged(nameof(ValueForegroundColor));
        }
    }

    public bool IsReadonly { get; }
    public bool IsModified { get; protected set; }
    public virtual bool IsNested => false;
    /// <summary>
    /// Fixed at construction from IsReadonly; it does not follow later state.
    /// </summary>
    public Color ForegroundColor { get; }
    public Color ValueForegroundColor => GetValueForeground();
    protected bool IsVirtual { get; }
    protected IValueValidator Validator { get; private set; }
    protected IVariableValueFormatter Formatter { get; private set; }

    public abstract void InitializeValue(object value);

    public abstract void ResetModifiedValue(object value);

    public abstract void ResetToDefault();

    public abstract void UpdateValueFromProgram(object value);

    public void ChangeValidator(IValueValidator validator)
    {
        if (validator != Validator)
        {
            Validator = validator;
        }
    }

    public void ChangeFormatter(IVariableValueFormatter formatter)
    {
        if (formatter != Formatter)
        {
            Formatter = formatter;
        }
    }

    private bool _isVisible = true;
    private bool _isSelected;

    protected void SelectVariable()
    {
        VariableSelectionStarted?.Invoke(this, EventArgs.Empty);
    }

    protected void NotifyOnValueChangedByUser()
    {
        VariableValueChangedByUser?.Invoke(this, EventArgs.Empty);
    }

    private bool IsVariableVirtual()
    {
        // Virtual or empty variables count as virtual unless they satisfy
        // MacroInOutVariableSpecification, which overrides the check.
        return (VariableInfo.IsVirtual || VariableInfo.IsEmpty)
               && !MacroInOutVariableSpecification.Instance.IsSatisfied(VariableInfo);
    }

    private bool IsVariableReadonly(bool isUsedInSimulation)
    {
        // Read-only when the variable is virtual, a service variable, or not used in simulation; a
        // variable that satisfies the macro in/out specification is never read-only.
        return (IsVariableVirtual()
                || VariableInfo is ServiceVariableInfo
                || !isUsedInSimulation)
                && !MacroInOutVariableSpecification.Instance.IsSatisfied(VariableInfo);
    }

    private Color GetValueForeground()
    {
        // The colour is chosen in priority order: grey when read-only, black when unmodified, pure
        // red when modified, and a darker red when modified and selected.
        if (IsReadonly)
        {
            return ReadOnlyVariableForeground;
        }

        if (!IsModified)
        {
            return RealVariableForeground;
        }

        if (!IsSelected)
        {
            return ChangedByUserForeground;
        }

        return ChangedByUserSelectedForeground;
    }

    protected string GetTypeDescription(VariableType variableType)
    {
        // Looks up a public field named after the value's string form and reads its
        // DescriptionAttribute; if there is no such field or no attribute, the plain string form
        // is returned.
        var fieldInfo = variableType.GetType().GetField(variableType.ToString());

        if (fieldInfo == null)
        {
            return variableType.ToString();
        }

        var descriptionAttributes = (DescriptionAttribute[])fieldInfo.GetCustomAttributes(
            typeof(DescriptionAttribute),
            false);

        if (descriptionAttributes.Length == 0)
        {
            return variableType.ToString();
        }

        return descriptionAttributes[0].Description;
    }
}
