/*
 * Creates plain variables, array variables and array elements in a drawing document's variable
 * manager. Each one is stamped with the document's id and inserted directly after a related
 * descriptor. AddVariableAfter then moves it into that descriptor's catalog section. Every public
 * method routes through AddVariableAfter, so the variable order is updated before the catalog is.
 */
using Jalmenex.ProgrammableRelay;
using ProgramRelayFBD.DomainLayer.VariableDescriptors;

namespace ProgramRelayFBD.ApplicationLayer.VariablesTable;

public sealed class AddRamVariablesService : IAddRamVariableService
{
    private readonly DrawingDocument _document;
    private readonly IVariableManager _variableManager;
    
    public AddRamVariablesService(DrawingDocument document)
    {
        _document = document;
        _variableManager = document.ManagerInfoVariables;
    }

    /// <summary>
    /// Copies comment, name and retain flag from the given descriptor into a new plain variable of
    /// the requested type, placed right after that descriptor.
    /// </summary>
    public BaseVariableInfo AddNewVariable(BaseVariableInfo arrayVariable, VariableType variableType)
    {
        var variable = new VariableInfo(variableType)
        {
            Comment = arrayVariable.Comment,
            NameVariable = arrayVariable.NameVariable,
            IsRetain = arrayVariable.IsRetain,
            OwnerUniqueId = _document.UniqueId
        };

        AddVariableAfter(variable, arrayVariable);
        return variable;
    }

    /// <summary>
    /// Creates an Int array with the default array type, copying comment, name and retain flag from
    /// the given variable and placing it after that variable.
    /// </summary>
    public ArrayVariableInfo AddArrayVariable(BaseVariableInfo variable)
    {
        var arrayVariable = new ArrayVariableInfo(Jalmenex.ProgrammableRelay.ArrayType.AsDefault(), VariableType.Int)
        {
            Comment = variable.Comment,
            NameVariable = variable.NameVariable,
            IsRetain = variable.IsRetain,
            OwnerUniqueId = _document.UniqueId
        };

        AddVariableAfter(arrayVariable, variable);
        return arrayVariable;
    }

    public void AddArrayElement(Guid arrayVariableId, IReadOnlyList<int> arrayElementIndexes)
    {
        // If the descriptor found is not an ArrayVariableInfo, the cast yields null and
        // InvalidOperationException is thrown.
        var parentArray = _variableManager
                              .GetVariableDescriptor(arrayVariableId) as ArrayVariableInfo
                          ?? throw new InvalidOperationException();

        var arrayElement = new ArrayElementVariableInfo(parentArray, arrayElementIndexes)
        {
            OwnerUniqueId = _document.UniqueId
        };
        
        // Finds the sibling whose ElementIndex is one lower, so an element with index 3 goes after
        // index 2. With no such sibling, for example at index 0 or after a gap, the element goes
        // straight after the array.
        var previousElement = _variableManager
            .GetVariables(variable => variable is Jalmenex.ProgrammableRelay.IArrayElementVariableInfo
            {
                ParentUniqueId: var parentId,
                ElementIndex: var elementIndex
            }
                                      && parentId == parentArray.UniqueId
                                      && elementIndex == (arrayElement.ElementIndex - 1))
            .FirstOrDefault();

        AddVariableAfter(arrayElement, previousElement ?? parentArray);
    }

    private void AddVariableAfter(BaseVariableInfo variable, IVariableDescriptor previousVariable)
    {
        _variableManager.AddAfter(variable, previousVariable.UniqueId);
        UpdateCatalogSection(variable.UniqueId, previousVariable.UniqueId);
    }

    /// <summary>
    /// The new variable joins the first section that contains the anchor variable.
    /// </summary>
    private void UpdateCatalogSection(Guid variableId, Guid variableWithCatalogId)
    {
        var section = _variableManager.Catalog
            .GetSections(section => section.VariableIds.Contains(variableWithCatalogId))
            .FirstOrDefault();

        // Nothing changes if the anchor is in no section or the section already lists the new
        // variable.
        if (section == null || section.VariableIds.Contains(variableId))
        {
            return;
        }

        var prevVarLinks = _variableManager.Catalog
            .GetSections(section => section.VariableIds.Contains(variableId))
            .FirstOrDefault();

        // Unlinking first from the other section that holds it keeps the variable from appearing
        // in two sections.
        if (prevVarLinks != null)
        {
            _variableManager.Catalog.VariableRemoveLink(prevVarLinks, variableId);
        }

        section.VariableIds.Add(variableId);
    }
}
