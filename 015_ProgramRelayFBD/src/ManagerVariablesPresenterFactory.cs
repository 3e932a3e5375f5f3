/*
 * Holds one sequence of table-variable pages and hands that same sequence to every
 * ManagerVariablesPresenter it creates, so callers supply only the form each time.
 */
using System.Collections.Generic;

namespace ProgramRelayFBD
{
	internal sealed class ManagerVariablesPresenterFactory
	{
		private readonly IEnumerable<ITableVariablesPage> _tableVariablesPages;

		public ManagerVariablesPresenterFactory(IEnumerable<ITableVariablesPage> tableVariablesPages)
		{
			_tableVariablesPages = tableVariablesPages;
		}

		public ManagerVariablesPresenter Create(ManagerVariablesForm view)
		{
			return new ManagerVariablesPresenter(view, _tableVariablesPages);
		}
	}
}
