/*
 * Works like the network copy service but for retain variables. An accepted variable is copied
 * into a new variable of its type, and the event carries one standard description that holds the
 * original's default value.
 */
using System.Collections.Generic;
using Jalmenex.Compiling;
using DomainTemplates;
using Jalmenex.General;
using Jalmenex.ProgrammableRelay;
using ProgramRelayFBD.DomainLayer.ContainersVer2;
using ProgramRelayFBD.DomainLayer.ContainersVer2.Specifications;
using ProgramRelayFBD.DomainLayer.SchemeModels.Elements;
using VariableDescription = ProgramRelayFBD.DomainLayer.ContainersVer2.VariableDescription;

namespace ProgramRelayFBD.ApplicationLayer.ContainersVer2
{
	/// <summary>
	///		Сервис копирования ретаин - переменной в выходную для отслеживания сохранения на устройство.
	/// </summary>
	public sealed class CopyRetainVariableToOutputService : IGenerateAdditionalLogicElementsService
	{
		private readonly ISpecification<BaseVariableInfo> _specification;

		public CopyRetainVariableToOutputService()
		{
			_specification = new CopyRetainVariableToOutputSpecification();
		}

		public IEnumerable<IBuildingElement> Generate(BaseVariableInfo variableInfo, DataCompiler data)
		{
			// The iterator does nothing until enumerated, and it yields nothing when the
			// specification rejects the variable.
			if (false == _specification.IsSatisfied(variableInfo)) yield break;
			BaseVariable retainVariable = data.CreateNewVariable(variableInfo.TypeVariable, default(StorageType));

			// The source is resolved through its descriptor and copied into the newly created
			// variable.
			yield return new ElementThatCopyToVariable(data.GetVariableByVariableDescriptor(variableInfo), retainVariable);

			// The description names the copy after the source variable. Its default value is set
			// separately because AsStandard takes none.
			var description = VariableDescription.AsStandard(retainVariable, variableInfo.NameVariable);
			description.DefaultValue = variableInfo.DefaultValue.Value;

			// The event is raised only if enumeration continues past the single yielded element.
			DomainEvents.Raise(new ElementThatCopyToOutputWasCreatedEvent(variableInfo, new[] { description }));
		}
	}
}
