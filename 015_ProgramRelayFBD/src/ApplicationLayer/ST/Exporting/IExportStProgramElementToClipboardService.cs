/*
 * Declares one asynchronous call that maps an ExportToClipboardRequest to an
 * ExportToClipboardResponse.
 */
using System.Threading.Tasks;

namespace ProgramRelayFBD.ApplicationLayer.ST.Exporting
{
    public interface IExportStProgramElementToClipboardService
    {
        Task<ExportToClipboardResponse> Export(ExportToClipboardRequest request);
    }
}
