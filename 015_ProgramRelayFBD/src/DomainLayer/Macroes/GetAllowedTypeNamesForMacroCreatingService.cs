/*
 * Works out which element type names may be offered when a macro is built from a drawing document.
 * The starting set is the document's own type list. A macro document gets that list unchanged. Any
 * other document loses the types its device description lists under the given group, and gets back
 * only those that the injected macro description also lists there. Group names match without
 * regard to case, and both descriptions' names get the typeNamespace prefix before they are
 * compared.
 */
using System.Collections.Generic;
using System.Linq;
using Nevron.Diagram;
using Jalmenex.ProgrammableRelay;
using ProgramRelayFBD.Macroes;

namespace ProgramRelayFBD.DomainLayer.Macroes
{
    public sealed class GetAllowedTypeNamesForMacroCreatingService
    {
        private readonly DeviceDescription _macroDescription;
        
        public GetAllowedTypeNamesForMacroCreatingService(DeviceDescription macroDescription)
        {
            _macroDescription = macroDescription;
        }

        public IEnumerable<string> GetByDocument(NDrawingDocument document, string groupName, string typeNamespace)
        {
            if (!(document is DrawingDocument drawingDocument))
            {
                throw new System.InvalidOperationException(nameof(drawingDocument));
            }

            // Takes the keys only. The query is deferred, so the document's list is read when the
            // caller enumerates the result.
            var types = drawingDocument.ListTypesWithIdentificator.Select(item => item.Key);

            // This type test also holds for subclasses of Macro.
            if (drawingDocument is Macro)
            {
                return types;
            }

            var currentDocumentDescription = drawingDocument.DeviceDescription;
            // ToList builds the names once, and both Intersect and Except below reuse them.
            var nameTypesFromDeviceDescription = currentDocumentDescription.listElements.Where(item =>
                                                                                                   item.NameGroup.Equals(
                                                                                                       groupName,
                                                                                                       System.StringComparison
                                                                                                           .InvariantCultureIgnoreCase))
                                                                           .Select(item => typeNamespace + item.NameType)
                                                                           .ToList();

            var macroTypes = _macroDescription.listElements.Where(item =>
                                                                      item.NameGroup.Equals(
                                                                          groupName,
                                                                          System.StringComparison
                                                                              .InvariantCultureIgnoreCase))
                                              .Select(item => typeNamespace + item.NameType)
                                              .Intersect(nameTypesFromDeviceDescription);
            
            // Example: types {N.A, N.B, N.C}, the device group lists A and B, and the macro group
            // lists B and D. The result is N.C, then N.B. Except and Intersect both drop
            // duplicates.
            return types.Except(nameTypesFromDeviceDescription)
                        .Concat(macroTypes);
        }
    }
}
