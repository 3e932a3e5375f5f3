/*
 * Copies a device template into the domain model. The device model is created and stored first.
 * Then each template variable becomes a variable model that is linked to that device, stored,
 * attached to the device and handed to the variable-manager synchronization service. The order
 * matters: variables find their device by the template's unique id in the device repository, so
 * the device must already have been added.
 */
using ProgramRelayFbd.Messages;
namespace ProgramRelayFBD.ApplicationLayer.ContainersVer2.Master;

using Jalmenex.ExternalInterfaces;

internal class AddSlaveDeviceFromTemplateService : IAddSlaveDeviceFromTemplateService
{
    private readonly NetworkVariableFunctionManager _modbusFunctionManager;
    private readonly DomainLayer.ContainersVer2.Master.IRemoteSlaveDeviceRepository _deviceModelRepository;
    private readonly DomainLayer.ContainersVer2.Master.IRemoteVariableModelRepository _variableModelRepository;
    private readonly ISynchronizeWithVariableManagerService _synchronizeWithVariableManager;

    public AddSlaveDeviceFromTemplateService(NetworkVariableFunctionManager modbusFunctionManager, DomainLayer.ContainersVer2.Master.IRemoteSlaveDeviceRepository deviceModelRepository, DomainLayer.ContainersVer2.Master.IRemoteVariableModelRepository variableModelRepository, ISynchronizeWithVariableManagerService synchronizeWithVariableManager)
    {
        this._modbusFunctionManager = modbusFunctionManager;
        this._deviceModelRepository = deviceModelRepository;
        this._variableModelRepository = variableModelRepository;
        this._synchronizeWithVariableManager = synchronizeWithVariableManager;
    }

    /// <summary>
    /// The device is added before the loop because AddNewVariableFromTemplate looks it up and
    /// throws when it is missing.
    /// </summary>
    public void Add(DeviceTemplateData deviceTemplateData)
    {
        this.AddDeviceData(deviceTemplateData.DeviceData);

        foreach (var variableData in deviceTemplateData.Variables)
        {
            // Every variable is tied to the template device's UniqueId, which resolves to the
            // model just stored by AddDeviceData.
            this.AddNewVariableFromTemplate(variableData, deviceTemplateData.DeviceData.UniqueId);
        }
    }

    private void AddDeviceData(SlaveDeviceData data)
    {
        // The model receives the function manager and copies every template field one to one,
        // except metadata, which is converted to the domain type.
        var model = new DomainLayer.ContainersVer2.Master.RemoteSlaveDeviceModel(data.UniqueId, this._modbusFunctionManager)
        {
            Name = data.Name,
            InterfaceType = data.InterfaceType,
            Comment = data.Comment,
            IsElderByteForward = data.IsElderByteForward,
            Address = data.Address,
            IsElderRegForward = data.IsElderRegisterForward,
            UseGroupRequests = data.UseGroupRequests,
            RegistersPerRequestCount = data.RegistersPerRequestCount,
            AttemptCount = data.AttemptCount,
            Protocol = data.Protocol,
            IpAddress = data.IpAddress,
            Port = data.Port,
            StatusVariableUId = data.StatusVariableUId,
            PollVariableUId = data.PollVariableUId,
            ResponseTimeout = data.ResponseTimeout,
            InterfaceName = data.InterfaceName,
            MetaData = GetMetaData(data.MetaData),
            VariableNamesPrefix = data.VariableNamesPrefix,
            VariableNamesPostfix = data.VariableNamesPostfix
        };

        this._deviceModelRepository.Add(model);
    }

    /// <summary>
    /// Keeps only the template id and the creation time from the template metadata.
    /// </summary>
    private static DomainLayer.ContainersVer2.Master.DeviceTemplateMetaData GetMetaData(SlaveDeviceMetaData metaData) => new(metaData.DeviceTemplateId, metaData.CreationDateTime);

    private void AddNewVariableFromTemplate(RemoteVariableData data, System.Guid deviceUniqueId)
    {
        // Throws InvalidOperationException when no device with this unique id is stored.
        var deviceModel = this._deviceModelRepository.GetByUniqueId(deviceUniqueId) ?? throw new System.InvalidOperationException();

        // The read function and the write function are both derived from the same template
        // function value.
        var readFunction = RemoteVariableData.GetRs485ReadFunction(data.Function);
        var writeFunction = RemoteVariableData.GetRs485WriteFunction(data.Function);

        var variableModel = new DomainLayer.ContainersVer2.Master.RemoteVariableModel(data.VariableUniqueId, deviceModel, data.VariableType, readFunction, writeFunction, 1)
        {
            Register = data.Register,
            Bit = data.Bit,
            Comment = data.Comment,
            Name = data.Name,
            ByChanging = data.ByChanging,
            Period = data.Period,
            RegisterCount = data.RegisterCount,
            VariableAsCommand = data.VariableAsCommand
        };

        // The model is stored against the device id, then added to the device's own variable list,
        // and only then passed to synchronization, so the synchronization step sees a fully linked
        // model.
        this._variableModelRepository.Store(variableModel, deviceUniqueId);
        deviceModel.AddVariableModel(variableModel);

        this._synchronizeWithVariableManager.AddVariableFromDeviceTemplate(variableModel);
    }
}
