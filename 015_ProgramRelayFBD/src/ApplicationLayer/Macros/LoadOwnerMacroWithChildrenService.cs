/*
 * Streams the macro with the given unique id first, followed by the other macros in the
 * repository.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ProgramRelayFBD.DomainLayer;
using ProgramRelayFBD.Helper;
using ProgramRelayFBD.Macroes;

namespace ProgramRelayFBD.ApplicationLayer.Macros
{
    public sealed class LoadOwnerMacroWithChildrenService
    {
        private readonly IDrawingDocumentRepository _drawingDocumentRepo;

        public LoadOwnerMacroWithChildrenService(IDrawingDocumentRepository drawingDocumentRepo)
        {
            _drawingDocumentRepo = drawingDocumentRepo;
        }

        /// <summary>
        /// All macros are loaded before anything is yielded. An unknown id throws
        /// InvalidOperationException when enumeration begins. Except removes the owner instance.
        /// Distinct with UniqueIdComparer then keeps one macro per unique id, so a copy with the
        /// owner's id but another instance could still appear.
        /// </summary>
        public async IAsyncEnumerable<Macro> LoadByOwnerUniqueId(Guid ownerMacroUId)
        {
            var macros = await _drawingDocumentRepo.LoadAllMacros().ToListAsync();
            var current =
                macros.FirstOrDefault(item => item.MetaData.UniqueId == ownerMacroUId)
                ?? throw new InvalidOperationException();

            yield return current;

            var others = macros.Except(Enumerable.Repeat(current, 1));
            foreach (Macro macro in others.Distinct(UniqueIdComparer.Instance))
            {
                yield return macro;
            }
        }
    }
}
