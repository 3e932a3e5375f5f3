/*
 * Declares an internal void Rename of a VariableCatalogSection to a new name.
 */
namespace ProgramRelayFBD.ApplicationLayer.VariablesTable;

internal interface IRenameCatalogSectionService
{
    void Rename(VariableCatalogSection catalogSection, string newName);
}
