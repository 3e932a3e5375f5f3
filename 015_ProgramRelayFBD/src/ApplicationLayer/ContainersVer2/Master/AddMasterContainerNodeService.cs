/*
 * Builds master-container nodes for program variables and stores each one in the node repository
 * under the variable's location. Four public entry points cover remote network variables,
 * variable-as-command variables, status variables and poll variables. Each entry point picks a
 * direction (input or output) and builds a text description from the device or variable identity.
 * It then asks the shared address allocator for an address sized by the value type and creates the
 * node through NodeThatDescribeVariable.ForMasterContainer.
 */
namespace ProgramRelayFBD.ApplicationLayer.ContainersVer2.Master;

using DomainTemplates;
using Jalmenex.ExternalInterfaces.Interfaces;
using Jalmenex.General;
using Jalmenex.ProgrammableRelay;
using System.Linq;
using DomainLayer.ContainersVer2;
using DomainLayer.ContainersVer2.References.Master;
using Helper;

public sealed class AddMasterContainerNodeService : IAddMasterContainerNodeService
{
    private readonly ProgramCode _program;
    private readonly DomainLayer.ContainersVer2.Master.IMasterContainerNodeRepository _nodeRepository;
    /// <summary>
    /// A remote variable that satisfies this specification becomes an input node. This check wins
    /// when both specifications hold.
    /// </summary>
    private readonly ISpecification<RemoteNetworkVariableInfo> _writeSpecification;
    /// <summary>
    /// Only used to let a remote variable through when the write specification fails; such a
    /// variable becomes an output node.
    /// </summary>
    private readonly ISpecification<RemoteNetworkVariableInfo> _readSpecification;
    private readonly IMasterContainerInputOutputAddressAllocator _addressAllocator;

    /// <summary>
    /// Only program and addressAllocator are rejected when null; the repository and both
    /// specifications are stored as given.
    /// </summary>
    internal AddMasterContainerNodeService(
        ProgramCode program,
        DomainLayer.ContainersVer2.Master.IMasterContainerNodeRepository nodeRepository,
        ISpecification<RemoteNetworkVariableInfo> writeSpecification,
        ISpecification<RemoteNetworkVariableInfo> readSpecification,
        IMasterContainerInputOutputAddressAllocator addressAllocator)
    {
        this._program = program ?? throw new System.ArgumentNullException(nameof(program));
        this._nodeRepository = nodeRepository;
        this._writeSpecification = writeSpecification;
        this._readSpecification = readSpecification;
        this._addressAllocator = addressAllocator ?? throw new System.ArgumentNullException(nameof(addressAllocator));
    }

    public void AddByRemoteVariable(RemoteNetworkVariableInfo variableInfo)
    {
        var variable = variableInfo.GetRealVariable(this._program);

        // Remote variables must live in temporal storage; any other storage type throws before any
        // specification is checked.
        if (variable.Template.StorageType != StorageType.Temporal)
        {
            throw new DomainLayer.ContainersVer2.Exceptions.RemoteVariableNotBelongTemporalStorageException();
        }

        var variableModel = variableInfo.VariableModel;

        // A variable matching neither specification is ignored without error, so no address is
        // allocated and no node is added.
        if (!this._readSpecification.IsSatisfied(variableInfo) && !this._writeSpecification.IsSatisfied(variableInfo))
        {
            return;
        }

        var isInputNode = this._writeSpecification.IsSatisfied(variableInfo);

        // The variable's device must be a RemoteSlaveDeviceModel, because the description needs
        // its interface type, address and IP data.
        var deviceModel = variableModel.DeviceModelInfo as DomainLayer.ContainersVer2.Master.RemoteSlaveDeviceModel ?? throw new System.InvalidOperationException();

        var description = isInputNode
            ? GetInputNodeValue(variableModel, deviceModel)
            : GetOutputNodeValue(variableModel, deviceModel);

        // The node type, and therefore the allocated size, follows the register count rather than
        // only the template type, so a one-register Long takes an Int-sized slot.
        var variableType = GetVariableTypeBasingOnRegisterCount(variable.Template.ValueType, variableInfo.VariableModel.GetRegisterCount());
        var size = Architecture.SizeOf(variableType);
        int address = isInputNode ? this._addressAllocator.GetInputAddress(size) : this._addressAllocator.GetOutputAddress(size);

        var node = NodeThatDescribeVariable.ForMasterContainer(description, address, variableType, isInputNode, variableInfo.DefaultValue.Value);
        // Unlike AddByBaseVariableInfo, this path adds the node without checking whether the
        // location already has one.
        this._nodeRepository.AddNode(node, DomainLayer.ContainersVer2.Master.VariableLocation.FromVariable(variable));
    }

    public void AddByVariableAsCommand(BaseVariableInfo variableInfo)
    {
        // All over an empty sequence is true, so a variable with no variable-as-command references
        // also throws. At least one such reference must have the Read action.
        if (variableInfo.GetReferences().OfType<VariableAsCommandReferenceFromVariable>().All(item => item.ReferenceAction != ReferenceAction.Read))
        {
            throw new System.InvalidOperationException();
        }

        this.AddByBaseVariableInfo(variableInfo, ReferenceAction.Read);
    }

    public void AddByStatusVariable(BaseVariableInfo variableInfo)
    {
        // Requires at least one slave-device reference with the Write action; the resulting node
        // is an output node.
        if (variableInfo.GetReferences().OfType<VariableReferenceFromSlaveDevice>().All(item => item.ReferenceAction != ReferenceAction.Write))
        {
            throw new System.InvalidOperationException();
        }

        this.AddByBaseVariableInfo(variableInfo, ReferenceAction.Write);
    }

    public void AddByPollVariable(BaseVariableInfo variableInfo)
    {
        // Requires at least one slave-device reference with the Read action; the resulting node is
        // an input node.
        if (variableInfo.GetReferences().OfType<VariableReferenceFromSlaveDevice>().All(item => item.ReferenceAction != ReferenceAction.Read))
        {
            throw new System.InvalidOperationException();
        }

        this.AddByBaseVariableInfo(variableInfo, ReferenceAction.Read);
    }

    /// <summary>
    /// Write produces an "VAR_OUT…" description and an output address. Any other action produces
    /// "VAR_IN…" and an input address. The isInput flag passed to the node is true only for Read,
    /// and no default value is given.
    /// </summary>
    private void AddByBaseVariableInfo(BaseVariableInfo variableInfo, ReferenceAction referenceAction)
    {
        var variable = variableInfo.GetRealVariable(this._program) ?? throw new System.InvalidOperationException();

        var description = referenceAction == ReferenceAction.Write
            ? this.GetOutputNodeValue(variable, variableInfo)
            : this.GetInputNodeValue(variable, variableInfo);

        var size = Architecture.SizeOf(variable.Template.ValueType);
        int address = referenceAction == ReferenceAction.Write ? this._addressAllocator.GetOutputAddress(size) : this._addressAllocator.GetInputAddress(size);

        var node = NodeThatDescribeVariable.ForMasterContainer(description, address, variable.Template.ValueType, referenceAction == ReferenceAction.Read, null);

        var location = DomainLayer.ContainersVer2.Master.VariableLocation.FromVariable(variable);

        // Adds the node only when no node exists yet for this location, so repeated calls for the
        // same variable keep a single entry.
        if (!this._nodeRepository.ContainsByVariableLocation(location))
        {
            this._nodeRepository.AddNode(node, location);
        }
    }

    /// <summary>
    /// Example: an RS485 device named "Port 1" at address 3, with a Boolean variable at register 10
    /// bit 2, gives "PORT1_ADDR3_INr10b2" plus the function suffix. A non-Boolean variable at
    /// register 10 gives "PORT1_ADDR3_IN10" plus the suffix.
    /// </summary>
    private static string GetInputNodeValue(IModbusDeviceVariable variableModel, DomainLayer.ContainersVer2.Master.RemoteSlaveDeviceModel deviceModel)
    {
        string interfaceName = GetInterfaceFullName(deviceModel);
        return interfaceName + '_' +
               (variableModel.Type == VariableType.Boolean
                   ? $"INr{variableModel.Register}b{variableModel.Bit}"
                   : $"IN{variableModel.Register}") +
               GetFunctionDisplayName(variableModel);
    }

    private static string GetOutputNodeValue(IModbusDeviceVariable variableModel, DomainLayer.ContainersVer2.Master.RemoteSlaveDeviceModel deviceModel)
    {
        string interfaceName = GetInterfaceFullName(deviceModel);
        return interfaceName + '_' +
               (variableModel.Type == VariableType.Boolean
                   ? $"OUTr{variableModel.Register}b{variableModel.Bit}"
                   : $"OUT{variableModel.Register}") +
               GetFunctionDisplayName(variableModel);
    }

    private static string GetFunctionDisplayName(IModbusDeviceVariable variableModel)
    {
        // The read function is used unless it is Unspecified; only then does the write function
        // supply the suffix.
        return variableModel.ReadFunction != Rs485ReadFunction.Unspecified
            ? '_' + variableModel.ReadFunction.ToDisplayName()
            : '_' + variableModel.WriteFunction.ToDisplayName();
    }

    private static string GetInterfaceFullName(DomainLayer.ContainersVer2.Master.RemoteSlaveDeviceModel deviceModel)
    {
        // Removes spaces and hyphens, then upper-cases with the invariant culture, so "Port-1 a"
        // becomes "PORT1A".
        string GetInterfaceName(DomainLayer.ContainersVer2.Master.RemoteSlaveDeviceModel device) => new System.Text.StringBuilder(device.InterfaceName)
            .Replace(" ", string.Empty)
            .Replace("-", string.Empty)
            .ToString()
            .ToUpper(System.Globalization.CultureInfo.InvariantCulture);

        string GetIpAddress(DomainLayer.ContainersVer2.Master.RemoteSlaveDeviceModel device)
        {
            var bytes = device.IpAddress.GetAddressBytes();
            return $"{bytes[0]:X2}{bytes[1]:X2}{bytes[2]:X2}{bytes[3]:X2}";
        }

        return deviceModel.InterfaceType switch
        {
            DomainLayer.ContainersVer2.Master.InterfaceType.RS485 => $"{GetInterfaceName(deviceModel)}_ADDR{deviceModel.Address}",
            DomainLayer.ContainersVer2.Master.InterfaceType.Ethernet => $"{GetInterfaceName(deviceModel)}_ADDR{deviceModel.Address}_IP{GetIpAddress(deviceModel)}_PORT{deviceModel.Port:X}",
            _ => throw new System.NotSupportedException($"{deviceModel.Name} - {deviceModel.InterfaceType}")
        };
    }

    private string GetInputNodeValue(BaseVariable variable, BaseVariableInfo variableInfo)
    {
        return "VAR_IN" + this.GetVariableId(variable, variableInfo);
    }

    private string GetOutputNodeValue(BaseVariable variable, BaseVariableInfo variableInfo)
    {
        return "VAR_OUT" + this.GetVariableId(variable, variableInfo);
    }

    private string GetVariableId(BaseVariable variable, BaseVariableInfo variableInfo)
    {
        // Array elements are identified by the parent variable's Id and the element index. For
        // example, parent 12 and element 3 give "12_3", which yields "VAR_IN12_3".
        if (variableInfo is IArrayElementVariableInfo arrayElementVariableInfo)
        {
            return $"{arrayElementVariableInfo.GetParentRealVariable(this._program).Id}_{arrayElementVariableInfo.ElementIndex}";
        }

        return variable.Id.ToString();
    }

    /// <summary>
    /// Only Long is adjusted: one register maps to Int, two registers keep Long, and any other
    /// count throws NotSupportedException. Every other type passes through unchanged.
    /// </summary>
    private static VariableType GetVariableTypeBasingOnRegisterCount(VariableType variableType, int registerCount)
    {
        return variableType switch
        {
            VariableType.Long => registerCount switch
            {
                1 => VariableType.Int,
                2 => VariableType.Long,
                _ => throw new System.NotSupportedException()
            },
            _ => variableType
        };
    }
}
