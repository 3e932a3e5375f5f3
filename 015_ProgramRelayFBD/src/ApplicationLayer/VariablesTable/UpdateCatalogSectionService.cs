/*
 * Moves a variable into the catalog section that already holds another variable.
 * UpdateCatalogSection finds the first section containing variableWithCatalogId and does nothing
 * if there is none. It also does nothing if variableId is already in that section. Otherwise it
 * unlinks variableId from the first section currently holding it and adds the id to the found
 * section's id list.
 */
using System;
using System.Linq;

namespace ProgramRelayFBD.ApplicationLayer.VariablesTable;

public class UpdateCatalogSectionService : IUpdateCatalogSectionService
{
    private readonly IVariableManager _variableManager;

    public UpdateCatalogSectionService(IVariableManager variableManager)
    {
        _variableManager = variableManager;
    }

    public void UpdateCatalogSection(Guid variableId, Guid variableWithCatalogId)
    {
        var catalogSectionWithMainVariable = _variableManager.Catalog
            .GetSections(section => section.VariableIds.Contains(variableWithCatalogId))
            .FirstOrDefault();
        if (catalogSectionWithMainVariable is null)
            return;
        if (catalogSectionWithMainVariable.VariableIds.Contains(variableId))
            return;
        var catalogSectionWithArrayVariable = _variableManager.Catalog
            .GetSections(section => section.VariableIds.Contains(variableId))
            .FirstOrDefault();
        // A variable that belongs to no section is simply added to the target section, with
        // nothing to unlink.
        if (catalogSectionWithArrayVariable is not null)
            _variableManager.Catalog.VariableRemoveLink(catalogSectionWithArrayVariable, variableId);
        // The id is added straight to the section's VariableIds list, while the removal above goes
        // through the catalog's VariableRemoveLink.
        catalogSectionWithMainVariable.VariableIds.Add(variableId);
    }
}
