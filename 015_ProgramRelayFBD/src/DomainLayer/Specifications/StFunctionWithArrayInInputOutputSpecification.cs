/*
 * Decides whether an ST function has an array-typed input or output, either itself or in any
 * function it invokes, following nested invoked function ids through the repository recursively.
 */
using System;
using System.Collections.Generic;
using DomainTemplates;
using ProgramRelayFBD.DomainLayer.ST;
using System.Linq;


namespace ProgramRelayFBD.DomainLayer.Specifications
{
    internal sealed class StFunctionWithArrayInInputOutputSpecification : ISpecification<Function>
    {
        private readonly IFunctionRepository _functionRepository;

        public StFunctionWithArrayInInputOutputSpecification(IFunctionRepository functionRepository)
        {
            _functionRepository = functionRepository ?? throw new ArgumentNullException(nameof(functionRepository));
        }

        public bool IsSatisfied(Function entity)
        {
            return IsFunctionWithNestedInvokedElementsSatisfied(entity);
        }

        private bool IsFunctionWithNestedInvokedElementsSatisfied(Function function)
        {
            // The function's own inputs and output are checked first; nested functions are loaded
            // only when that check fails, and the search stops at the first match.
            return
                IsFunctionSatisfied(function) ||
                LoadFunctionsById(function.NestedInvokedFunctions)
                    .Any(IsFunctionWithNestedInvokedElementsSatisfied);
        }

        private static bool IsFunctionSatisfied(Function function)
        {
            return function.GetInputs().Any(input => input.ArrayRanges.Any()) || function.Output.ArrayRanges.Any();
        }

        private IEnumerable<Function> LoadFunctionsById(IEnumerable<Guid> elementsIds)
        {
            // Ids the repository cannot resolve (null result) are skipped rather than failing, and
            // loading is lazy, one id at a time.
            return elementsIds
                .Select(elementId => _functionRepository.LoadByUniqueId(elementId))
                .Where(function => function != null);
        }
    }
}
