using DomainTemplates;
using ProgramRelayFBD.DomainLayer.ContainersVer2.References;
using Jalmenex.ProgrammableRelay;
using System.Linq;
using ProgramRelayFBD.DomainLayer.ContainersVer2.References.Master;

namespace ProgramRelayFBD.DomainLayer.ContainersVer2.Specifications
{
	/// <summary>
	/// Спецификация Входных переменных, проверяющая стандартную переменную на критерий Входная переменная
	/// Necessary condition: Iff variableInfo is StandardVariableInfo
	/// Sufficient condition: Standart variable has atleast one reference with action Input or 
	/// if has atleast one reference with action Default and UseShadowClone then sufficient condition is true
	/// </summary>
	internal sealed class AdditionalInputOfStandardVariableSpecification : ISpecification<BaseVariableInfo>
	{
		public bool IsSatisfied(BaseVariableInfo variableInfo)
		{
			if (!(variableInfo is StandardVariableInfo))
			{
				return false;
			}

			// Created once per call and reused for every reference.
			var useShadowCloneSpecification = new UseShadowCloneSpecification();
			return variableInfo.GetReferences().ToList().Any(item =>
			{
				// Visualization references count only with Input. Container, command and
				// slave-device references count with Output. A container reference with Default
				// also counts when the shadow-clone rule holds. Other reference types, and a
				// variable with no references, never qualify.
				return item switch
				{
					VariableReferenceFromVisualization => item.ReferenceAction == ReferenceAction.Input,
					VariableReferenceFromContainer => item.ReferenceAction == ReferenceAction.Output || (item.ReferenceAction == ReferenceAction.Default && useShadowCloneSpecification.IsSatisfied(item)),
					VariableAsCommandReferenceFromVariable => item.ReferenceAction == ReferenceAction.Output,
					VariableReferenceFromSlaveDevice => item.ReferenceAction == ReferenceAction.Output,
					_ => false,
				};
			});
		}
	}
}
