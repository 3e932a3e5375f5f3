/*
 * Declares one void call that takes two Guids, variableId and variableWithCatalogId.
 */
using System;

namespace ProgramRelayFBD.ApplicationLayer.VariablesTable
{
    public interface IUpdateCatalogSectionService
    {
        void UpdateCatalogSection(Guid variableId, Guid variableWithCatalogId);
    }
}
