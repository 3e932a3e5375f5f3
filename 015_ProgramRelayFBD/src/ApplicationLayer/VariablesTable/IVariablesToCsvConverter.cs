/*
 * Declares header text, a header description and a conversion of one variable with its catalog
 * section to a string. T is contravariant and constrained to BaseVariableInfo.
 */
namespace ProgramRelayFBD.ApplicationLayer.VariablesTable
{
    public interface IVariablesToCsvConverter<in T> where T:BaseVariableInfo
    {
        string Header { get; }

        string HeaderDescription { get; }

        string ConvertTo(T variable, VariableCatalogSection variableCatalogSection);
    }
}
