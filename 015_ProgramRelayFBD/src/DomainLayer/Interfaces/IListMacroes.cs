/*
 * Exposes a dictionary of template streams keyed by Guid.
 */
using ProgramRelayFBD.Macroes;
using System;
using System.Collections.Generic;

namespace ProgramRelayFBD.DomainLayer.Interfaces
{
    public interface IListMacroes
    {
        Dictionary<Guid, TemplateStream> ListMacroes { get; }
    }
}
