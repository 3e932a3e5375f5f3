/*
 * Lets a caller pick one or several variables from containers while hiding variables the picker
 * must not offer, and passes plain variable lookups straight through to the wrapped variable
 * source. Each selection builds a specification from the allowed variable types plus exclusions.
 * It drops the caller's current variable if that variable does not satisfy the specification, and
 * hands both to the selection service, whose result is returned unchanged. The lookup members
 * share no state with the selection path and only forward to the injected source.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DomainTemplates;
using DomainTemplates.Specifications;
using Jalmenex.General;
using Jalmenex.ProgrammableRelay;
using ProgramRelayFBD.ApplicationLayer.ContainersVer2;
using ProgramRelayFBD.DomainLayer.ContainersVer2.References;
using ProgramRelayFBD.DomainLayer.ContainersVer2.References.Master;
using ProgramRelayFBD.DomainLayer.VariableDescriptors.Specifications;
using ProgramRelayFBD.DomainLayer.VariableDescriptors.VariableReferences.Specifications;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.ContainersVer2
{
    sealed class ExternalVisualizationHost : IExternalVisualizationHost, IVariableSource
    {
        private readonly IVariableSource _variableSource;
        private readonly ISelectVariableFromContainersService _selectVariableFromContainersService;

        public ExternalVisualizationHost(IVariableSource variableSource, ISelectVariableFromContainersService selectVariableFromContainersService)
        {
            _variableSource = variableSource;
            _selectVariableFromContainersService = selectVariableFromContainersService;
        }

        public IVariableDescriptor SelectVariable(VariableType preferVariableType, IVariableDescriptor current)
        {
            // The same specification filters both the current variable and the candidates the
            // service offers, so a preselection cannot fall outside what the picker would show.
            var specification = CreateSpecification(preferVariableType);

            var currentValidVariable = GetCurrentValidVariable(current, specification);

            var selectedVariable = _selectVariableFromContainersService.SelectVariableFromComplexContainer(preferVariableType, currentValidVariable, specification);

            return selectedVariable;
        }

        public IEnumerable<IVariableDescriptor> SelectVariables(IEnumerable<VariableType> availableVariableTypes, IVariableDescriptor current)
        {
            // Materialized once so the caller's type sequence is enumerated a single time, yet
            // feeds both the specification and the service call.
            var availableVariableTypesArray = availableVariableTypes.ToArray();

            var specification = CreateSpecification(availableVariableTypesArray);

            var currentValidVariable = GetCurrentValidVariable(current, specification);

            var selectedVariable = _selectVariableFromContainersService.SelectVariablesFromComplexContainer(availableVariableTypesArray, currentValidVariable, specification);

            return selectedVariable;
        }

        /// <summary>
        /// A variable passes only if it matches one of the given types. It must also not be a
        /// variable whose reference is a VariableReferenceFromContainer or a
        /// VariableReferenceFromSlaveDevice, and not an array whose element references meet that
        /// container-reference specification.
        /// </summary>
        private static ISpecification<BaseVariableInfo> CreateSpecification(params VariableType[] variableTypes)
        {
            // Reused twice: negated directly and as the element test of the array check.
            var exceptionsSpecification = new VariableWithReferenceOfTypeSpecification<VariableReferenceFromContainer>();

            var specification = new AndSpecification<BaseVariableInfo>(
                CreateVariableTypeSpecification(variableTypes),
                new NotSpecification<BaseVariableInfo>(exceptionsSpecification),
                new NotSpecification<BaseVariableInfo>(new VariableWithReferenceOfTypeSpecification<VariableReferenceFromSlaveDevice>()),
                new NotSpecification<BaseVariableInfo>(new ArrayWithElementReferencesSpecification(exceptionsSpecification)));

            return specification;
        }

        private static ISpecification<BaseVariableInfo> CreateVariableTypeSpecification(params VariableType[] variableTypes)
        {
            var specifications = variableTypes.Select(item => new FromVariableTypeCastSpecification(item)).OfType<ISpecification<BaseVariableInfo>>().ToArray();

            // A single type is returned as is, without an Or wrapper; for two types the result is
            // an OrSpecification of two FromVariableTypeCastSpecification instances.
            if (specifications.Length == 1)
            {
                return specifications[0];
            }

            return new OrSpecification<BaseVariableInfo>(specifications);
        }

        private IVariableDescriptor? GetCurrentValidVariable(IVariableDescriptor? current, ISpecification<BaseVariableInfo> specification)
        {
            // A null current value also fails the pattern match, so null, a descriptor that is not
            // a BaseVariableInfo, and one rejected by the specification all yield null.
            if (current is not BaseVariableInfo variableInfo || !specification.IsSatisfied(variableInfo))
            {
                return null;
            }

            return current;
        }
        /// <summary>
        /// These members forward to the injected variable source without change.
        /// </summary>
        public IVariableDescriptor GetVariableDescriptor(Guid idVariable)
        {
            return _variableSource.GetVariableDescriptor(idVariable);
        }

        public BaseVariable GetVariable(Guid idVariable, ProgramCode program)
        {
            return _variableSource.GetVariable(idVariable, program);
        }

        public bool IsUsed(Guid variableId)
        {
            return _variableSource.IsUsed(variableId);
        }

        public IEnumerable<IVariableDescriptor> GetArrayElements(Guid arrayVariableId)
        {
            return _variableSource.GetArrayElements(arrayVariableId);
        }
    }
}
