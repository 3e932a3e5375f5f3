/*
 * Produces extra logic elements for remote network variables that are written over Modbus or that
 * name a command variable. In each case it builds an additional output variable, stores it in the
 * repository and passes it to CreateElementsByVariable, which appends elements to the end of the
 * compiled program. Both cases can apply to one variable, which gives two sets of elements.
 * Generate is an iterator, so the repository stores and program additions happen only as the
 * caller enumerates the result.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Jalmenex.Compiling;
using DomainTemplates;
using Jalmenex.General;
using Jalmenex.ProgrammableRelay;
using ProgramRelayFBD.DomainLayer.ContainersVer2;
using ProgramRelayFBD.DomainLayer.ContainersVer2.Master;
using ProgramRelayFBD.DomainLayer.ContainersVer2.Model;
using ProgramRelayFBD.DomainLayer.ContainersVer2.Specifications;
using ProgramRelayFBD.DomainLayer.SchemeModels.Elements;
using ProgramRelayFBD.Helper;

namespace ProgramRelayFBD.ApplicationLayer.ContainersVer2.GenerateElementServices
{
	internal sealed class UpdateAdditionalOutputFromRemoteVariable : IGenerateAdditionalLogicElementsService
	{
		private readonly IAdditionalVariableRepository _additionalVariableRepository;
		private readonly IVariableManager _variableManager;
		private readonly ISpecification<RemoteNetworkVariableInfo> _writeSpecification;

		public UpdateAdditionalOutputFromRemoteVariable(
			IAdditionalVariableRepository additionalVariableRepository, IVariableManager variableManager)
		{
			_additionalVariableRepository = additionalVariableRepository ??
											throw new ArgumentNullException("additionalVariableRepository");
			_variableManager = variableManager;
			_writeSpecification = new WriteToVariableByModbusSpecification();
		}

		public IEnumerable<IBuildingElement> Generate(BaseVariableInfo variableInfo, DataCompiler data)
		{
			var remoteVariable = variableInfo as RemoteNetworkVariableInfo;
			if (remoteVariable == null)
			{
				yield break;
			}

			if (_writeSpecification.IsSatisfied(remoteVariable))
			{
				var outputVariable = AdditionalOutputVariable.FromRemoteVariable(remoteVariable);
				_additionalVariableRepository.Store(outputVariable);

				foreach (var x in CreateElementsByVariable(variableInfo, outputVariable, data))
				{
					yield return x;
				}
			}

			var remoteVariableModel = remoteVariable.VariableModel as RemoteVariableModel;
			// A missing model or an empty command Guid means there is no command variable, so only
			// the write branch's elements, if any, are produced.
			if (remoteVariableModel == null || remoteVariableModel.VariableAsCommand.Equals(Guid.Empty))
			{
				yield break;
			}

			// The descriptor must exist and be a BaseVariableInfo; otherwise enumeration fails
			// with InvalidOperationException.
			var sourceVariableInfo = _variableManager.GetVariableDescriptor(remoteVariableModel.VariableAsCommand)
									 as BaseVariableInfo ?? throw new InvalidOperationException();
			var additionalOutput =
				AdditionalOutputVariable.FromStandardVariable(sourceVariableInfo as VariableInfo);
			_additionalVariableRepository.Store(additionalOutput);

			foreach (var element in CreateElementsByVariable(sourceVariableInfo, additionalOutput, data))
				yield return element;
		}

		private static IEnumerable<IBuildingElement> CreateElementsByVariable(
			BaseVariableInfo variableInfo, BaseVariableInfo outputVariable, DataCompiler data)
		{
			// A copy element is added only when program logic reads the variable through an
			// internal reference, either Read or ReadAndWrite.
			var existsInLogic = variableInfo.GetReferences().Any(item =>
				item.IsInternal() &&
				(item.ReferenceAction == ReferenceAction.Read || item.ReferenceAction == ReferenceAction.ReadAndWrite));
			if (existsInLogic)
			{
				var sourceVariable = data.GetVariableByVariableDescriptor(outputVariable) ??
									 throw new InvalidOperationException();
				var element =
					ElementThatCopyToVariable.AsNotSimulated(
						data.GetVariableByVariableDescriptor(variableInfo) ?? throw new InvalidOperationException(),
						sourceVariable);
				data.AddElementToProgramEnd(element);
				yield return element;
			}

			// The unused-variables element for the output variable is appended whether or not a
			// copy element was.
			var fbElement = new ElementThatContainsUnusedVariables(outputVariable);
			data.AddElementToProgramEnd(fbElement);
			yield return fbElement;
		}
	}
}
