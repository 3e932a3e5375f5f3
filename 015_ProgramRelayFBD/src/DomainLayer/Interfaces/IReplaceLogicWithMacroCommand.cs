/*
 * Replaces logic in a drawing document with a macro element and reports integer progress to the
 * given host.
 */
using Jalmenex.General.Interfaces;
using ProgramRelayFBD.Macroes;

namespace ProgramRelayFBD.DomainLayer.Interfaces;

public interface IReplaceLogicWithMacroCommand
{
    void Excecute(DrawingDocument document, ElementMacro element, IProgressHost<int> progress);
}
