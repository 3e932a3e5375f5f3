/*
 * Refreshes ST function and function block elements on a drawing after their definitions change.
 * The update methods load the definition and its metadata by unique id and build a new element
 * from the current name, description, director and modification id. They then ask the drawing
 * document to replace the old element with it. The description methods instead set a new
 * descriptor on every matching element already on the drawing, matched by function or function
 * block id, without rebuilding anything.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Jalmenex.General;
using ProgramRelayFBD.DomainLayer.ElementBuilders;
using ProgramRelayFBD.DomainLayer.SchemeModels.Elements;
using ProgramRelayFBD.DomainLayer.ST;

namespace ProgramRelayFBD.ApplicationLayer.ST
{
    internal sealed class UpdateStComponentOnSchemeService : IUpdateStComponentOnSchemeService
    {
        private readonly IFunctionBlockRepository _functionBlockRepository;
        private readonly IFunctionRepository _functionRepository;
        private readonly IFunctionBlockMetaDataRepository _functionBlockMetaDataRepository;
        private readonly IFunctionMetaDataRepository _functionMetaDataRepository;

        public UpdateStComponentOnSchemeService(
            IFunctionBlockRepository functionBlockRepository,
            IFunctionRepository functionRepository,
            IFunctionBlockMetaDataRepository functionBlockMetaDataRepository,
            IFunctionMetaDataRepository functionMetaDataRepository)
        {
            // All four repositories are required; a null one throws at construction.
            _functionBlockRepository = functionBlockRepository ?? throw new ArgumentNullException(nameof(functionBlockRepository));
            _functionRepository = functionRepository ?? throw new ArgumentNullException(nameof(functionRepository));
            _functionBlockMetaDataRepository = functionBlockMetaDataRepository ?? throw new ArgumentNullException(nameof(functionBlockMetaDataRepository));
            _functionMetaDataRepository = functionMetaDataRepository ?? throw new ArgumentNullException(nameof(functionMetaDataRepository));
        }

        public async Task UpdateFunctionBlock(
            Guid uniqueId,
            StFunctionBlockElement oldStFunctionBlockElement,
            DrawingDocument drawingDocument,
            IInitializeElementService initializeElementService)
        {
            // A missing definition or missing metadata throws InvalidOperationException before the
            // drawing is touched.
            var functionBlock = _functionBlockRepository.LoadByUniqueId(uniqueId)
                ?? throw new InvalidOperationException();

            var functionBlockClassData = _functionBlockMetaDataRepository.LoadByFunctionBlockUId(uniqueId)
                ?? throw new InvalidOperationException();

            // A blank or whitespace-only description is replaced by a single space, so the new
            // element never receives an empty one.
            var elementDescription = string.IsNullOrWhiteSpace(functionBlockClassData.MetaData.Description)
                ? " "
                : functionBlockClassData.MetaData.Description;

            // The new element keeps the same unique id, so it stays linked to the same definition,
            // and it takes ApiModificationId from the reloaded definition.
            var element = StFunctionBlockElement.Create(
                functionBlock.Name,
                elementDescription,
                uniqueId,
                StFunctionBlockElementDirectorFactory.Create(functionBlock),
                functionBlock.ApiModificationId);

            // Replacing the element and initializing it are delegated to the drawing document,
            // using the given service.
            await drawingDocument.ReplaceStFunctionBlockElement(oldStFunctionBlockElement, element, initializeElementService);
        }

        public async Task UpdateFunction(
            Guid uniqueId,
            StFunctionElement oldStFunctionElement,
            DrawingDocument drawingDocument,
            IInitializeElementService initializeElementService)
        {
            // These are the same steps as UpdateFunctionBlock, using the function repositories; a
            // failed lookup in either throws.
            var function = _functionRepository.LoadByUniqueId(uniqueId)
                ?? throw new InvalidOperationException();

            var functionDescription = _functionMetaDataRepository.LoadByFunctionUId(uniqueId)
                ?? throw new InvalidOperationException();

            // Blank descriptions become a single space here as well.
            var elementDescription = string.IsNullOrWhiteSpace(functionDescription.MetaData.Description)
                ? " "
                : functionDescription.MetaData.Description;

            var function_element = StFunctionElement.Create(
                function.Name,
                elementDescription,
                uniqueId,
                StFunctionElementDirectorFactory.Create(function),
                function.ApiModificationId);

            await drawingDocument.ReplaceStFunctionElement(oldStFunctionElement, function_element, initializeElementService);
        }

        /// <summary>
        /// The description is assigned exactly as given; elements with a different function id are
        /// untouched.
        /// </summary>
        public void UpdateFunctionElementsDescriptionBy(Guid functionGuid, string description, DrawingDocument drawingDocument)
        {
            drawingDocument
                .GetNodes<StFunctionElement>()
                .Where(functionElement => functionElement.FunctionUId == functionGuid)
                .ForEach(functionElement => functionElement.Descriptor = description);
        }

        /// <summary>
        /// Elements are matched by function block id and each descriptor is overwritten; if none
        /// match, the drawing is unchanged.
        /// </summary>
        public void UpdateFunctionBlockElementsDescriptionBy(Guid functionBlockGuid, string description, DrawingDocument drawingDocument)
        {
            drawingDocument
                .GetNodes<StFunctionBlockElement>()
                .Where(functionBlockElement => functionBlockElement.FunctionBlockUId == functionBlockGuid)
                .ForEach(functionBlockElement => functionBlockElement.Descriptor = description);
        }
    }
}
