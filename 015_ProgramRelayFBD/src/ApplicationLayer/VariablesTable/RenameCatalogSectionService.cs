/*
 * Passes a catalog section rename straight to the variables catalog given at construction, without
 * adding checks of its own.
 */
using ProgramRelayFBD.DomainLayer;
using ProgramRelayFBD.DomainLayer.Helper;

namespace ProgramRelayFBD.ApplicationLayer.VariablesTable
{
    internal class RenameCatalogSectionService : IRenameCatalogSectionService
    {
        private readonly IVariablesCatalog _variablesCatalog;

        public RenameCatalogSectionService(IVariablesCatalog variablesCatalog)
        {
            _variablesCatalog = variablesCatalog;
        }

        public void Rename(VariableCatalogSection catalogSection, string newName)
        {
            _variablesCatalog.Rename(catalogSection, newName);
        }
    }
}
