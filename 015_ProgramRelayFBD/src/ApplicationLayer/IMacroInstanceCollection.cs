/*
 * Macro instances keyed by macro id: add one, get one, list the ids, remove one or remove all.
 */
using System;
using System.Collections.Generic;
using ProgramRelayFBD.Macroes;

namespace ProgramRelayFBD.ApplicationLayer
{
    public interface IMacroInstanceCollection
    {
        void AddInstance(Guid macroId, Macro instance);
        IEnumerable<Guid> GetAllInstanceIds();
        Macro GetInstance(Guid macroId);
        void RemoveInstance(Guid macroId);
        void RemoveAllInstances();
    }
}
