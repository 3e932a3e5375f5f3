/*
 * Supplies the default variable table pages for a drawing: it gets the page factory from the main
 * presenter and returns the standard collection with selection-only mode off.
 */
using System.Collections.Generic;
using Nevron.UI;
using Jalmenex.ProgrammableRelay;
using ProgramRelayFBD.ApplicationLayer;
using ProgramRelayFBD.ApplicationLayer.SchemeEditor;
using ProgramRelayFBD.ApplicationLayer.VariablesTable;
using ProgramRelayFBD.DomainLayer;
using ProgramRelayFBD.InfrastructureLayer.Adapters;
using ProgramRelayFBD.Macroes;
using ProgramRelayFBD.Properties;

namespace ProgramRelayFBD.InfrastructureLayer.SchemeEditor;

internal sealed class DefaultTablePagesFactory : BaseTablePagesFactory
{
    public DefaultTablePagesFactory(FormPresenter mainPresenter, IProjectSettingsModelRepository projectSettingsModelRepo)
        : base(mainPresenter, projectSettingsModelRepo)
    {
    }
    public override IEnumerable<IVariablesTablePage> Create(DrawingDocument drawing)
    {
        // The page factory is created as soon as Create is called, but the pages themselves are
        // built only as the caller enumerates the result.
        IVariablePageFactory pagesFactory = MainPresenter.CreateVariablePageFactory(drawing);

        return GetStandartPageCollection(pagesFactory, drawing, false);
    }
}
