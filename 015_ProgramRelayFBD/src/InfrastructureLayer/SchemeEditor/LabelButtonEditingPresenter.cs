/*
 * Edits the variable bound to a label button. Setting DataBoundItem takes a variable descriptor
 * container and uses its first descriptor. SelectNewValue lets the user pick a variable from the
 * current document, using pages from the given table pages factory. Both paths raise
 * PropertyChanged for Value.
 */
using System;
using System.Linq;
using MVP;
using Jalmenex.ExternalInterfaces;
using Jalmenex.ProgrammableRelay;
using ProgramRelayFBD.ApplicationLayer;
using ProgramRelayFBD.ApplicationLayer.SchemeEditor;
using ProgramRelayFBD.ApplicationLayer.VariablesTable;
using ProgramRelayFBD.Properties;

namespace ProgramRelayFBD.InfrastructureLayer.SchemeEditor;

internal sealed class LabelButtonEditingPresenter : BaseViewModel, ILabelButtonEditingPresenter
{
    private readonly ISelectVariableService _selectVariableService;
    private readonly BaseTablePagesFactory _tablePagesFactory;

    private IVariableDescriptorContainer? _variableDescriptorContainer;

    private IVariableDescriptor _value = EmptyVariableInfo.Instance;
    public LabelButtonEditingPresenter(ISelectVariableService selectVariableService, BaseTablePagesFactory tablePagesFactory)
    {
        _selectVariableService = selectVariableService;
        _tablePagesFactory = tablePagesFactory;
    }

    public IVariableDescriptor Value => _value;

    public object DataBoundItem
    {
        get => _variableDescriptorContainer;
        set
        {
            // Anything that is not an IVariableDescriptorContainer, including null, throws
            // ArgumentNullException.
            _variableDescriptorContainer = value as IVariableDescriptorContainer ??
                                           throw new ArgumentNullException(nameof(value));

            // ElementAtOrDefault gives null when the container has no descriptors, and Text then
            // returns an empty string.
            _value = _variableDescriptorContainer.GetVariableDescriptors().ElementAtOrDefault(0);

            OnPropertyChanged(nameof(Value));
        }
    }

    public string Text => _value?.NameVariable ?? string.Empty;

    public void SelectNewValue()
    {
        // A cancelled selection throws OperationCanceledException, which is swallowed, so the
        // previous value stays and no change is raised.
        try
        {
            VariableInfoBaseDecorator selectVariable =
                _selectVariableService.SelectVariableFromCurrentDocument(null, Resources.String419, null, _tablePagesFactory);
            _value = selectVariable.InfoVariable;

            OnPropertyChanged(nameof(Value));
        }
        catch (OperationCanceledException)
        {
        }
    }
}
