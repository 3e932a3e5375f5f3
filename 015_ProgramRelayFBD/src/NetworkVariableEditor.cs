/*
 * Lets the user pick a network variable from a modal table of pages. EditValue gets the settings
 * repository from the service provider and calls EditVariableProperty, which works on the
 * element's drawing; EditUnusedVariableProperty does the same for the whole project. Both build a
 * variables controller, find the Modbus storages and create one page per device slot. If the
 * selection is cancelled, the old value is returned, and every page is disposed afterwards.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing.Design;
using System.Linq;
using System.Windows.Forms;
using Jalmenex.ExternalInterfaces;
using Jalmenex.ExternalInterfaces.Interfaces;
using Jalmenex.ProgrammableRelay;
using ProgramRelayFBD.ApplicationLayer.SchemeEditor;
using ProgramRelayFBD.ApplicationLayer.VariablesTable;
using ProgramRelayFBD.DomainLayer;
using ProgramRelayFBD.DomainLayer.Interfaces;
using ProgramRelayFBD.Properties;

namespace ProgramRelayFBD {
   
    public sealed class NetworkVariableEditor : DialogEditor {

        /// <summary>
        /// Returns the original value when there are no pages or the selection is cancelled.
        /// </summary>
        internal static BaseVariableInfo EditVariableProperty(BaseVariableInfo value, ElementNetReading.PropertyElementNet propertyElement, IProjectSettingsModelRepository? projectSettingsModelRepo) {
            if (projectSettingsModelRepo is null)
                throw new ArgumentNullException(nameof(projectSettingsModelRepo));
            var element = propertyElement.ParentElement;
            // The element's Drawing must be a DrawingDocument, or this cast throws
            // InvalidCastException.
            var document = (DrawingDocument?) element.Drawing! ;
            var content = propertyElement.VariableDescriptor;
            var form = Program.MainForm;
            var presenter = form.Presenter;
            var settingsController = new DocumentVariablesController(document.ManagerInfoVariables, projectSettingsModelRepo);
            // If the device has no Modbus storage this throws, with NetworkStorageNotFound, before
            // any table is shown.
            var storages = GetModbusStorages(presenter, element.TypeFB);
            var pageFactory = presenter.CreateVariablePageFactory(document);
            var pages = CreateVariablePages(pageFactory, presenter.GetDevicesSortedBySlotNumber(), storages, settingsController).ToList();
            // With no device slots there are no pages, so a warning is shown instead of an empty
            // table.
            if (pages.Count is default(int)) {
                form.Presenter.ShowMessage(Resources.ShouldAddInterfaceBeforeVariable, MessageBoxButtons.OK, JalmenexSystemImages.Exclamation, null, null, null);
                return value;
            }
            try {
                // An OperationCanceledException from the selection leaves the property at its old
                // value.
                return form.Presenter.SelectVariableFromTable(pages, content, document, Resources.DeviceInterfaceNotFound, form).InfoVariable;
            } catch (OperationCanceledException) {
                return value;
            } finally {
                // The pages are disposed whether the selection succeeds, is cancelled or throws.
                foreach (var page in pages)
                    page.Dispose();
            }
        }

        /// <summary>
        /// Same flow as EditVariableProperty, but on the project's variables, with the current
        /// value passed in as the starting selection and no message when there are no pages.
        /// </summary>
        internal static BaseVariableInfo EditUnusedVariableProperty(BaseVariableInfo value, IProjectSettingsModelRepository? projectSettingsModelRepo, Element parentElement) {
            if (projectSettingsModelRepo is null)
                throw new ArgumentNullException(nameof(projectSettingsModelRepo));
            var form = Program.MainForm;
            var presenter = form.Presenter;
            var project = form.GetProjectDocument();
            var settingsController = new DocumentVariablesController(project.ManagerInfoVariables, projectSettingsModelRepo);
            var storages = GetModbusStorages(presenter, parentElement.TypeFB);
            var pageFactory = presenter.CreateVariablePageFactory(project);
            var pages = CreateVariablePages(pageFactory, presenter.GetDevicesSortedBySlotNumber(), storages, settingsController).ToList();
            try {
                return form.Presenter.SelectVariableFromTable(pages, value, project, Resources.DeviceInterfaceNotFound, form).InfoVariable;
            } catch (OperationCanceledException) {
                return value;
            } finally {
                foreach (var page in pages)
                    page.Dispose();
            }
        }

        public override object EditValue(ITypeDescriptorContext? context, IServiceProvider? provider, object value) {
            var getInfo = provider?.GetService(typeof(IProjectSettingsModelRepository));
            // If the provider has no repository, EditVariableProperty throws
            // ArgumentNullException; the chosen variable then goes to the base dialog editor.
            return base.EditValue(context, provider, EditVariableProperty((BaseVariableInfo)value, (context!.Instance as ElementNetReading.PropertyElementNet)!, getInfo as IProjectSettingsModelRepository));
        }

        private static List<StorageDescription> GetModbusStorages(IDeviceDescriptor presenter, FB typeFb) {
            // RemoteSlaveIO blocks look for modbus_ascii_slave storage; all other blocks look for
            // modbus_ascii.
            var storageType = typeFb is FB.RemoteSlaveIO ? StorageType.modbus_ascii_slave : StorageType.modbus_ascii;
            // A network description counts only when its first Modbus value list exists and is not
            // empty.
            var modbusStorages = presenter.GetDeviceDescription().Architecture.GetNetworkDescriptions().Where(item => item.modbusValues.Count > 0 && item.modbusValues[0].Count > 0).ToList();
            var storageDescriptionsCount = modbusStorages.Count;
            if (storageDescriptionsCount is default(int))
                throw new InvalidOperationException(Resources.NetworkStorageNotFound);
            // A single storage is used whatever its type; several are filtered by storageType,
            // which can leave none. Example: storages modbus_ascii and modbus_ascii_slave for a
            // RemoteSlaveIO block keep only the slave one.
            return storageDescriptionsCount is 1 ? modbusStorages.Take(1).ToList() : modbusStorages.Where(item => item.StorageType == storageType).ToList();
        }

        /// <summary>
        /// Each slot in the dictionary gives one page, chosen by its first device's Mode: Master
        /// gives a network page for that device, and any other mode gives a remote page with every
        /// device under the slot key. The sequence is lazy, so callers call ToList to dispose the
        /// same page objects they showed.
        /// </summary>
        private static IEnumerable<IVariablesTablePage> CreateVariablePages(IVariablePageFactory pageFactory, IDictionary<int, List<IModbusDevice>> remoteDevices, IEnumerable<StorageDescription> networkStorageDescriptions, DocumentVariablesController variablesController) => remoteDevices.Select(item =>
            item.Value[0].Mode is Rs485Mode.Master
                ? pageFactory.CreateNetworkVariablesPage(new NetworkDataGridDefaultBehavior(networkStorageDescriptions), item.Value[0] as IRs485DeviceInfo, variablesController, VariablePageMode.Default)
                : pageFactory.CreateRemoteNetworkVariablesPage(DataGridDefaultBehavior.Instance, item.Key, item.Value, variablesController, VariablePageMode.Default));
    }

}
