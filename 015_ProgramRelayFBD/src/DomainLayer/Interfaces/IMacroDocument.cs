/*
 * Describes a macro document by its unique id, its last-update id and its name, and yields the
 * diagram elements on its active layer.
 */
using System;
using System.Collections.Generic;
using Nevron.Diagram;

namespace ProgramRelayFBD.DomainLayer.Interfaces;

public interface IMacroDocument
{
    Guid UniqueId { get; }

    Guid IdLastUpdating { get; }
    
    string DocumentName { get; }

    IEnumerable<NDiagramElement> GetActiveLayerNodes();
}
