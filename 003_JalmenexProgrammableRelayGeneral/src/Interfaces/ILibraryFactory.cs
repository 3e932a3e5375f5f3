/*
 * Contract for initializing a library in a document container, given a library document Type.
 */
using System;

namespace Jalmenex.ProgrammableRelayGeneral.Interfaces
{
    public interface ILibraryFactory
    {
        void InitializeLibrary(IDocumentContainerWithLibraryComponents documentContainer, Type typeLibraryDocument);
    }
}
