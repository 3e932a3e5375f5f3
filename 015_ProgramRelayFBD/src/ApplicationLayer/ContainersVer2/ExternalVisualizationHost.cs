/*
 * Lets an external visualization pick a project variable and resolves variables by id. Selection
 * filters the variables by the requested type. It also excludes retain variables and writing
 * external references from simple containers. Only a RAM variables page is offered. The lookup
 * members pass straight through to the wrapped variable source.
 */
using System.Collections.Generic;
using Jalmenex.General;
using Jalmenex.ProgrammableRelay;
using ProgramRelayFBD.ApplicationLayer.SchemeEditor;
using ProgramRelayFBD.DomainLayer;
using ProgramRelayFBD.DomainLayer.Factories;
using ProgramRelayFBD.DomainLayer.VariableDescriptors;
using ProgramRelayFBD.DomainLayer.VariableDescriptors.Specifications;
using DomainTemplates.Specifications;

namespace ProgramRelayFBD.ApplicationLayer.ContainersVer2
{
	/// <summary>
	/// 	Хост для выбора переменных при подключении к индикатору.
	/// </summary>
	internal sealed class ExternalVisualizationHost : IExternalVisualizationHost, IVariableSource
	{
		private readonly ISelectVariableService _selectVariableService;
		private readonly IVariablePageFactory _variablesPageFactory;
		private readonly IVariableSource _variableSource;

		/// <summary>
		/// 	Создает экземпляр хоста.
		/// </summary>
		public ExternalVisualizationHost(ISelectVariableService selectVariableService,
			IVariablePageFactory variablesPageFactory, IVariableSource variableSource)
		{
			_selectVariableService = selectVariableService;
			_variablesPageFactory = variablesPageFactory;
			_variableSource = variableSource;
		}

		public BaseVariableInfo SelectVariable(VariableType variableType, IVariableDescriptor current)
		{
			// A variable is offered only if it casts to the requested type, is not retain, and is
			// not a writing external reference from a simple container.
			var specification = new AndSpecification<BaseVariableInfo>(
				new VariableTypeCastSpecification(variableType),
				NotRetainVariableSpecification.Instance,
				new NotSpecification<BaseVariableInfo>(new WritingExternalReferenceFromSimpleContainer()));

			FilterDataGridBehaviorFactory filterService = new FilterDataGridBehaviorFactory(variableType, specification);
			
			// A current descriptor that is null or not a BaseVariableInfo starts the dialog from
			// the empty variable.
			BaseVariableInfo beginVariable = current as BaseVariableInfo ?? EmptyVariableInfo.Instance;
			// A null result, such as a cancelled selection, becomes EmptyVariableInfo.Instance, so
			// callers never receive null.
			return _selectVariableService.SelectVariableFromProjectDocument(CreatePages(filterService), beginVariable,
				string.Empty)?.InfoVariable ?? EmptyVariableInfo.Instance;
		}

		/// <summary>
		/// Lazily yields one page: RAM variables in default mode, with the filtering behavior from
		/// the factory.
		/// </summary>
		private IEnumerable<IVariablesTablePage> CreatePages(IDataGridBehaviorFactory dataGridBehaviorFactory)
		{
			yield return _variablesPageFactory.CreateRamVariablesPage(dataGridBehaviorFactory.CreateRamVariablesPageBehavior(),
				VariablePageMode.Default);
		}

		/// <summary>
		/// This and the two lookups below delegate to the wrapped source unchanged.
		/// </summary>
		public IVariableDescriptor GetVariableDescriptor(System.Guid idVariable)
		{
			return _variableSource.GetVariableDescriptor(idVariable);
		}

		public BaseVariable GetVariable(System.Guid idVariable, ProgramCode program)
		{
			return _variableSource.GetVariable(idVariable, program);
		}

		public bool IsUsed(System.Guid variableId)
		{
			return _variableSource.IsUsed(variableId);
		}
	}
}
