/*
 * Keeps Macro instances by id in a dictionary and owns their lifetime. Removing one instance, or
 * clearing all of them, disposes each removed macro. Enumeration yields the stored macros directly
 * from the dictionary's values.
 */
using ProgramRelayFBD.ApplicationLayer;
using ProgramRelayFBD.Macroes;
using System;
using System.Collections;
using System.Collections.Generic;

namespace ProgramRelayFBD.InfrastructureLayer
{
    public sealed class MacroInstanceCollection : IMacroInstanceCollection, IEnumerable<Macro>
    {
        private readonly Dictionary<Guid, Macro> _macros = new Dictionary<Guid, Macro>();

        /// <summary>
        /// Dictionary.Add throws ArgumentException when the id is already present, so the same id
        /// cannot be registered twice.
        /// </summary>
        public void AddInstance(Guid macroId, Macro instance)
        {
            _macros.Add(macroId, instance);
        }

        public IEnumerable<Guid> GetAllInstanceIds()
        {
            return _macros.Keys;
        }

        public Macro GetInstance(Guid macroId)
        {
            // Returns null rather than throwing when the id is unknown.
            return _macros.TryGetValue(macroId, out var macro) ? macro : null;
        }

        /// <summary>
        /// Does nothing for an unknown id. Otherwise the entry is removed first and then disposed,
        /// so the collection never hands out a disposed macro.
        /// </summary>
        public void RemoveInstance(Guid macroId)
        {
            if (!_macros.TryGetValue(macroId, out var macro))
                return;

            _macros.Remove(macroId);
            macro.Dispose();
        }

        public void RemoveAllInstances()
        {
            // Disposes every macro, then empties the dictionary.
            foreach (var macro in _macros.Values)
                macro.Dispose();
            _macros.Clear();
        }

        public IEnumerator<Macro> GetEnumerator()
        {
            // The enumerator reads the live dictionary, so adding or removing instances while
            // enumerating throws InvalidOperationException.
            return _macros.Values.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
