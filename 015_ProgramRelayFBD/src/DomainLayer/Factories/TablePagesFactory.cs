/*
 * Builds the variable table pages shown for a drawing. The base collection yields a RAM page first
 * and then a service page when the factory returns one. For drawings other than macros, it then
 * yields one network page per RS-485 group, ordered by slot number. The select-only factory gets
 * its page factory from the presenter and requests the collection in selected-mode-only form.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Jalmenex.ExternalInterfaces;
using ProgramRelayFBD.Helper;

namespace ProgramRelayFBD.DomainLayer.Factories
{
	public abstract class BaseTablePagesFactory
	{
		internal abstract IEnumerable<IVariablesTablePage> Create(DrawingDocument drawing, FormPresenter mainPresenter);

		protected IEnumerable<IVariablesTablePage> GetStandartPageCollection(VariablesPageFactory pagesFactory, DrawingDocument drawing, Boolean isSelectedModeOnly, FormPresenter mainPresenter)
		{
			yield return pagesFactory.CreateRamVariablesPage(DataGridDefaultBehavior.Instance, isSelectedModeOnly);

			var servicePage = pagesFactory.CreateServiceVariablesPage(true);
			if (servicePage != null)
			{
				yield return servicePage;
			}

			// The exact type is compared, so a macro drawing stops after the RAM and service
			// pages, while a subclass of Macro would continue.
			if (drawing.GetType() == typeof(ProgramRelayFBD.Macroes.Macro))
			{
				yield break;
			}

			var createNetworksVariablesController = new DocumentVariablesController(drawing.ManagerInfoVariables, mainPresenter.DeviceInterfacesOptions);
			var dataCrdDefaultBehavior = new NetworkDataGridDefaultBehavior(drawing.DeviceDescription.Architecture.GetNetworkDescriptions());
			// The choice for each group looks only at its first descriptor. In host mode, that
			// descriptor alone gets a network page; otherwise a remote page is made from the group
			// key and all its descriptors. The controller and behavior objects are shared by every
			// page.
			foreach (var item in mainPresenter.SortToSlotNumber(mainPresenter.GetRs485DeviceDescriptors()).Select(item =>
					 item.Value[0].Mode == Rs485Mode.Host
							 ? pagesFactory.CreateNetworkVariablesPage(dataCrdDefaultBehavior, item.Value[0], createNetworksVariablesController, isSelectedModeOnly)
							 : pagesFactory.CreateRemoteNetworkVaraiblesPage(DataGridDefaultBehavior.Instance, item.Key, item.Value, createNetworksVariablesController, isSelectedModeOnly)))
			{
				yield return item;
			}
		}
	}

	internal sealed class DefaultSelectOnlyTablePagesFactory : BaseTablePagesFactory
	{
		internal override IEnumerable<IVariablesTablePage> Create(DrawingDocument drawing, FormPresenter mainPresenter)
		{
			VariablesPageFactory pagesFactory = mainPresenter.CreateVariablePageFactory(drawing);
			return GetStandartPageCollection(pagesFactory, drawing, true, mainPresenter);
		}
	}
}
