/*
 * Inserts a new element of an array variable into a document's variable list. It looks up the
 * array, builds the element for the given indexes and places it after its predecessor element. It
 * then passes the new id and its neighbour's id to the catalog section service.
 */
namespace ProgramRelayFBD.ApplicationLayer.VariablesTable;

using System;
using System.Collections.Generic;
using System.Linq;
using DomainLayer.VariableDescriptors;
using Jalmenex.ProgrammableRelay;

public sealed class AddArrayElementService : IAddArrayElementService
{
    private readonly DrawingDocument _document;
    private readonly IVariableManager _variableManager;
    private readonly IUpdateCatalogSectionService _updateCatalogSectionService;

    public AddArrayElementService(
        DrawingDocument document,
        IUpdateCatalogSectionService updateCatalogSectionService)
    {
        _document = document;
        _updateCatalogSectionService = updateCatalogSectionService;
        _variableManager = document.ManagerInfoVariables;
    }

    public void AddArrayElement(Guid arrayVariableId, IReadOnlyList<int> arrayElementIndexes)
    {
        // Throws when the id is unknown or names a variable that is not an array.
        var arrayVariable = _variableManager.GetVariableDescriptor(arrayVariableId) as ArrayVariableInfo
                            ?? throw new InvalidOperationException();
        var arrayElementVariable = new ArrayElementVariableInfo(arrayVariable, arrayElementIndexes)
        {
            OwnerUniqueId = _document.UniqueId
        };

        // The anchor is this array's element whose ElementIndex is one lower, for example 2 for a
        // new element at 3; if none is found, the new element goes straight after the array
        // variable.
        BaseVariableInfo? existingVariable = _variableManager
            .GetVariables(variable => variable is IArrayElementVariableInfo elementVariable &&
                                      elementVariable.ParentUniqueId == arrayVariable.UniqueId &&
                                      elementVariable.ElementIndex == arrayElementVariable.ElementIndex - 1)
            .FirstOrDefault() ?? arrayVariable;

        AddVariableAfter(arrayElementVariable, existingVariable);
    }

    private void AddVariableAfter(BaseVariableInfo variable, IVariableDescriptor previousVariable)
    {
        _variableManager.AddAfter(variable, previousVariable.UniqueId);
        _updateCatalogSectionService.UpdateCatalogSection(variable.UniqueId, previousVariable.UniqueId);
    }
}
