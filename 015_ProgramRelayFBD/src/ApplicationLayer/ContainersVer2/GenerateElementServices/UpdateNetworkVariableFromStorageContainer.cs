/*
 * For a network variable that has at least one reference, stores an additional network input
 * variable in the repository and emits building elements into the compiled program. The input
 * variable's type comes from its single container reference, or else from the variable's own type.
 * When an internal reference reads and writes, a copy element goes to the program beginning; then
 * an element holding the input variable goes to the program end. Generate is an iterator, so
 * storing and adding elements happen only as the result is enumerated, and again on each
 * enumeration.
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
    internal sealed class UpdateNetworkVariableFromStorageContainer : IGenerateAdditionalLogicElementsService
    {
        private readonly IAdditionalVariableRepository _inputVariableRepository;
        private readonly IDetermineAdditionalVariableTypeService _determineAdditionalVariableType;

        public UpdateNetworkVariableFromStorageContainer(IAdditionalVariableRepository inputVariableRepository, IDetermineAdditionalVariableTypeService determineAdditionalVariableType)
        {
            _inputVariableRepository = inputVariableRepository;
            _determineAdditionalVariableType = determineAdditionalVariableType;
        }
        public IEnumerable<IBuildingElement> Generate(BaseVariableInfo variableInfo, DataCompiler data)
        {
            if (!(variableInfo is NetworkVariableInfo networkVariable))
            {
                yield break;
            }

            var references = networkVariable.GetReferences().ToList();
            var variableReferences = references.Where(item => item.IsInternal()).ToList();
            var externalReferences = references.OfType<IExternalReferenceToVariable>().ToList();
            // Unlike the standard-variable service, a network variable with only internal
            // references still passes this check.
            if (references.Count == 0)
            {
                yield break;
            }

            List<VariableReferenceFromContainer> variablesReferencesFromContainer = externalReferences.OfType<VariableReferenceFromContainer>().ToList();
            // At most one reference may come from a container; two or more make the type
            // ambiguous, so the service throws.
            if (variablesReferencesFromContainer.Count > 1)
            {
                throw new ReferencesCountMoreOneException();
            }

            // A container reference decides the type; otherwise GetContainerInputTypeByVariable
            // derives it from the variable.
            var containersVarType = variablesReferencesFromContainer.Count > 0
                ? _determineAdditionalVariableType.GetByReferenceFromContainer(variablesReferencesFromContainer[0])
                : GetContainerInputTypeByVariable(networkVariable);
        
            var networkInputVariable = new AdditionalNetworkInputVariable(networkVariable, containersVarType);
            // The input variable is stored before the copy branch, so it stays stored even if that
            // branch ends early.
            _inputVariableRepository.Store(networkInputVariable);

            // Only an internal ReadAndWrite reference needs the input value copied into the
            // compiled variable at program start.
            if (variableReferences.Any(item => item.ReferenceAction == ReferenceAction.ReadAndWrite))
            {
                var varToCopy = data.GetVariableByVariableDescriptor(networkVariable);
                if (varToCopy == null)
                {
                    // With no compiled variable to copy into, neither element is produced.
                    yield break;
                }

                var copyingElement = ElementThatCopyToVariable.AsNotSimulated(data.GetVariableByVariableDescriptor(networkInputVariable), varToCopy);
                data.AddElementToProgramBegin(copyingElement);   
                yield return copyingElement;
            }

            var element = new ElementThatContainsUnusedVariables(networkInputVariable);
            data.AddElementToProgramEnd(element);
            yield return element;
        }

        private static VariableType GetContainerInputTypeByVariable(NetworkVariableInfo networkVariable)
        {
            // NetworkFloatNoMax maps to Float and every other type passes through unchanged; for
            // example, a variable typed Float stays Float.
            return (networkVariable.TypeVariable == VariableType.NetworkFloatNoMax) ? VariableType.Float : networkVariable.TypeVariable;
        }
    }
}
