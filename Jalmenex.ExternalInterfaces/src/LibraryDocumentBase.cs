using System;
using System.Linq;
using Nevron.Diagram;

namespace Jalmenex.ExternalInterfaces
{
    /// <summary>
    /// Library document of the host's palettes: the masters it holds are its child nodes.
    /// </summary>
    [Serializable]
    public class LibraryDocumentBase : NLibraryDocument
    {
        /// <summary>
        /// The first master, in the order of the library, that the predicate accepts, or null.
        /// </summary>
        public NMaster FindMaster(Func<NMaster, bool> predicate)
        {
            if (predicate == null)
            {
                throw new ArgumentNullException(nameof(predicate));
            }
            return ChildNodes.OfType<NMaster>().FirstOrDefault(predicate);
        }
    }
}
