/*
 * Replicates one LoRa variable into a series of new variables from the choices made in the
 * replication form. It builds indexed names and rejects the batch if any of them already exists on
 * the device. It then reserves register addresses in the pool, clones the original once per name,
 * registers each clone with the host's variable collection controller and returns a VariableData
 * snapshot of each. Every failure returns Failure before any clone is created; the name and
 * address failures also show a message.
 */
using System.Windows.Forms;
using Jalmenex.ExternalInterfaces;
using Jalmenex.ExternalInterfaces.Interfaces;
using Jalmenex.General;
using Jalmenex.InterfaceLora.Application.BoundaryObjects;
using Jalmenex.InterfaceLora.Application.Commands;
using Jalmenex.InterfaceLora.Domain;
using Jalmenex.InterfaceLora.Properties;
using ExtendedProperties = Jalmenex.ExternalInterfaces.Properties;

namespace Jalmenex.InterfaceLora.Application
{
    internal sealed class ReplicateVariableService
    {
        private readonly LoraDeviceModel _deviceModel;
        private readonly RegisterAddressPool _registerAddressPool;
        private readonly VariableNameGenerator _variableNameGenerator;
        private readonly IModuleInterfaceHost _moduleInterfaceHost;
        private readonly IShowReplicateFormService _showReplicateFormService;

        public ReplicateVariableService(LoraDeviceModel deviceModel,
            RegisterAddressPool registerAddressPool,
            VariableNameGenerator variableNameGenerator,
            IModuleInterfaceHost moduleInterfaceHost,
            IShowReplicateFormService showReplicateFormService)
        {
            _deviceModel = deviceModel;
            _registerAddressPool = registerAddressPool;
            _variableNameGenerator = variableNameGenerator;
            _moduleInterfaceHost = moduleInterfaceHost;
            _showReplicateFormService = showReplicateFormService;
        }

        public Result<IReadOnlyList<VariableData>> Replicate(ReplicateVariableCommand command)
        {
            // An unknown variable id throws InvalidOperationException.
            LoraVariableModel originalVariable = _deviceModel.Variables.FirstOrDefault(item => item.VariableId == command.VariableId) ??
                                             throw new InvalidOperationException();

            // open replicate form
            ShowReplicationFormCommand replicationCommand = new(originalVariable.Name,
                originalVariable.GetRegisterCount());
            // The original's register count is passed as the minimal address step. A failed form
            // result ends replication without a message.
            Result<VariableReplicationData> replicateDataResult = _showReplicateFormService.Show(replicationCommand);
            if (!replicateDataResult.IsSuccess)
                return Result<IReadOnlyList<VariableData>>.Failure();

            // available variable names
            string[] newVariableNames = Enumerable.Range(replicateDataResult.Value.StartNumber, replicateDataResult.Value.Count)
                .Select(item => _variableNameGenerator.AddIndexToVariableName(item, replicateDataResult.Value.VariableName))
                .ToArray();
            // Names are built for indices StartNumber through StartNumber + Count - 1, so
            // StartNumber 5 and Count 3 give indices 5, 6 and 7. A negative Count makes
            // Enumerable.Range throw. Only the first existing variable with a matching name is
            // reported.
            if (_deviceModel.Variables.FirstOrDefault(item => newVariableNames.Contains(item.Name)) is { } sameNameVariable)
            {
                _moduleInterfaceHost.ShowMessage(string.Format(Resources.ThereIsVariableWithSameName, sameNameVariable.Name), MessageBoxButtons.OK, JalmenexSystemImages.Exclamation);
                return Result<IReadOnlyList<VariableData>>.Failure();
            }

            // available register addresses
            if (!_registerAddressPool.TryReserveAddressRange(_deviceModel,
                    originalVariable,
                    replicateDataResult.Value.Count,
                    (uint)replicateDataResult.Value.AddressStep, out uint[] newRegisterAddresses))
            {
                // Reached when TryReserveAddressRange, given the original, Count and AddressStep,
                // yields no addresses; no variable has been cloned or added at this point.
                _moduleInterfaceHost.ShowMessage(ExtendedProperties.Resources.AddressRangeExhaused, MessageBoxButtons.OK, JalmenexSystemImages.Exclamation);
                return Result<IReadOnlyList<VariableData>>.Failure();
            }

            IVariableCollectionController variableCollectionController = _moduleInterfaceHost.GetVariableCollectionController();
            // Lazy query: each clone takes the name and address at the same index, so both arrays
            // must hold at least Count items. The clones are only created when the loop below
            // enumerates the query, which happens once.
            IEnumerable<IModbusDeviceVariable> newVariables = Enumerable.Range(0, replicateDataResult.Value.Count)
                .Select(index =>
                {
                    IModbusDeviceVariable model = originalVariable.Clone();
                    model.Name = newVariableNames[index];
                    model.Register = newRegisterAddresses[index];
                    return model;
                });

            List<VariableData> newVariableDataset = [];
            foreach (IModbusDeviceVariable variableModel in newVariables)
            {
                // Clones are added one at a time, and each snapshot is read from the model after
                // it has been added.
                variableCollectionController.AddVariableDescriptorFromModel(_deviceModel, variableModel);
                VariableData data = new(variableModel.VariableId,
                    variableModel.Name,
                    variableModel.Type,
                    variableModel.Register,
                    variableModel.Comment);
                newVariableDataset.Add(data);
            }

            // Set only after every clone has been added, marking the device as changed.
            _deviceModel.IsModified = true;
            return Result<IReadOnlyList<VariableData>>.Success(newVariableDataset);
        }
    }
}
