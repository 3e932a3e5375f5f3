/*
 * Refreshes the descriptor text of ST function and function block elements from repository
 * metadata. Elements are filtered by type, and each one's metadata is looked up by its unique id.
 * The descriptor is overwritten only when a description exists and differs from the current one
 * ignoring case. The two repositories are required at construction and are the service's only
 * state.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ProgramRelayFBD.DomainLayer.Interfaces;
using ProgramRelayFBD.DomainLayer.SchemeModels.Elements;

namespace ProgramRelayFBD.DomainLayer.ST
{
    internal class InitializeStElementService : IInitializeStElementService
    {
        private readonly IFunctionMetaDataRepository _functionMetaDataRepository;
        private readonly IFunctionBlockMetaDataRepository _functionBlockMetaDataRepository;

        public InitializeStElementService(
            IFunctionMetaDataRepository functionMetaDataRepository,
            IFunctionBlockMetaDataRepository functionBlockMetaDataRepository)
        {
            _functionMetaDataRepository = functionMetaDataRepository ?? throw new ArgumentNullException(nameof(functionMetaDataRepository));
            _functionBlockMetaDataRepository = functionBlockMetaDataRepository ?? throw new ArgumentNullException(nameof(functionBlockMetaDataRepository));
        }

        public void InitializeElementDesriptions(IReadOnlyCollection<Element> elements)
        {
            InitializeFunctions(elements.OfType<StFunctionElement>());
            InitializeFunctionBlocks(elements.OfType<StFunctionBlockElement>());
        }

        private void InitializeFunctions(IEnumerable<StFunctionElement> functions)
        {
            // Missing metadata yields a null description, so the element is skipped. A descriptor
            // "Timer" with description "TIMER" stays as it is, while "Delay" would be replaced.
            // Descriptor must be non-null because Equals is called on it.
            var functionDescriptionsByElements = functions
                .Select(element => (element, _functionMetaDataRepository.LoadByFunctionUId(element.FunctionUId)?.MetaData.Description))
                .Where(item => item.Description != null)
                .Where(item => !item.element.Descriptor.Equals(item.Description, StringComparison.InvariantCultureIgnoreCase));

            foreach ((var element, var description) in functionDescriptionsByElements)
            {
                element.Descriptor = description;
            }
        }

        private void InitializeFunctionBlocks(IEnumerable<StFunctionBlockElement> functionBlocks)
        {
            // Same lookup and case-insensitive comparison as for functions, keyed by the function
            // block unique id.
            var functionBlockDescriptionsByElements = functionBlocks
                .Select(element => (element, _functionBlockMetaDataRepository.LoadByFunctionBlockUId(element.FunctionBlockUId)?.MetaData.Description))
                .Where(item => item.Description != null)
                .Where(item => !item.element.Descriptor.Equals(item.Description, StringComparison.InvariantCultureIgnoreCase));

            foreach ((var element, var description) in functionBlockDescriptionsByElements)
            {
                element.Descriptor = description;
            }
        }
    }
}
