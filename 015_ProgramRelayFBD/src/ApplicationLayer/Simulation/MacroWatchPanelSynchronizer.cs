/*
 * Keeps the watch panel in step with the inputs and outputs of a macro document. It subscribes to
 * node insertion and removal and to VariableDescriptorChanged on each macro input and output
 * property. A watched variable is replaced when its descriptor changes and dropped when its node
 * is deleted. Properties present at construction are hooked in the constructor and later ones when
 * they are inserted. Dispose unhooks the document events and the handlers on nodes still in the
 * active layer, then calls the base Dispose.
 */
using ProgramRelayFBD.Macroes;
using Jalmenex.ProgrammableRelay;
using Jalmenex.General;
using ProgramRelayFBD.ApplicationLayer.SchemeEditor;
using ProgramRelayFBD.DomainLayer.SchemeModels.Elements;
using static ProgramRelayFBD.Macroes.MacroInput;
using static ProgramRelayFBD.Macroes.MacroOutput;

namespace ProgramRelayFBD.ApplicationLayer.Simulation;

internal sealed class MacroWatchPanelSynchronizer : BaseWatchPanelSynchronizer
{
    private readonly Macro _macroDocument;

    public MacroWatchPanelSynchronizer(Macro macroDocument, IWatchPanelPresenter watchPanelPresenter, DrawingSimulationService simulationService)
        : base(macroDocument, watchPanelPresenter, simulationService)
    {
        _macroDocument = macroDocument;
        _macroDocument.EventSinkService.NodeRemoved += OnDocumentNodeRemoved;
        _macroDocument.EventSinkService.NodeInserted += OnDocumentNodeInserted;

        // Only nodes already in the active layer are hooked here; nodes added later are hooked by
        // OnDocumentNodeInserted.
        foreach (var inputProperty in _macroDocument.ActiveLayer.Nodes.OfType<MacroInput>().Select(item => item.Property).OfType<PropertyMacroInput>())
        {
            inputProperty.VariableDescriptorChanged += OnInputOutputVariableDescriptorChanged;
        }

        foreach (var outputProperty in _macroDocument.ActiveLayer.Nodes.OfType<MacroOutput>().Select(item => item.Property)
                     .OfType<PropertyMacroOutput>())
        {
            outputProperty.VariableDescriptorChanged += OnInputOutputVariableDescriptorChanged;
        }
    }

    private void OnDocumentNodeRemoved(Nevron.Dom.NChildNodeEventArgs args)
    {
        // Only the first descriptor a container reports is removed from the panel. A container
        // with no descriptors is skipped before the simulation status check.
        void RemoveVariable(IVariableDescriptorContainer variableContainer)
        {
            var variable = variableContainer.GetVariableDescriptors().FirstOrDefault();

            if (variable == null)
            {
                return;
            }

            CheckSimulationStatus();

            WatchPanelPresenter.RemoveVariableById(variable.UniqueId);
        }

        // The removed node's property is unhooked before its variable leaves the panel, so
        // descriptor changes on the detached node are no longer handled.
        if (args.Child is MacroInput macroInput)
        {
            if (macroInput.Property is PropertyMacroInput input)
            {
                input.VariableDescriptorChanged -= OnInputOutputVariableDescriptorChanged;
            }

            RemoveVariable(macroInput);
        }
        else if (args.Child is MacroOutput macroOutput)
        {
            if (macroOutput.Property is PropertyMacroOutput output)
            {
                output.VariableDescriptorChanged -= OnInputOutputVariableDescriptorChanged;
            }

            RemoveVariable(macroOutput);
        }
    }

    private void OnDocumentNodeInserted(Nevron.Dom.NChildNodeEventArgs args)
    {
        if (args.Child is MacroInput macroInput)
        {
            if (macroInput.Property is PropertyMacroInput input)
            {
                input.VariableDescriptorChanged += OnInputOutputVariableDescriptorChanged;
            }
        }
        else if (args.Child is MacroOutput macroOutput)
        {
            if (macroOutput.Property is PropertyMacroOutput output)
            {
                output.VariableDescriptorChanged += OnInputOutputVariableDescriptorChanged;
            }
        }
    }

    /// <summary>
    /// If the old variable is watched, it is swapped for the new one, either as an array with its
    /// elements or as a standard variable. If it is not watched but is an array, any of its watched
    /// elements are removed and the new variable is not added.
    /// </summary>
    private void OnInputOutputVariableDescriptorChanged(object? sender, VariableInfoChangedEventArgs e)
    {
        if (WatchPanelPresenter.ContainsVariableByUniqueId(e.OldVariable.UniqueId))
        {
            WatchPanelPresenter.RemoveVariableById(e.OldVariable.UniqueId);

            if (e.NewVariable is IArrayInputOutputVariableInfo newVariable)
            {
                WatchPanelPresenter.AddArrayVariable(e.NewVariable, newVariable.GetElements().OfType<BaseVariableInfo>());
            }
            else
            {
                WatchPanelPresenter.AddStandardVariable(e.NewVariable);
            }
        }
        else if (e.OldVariable is IArrayInputOutputVariableInfo oldArrayVariable)
        {
            oldArrayVariable
                .GetElements().OfType<BaseVariableInfo>()
                .Where(item => WatchPanelPresenter.ContainsVariableByUniqueId(item.UniqueId))
                .ForEach(item => WatchPanelPresenter.RemoveVariableById(item.UniqueId));
        }
    }

    /// <summary>
    /// Removes the document handlers and the descriptor handlers of the input and output nodes now
    /// in the active layer, then calls the base Dispose.
    /// </summary>
    public override void Dispose()
    {
        _macroDocument.EventSinkService.NodeRemoved -= OnDocumentNodeRemoved;
        _macroDocument.EventSinkService.NodeInserted -= OnDocumentNodeInserted;

        foreach (var inputProperty in _macroDocument.ActiveLayer.Nodes.OfType<MacroInput>().Select(item => item.Property).OfType<PropertyMacroInput>())
        {
            inputProperty.VariableDescriptorChanged -= OnInputOutputVariableDescriptorChanged;
        }

        foreach (var outputProperty in _macroDocument.ActiveLayer.Nodes.OfType<MacroOutput>().Select(item => item.Property)
                     .OfType<PropertyMacroOutput>())
        {
            outputProperty.VariableDescriptorChanged -= OnInputOutputVariableDescriptorChanged;
        }

        base.Dispose();
    }
}
