/*
 * Keeps macro templates in memory, keyed by the unique id of their macro; nothing here is written
 * to disk.
 */
using System;
using System.Collections.Generic;
using Nevron.Diagram;
using ProgramRelayFBD.ApplicationLayer;
using ProgramRelayFBD.DomainLayer.Macroes;

namespace ProgramRelayFBD.InfrastructureLayer
{
    public sealed class MacroTemplateRepository : IMacroTemplateRepository
    {
        private readonly Dictionary<Guid, MacroTemplate> _macroTemplates =
            new Dictionary<Guid, MacroTemplate>();

        public void Store(MacroTemplate macroTemplate)
        {
            // Storing a template whose MacroUniqueId is already present replaces the earlier
            // template.
            _macroTemplates[macroTemplate.MacroUniqueId] = macroTemplate;
        }

        public MacroTemplate LoadByMacroUId(Guid macroId)
        {
            // An unknown id gives null rather than an exception.
            return _macroTemplates.TryGetValue(macroId, out var template) ? template : null;
        }

        public IEnumerable<MacroTemplate> LoadAll()
        {
            // Values is a live view, so later stores and removals show through it, and changing
            // the dictionary while enumerating the view throws.
            return _macroTemplates.Values;
        }

        public bool RemoveTemplate(Guid macroId)
        {
            return _macroTemplates.Remove(macroId);
        }

        public void RemoveAllTemplates()
        {
            _macroTemplates.Clear();
        }
    }
}
