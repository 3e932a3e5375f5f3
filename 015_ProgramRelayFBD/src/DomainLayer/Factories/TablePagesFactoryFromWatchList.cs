/*
 * Builds the variable table pages for a watch list: an input page and an output page come first,
 * followed by the standard page set built with the flag set to true.
 */
using System.Collections.Generic;

namespace ProgramRelayFBD.DomainLayer.Factories
{
    internal sealed class TablePagesFactoryFromWatchList : BaseTablePagesFactory
    {
        internal override IEnumerable<IVariablesTablePage> Create(DrawingDocument drawing, FormPresenter mainPresenter)
        {
            // The iterator body runs only when the result is enumerated, so the page factory is
            // not created until then.
            var variablePageFactory = mainPresenter.CreateVariablePageFactory(drawing);

            yield return variablePageFactory.CreateInputVariablesPage();

            yield return variablePageFactory.CreateOutputVariablesPage();

            // The standard pages follow the input and output pages in order.
            foreach (var standartPage in GetStandartPageCollection(variablePageFactory, drawing, true, mainPresenter))
            {
                yield return standartPage;
            }
        }
    }
}
