/*
 * Extends IDocumentContainer with a method that returns a sequence of library group descriptors.
 */
using System.Collections.Generic;
using Jalmenex.General.Interfaces;

namespace Jalmenex.ProgrammableRelayGeneral.Interfaces
{
    public interface IDocumentContainerWithLibraryComponents : IDocumentContainer
    {
        IEnumerable<ILibraryGroupDescriptor> GetLibraryGroupDescriptors();
    }
}
