/*
 * Exports variables of a BaseVariableInfo subtype to a CSV file, saving through the supplied save
 * service.
 */
using System.Collections.Generic;
using ProgramRelayFBD.DomainLayer.Helper;

namespace ProgramRelayFBD.ApplicationLayer
{
    public interface IExportVariablesToCsvService<in T> where T : BaseVariableInfo
    {
        void ExportToFile(IEnumerable<T> variables, IVariablesCatalog variablesCatalog, string fileName, ISaveToFileService saveFileService);
    }
}
