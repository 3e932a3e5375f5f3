/*
 * An abstract adapter that passes device description, message boxes, notifications, error dialogs
 * and wait cursors straight through to the host presenter, and lets the user pick a variable
 * descriptor from tables. For a selection, the requested variable types become a filtering
 * behavior factory, or the default one when no types are given. Table pages are then built for the
 * first scheme document: one RAM page, then a page per device slot. The host shows these pages in
 * a selection dialog, and they are disposed afterwards on every path. A cancelled selection
 * returns null.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using DomainTemplates;
using Nevron.Diagram;
using Nevron.GraphicsCore;
using Jalmenex.ExternalInterfaces.Interfaces;
using Jalmenex.General;
using Jalmenex.MessageBox;
using Jalmenex.ProgrammableRelay;
using ProgramRelayFBD.ApplicationLayer.SchemeEditor;
using ProgramRelayFBD.ApplicationLayer.VariablesTable;
using ProgramRelayFBD.DomainLayer;
using ProgramRelayFBD.DomainLayer.Factories;
using ProgramRelayFBD.DomainLayer.VariableDescriptors.Specifications;
using ProgramRelayFBD.Properties;
using DomainTemplates.Specifications;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters
{
    internal abstract class BaseHostAdapter : ISelectVariableDescriptor
    {
        protected readonly FormPresenter _host;
        protected readonly IProjectSettingsModelRepository _projectSettingsModelRepo;

        protected BaseHostAdapter(
            FormPresenter host,
            IProjectSettingsModelRepository projectSettingsModelRepo) :
            base()
        {
            _host = host;
            _projectSettingsModelRepo = projectSettingsModelRepo;
        }

        public DeviceDescription GetDeviceDescription() => _host.GetDeviceDescription();

        public DialogResult ShowMessage(string text, MessageBoxButtons buttons, Image image,
            IWin32Window owner = null, IHyperLinkProcessor hyperLinkProcessor = null, string footer = null) =>
            _host.ShowMessage(text, buttons, image, owner, hyperLinkProcessor, footer);

        public void ShowNotification(string title, string message, Image image) =>
            _host.ShowNotification(title, message, image);

        public void ShowErrorMessageWithDetails(Exception exception, IWin32Window owner) =>
            _host.ShowErrorMessageWithDetails(exception, owner);

        public IDisposable CreateWaitCursor() => _host.CreateWaitCursor();

        public IVariableDescriptor SelectVariableDescriptor(
            System.Collections.Generic.IEnumerable<VariableType> variableTypes, IVariableDescriptor current)
        {
            // The types are materialized once because the list is checked, counted, projected and
            // passed on below.
            var variableTypesSource = variableTypes.ToList();

            // VariableType.Any is rejected with InvalidOperationException, so callers must pass
            // concrete types or an empty sequence.
            if (variableTypesSource.Any(item => item == VariableType.Any))
            {
                throw new InvalidOperationException();
            }

            // With no types there is no filter, and the default grid behavior is used.
            if (variableTypesSource.Count == 0)
            {
                return SelectVariableDescriptor(DefaultDataGridBehaviorFactory.Instance, current);
            }

            // Each type becomes a cast specification, and all of them are combined with
            // AndSpecification. For [A, B], the filter holds both the A and the B cast checks. The
            // first listed type, or the default value if the list is empty, is passed separately
            // with the whole list.
            var specification = new AndSpecification<BaseVariableInfo>(
                variableTypesSource.Select(item => new FromVariableTypeCastSpecification(item)).ToArray());
            var behaviorFactory = new FilterDataGridBehaviorFactory(
                variableTypesSource.ElementAtOrDefault(0), specification, variableTypesSource);
            return SelectVariableDescriptor(behaviorFactory, current);
        }

        private IVariableDescriptor SelectVariableDescriptor(
            IDataGridBehaviorProvider behaviorFactory, IVariableDescriptor current)
        {
            // Only the first scheme document is used. First() throws InvalidOperationException if
            // the host returns none.
            var firstDocument = _host.GetSchemeDocuments().First();
            var variablesController = new DocumentVariablesController(
                firstDocument.ManagerInfoVariables, _projectSettingsModelRepo);

            // ToList runs the lazy iterator once, so the pages shown are the same instances
            // disposed in the finally block.
            var variablePages = CreateVariablePages(firstDocument, variablesController, behaviorFactory).ToList();

            try
            {
                // The cast throws InvalidCastException if current is not a BaseVariableInfo. A
                // null current passes through as null.
                var selectedVariable = _host.SelectVariableFromTable(
                    variablePages, (BaseVariableInfo)current, firstDocument, Resources.String419);
                return selectedVariable.InfoVariable;
            }
            catch (OperationCanceledException)
            {
                return null;
            }
            finally
            {
                // The pages are disposed whether the selection succeeds, is cancelled or throws.
                foreach (var variablePage in variablePages)
                {
                    variablePage.Dispose();
                }
            }
        }

        #region VariablePages

        private System.Collections.Generic.IEnumerable<IVariablesTablePage> CreateVariablePages(
            DrawingDocument drawingDocument, DocumentVariablesController variablesController,
            IDataGridBehaviorProvider behaviorFactory)
        {
            var pagesFactory = _host.CreateVariablePageFactory(drawingDocument);

            // The RAM page always comes first, in fixed-type mode, followed by the network pages.
            yield return pagesFactory.CreateRamVariablesPage(
                    behaviorFactory.GetRamVariablesPageBehavior(), VariablePageMode.FixedVariableType,
                    VariablePageSelectionMode.PreferTypeOnly);

            foreach (var page in GetNetworkVariablesTablePages(
                pagesFactory, behaviorFactory, variablesController))
            {
                yield return page;
            }
        }

        private System.Collections.Generic.IEnumerable<IVariablesTablePage> GetNetworkVariablesTablePages(
            IVariablePageFactory pageFactory, IDataGridBehaviorProvider behaviorFactory,
            DocumentVariablesController variablesController)
        {
            DeviceDescription deviceDescription = GetDeviceDescription();
            // The network behavior comes from the device architecture's network descriptions and
            // may be null. If it is null, server slots produce no page.
            var networkBehavior =
                behaviorFactory.GetNetworkVariablesPageBehavior(
                    deviceDescription.Architecture.GetNetworkDescriptions());
            var remoteNetworkBehavior = behaviorFactory.GetRemoteVariablesPageBehavior();

            // The first device of each slot decides the page kind, so each slot list must be
            // non-empty. Non-server slots get a remote page covering all their devices, and server
            // slots get a network page for that first device.
            foreach (var (slot, devicesForSlot) in _host.GetDevicesSortedBySlotNumber())
            {
                if (devicesForSlot[0].Mode != Jalmenex.ExternalInterfaces.Rs485Mode.Server)
                {
                    yield return pageFactory.CreateRemoteNetworkVariablesPage(
                        remoteNetworkBehavior, slot, devicesForSlot, variablesController, VariablePageMode.Default);
                }
                else
                {
                    if (networkBehavior != null)
                    {
                        // The as-cast yields null if the device is not an IRs485DeviceInfo, and
                        // that null is passed to the factory.
                        var serverNetworkAdapter = devicesForSlot[0] as IRs485DeviceInfo;
                        yield return pageFactory.CreateNetworkVariablesPage(
                            networkBehavior, serverNetworkAdapter,
                            variablesController, VariablePageMode.Default);
                    }
                }
            }
        }
        #endregion
    }
}
