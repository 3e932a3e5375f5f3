using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Nevron.Diagram;

namespace ProgramRelayFBD.ApplicationLayer.SchemeEditor
{
    internal partial class DragDropFromNevronLibraryService
    {
        private const string LibraryDataFormat = "Library Data Object";

        /// <summary>
        /// A copy, with new ids, of the element of the library master that the data carries, so
        /// the master stays in the library; null when the data holds no master with an element.
        /// </summary>
        private static Element ExtractElement(IDataObject data)
        {
            var master = data?.GetData(LibraryDataFormat) as NMaster;
            var element = master?.ChildNodes.OfType<Element>().FirstOrDefault();
            return (Element)element?.CloneWithNewUniqueId(new Dictionary<Guid, Guid>());
        }
    }
}
