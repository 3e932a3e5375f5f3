/*
 * Generates logic elements for remote network variables that are read, creating an additional
 * input variable for each and storing it in the repository.
 */
using System.Collections.Generic;
using System.Linq;
using Jalmenex.Compiling;
using Jalmenex.ProgrammableRelay;
using ProgramRelayFBD.DomainLayer.ContainersVer2;
using ProgramRelayFBD.DomainLayer.ContainersVer2.Model;
using ProgramRelayFBD.DomainLayer.SchemeModels.Elements;
using ProgramRelayFBD.Helper;

namespace ProgramRelayFBD.ApplicationLayer.ContainersVer2.GenerateElementServices
{
	internal sealed class UpdateRemoteVariableFromMasterContainer : IGenerateAdditionalLogicElementsService
	{
		private readonly IAdditionalVariableRepository _inputVariableRepository;

		public UpdateRemoteVariableFromMasterContainer(IAdditionalVariableRepository containerInputVariableRepository)
		{
			_inputVariableRepository = containerInputVariableRepository;
		}

		public IEnumerable<IBuildingElement> Generate(BaseVariableInfo variableInfo, DataCompiler data)
		{
			var remoteVariable = variableInfo as RemoteNetworkVariableInfo;
			if (remoteVariable == null || 
			    remoteVariable.VariableModel.ReadFunction == Rs485ReadFunction.DoNotReadVariable)
			{
				yield break;
			}

			var additionalInputModal = AdditionalInputVariable.FromRemoteVariableInfo(remoteVariable);
			_inputVariableRepository.Store(additionalInputModal);
			// A copy element is needed only when an internal reference writes the variable before
			// its first read; it goes at the program beginning so that it runs before that logic.
			if (variableInfo.GetReferences().Any(item =>
				item.IsInternal() && item.ReferenceAction == ReferenceAction.WriteBeforeFirstRead))
			{
				var sourceVariable = data.GetVariableByVariableDescriptor(variableInfo);
				if (sourceVariable == null)
				{
					// With no compiled variable the iterator stops here, so neither the copy
					// element nor the unused-variables element is produced.
					yield break;
				}
				var element = ElementThatCopyToVariable.AsNotSimulated(
													   data.GetVariableByVariableDescriptor(additionalInputModal),
													   sourceVariable);
				data.AddElementToProgramBegin(element);
				yield return element;
			}

			// Appended to the program end in every case that reaches this line.
			var fbElement = new ElementThatContainsUnusedVariables(additionalInputModal);
			data.AddElementToProgramEnd(fbElement);
			yield return fbElement;
		}
	}
}
