/*
 * Collects warnings raised during loading or saving, optionally tied to an element, and joins
 * their texts for display. Reset empties the list for the next run.
 */
using System;
using System.Collections.Generic;
using ProgramRelayFBD;
using ProgramRelayFBD.Macroes;
using System.Linq;
using ProgramRelayFBD.Enums;
using ProgramRelayFBD.BlockScheme;
using ProgramRelayFBD.Collections;
using ProgramRelayFBD.Developer;

using ProgramRelayFBD.Properties;
using Jalmenex.ExternalInterfaces;

namespace ProgramRelayFBD
{
    internal sealed class PersistencyWarnings
    {
        private List<PersistencyWarning> warnings;

        internal int Count
        {
            get { return warnings.Count; }
        }

        internal PersistencyWarnings()
        {
            warnings = new List<PersistencyWarning>();
        }

        /// <summary>
        /// A warning that IndexOf finds equal to one already held is skipped, so repeating the same
        /// warning does not add it twice.
        /// </summary>
        internal void AddWarning(string warning, Element element = null)
        {
            PersistencyWarning newWarning = new PersistencyWarning(warning, element);
            if (warnings.IndexOf(newWarning) < 0)
            {
                warnings.Add(newWarning);
            }
        }

        /// <summary>
        /// Keeps insertion order; for warnings "A" and "B" with separator "; " the result is "A;
        /// B", and an empty list gives an empty string.
        /// </summary>
        internal string GetWarnings(string separator)
        {
            List<string> warningTexts = new List<string>();

            foreach (PersistencyWarning warning in warnings)
            {
                warningTexts.Add(warning.Warning);
            }

            return String.Join(separator, warningTexts.ToArray());
        }

        internal void Reset()
        {
            warnings.Clear();
        }

    }
}
