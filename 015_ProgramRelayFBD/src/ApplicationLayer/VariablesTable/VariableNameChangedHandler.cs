/*
 * Reacts to local and remote rename events by showing the variable's new name wherever the
 * variable is displayed. Both event kinds reduce to one variable id, which is looked up in the
 * variable manager's current list. If no variable matches, nothing changes. A match updates the
 * variable panel node text, then sets the title of each matching block on the active layer, and
 * ends with one refresh of all views so the new titles are drawn.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DomainTemplates;
using Nevron.Diagram;
using Nevron.Diagram.WinForm;
using Jalmenex.ProgrammableRelay;
using Jalmenex.ProgrammableRelay.Events;

namespace ProgramRelayFBD.ApplicationLayer.VariablesTable;

internal sealed class VariableNameChangedHandler :
    IDomainEventHandler<VariableNameChangedEvent>,
    IDomainEventHandler<RemoteVariableNameChangedEvent>
{
    private readonly IUpdateVariablePanelNodeService _updateVariablePanelNode;
    private readonly DrawingDocument _projectDocument;
    private readonly IVariableManager _variableManager;

    public VariableNameChangedHandler(
        IUpdateVariablePanelNodeService updateVariablePanelNode,
        DrawingDocument projectDocument,
        IVariableManager variableManager
    )
    {
        _updateVariablePanelNode = updateVariablePanelNode;
        _projectDocument = projectDocument ?? throw new ArgumentNullException(nameof(projectDocument));
        _variableManager = variableManager;
    }

    public void Handle(VariableNameChangedEvent @event)
    {
        Handle(@event.VariableInfoGuid);
    }

    public void Handle(RemoteVariableNameChangedEvent @event)
    {
        Handle(@event.VariableModelUniqueId);
    }

    private void Handle(Guid variableId)
    {
        // SingleOrDefault throws if two variables in the list share this id, so ids must be unique
        // there.
        BaseVariableInfo? vi = _variableManager.GetVariables().SingleOrDefault(vi => vi.UniqueId == variableId);
        if (vi is null)
            return;

        _updateVariablePanelNode.UpdateNodeTextByVariable(vi);

        // Titles are copied from the variable's current name, so the event itself carries no name
        // value.
        foreach (var element in GetElementsByVariableInfo(vi))
        {
            element.Title = vi.NameVariable;
        }
        _projectDocument.SmartRefreshAllViews();
    }

    /// <summary>
    /// Matches only reading, variable and writing blocks on the active layer whose descriptors
    /// include this variable instance. Blocks on other layers keep their old title.
    /// </summary>
    private IEnumerable<Element> GetElementsByVariableInfo(BaseVariableInfo variableInfo)
    {
        // Descriptors are compared with == against the looked-up instance, not by UniqueId.
        return _projectDocument.ActiveLayer.Nodes
            .OfType<Element>()
            .Where(item => item is ElementNetReading or ElementVariable or ElementVarSTORE)
            .Where(item => item is IVariableDescriptorContainer a
                        && a.GetVariableDescriptors().Any(v => v == variableInfo));
    }
}
