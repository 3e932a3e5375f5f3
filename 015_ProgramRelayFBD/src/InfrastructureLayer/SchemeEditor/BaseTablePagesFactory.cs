/*
 * Shared base for the factories that supply variable table pages for a drawing document.
 * Subclasses implement Create by getting a page factory from the main presenter and calling
 * GetStandartPageCollection. That method yields the RAM page and an optional service page. Outside
 * macros it also yields one network page per device slot group, all built with one shared
 * variables controller.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Nevron.UI;
using Jalmenex.ExternalInterfaces;
using Jalmenex.ExternalInterfaces.Interfaces;
using Jalmenex.ProgrammableRelay;
using ProgramRelayFBD.ApplicationLayer;
using ProgramRelayFBD.ApplicationLayer.SchemeEditor;
using ProgramRelayFBD.ApplicationLayer.VariablesTable;
using ProgramRelayFBD.DomainLayer;
using ProgramRelayFBD.InfrastructureLayer.Adapters;
using ProgramRelayFBD.Macroes;
using ProgramRelayFBD.Properties;

namespace ProgramRelayFBD.InfrastructureLayer.SchemeEditor;

public abstract class BaseTablePagesFactory : ITablePagesFactory
{
    private readonly IProjectSettingsModelRepository _projectSettingsModelRepo;

    public FormPresenter MainPresenter { get; }

    protected BaseTablePagesFactory(FormPresenter mainPresenter, IProjectSettingsModelRepository projectSettingsModelRepo)
    {
        _projectSettingsModelRepo = projectSettingsModelRepo ?? throw new ArgumentNullException(nameof(projectSettingsModelRepo));
        MainPresenter = mainPresenter;
    }
    public abstract IEnumerable<IVariablesTablePage> Create(DrawingDocument drawing);

    /// <summary>
    /// This is an iterator, so nothing is created until the caller enumerates. Pages come out in
    /// this order: RAM, service if any, then the network pages in slot order.
    /// </summary>
    protected IEnumerable<IVariablesTablePage> GetStandartPageCollection(IVariablePageFactory pagesFactory, DrawingDocument drawing, bool isSelectedModeOnly)
    {
        // In selection-only mode a page only selects an existing variable.
        var mode = isSelectedModeOnly ? VariablePageMode.SelectOnly : VariablePageMode.Default;

        yield return pagesFactory.CreateRamVariablesPage(DataGridDefaultBehavior.Instance, mode, DomainLayer.VariablePageSelectionMode.Default);

        IVariablesTablePage? servicePage = pagesFactory.CreateServiceVariablesPage(true);

        if (servicePage != null)
        {
            yield return servicePage;
        }

        // This is an exact type comparison, so a type derived from Macro still gets network pages.
        if (drawing.GetType() == typeof(Macro))
        {
            //skip remote blocks addition for macroes
            yield break;
        }

        DocumentVariablesController variablesController = new(drawing.ManagerInfoVariables, _projectSettingsModelRepo);
        NetworkDataGridDefaultBehavior defaultBehavior = new(drawing.DeviceDescription!.Architecture.GetNetworkDescriptions());
        // Each slot group is decided by its first device: a Master device gets a network page for
        // itself, otherwise the whole group becomes a remote page keyed by the slot. Every group
        // therefore needs at least one device.
        var tablePages = MainPresenter.GetDevicesSortedBySlotNumber()
            .Select(item => item.Value[0].Mode == Rs485Mode.Master
                ? pagesFactory.CreateNetworkVariablesPage(defaultBehavior, item.Value[0] as IRs485DeviceInfo, variablesController, mode)
                : pagesFactory.CreateRemoteNetworkVariablesPage(DataGridDefaultBehavior.Instance, item.Key, item.Value, variablesController, mode));

        foreach (var item in tablePages)
        {
            yield return item;
        }
    }
}
