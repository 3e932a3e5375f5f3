/*
 * Builds the variable-table tabs of a drawing document: network, remote-device, controller (RAM),
 * service, input and output pages. The first three tabs look up a saved VariablesPageConfig by
 * page name and fall back to a default config when nothing matches. Each of them pairs a presenter
 * with the grid behavior and the shared variable reference service. The service tab is built from
 * the document's service variables and may be absent. The input and output tabs list read-only
 * wrappers of the variables of elements on the active layer.
 */
using System;
using System.Linq;
using Jalmenex.ExternalInterfaces.Interfaces;
using ProgramRelayFBD.ApplicationLayer.ProjectSession;
using ProgramRelayFBD.DomainLayer.Interfaces;
using ProgramRelayFBD.Helper;
using ProgramRelayFBD.Models;
using ProgramRelayFBD.Presenters;
using ProgramRelayFBD.PresentationLayer.Presenters;
using ProgramRelayFBD.Views;
using ProgramRelayFBD.Properties;
using ProgramRelayFBD.Annotations;

namespace ProgramRelayFBD.DomainLayer
{
    /// <inheritdoc />
    public sealed class VariablesPageFactory
    {
        private readonly DrawingDocument _document;
        private readonly IVariableReferenceService _variableReferenceService;
        private readonly System.Collections.Generic.IEnumerable<VariablesPageConfig> _pagesConfig;

        internal VariablesPageFactory(
            DrawingDocument document, 
            IVariableReferenceService variableReferenceService, 
            System.Collections.Generic.IEnumerable<VariablesPageConfig> pagesConfig)
        {
            _document = document ?? throw new ArgumentNullException(nameof(document));
            _variableReferenceService = variableReferenceService ?? throw new ArgumentNullException(nameof(variableReferenceService));
            // A null config collection is treated as empty, so every lookup then falls back to a
            // fresh default config.
            _pagesConfig = pagesConfig ?? Enumerable.Empty<VariablesPageConfig>();
        }

        /// <summary>
        /// Создаёт вкладку «Сеть» – сетевые переменные этого контроллера.
        /// </summary>
        [NotNull]
        public IVariablesTablePage CreateNetworkVariablesPage([NotNull] DataGridBaseBehavior dataGridBehavior, 
            IRs485DeviceInfo deviceInfo, DocumentVariablesController variablesController, bool isSelectModeOnly = false)
        {
            // The name joins a fixed prefix to the device's slot number, so slot 2 looks for
            // "VariablesNetworkPage2". If several configs share a name, the first one wins.
            var pageConfig = _pagesConfig.FirstOrDefault(c => c.PageName == "VariablesNetworkPage" + deviceInfo.GetSlotNumber()) 
                ?? new VariablesPageConfig();
            // In select-only mode this presenter is also made non-editable, which the remote and
            // RAM pages do not set here.
            return new VariablesNetworkPage(
                new VariablesNetworkPresenter(deviceInfo, _document, variablesController, pageConfig)
                {
                    Editable = !isSelectModeOnly
                }, 
                dataGridBehavior,
                _variableReferenceService,
                isSelectModeOnly
                );
        }

        /// <summary>
        /// Создаёт вкладку «Сеть» – сетевые переменные этого устройства.
        /// </summary>
        [NotNull]
        public IVariablesTablePage CreateRemoteNetworkVaraiblesPage([NotNull] DataGridBaseBehavior dataGridBehavior,
            int slotNumber, System.Collections.Generic.IList<IRs485DeviceInfo> deviceInfos, DocumentVariablesController variablesController, bool isSelectModeOnly = false)
        {
            // The lookup is keyed by the slot passed in rather than by a device, so slot 3 looks
            // for "VariablesRemoteDevicePage3".
            var pageConfig = _pagesConfig.FirstOrDefault(c => c.PageName == "VariablesRemoteDevicePage" + slotNumber)
                ?? new VariablesPageConfig();
            return new VariablesRemoteDevicePage(
                new VariablesRemoteDevicePresenter (slotNumber, deviceInfos, _document, variablesController, pageConfig),
                dataGridBehavior,
                _variableReferenceService,
                isSelectModeOnly
                );
        }

        /// <summary>
        /// Создаёт вкладку «устройство» – переменные этого контроллера.
        /// </summary>
        [NotNull]
        public IVariablesTablePage CreateRamVariablesPage([NotNull] DataGridBaseBehavior dataGridBehavior, bool isSelectModeOnly = false)
        {
            // The single controller page uses one fixed config name with no slot suffix.
            var pageConfig = _pagesConfig.FirstOrDefault(c => c.PageName == "VariablesPage") ?? new VariablesPageConfig();
            return new VariablesPage(new VariablesPresenter(_document, pageConfig), dataGridBehavior, _variableReferenceService, isSelectModeOnly);
        }

        /// <summary>
        /// Создаёт вкладку «Служебные».
        /// </summary>
        public IVariablesTablePage CreateServiceVariablesPage(bool isReadOnly)
        {
            // The non-short-circuit | keeps every service variable when isReadOnly is true. When
            // it is false, only variables whose descriptor is writable pass.
            var sysVars = _document.GetVariableDescriptors(null)
                .OfType<ServiceVariableInfo>()
                .Where(item => !item.VariableDescriptor.IsReadOnly | isReadOnly)
                .ToList();
            if (sysVars.Any())
            {
                return new VariablesServicePage(new VariablesServicePresenter(sysVars))
                {
                    Title = Resources.String655
                };
            }
            // Callers must handle null here, because no tab is built when the filter leaves no
            // service variables.
            return null;
        }

        /// <summary>
        /// Создаёт вкладку «Входы»
        /// </summary>
        public IVariablesTablePage CreateInputVariablesPage()
        {
            // Elements are sorted by Title before their descriptors are flattened, so rows are
            // grouped per element in title order. Cast throws if a descriptor is not a
            // BaseVariableInfo, and each variable is wrapped read-only.
            return new VariablesServicePage(
                new VariableCollectionViewModel(_document.ActiveLayer.Nodes.OfType<BaseElementInput>().
                OrderBy(item=>item.Title).SelectMany(item => item.GetVariableDescriptors())
                .Cast<BaseVariableInfo>().Select(item => new ReadOnlyVariableInfoDecorator(item))))
            {
                Title = Resources.Inputs
            };
        }

        /// <summary>
        /// Создаёт вкладку «Выходы»
        /// </summary>
        public IVariablesTablePage CreateOutputVariablesPage()
        {
            // Works the same way as the inputs tab but over output elements. Like the inputs tab,
            // it is built without grid behavior or the reference service.
            return new VariablesServicePage(
                new VariableCollectionViewModel(_document.ActiveLayer.Nodes.OfType<BaseElementOutput>().
                OrderBy(item => item.Title).SelectMany(item => item.GetVariableDescriptors())
                .Cast<BaseVariableInfo>().Select(item => new ReadOnlyVariableInfoDecorator(item))))
            {
                Title = Resources.Outputs
            };
        }

    }
}
