/*
 * Reacts to local and remote variable type changes by bringing the diagram and the panel in line
 * with the variable's new type. Both events pass the variable id and the old and new types to one
 * private handler. That handler stops if the variable is missing or unnamed. Otherwise it records
 * an undoable action while the history manager is recording and retypes the variable's reading and
 * writing blocks and their ports. It refreshes views only when such blocks exist, then updates the
 * panel image and flags the program as needing an update.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DomainTemplates;
using Nevron.Diagram;
using Nevron.Diagram.WinForm;
using Jalmenex.ExternalInterfaces;
using Jalmenex.ProgrammableRelay;
using Jalmenex.ProgrammableRelay.Events;
using ProgramRelayFBD.ApplicationLayer.Commands;
using ProgramRelayFBD.ApplicationLayer.SchemeEditor;

namespace ProgramRelayFBD.ApplicationLayer.VariablesTable;

internal sealed class VariableTypeChangedHandler :
    IDomainEventHandler<VariableTypeChangedEvent>,
    IDomainEventHandler<RemoteVariableTypeChangedEvent>
{
    private readonly IUpdateVariablePanelNodeService _updateVariablePanelNode;
    private readonly DrawingDocument _drawingDocument;
    private readonly IVariableManager _variableManager;
    private readonly IVariableReferenceService _variableReferenceService;

    public VariableTypeChangedHandler(
        DrawingDocument drawingDocument,
        IUpdateVariablePanelNodeService updateVariablePanelNode,
        IVariableManager variableManager,
        IVariableReferenceService variableReferenceService
    )
    {
        _drawingDocument = drawingDocument ?? throw new ArgumentNullException(nameof(drawingDocument));
        _updateVariablePanelNode = updateVariablePanelNode;
        _variableManager = variableManager;
        _variableReferenceService = variableReferenceService;
    }

    public void Handle(VariableTypeChangedEvent @event)
    {
        Handle(@event.VariableInfoGuid, @event.OldValue, @event.NewValue);
    }

    public void Handle(RemoteVariableTypeChangedEvent @event)
    {
        Handle(@event.VariableInfoGuid, @event.OldValue, @event.NewValue);
    }

    private void Handle(Guid variableInfoGuid, VariableType oldValue, VariableType newValue)
    {
        BaseVariableInfo? vi = _variableManager.GetVariables().SingleOrDefault(vi => vi.UniqueId == variableInfoGuid);
        if (vi is null)
            return;

        // Unnamed variables get no history entry, block or port retyping, panel image update or
        // program flag.
        if (string.IsNullOrEmpty(vi.NameVariable))
            return;

        // The writing element is added as one extra item and nulls are then filtered out, so a
        // variable with no writing block yields only its readers, and one with neither yields an
        // empty list.
        var elements = vi.GetReadVariables().Concat(Enumerable.Repeat(vi.WritingElement, 1))
            .Where(item => item is not null).ToList();

        // The direct cast passes a null service through, so a document without a history manager
        // skips recording.
        HistoryManager? hm = (HistoryManager)_drawingDocument.GetServiceOfType(typeof(HistoryManager));
        if (hm is not null && hm.Recorded)
        {
            hm.Record(new VariableTypeChangedAction(vi, oldValue, newValue, this, _variableReferenceService));
        }

        if (elements.Count > 0)
        {
            UpdateVariableElementsPortType(elements, vi.AcceptablePortType);
            _drawingDocument.SmartRefreshAllViews();
        }

        _updateVariablePanelNode.UpdateNodeImageByVariable(vi);
        _drawingDocument.SetNeedUpdateProgram();
    }

    private static void UpdateVariableElementsPortType(IEnumerable<Element> elements, PortDataType portDataType)
    {
        foreach (var item in elements)
        {
            // Each block is told the bare data type, while each of its ports receives the full
            // port type, replacing its previous line type.
            item.OnVariableTypeChanged(portDataType.DataType);
            foreach (PortConnection port in item.Ports)
            {
                port.TypeLine = portDataType;
            }
        }
    }
}
