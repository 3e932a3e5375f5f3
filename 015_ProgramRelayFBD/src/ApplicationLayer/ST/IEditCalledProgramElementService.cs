/*
 * Declares edit calls keyed by a function Guid or a function block Guid. The selection argument
 * defaults to new(), which the language allows only when TextSelectionData is a value type.
 */
using System;
using Jalmenex.ExternalInterfaces.Interfaces;

namespace ProgramRelayFBD.ApplicationLayer.ST
{
    public interface IEditCalledProgramElementService
    {
        void EditByFunctionId(Guid functionId, TextSelectionData textSelectionPosition = new());

        void EditByFunctionBlockId(Guid functionBlockId, TextSelectionData textSelectionPosition = new());
    }
}
