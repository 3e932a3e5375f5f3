/*
 * Builds the sequence of variable table pages for a drawing. A RAM variables page comes first,
 * then a service variables page if the page factory returns one. Unless the drawing's exact type
 * is Macro, one network page follows for each RS-485 descriptor group, in slot order. The default
 * factory gets its page factory from the main presenter and always asks for the default
 * (non-selection) mode. Pages are produced lazily through yield, so each is created only when the
 * caller enumerates that far.
 */
using System.Collections.Generic;
using System.Linq;
using ProgramRelayFBD.DomainLayer;

namespace ProgramRelayFBD.ApplicationLayer.SchemeEditor
{
    internal sealed class DefaultTablePagesFactory : BaseTablePagesFactory
    {
        internal override IEnumerable<IVariablesTablePage> Create(DrawingDocument drawing, FormPresenter mainPresenter)
        {
            var pagesFactory = mainPresenter.CreateVariablePageFactory(drawing);
            return GetStandartPageCollection(pagesFactory, drawing, false, mainPresenter);
        }
    }

    public abstract class BaseTablePagesFactory
    {
        internal abstract IEnumerable<IVariablesTablePage> Create(DrawingDocument drawing, FormPresenter mainPresenter);
        
        protected IEnumerable<IVariablesTablePage> GetStandartPageCollection(IVariablePageFactory pagesFactory, DrawingDocument drawing, bool isSelectedModeOnly, FormPresenter mainPresenter)
        {
            // The same mode is passed to the RAM page and to every network page. The service page
            // does not take a mode.
            var mode = isSelectedModeOnly ? DomainLayer.VariablePageMode.SelectionInfoOnly : DomainLayer.VariablePageMode.Default;
            var page = pagesFactory.CreateRamVariablesPage(DataGridDefaultBehavior.Instance, mode);
            yield return page;

            // A null result means there is no service page, and the sequence moves straight on.
            var servicePage = pagesFactory.CreateServiceVariablesPage(true);
            if (servicePage != null)
            {
                page = servicePage;
                yield return page;
            }

            // This compares exact types, so a subclass of Macro would still get network pages.
            if (drawing.GetType() == typeof(Macroes.Macro))
                yield break;

            var variablesController = new Helper.DocumentVariablesController(drawing.ManagerInfoVariables, mainPresenter.DeviceInterfacesOptions);
            var defaultBehavior = new NetworkDataGridDefaultBehavior(drawing.DeviceDescription.Architecture.GetNetworkDescriptions());

            // Each group is sorted by slot. Its first descriptor decides the page kind, so every
            // group must hold at least one descriptor. A Master group gets a network page built
            // with the network behaviour. Any other mode gets a remote page, which receives the
            // group key and the whole descriptor list.
            var networkPages = mainPresenter.SortToSlotNumber(mainPresenter.GetRs485DeviceDescriptors())
                .Select(item =>
                    item.Value[0].Mode == Jalmenex.ExternalInterfaces.Rs485Mode.Master
                        ? pagesFactory.CreateNetworkVariablesPage(defaultBehavior, item.Value[0], variablesController, mode)
                        : pagesFactory.CreateRemoteNetworkVaraiblesPage(DataGridDefaultBehavior.Instance, item.Key, item.Value, variablesController, mode));
            foreach (var networkPage in networkPages)
            {
                page = networkPage;
                yield return page;
            }
        }
        
    }
}
