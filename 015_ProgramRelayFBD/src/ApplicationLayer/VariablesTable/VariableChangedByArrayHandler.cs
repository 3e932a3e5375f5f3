/*
 * Replaces one variable with another after a replace event, keeping its catalog section, list
 * position, references and diagram wiring. Handle takes the section from the old variable, falling
 * back to the new one, and brackets the catalog changes with batch start and end notifications. It
 * adds the new variable, plus an element variable for each index combination if it is an array,
 * and moves them into the old variable's place. It copies references that support copying, then
 * removes the old variable and its elements. Finally it records an undo command while history is
 * recording and retypes the connected diagram elements.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Jalmenex.ExternalInterfaces;
using Jalmenex.ProgrammableRelay;
using DomainTemplates;
using Jalmenex.ExternalInterfaces.Interfaces;
using ProgramRelayFBD.DomainLayer;
using ProgramRelayFBD.DomainLayer.Commands;
using ProgramRelayFBD.DomainLayer.VariableDescriptors;

namespace ProgramRelayFBD.ApplicationLayer.VariablesTable;

internal sealed class VariableChangedByArrayHandler : DomainTemplates.IDomainEventHandler<VariableReplacedEvent>
{
    private readonly DrawingDocument _drawingDocument;
    private readonly VariableInfoManager _variableManager;

    public VariableChangedByArrayHandler(DrawingDocument drawingDocument, VariableInfoManager variableManager)
    {
        _drawingDocument = drawingDocument
                           ?? throw new ArgumentNullException(nameof(drawingDocument));
        _variableManager = variableManager 
                            ?? throw new ArgumentNullException(nameof(variableManager));
    }
        
    public void Handle(VariableReplacedEvent @event)
    {
        // Both variables must be BaseVariableInfo; any other type throws before the batch is
        // started.
        var oldVariable = @event.OldVariable as BaseVariableInfo
                          ?? throw new InvalidOperationException();
        var newVariable = @event.NewVariable as BaseVariableInfo
                          ?? throw new InvalidOperationException();
        // The old variable's section is used first; the new variable's section is used only when
        // the old one is in none.
        var catalogSection = _variableManager.Catalog
            .GetSections(section => section.VariableIds.Contains(oldVariable.UniqueId))
            .FirstOrDefault() 
                             ?? _variableManager.Catalog
                                 .GetSections(section => section.VariableIds.Contains(newVariable.UniqueId))
                                 .FirstOrDefault();
            
        _variableManager.Catalog.NotifyBatchOperationStarted();
            
        // If the manager already holds the new variable, neither it nor its array elements are
        // added again.
        if(!_variableManager.ContainsByUniqueId(newVariable.UniqueId))
        {
            _variableManager.Add(newVariable);
            // This decision is made once and reused for every array element, so elements are
            // linked only when the array itself is linked here.
            var linkToSection = catalogSection is not null && !catalogSection.VariableIds.Contains(newVariable.UniqueId);
            if (linkToSection)
                _variableManager.Catalog.VariableCreateLink(catalogSection, newVariable.UniqueId);
            if (newVariable is ArrayVariableInfo arrayVariableInfo)
            {
                // An element variable is created and added for each index combination the array
                // type returns.
                foreach (var index in arrayVariableInfo.ArrayType.GetAllIndexCombinations())
                {
                    var element = new ArrayElementVariableInfo(arrayVariableInfo, index.ToArray());
                    _variableManager.Add(element);
                    if (!linkToSection)
                        continue;
                    _variableManager.Catalog
                        .VariableCreateLink(catalogSection, element.UniqueId);
                }
            }
        }
        if (_variableManager.ContainsByUniqueId(oldVariable.UniqueId))
        {
            // The new variable takes the old one's position. Each array element is then placed
            // relative to the one before it, starting from the array, so the elements keep their
            // order behind the array.
            _variableManager.ChangePosition(newVariable.UniqueId, oldVariable.UniqueId);
            if (newVariable is IArrayVariableInfo)
            {
                var previousVariable = (IVariableDescriptor)newVariable;
                foreach (var element in _variableManager.GetArrayElements(newVariable.UniqueId))
                {
                    _variableManager.ChangePosition(element.UniqueId, previousVariable.UniqueId);
                    previousVariable = element;
                }
            }
        }
        // The references are copied to a list first, because RemoveVariableReference changes the
        // old variable's references during the loop.
        foreach (var reference in oldVariable.GetReferences().ToList())
        {
            if (reference is ICopyVariableReferenceTo copyReference)
                copyReference.CopyTo(newVariable);
            oldVariable.RemoveVariableReference(reference);    
        }
        // The old variable is removed and unlinked from the section before its elements are.
        _variableManager.RemoveByUniqueId(oldVariable.UniqueId);
        if (catalogSection is not null && catalogSection.VariableIds.Contains(oldVariable.UniqueId))
            _variableManager.Catalog.VariableRemoveLink(catalogSection, oldVariable.UniqueId);
        if (oldVariable is IArrayVariableInfo)
        {
            // The elements are taken as an array snapshot, because RemoveByUniqueId changes the
            // manager while the loop runs.
            foreach (var element in _variableManager.GetArrayElements(oldVariable.UniqueId).ToArray())
            { 
                _variableManager.RemoveByUniqueId(element.UniqueId);
                if (catalogSection is not null && catalogSection.VariableIds.Contains(element.UniqueId))
                    _variableManager.Catalog.VariableRemoveLink(catalogSection, element.UniqueId);
            }
        }
        _variableManager.Catalog.NotifyBatchOperationEnded();
        // An undo command is recorded only when the document provides a HistoryManager and it is
        // recording; this handler is passed into the command.
        var history = (HistoryManager)_drawingDocument.GetServiceOfType(typeof(HistoryManager));
        if (history is not null && history.Recorded)
            history.Record(new ReplaceVariableCommand(oldVariable, newVariable, this));
        
        // Reading elements and the writing element are gathered in one list, and nulls such as an
        // absent writing element are dropped.
        var diagramElements = newVariable.GetReadVariables()
            .Concat(Enumerable.Repeat(newVariable.WritingElement, 1))
            .Where(item => item is not null)
            .ToList();
        var typeVariable = newVariable.AcceptablePortType;
        foreach (var diagramElement in diagramElements)
        {
            // Each element gets the new data type, and every port connection line gets the
            // variable's acceptable port type.
            diagramElement.OnVariableTypeChanged(typeVariable.DataType);
            foreach (PortConnection link in diagramElement.Ports)
                link.TypeLine = typeVariable;
        }
    }
}
