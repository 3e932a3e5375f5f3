/*
 * Stores, loads, lists and removes macro templates keyed by the macro's Guid.
 */
namespace ProgramRelayFBD.ApplicationLayer
{
    using System;
    using System.Collections.Generic;
    using DomainLayer.Macroes;

    public interface IMacroTemplateRepository
    {
        void Store(MacroTemplate macroTemplate);

        MacroTemplate LoadByMacroUId(Guid macroId);

        IEnumerable<MacroTemplate> LoadAll();

        /// <summary>
        /// The bool result reports the removal outcome.
        /// </summary>
        bool RemoveTemplate(Guid macroId);

        void RemoveAllTemplates();
    }
}
