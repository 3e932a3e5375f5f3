/*
 * Document and single-macro loads and Store are asynchronous, LoadAllMacros streams macros as an
 * async sequence, and the existence checks, count, removal, device value and clearing members are
 * synchronous. The project document can be loaded with or without its variable references.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using ProgramRelayFBD.ApplicationLayer;
using ProgramRelayFBD.Macroes;

namespace ProgramRelayFBD.DomainLayer
{
    /// <summary>
    /// Keeps the store models of the project's document and of its macros, by document id.
    /// </summary>
    public interface IDrawingDocumentRepository
    {
        Task Store(DrawingDocument drawingDocument);

        Task<DrawingDocument> LoadProjectDocument(IDynamicInOutProxy dynamicInOutProxy, Device device);

        Task<DrawingDocument> LoadProjectDocumentWithoutVariableReferences(IDynamicInOutProxy dynamicInOutProxy,
            Device device);

        Task<Macro> LoadMacroByUniqueId(Guid documentUId);

        IAsyncEnumerable<Macro> LoadAllMacros();

        bool ContainsMacro(Guid macroUId);

        /// <summary>
        /// This overload checks a second id besides the macro's own id.
        /// </summary>
        bool ContainsMacro(Guid macroUId, Guid lastUpdatingId);

        int GetMacroCount();

        bool RemoveByUniqueId(Guid uniqueId);

        string GetProjectDevValue();

        void Clear();
    }
}
