/*
 * Imports from a file name, a file request, a stream request or a clipboard request; only the
 * file-request and stream-request imports return an ImportComponentResponce.
 */
using System.Threading.Tasks;

namespace ProgramRelayFBD.ApplicationLayer.Importing;

public interface IImportComponentToProject
{
    Task ImportFromFile(string fileName);
    Task<ImportComponentResponce> ImportFromFile(ImportFromFileRequest request);
    Task<ImportComponentResponce> ImportFromStream(ImportFromStreamRequest request);
    Task ImportFromClipboard(ImportFromClipboardRequest request);
}
