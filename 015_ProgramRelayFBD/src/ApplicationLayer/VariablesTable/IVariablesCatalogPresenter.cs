/*
 * Declares three internal refreshes: the root view, one catalog's variable count, and the variable
 * table.
 */
namespace ProgramRelayFBD.ApplicationLayer.VariablesTable
{
    internal interface IVariablesCatalogPresenter
    {
        void UpdateRootView();

        void UpdateCatalogVariablesCount(VariableCatalogSection catalog);

        void UpdateVariableTable();
    }
}
