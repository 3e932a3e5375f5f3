using System;
using System.Collections.Generic;
using ProgramRelayFBD.Macroes;

namespace ProgramRelayFBD
{
    /// <summary>
    /// Interface for manage macroes. 
    /// </summary>
    public interface IMacroesContainer
    {
        /// <summary>
        /// Dictionary for storing a  template generated from the macro
        /// </summary>
        Dictionary<Guid, TemplateStream> ListMacroes { get; }

        /// <summary>
        /// Clear the list of macro strings.
        /// </summary>
        void ClearListMacroes();

        /// <summary>
        /// Update the list of macro templates when changing instances of macros.
        /// </summary>
        /// <param name="guid">ID macros in the file.</param>
        /// <param name="template">Template.</param>
        void ChangedListMacroes(Guid guid, TemplateStream template);
    }
}
