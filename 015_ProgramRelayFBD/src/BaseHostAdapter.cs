/*
 * Provides the shared plumbing for host adapters: device description, message boxes and wait
 * cursors all come from the FormPresenter host and its view. SelectVariableDescriptor builds
 * variable pages from the first scheme document and passes them to the host's table picker. The
 * pages are a RAM page plus one page per RS-485 descriptor group, sorted by slot. Page creation is
 * lazy, but the list is filled before the dialog opens, and every page is disposed afterwards.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Jalmenex.ExternalInterfaces.Interfaces;
using Jalmenex.ExternalInterfaces;
using Jalmenex.ProgrammableRelay;
using ProgramRelayFBD.Factories;
using ProgramRelayFBD.Helper;
using ProgramRelayFBD.Properties;

namespace ProgramRelayFBD
{
    internal abstract class BaseHostAdapter
    {
        protected readonly FormPresenter _host;

        protected BaseHostAdapter(FormPresenter host)
        {
            _host = host;
        }

        public DeviceDescription GetDeviceDescription()
        {
            return _host.View.CurrentDeviceDescription;
        }

        public DialogResult ShowMessage(string content, MessageBoxButtons buttons, Image image)
        {
            return MessageBoxEx.Show(_host.View.Window, content, Brand.Current.AppTitle, buttons, image);
        }

        public IDisposable CreateWaitCursor()
        {
            return _host.CreateWaitCursor();
        }

        /// <summary>
        /// On a pick, this replaces the ref argument with the chosen variable's info and returns
        /// true; otherwise it sets the argument to null and returns false. It throws if the first
        /// document is not a DrawingDocument, and First() throws if there are no documents.
        /// </summary>
        public bool SelectVariableDescriptor(VariableType variableType, ref IVariableDescriptor variableDescriptor)
        {
            var drawingDocument = _host.GetShemeDocuments().First() as DrawingDocument;
            if (drawingDocument == null)
                throw new ArgumentException(string.Format(Resources.ObjectMustBeDerived,
                    "DrawingDocument", "document"));

            var variablesController = new DocumentVariablesController(drawingDocument.ManagerInfoVariables,
                _host.DeviceInterfacesOptions);
            // ToList runs the iterator to the end, so every page exists before the dialog and the
            // finally block can dispose each one.
            var pages = CreateVariablePages(drawingDocument, variablesController, variableType).ToList( );
            try
            {
                VariableInfoBaseDecorator selectedVariable;
                if (_host.SelectVariableFromTable(pages, (BaseVariableInfo)variableDescriptor, out selectedVariable, Resources.String419, _host.View.Window))
                {
                    variableDescriptor = selectedVariable.InfoVariable;
                    return true;
                }
            }
            finally
            {
                // Disposal also runs when the picker throws; the selected info was already copied
                // out before this point.
                foreach (var page in pages)
                    page.Dispose();
            }
            variableDescriptor = null;
            return false;
        }

        /// <summary>
        /// This is an iterator: the RAM page comes first, then the network pages in slot order.
        /// </summary>
        private IEnumerable<IVariablesTablePage> CreateVariablePages(DrawingDocument drawingDocument, DocumentVariablesController variablesController, VariableType variableType)
        {
            var pagesFactory = new VariablesPageFactory(drawingDocument);
            var ramPage = pagesFactory.CreateRamVariablesPage(new DataGridBehavior(variableType), false);
            yield return ramPage;

            var deviceDescription = GetDeviceDescription();
            // These behaviors are created on first need and then shared: every non-master group
            // reuses one RemoteDataGridBehavior, and every master group reuses one
            // NetworkDataGridBehavior.
            DataGridBaseBehavior remoteNetworkBehavior = null, networkBehavior = null;
            var networkPages = _host.SortToSlotNumber(_host.GetRs485DeviceDescriptors()).Select(item =>
            {
                // Only the first descriptor's mode decides the kind of page for the whole group.
                if (item.Value[0].Mode != Rs485Mode.MasterMode)
                    return
                        pagesFactory.CreateRemoteNetworkVaraiblesPage(
                            remoteNetworkBehavior ?? (remoteNetworkBehavior = new RemoteDataGridBehavior(variableType)),
                            item.Key, item.Value, variablesController, false);
                // A master group with VariableType.None yields null, which the Where below drops.
                // For example, slot 1 master and slot 2 slave with None give only slot 2's remote
                // page.
                if (variableType == VariableType.None)
                    return null;
                return
                    pagesFactory.CreateNetworkVariablesPage(
                        networkBehavior ??
                        (networkBehavior =
                            new NetworkDataGridBehavior(deviceDescription.Architecture.GetNetworkDescriptions(),
                                variableType)), item.Value[0], variablesController, false);
            }).Where(item => item != null);

            foreach (var page in networkPages)
                yield return page;

        }

    }
}
