/*
 * Supplies variable table pages for picking from a watch list: input and output pages come first,
 * followed by the standard collection built in selection-only mode.
 */
using System.Collections.Generic;
using Jalmenex.ProgrammableRelay;
using ProgramRelayFBD.ApplicationLayer;
using ProgramRelayFBD.ApplicationLayer.SchemeEditor;
using ProgramRelayFBD.DomainLayer;
using ProgramRelayFBD.InfrastructureLayer.Adapters;
using ProgramRelayFBD.Macroes;

namespace ProgramRelayFBD.InfrastructureLayer.SchemeEditor;

internal sealed class TablePagesFactoryFromWatchList : BaseTablePagesFactory
{
    public TablePagesFactoryFromWatchList(FormPresenter mainPresenter, IProjectSettingsModelRepository projectSettingsModelRepo)
        : base(mainPresenter, projectSettingsModelRepo)
    {
    }

    public override IEnumerable<IVariablesTablePage> Create(DrawingDocument drawing)
    {
        // The whole method is an iterator, so the presenter is asked for a page factory only when
        // the caller starts enumerating.
        IVariablePageFactory pagesFactory = MainPresenter.CreateVariablePageFactory(drawing);

        yield return pagesFactory.CreateInputVariablesPage();
        yield return pagesFactory.CreateOutputVariablesPage();

        foreach (IVariablesTablePage item in GetStandartPageCollection(pagesFactory, drawing, true))
        {
            yield return item;
        }
    }
}
