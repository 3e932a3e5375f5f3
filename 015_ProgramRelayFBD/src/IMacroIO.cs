/*
 * Macro input/output link: the document layer it lives in and its parent element's unique id, both
 * settable.
 */
using Nevron.Dom;
using Nevron.Serialization;
using Jalmenex.ExternalInterfaces.Interfaces;
using Jalmenex.ProgrammableRelay;
using ProgramRelayFBD.DomainLayer.Project;
using System;

namespace ProgramRelayFBD
{
    public interface IMacroIO
    {
        INElementContainer DocumentLayer { get; set; }
        Guid UniqueIdParentElement { get; set; }
    }
}
