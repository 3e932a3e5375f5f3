using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using ProgramRelayFBD.Macroes;

namespace ProgramRelayFBD.DomainLayer.SchemeModels.Elements;

/// <summary>
/// CreateMacroInstanceWithChildren builds the macro with its children. owner is optional.
/// </summary>
public interface IInitializeElementService
{
    Task<Macro> CreateMacroInstanceWithChildren(Guid macroUId, Element owner = null);

    /// <summary>
    /// Returns the pending tasks; callers await them before using the element.
    /// </summary>
    IEnumerable<Task> InitializeDeserializedElement(Element element);

    bool ExistMacro(Guid macroUId);

    /// <summary>
    /// The macro of the template in the stream, its elements being initialized; null when the
    /// template holds no macro.
    /// </summary>
    Macro GetMacroInstance(System.IO.Stream template);
}
