/*
 * A do-nothing ILibraryFactory, reached through one shared static instance; the private
 * constructor stops other code from creating more.
 */
using System;
using Jalmenex.ProgrammableRelayGeneral.Interfaces;

namespace Jalmenex.ProgrammableRelayGeneral
{
    public class EmptyLibraryFactory : ILibraryFactory
    {
        private static readonly ILibraryFactory _instance = new EmptyLibraryFactory();

        private EmptyLibraryFactory()
        {
        }

        public static ILibraryFactory Instance
        {
            get { return _instance; }
        }

        /// <summary>
        /// Ignores both arguments and does nothing, including when they are null.
        /// </summary>
        public void InitializeLibrary(IDocumentContainerWithLibraryComponents documentContainer, Type typeLibraryDocument)
        {
        }
    }
}
