/*
 * Supplies the version policy rules for structured-text functions and function blocks. Each method
 * yields a single rule that ties version 3.0 to a specification about arrays in inputs and
 * outputs. Both repositories are required at construction. The iterators run lazily, so a new rule
 * and specification are made on each enumeration.
 */
using ProgramRelayFBD.InfrastructureLayer.Adapters.Serialization.ST;
using System.Collections.Generic;
using System;
using ProgramRelayFBD.DomainLayer.ST;
using ProgramRelayFBD.DomainLayer.Specifications;

namespace ProgramRelayFBD.InfrastructureLayer.Details.Factories
{
    sealed class VersionPolicyRulesFactory : IVersionPolicyRulesFactory
    {
        const string VersionWithArraysSupported = "3.0";

        private readonly IFunctionRepository _functionRepository;
        private readonly IFunctionBlockRepository _functionBlockRepository;
        public VersionPolicyRulesFactory(IFunctionRepository functionRepository, IFunctionBlockRepository functionBlockRepository)
        {
            _functionRepository = functionRepository ?? throw new ArgumentNullException(nameof(functionRepository));
            _functionBlockRepository = functionBlockRepository ?? throw new ArgumentNullException(nameof(functionBlockRepository));
        }

        public IEnumerable<VersionPolicyRule<Function>> CreateForStFunction()
        {
            yield return new VersionPolicyRule<Function>(VersionWithArraysSupported, new StFunctionWithArrayInInputOutputSpecification(_functionRepository));
        }

        public IEnumerable<VersionPolicyRule<FunctionBlock>> CreateForStFunctionBlock()
        {
            // The function block specification gets both repositories, while the function one gets
            // only the function repository.
            yield return new VersionPolicyRule<FunctionBlock>(VersionWithArraysSupported, new StFunctionBlockWithArrayInInputOutputSpecification(_functionRepository, _functionBlockRepository));
        }

    }
}
