/*
 * Lazily yields the variable pages for a watch list: input variables first, then output variables,
 * then the standard page collection.
 */
using System.Collections.Generic;

namespace ProgramRelayFBD.ApplicationLayer.SchemeEditor
{
	/// <summary>
	/// 	Создает страницы с вхондыми и выходными переменными из списка отслеживаемых переменных.
	/// </summary>
	internal sealed class TablePagesFactoryFromWatchList : BaseTablePagesFactory
	{
		internal override IEnumerable<IVariablesTablePage> Create(DrawingDocument drawing, FormPresenter mainPresenter)
		{
			IVariablePageFactory variablePageFactory = mainPresenter.CreateVariablePageFactory(drawing);
			yield return variablePageFactory.CreateInputVariablesPage();
			yield return variablePageFactory.CreateOutputVariablesPage();
			// The standard pages are built with the flag set to true and follow the input and
			// output pages in order.
			foreach (IVariablesTablePage page in GetStandartPageCollection(variablePageFactory, drawing, true, mainPresenter)) 
				yield return page;
		}
	}
}
