/*
 * For a standard variable with at least one external reference, stores an additional input
 * variable in the repository and emits building elements into the compiled program. The type comes
 * from its single container reference, or else is the variable's own type. When an internal
 * reference reads and writes, a copy element is added at the program beginning; then an element
 * holding the input variable is added at the program end. As an iterator, Generate stores and adds
 * only while the result is enumerated.
 */
using System.Collections.Generic;
using System.Linq;
using Jalmenex.Compiling;
using Jalmenex.ProgrammableRelay;
using ProgramRelayFBD.DomainLayer.ContainersVer2;
using ProgramRelayFBD.DomainLayer.ContainersVer2.Exceptions;
using ProgramRelayFBD.DomainLayer.ContainersVer2.Model;
using ProgramRelayFBD.DomainLayer.ContainersVer2.References;
using ProgramRelayFBD.DomainLayer.SchemeModels.Elements;

namespace ProgramRelayFBD.ApplicationLayer.ContainersVer2.GenerateElementServices
{
    internal sealed class UpdateStandardVaraibleFromStorageContainer : IGenerateAdditionalLogicElementsService
    {
        private readonly IAdditionalVariableRepository _inputVariableRepository;
        private readonly IDetermineAdditionalVariableTypeService _determineAdditionalVariableType;

        public UpdateStandardVaraibleFromStorageContainer(IAdditionalVariableRepository inputVariableRepository, IDetermineAdditionalVariableTypeService determineAdditionalVariableType)
        {
            _inputVariableRepository = inputVariableRepository;
            _determineAdditionalVariableType = determineAdditionalVariableType;
        }

        public IEnumerable<IBuildingElement> Generate(BaseVariableInfo variableInfo, DataCompiler data)
        {
            if (!(variableInfo is VariableInfo variable))
            {
                yield break;
            }

            var references = variable.GetReferences().ToList();
            var variableReferences = references.Where(item => item.IsInternal()).ToList();
            var externalReferences = references.OfType<IExternalReferenceToVariable>().ToList();
            // A variable with no external reference needs no input variable, so nothing is
            // generated.
            if (references.Count == 0 || externalReferences.Count == 0)
            {
                yield break;
            }

            var variablesReferencesFromContainer = externalReferences.OfType<VariableReferenceFromContainer>().ToList();
            if (variablesReferencesFromContainer.Count > 1)
            {
                // More than one container reference leaves the type undecided, so generation stops
                // with an exception.
                throw new ReferencesCountMoreOneException();
            }

            var variableType = variablesReferencesFromContainer.Count > 0
                ? _determineAdditionalVariableType.GetByReferenceFromContainer(variablesReferencesFromContainer[0])
                : variableInfo.TypeVariable;
        
            var inputVariable = AdditionalInputVariable.FromStandardVariableInfo(variable, variableType);
            _inputVariableRepository.Store(inputVariable);

            if (variableReferences.Any(item => item.ReferenceAction == ReferenceAction.ReadAndWrite))
            {
                var varToCopy = data.GetVariableByVariableDescriptor(variable);
                if (varToCopy == null)
                {
                    // If the original has no compiled variable, the input variable stays stored
                    // but no elements are returned.
                    yield break;
                }

                // The copy element is built from the compiled input variable and the compiled
                // original, then placed at the program beginning.
                var copyingElement = ElementThatCopyToVariable.AsNotSimulated(data.GetVariableByVariableDescriptor(inputVariable), varToCopy);
                data.AddElementToProgramBegin(copyingElement);   
                yield return copyingElement;
            }

            var element = new ElementThatContainsUnusedVariables(inputVariable);
            data.AddElementToProgramEnd(element);
            yield return element;
        }
    }
}
