/*
 * Declares six factory methods, each returning an IVariablesTablePage for one kind of variable:
 * RAM, service, network, remote network, input or output. The RAM, network and remote network
 * pages take a data grid behavior, and their mode defaults to VariablePageMode.Default. The
 * service page takes only a read-only flag, and the input and output pages take no arguments.
 */
using System.Collections.Generic;
using Jalmenex.ExternalInterfaces.Interfaces;
using ProgramRelayFBD.ApplicationLayer.VariablesTable;
using ProgramRelayFBD.DomainLayer;

namespace ProgramRelayFBD.ApplicationLayer.SchemeEditor
{
    public interface IVariablePageFactory
    {
        IVariablesTablePage CreateRamVariablesPage(
            DataGridBaseBehavior dataGridBehavior,
            VariablePageMode mode = VariablePageMode.Default,
            VariablePageSelectionMode selectionMode = VariablePageSelectionMode.Default);

        IVariablesTablePage CreateServiceVariablesPage(bool isReadOnly);

        IVariablesTablePage CreateNetworkVariablesPage(
            NetworkDataGridBaseBehavior dataGridBehavior,
            IRs485DeviceInfo deviceInfo,
            DocumentVariablesController variablesController,
            VariablePageMode mode = VariablePageMode.Default);

        /// <summary>
        /// Unlike the network page, which takes a single RS-485 device info, this one takes a slot
        /// number and a list of Modbus devices.
        /// </summary>
        IVariablesTablePage CreateRemoteNetworkVariablesPage(
            DataGridBaseBehavior dataGridBehavior,
            int slotNumber,
            IList<IModbusDevice> deviceInfos,
            DocumentVariablesController variablesController,
            VariablePageMode mode = VariablePageMode.Default);

        IVariablesTablePage CreateInputVariablesPage();

        IVariablesTablePage CreateOutputVariablesPage();
    }
}
