/*
 * Declares four calls that act on a DrawingDocument. Two asynchronous updates take a Guid, the old
 * ST function or function block element and an element initialization service. Two synchronous
 * calls pass a description string for the elements tied to a function or function block Guid.
 */
using System;
using System.Threading.Tasks;
using ProgramRelayFBD.DomainLayer.SchemeModels.Elements;

namespace ProgramRelayFBD.ApplicationLayer.ST
{
    public interface IUpdateStComponentOnSchemeService
    {
        Task UpdateFunctionBlock(Guid uniqueId, StFunctionBlockElement oldStFunctionBlockElement, DrawingDocument drawingDocument, IInitializeElementService initializeElementService);

        Task UpdateFunction(Guid uniqueId, StFunctionElement oldStFunctionElement, DrawingDocument drawingDocument, IInitializeElementService initializeElementService);

        void UpdateFunctionElementsDescriptionBy(Guid functionGuid, string description, DrawingDocument drawingDocument);

        void UpdateFunctionBlockElementsDescriptionBy(Guid functionBlockGuid, string description, DrawingDocument drawingDocument);
    }
}
