/*
 * Holds groups of function and function block ids to export to the clipboard. Each incoming group
 * is copied into its own list, so later changes to the caller's sequences do not alter the
 * request.
 */
using CommandProcessor;
using ProgramRelayFBD.ApplicationLayer.Importing;

namespace ProgramRelayFBD.ApplicationLayer.ST.Exporting
{
    using System;
    using System.Collections.Generic;
    using System.Linq;

    /// <summary>
    /// Запрос на экспорт в буфер обмена (файл не создаётся)
    /// </summary>
    public sealed class ExportToClipboardRequest
    {
        public IReadOnlyList<IReadOnlyList<Guid>> FunctionUIds { get; }
        
        public IReadOnlyList<IReadOnlyList<Guid>> FunctionBlockUIds { get; }
        
        public ExportToClipboardRequest(IEnumerable<IEnumerable<Guid>> functionUIds, IEnumerable<IEnumerable<Guid>> fbUIds)
        {
            // Each inner sequence is enumerated once here; an empty outer sequence gives an empty
            // list, and a null one throws.
            FunctionUIds = functionUIds.Select(ids => (IReadOnlyList<Guid>) ids.ToList()).ToList();
            FunctionBlockUIds = fbUIds.Select(ids => (IReadOnlyList<Guid>) ids.ToList()).ToList();
        }
    }
}
