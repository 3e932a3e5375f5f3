using CommandProcessor;
using ProgramRelayFBD.ApplicationLayer.Importing;

namespace ProgramRelayFBD.ApplicationLayer.ST.Exporting
{
    using System.Collections.Generic;
    using System.Linq;

    /// <summary>
    /// Результат применения команды <see cref="ExportToClipboardRequest"/>
    /// </summary>
    public class ExportToClipboardResponse
    {
        /// <summary>
        /// Copied into arrays, so the response does not change if the source sequences are
        /// enumerated again.
        /// </summary>
        public ExportToClipboardResponse(IEnumerable<ImportingStComponentData> functionsData, IEnumerable<ImportingStComponentData> functionBlocksData)
        {
            FunctionBlocksData = functionBlocksData.ToArray();
            FunctionsData = functionsData.ToArray();
        }

        /// <summary>
        /// Данные для функций
        /// </summary>
        public IReadOnlyCollection<ImportingStComponentData> FunctionsData { get; }

        /// <summary>
        /// Данные для функциональных блоков
        /// </summary>
        public IReadOnlyCollection<ImportingStComponentData> FunctionBlocksData { get; }
    }
}
