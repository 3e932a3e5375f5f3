using System.Linq;
using DomainTemplates;
using Jalmenex.ProgrammableRelay;
using ProgramRelayFBD.DomainLayer.ContainersVer2.Model;
using ProgramRelayFBD.DomainLayer.ContainersVer2.References;

namespace ProgramRelayFBD.DomainLayer.ContainersVer2.Specifications
{
	/// <summary>
	/// Спецификация Выходной сетевой переменной, проверяющая параметр на критерий Выходная сетевая переменная
	/// Necessary condition: Iff variableInfo is NetworkVariableInfo
	/// Sufficient condition: 
	/// 1. Variable has references from visualization only with action Default
	/// 2. Variable is parameter and it is not editable
	/// </summary>
	public sealed class AdditionalOutputOfNetworkVariableSpecification : ISpecification<BaseVariableInfo>
	{
		private readonly IMappingParameterRepository _mappingParameterRepository;

		public AdditionalOutputOfNetworkVariableSpecification(IMappingParameterRepository mappingParameterRepository)
		{
			_mappingParameterRepository = mappingParameterRepository;
		}

		/// <summary>
		/// Necessary condition: variableInfo : NetworkVariableInfo
		/// Sufficient condition:
		/// 1. All references from visualization have action Default
		/// 2. Variable is parameter and parameter is not editable
		/// </summary>
		public bool IsSatisfied(BaseVariableInfo variableInfo)
		{
			// Non-network variables are never additional outputs here.
			if (!(variableInfo is NetworkVariableInfo))
			{
				return false;
			}

			var references = variableInfo.GetReferences().OfType<VariableReferenceFromVisualization>().ToList();
			// Every visualization reference must be Default, which holds when there are none. The
			// mapped parameter must also exist and be non-editable. Example: one Default reference
			// plus a read-only parameter gives true. Adding one Input reference gives false.
			var isOut = references.Count == 0 ?
				IsParameterNonEditable(variableInfo.UniqueId) :
				references.All(item => item.ReferenceAction == ReferenceAction.Default) &&
				IsParameterNonEditable(variableInfo.UniqueId);
			return isOut;
		}

		private bool IsParameterNonEditable(System.Guid variableUId)
		{
			var parameter = _mappingParameterRepository.LoadByVariableUniqueId(variableUId);
			// A variable with no mapped parameter is never an output.
			return parameter != null && !parameter.IsEditable;
		}
	}
}
