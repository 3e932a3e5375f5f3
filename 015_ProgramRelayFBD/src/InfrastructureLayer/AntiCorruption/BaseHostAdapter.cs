/*
 * Puts the presenter's device description, message boxes, notifications, error dialogs and wait
 * cursor behind a FormPresenter host, and lets the user pick a variable from a table dialog. For a
 * pick, the requested variable types become a data-grid behavior factory: the default one when
 * none are given, a filtering one otherwise. That factory shapes a set of variable pages built for
 * the first scheme document: RAM variables first, then one page per RS-485 slot. The host shows
 * the pages in its selection dialog, and the pages are disposed once the dialog closes, whatever
 * the outcome.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Jalmenex.ExternalInterfaces;
using Jalmenex.ExternalInterfaces.Interfaces;
using Jalmenex.General;
using Jalmenex.ProgrammableRelay;
using ProgramRelayFBD.DomainLayer;
using ProgramRelayFBD.DomainLayer.Factories;
using ProgramRelayFBD.DomainLayer.VariableDescriptors.Specifications;
using ProgramRelayFBD.Helper;
using ProgramRelayFBD.Properties;
using DomainTemplates.Specifications;

namespace ProgramRelayFBD.InfrastructureLayer.AntiCorruption
{
    internal abstract class BaseHostAdapter : ISelectVariableDescriptor
    {
        protected readonly FormPresenter _host;

        protected BaseHostAdapter(FormPresenter host)
        {
            _host = host;
        }

        public DeviceDescription GetDeviceDescription()
        {
            return _host.GetDeviceDescription();
        }

        public DialogResult ShowMessage(String content, MessageBoxButtons buttons, Image image, IWin32Window owner)
        {
            return _host.ShowMessage(content, buttons, image, owner);
        }

        public DialogResult ShowMessage(string text, MessageBoxButtons buttons, Image image)
        {
            return _host.ShowMessage(text, buttons, image);
        }

        public void ShowNotification(string title, string message, Image image)
        {
            _host.ShowNotification(title, message, image);
        }

        public void ShowErrorMessageWithDetails(Exception exception, IWin32Window owner)
        {
            _host.ShowErrorMessageWithDetails(exception, owner);
        }

        public IDisposable CreateWaitCursor()
        {
            return _host.CreateWaitCursor();
        }

        #region ISelectVariableDescriptor

        /// <summary>
        /// An empty list means no filtering, and VariableType.All is rejected with
        /// InvalidOperationException. Each other type becomes a VariableTypeCastSpecification, and
        /// AndSpecification joins them so a variable must pass every listed cast. With types A and
        /// B, the filter holds two specifications and also receives A, the first type, on its own.
        /// </summary>
        public IVariableDescriptor SelectVariableDescriptor(IEnumerable<VariableType> variableTypes, IVariableDescriptor current)
        {
            // The list is built once because the type sequence is read three times below.
            var typeCasts = variableTypes.ToList();
            if (typeCasts.Any(item => item == VariableType.All))
                throw new InvalidOperationException();
            if (typeCasts.Count == 0)
                return SelectVariableDescriptor(DefaultDataGridBehaviorFactory.Instance, current);
            var specification =
                new AndSpecification<BaseVariableInfo>(
                    typeCasts.Select(item => new VariableTypeCastSpecification(item)).ToArray());
            return SelectVariableDescriptor(
                new FilterDataGridBehaviorFactory(typeCasts.ElementAtOrDefault(0), specification), current);
        }

        private IVariableDescriptor SelectVariableDescriptor(IDataGridBehaviorFactory behaviorFactory, IVariableDescriptor current)
        {
            // Only the first scheme document is used, and First throws if the host returns none.
            var drawingDocument = _host.GetSchemeDocuments().First();
            var variablesController = new DocumentVariablesController(drawingDocument.ManagerInfoVariables, _host.DeviceInterfacesOptions);
            // ToList runs the lazy page iterator now, so every page exists before the dialog and
            // the finally block can dispose each one.
            var pages = CreateVariablePages(drawingDocument, variablesController, behaviorFactory).ToList();
            try
            {
                // current must be null or a BaseVariableInfo, or the cast throws
                // InvalidCastException.
                return _host.SelectVariableFromTable(pages, (BaseVariableInfo)current, drawingDocument, Resources.String419).InfoVariable;
            }
            catch (OperationCanceledException)
            {
                // A cancelled dialog comes back as null instead of an exception.
                return null;
            }
            finally
            {
                // The pages are disposed on success, on cancel and on any other exception.
                foreach (var page in pages)
                    page.Dispose();
            }
        }

        #endregion

        /// <summary>
        /// The RAM page is produced first, then RS-485 pages in the order given by
        /// SortToSlotNumber, with each slot's null results dropped.
        /// </summary>
        private IEnumerable<IVariablesTablePage> CreateVariablePages(DrawingDocument drawingDocument,
            DocumentVariablesController variablesController, IDataGridBehaviorFactory behaviorFactory)
        {
            var pagesFactory = _host.CreateVariablePageFactory(drawingDocument);
            yield return pagesFactory.CreateRamVariablesPage(
                behaviorFactory.CreateRamVariablesPageBehavior(),
                VariablePageMode.Default);
            var deviceDescription = GetDeviceDescription();
            // This behavior comes from the device architecture's network descriptions and may be
            // null, and then master slots produce no page.
            var networkBehavior =
                behaviorFactory.CreateNetworkVariablesPageBehavior(
                    deviceDescription.Architecture.GetNetworkDescriptions());
            var remoteNetworkBehavior = behaviorFactory.CreateRemoteVariablesPageBehavior();
            var pages = _host.SortToSlotNumber(_host.GetRs485DeviceDescriptors())
                .Select(item =>
                {
                    // The first descriptor of each slot decides its kind, and an empty descriptor
                    // list would throw here. Non-master slots get a remote page with the slot key
                    // and all descriptors. Master slots get a network page for the first
                    // descriptor only.
                    if (item.Value[0].Mode != Rs485Mode.Master)
                        return pagesFactory.CreateRemoteNetworkVaraiblesPage(remoteNetworkBehavior, item.Key, item.Value,
                            variablesController, VariablePageMode.Default);
                    return networkBehavior == null
                        ? null
                        : pagesFactory.CreateNetworkVariablesPage(networkBehavior, item.Value[0], variablesController,
                            VariablePageMode.Default);
                }).Where(item => item != null);
            // The select is lazy, so pages are created one by one as they are yielded.
            foreach (var page in pages)
                yield return page;
        }
    }
}
