/*
 * Adds a copy element for a network variable and announces the copy. For an accepted variable it
 * creates a fresh variable of the same type and yields an element copying the original into it. It
 * then raises an event that describes the original as a standard variable and the copy as a
 * network variable.
 */
using System;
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
	///		Сервис копирования сетевой переменной в выходную для отслеживания связи по сети.
	/// </summary>
	public sealed class CopyNetworkVariableToOutputService : IGenerateAdditionalLogicElementsService
	{
		private readonly ISpecification<BaseVariableInfo> _specification;

		public CopyNetworkVariableToOutputService()
		{
			_specification = new CopyNetworkVariableToOutputSpecification();
		}

		public IEnumerable<IBuildingElement> Generate(BaseVariableInfo variableInfo, DataCompiler data)
		{
			// Generate is an iterator, so nothing below runs until a caller enumerates it; a
			// rejected variable yields an empty sequence.
			if (false == _specification.IsSatisfied(variableInfo)) yield break;
			// The new variable gets the same type as the source and the default storage type.
			BaseVariable networkVariable = data.CreateNewVariable(variableInfo.TypeVariable, default(StorageType));
			BaseVariable variable = data.GetVariableByVariableDescriptor(variableInfo);
			// The event below is raised only when the caller asks for the next element after this
			// one. A caller that stops after the first element, as First() does, never raises it.
			yield return new ElementThatCopyToVariable(variable, networkVariable);

			// The cast fails with InvalidCastException if an accepted info is not a
			// NetworkVariableInfo. Convert.ToInt32 below throws if the register address cannot be
			// converted.
			NetworkVariableInfo info = (NetworkVariableInfo)variableInfo;
			DomainEvents.Raise(new ElementThatCopyToOutputWasCreatedEvent(variableInfo,
				new[] {
					VariableDescription.AsStandard(variable, info.NameVariable),
					VariableDescription.AsNetwork(networkVariable, info.NameVariable, Convert.ToInt32(info.AddressRegister), info.DefaultValue.Value)
				})
			);
		}
	}
}
