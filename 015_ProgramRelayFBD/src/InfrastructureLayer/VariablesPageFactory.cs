/*
 * Builds the pages of the variables table for one drawing document. Each page receives a presenter
 * over the document, a data grid behavior and the shared variable reference service. The network,
 * remote-device and RAM pages take their saved VariablesPageConfig by page name and fall back to a
 * default config. The service, input and output pages list variables directly and need no config.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Jalmenex.ExternalInterfaces.Interfaces;
using ProgramRelayFBD.ApplicationLayer.ProjectSession;
using ProgramRelayFBD.ApplicationLayer.SchemeEditor;
using ProgramRelayFBD.ApplicationLayer.VariablesTable;
using ProgramRelayFBD.Presenters;
using ProgramRelayFBD.DomainLayer;
using ProgramRelayFBD.DomainLayer.Project;
using ProgramRelayFBD.Helper;
using ProgramRelayFBD.Interfaces;
using ProgramRelayFBD.Models;
using ProgramRelayFBD.PresentationLayer.Presenters;
using ProgramRelayFBD.Properties;
using ProgramRelayFBD.Views;
using Jalmenex.ProgrammableRelay;
using Jalmenex.ExternalInterfaces;
using ProgramRelayFBD.Annotations;

namespace ProgramRelayFBD.InfrastructureLayer
{
	public sealed class VariablesPageFactory : IVariablePageFactory
	{
		private readonly DrawingDocument _document;
		private readonly IVariableReferenceService _variableReferenceService;
		/// <summary>
		/// Saved per-page settings, looked up by PageName when a page is created.
		/// </summary>
		private readonly List<VariablesPageConfig> _pagesConfig;

		internal VariablesPageFactory(DrawingDocument document, IVariableReferenceService variableReferenceService, IEnumerable<VariablesPageConfig> pagesConfig)
		{
			_document = document ?? throw new ArgumentNullException(nameof(document));
			_variableReferenceService = variableReferenceService ?? throw new ArgumentNullException(nameof(variableReferenceService));
			// The configs are copied into a list once; a null sequence makes ToList throw
			// ArgumentNullException.
			_pagesConfig = pagesConfig.ToList();
		}

		[NotNull]
		public IVariablesTablePage CreateNetworkVariablesPage(NetworkDataGridBaseBehavior dataGridBehavior, IRs485DeviceInfo deviceInfo, DocumentVariablesController variablesController, VariablePageMode mode = VariablePageMode.Default)
		{
			if (dataGridBehavior == null)
			{
				throw new ArgumentNullException(nameof(dataGridBehavior));
			}
			// Network pages are built only for documents of the project type; any other document
			// type gets InvalidOperationException.
			if (!ProjectDocumentTypeSpecification.Instance.IsSatisfied(_document.GetType()))
			{
				throw new InvalidOperationException();
			}
			// The page name includes the device's slot, so slot 2 looks up
			// "VariablesNetworkPage2", and each slot keeps its own config.
			string pageName = string.Format("{0}{1}", "VariablesNetworkPage", deviceInfo.GetSlotNumber());

			VariablesPageConfig config = _pagesConfig.FirstOrDefault(c => c.PageName == pageName)
			                             ?? new VariablesPageConfig();

			// In SelectOnly mode the presenter is made non-editable; every other mode allows
			// editing.
			return new VariablesNetworkPage(
				new VariablesNetworkPresenter(deviceInfo, _document, variablesController, config)
				{
					Editable = mode != VariablePageMode.SelectOnly
				}, dataGridBehavior, _variableReferenceService, mode);
		}

		[NotNull]
		public IVariablesTablePage CreateRemoteNetworkVaraiblesPage(DataGridBaseBehavior dataGridBehavior, int slotNumber, IList<IRs485DeviceInfo> deviceInfos, DocumentVariablesController variablesController,  VariablePageMode mode = VariablePageMode.Default)
		{
			if (dataGridBehavior == null)
			{
				throw new ArgumentNullException(nameof(dataGridBehavior));
			}
			if (!ProjectDocumentTypeSpecification.Instance.IsSatisfied(_document.GetType()))
			{
				throw new InvalidOperationException();
			}
			// Keyed by the given slot number, for example "VariablesRemoteDevicePage3" for slot 3.
			string pageName = string.Format("{0}{1}", "VariablesRemoteDevicePage", slotNumber);

			VariablesPageConfig config = _pagesConfig.FirstOrDefault(c => c.PageName == pageName)
			                             ?? new VariablesPageConfig();

			return new VariablesRemoteDevicePage(new VariablesRemoteDevicePresenter(slotNumber, deviceInfos, _document, variablesController, config), dataGridBehavior, _variableReferenceService, mode);
		}

		[NotNull]
		public IVariablesTablePage CreateRamVariablesPage(DataGridBaseBehavior dataGridBehavior, VariablePageMode mode = VariablePageMode.Default)
		{
			if (dataGridBehavior == null)
			{
				throw new ArgumentNullException(nameof(dataGridBehavior));
			}

			// The RAM page has one fixed config name and, unlike the network pages, no document
			// type check.
			VariablesPageConfig config = _pagesConfig.FirstOrDefault(c => c.PageName == "VariablesPage") ?? new VariablesPageConfig();
			return new VariablesPage(new VariablesPresenter(_document, config), dataGridBehavior, _variableReferenceService, mode);
		}

        /// <summary>
        /// May return null when no service variable passes the filter, so callers must handle a
        /// missing page.
        /// </summary>
        public IVariablesTablePage CreateServiceVariablesPage(bool isReadOnly)
		{
			List<ServiceVariableInfo> serviceVariableInfos = _document.GetVariableDescriptors().OfType<ServiceVariableInfo>()
				.Where(item => !item.VariableDescriptor.IsReadOnly | isReadOnly).ToList();
			return serviceVariableInfos.Any() ? new VariablesServicePage(new VariablesServicePresenter(serviceVariableInfos)){Title = Resources.String655} : null;	
		}

		public IVariablesTablePage CreateInputVariablesPage()
		{
			// Lists the variables of all input elements on the active layer, sorted by element
			// title with each element's own variable order kept. Every variable is wrapped in a
			// read-only decorator, and Cast throws if a descriptor is not a BaseVariableInfo.
			return new VariablesServicePage(new VariableCollectionViewModel(_document.ActiveLayer
					.Nodes
					.OfType<BaseElementInput>()
					.OrderBy(item => item.Title)
					.SelectMany(item => item.GetVariableDescriptors())
					.Cast<BaseVariableInfo>()
					.Select(item => new ReadOnlyVariableInfoDecorator(item))))
			{
                Title = Resources.Inputs
			};
		}

		/// <summary>
		/// Mirrors the input page for output elements, with the same title ordering and read-only
		/// wrapping.
		/// </summary>
		public IVariablesTablePage CreateOutputVariablesPage()
		{
			return new VariablesServicePage(new VariableCollectionViewModel(_document.ActiveLayer
					.Nodes
					.OfType<BaseElementOutput>()
					.OrderBy(item => item.Title)
					.SelectMany(item => item.GetVariableDescriptors())
					.Cast<BaseVariableInfo>()
					.Select(item => new ReadOnlyVariableInfoDecorator(item))))
			{
                Title = Resources.Outputs
			};
		}
	}
}
