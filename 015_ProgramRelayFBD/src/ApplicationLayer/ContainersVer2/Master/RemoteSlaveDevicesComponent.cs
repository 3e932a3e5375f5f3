/*
 * Maps slave device data objects onto device models kept in one repository, and remote variable
 * data onto variable models kept in another. Adding or updating a device copies every field
 * through Apply, and an update also marks the model as modified. Adding a variable checks its
 * register against the variables already stored for the device and moves it to a free place if it
 * collides. It is then registered with the variable manager, stored, and attached to the device
 * model, in that order. Reads turn models back into data objects and build the lists at once.
 */
using CommandProcessor;
using Jalmenex.ExternalInterfaces;
using ProgramRelayFBD.ApplicationLayer.BoundaryDataObjects;
using ProgramRelayFBD.DomainLayer.ContainersVer2.Exceptions;
using ProgramRelayFBD.DomainLayer.ContainersVer2.Master;

namespace ProgramRelayFBD.ApplicationLayer.ContainersVer2.Master;

/// <summary>
/// Подчиненные приборы мастера Modbus и их переменные: приборы хранятся в настройках проекта,
/// переменные - в своем хранилище и в таблице переменных проекта.
/// </summary>
internal sealed class RemoteSlaveDevicesComponent : IRemoteSlaveDevicesComponent
{
    /// <summary>
    /// ushort.MaxValue + 1 = 65536, the whole 16-bit register space 0..65535. It is passed as the
    /// limit of the search for a free address.
    /// </summary>
    private const int RegisterSpaceSize = ushort.MaxValue + 1;

    private readonly IRemoteVariableModelRepository _variableModelRepository;
    private readonly IRemoteSlaveDeviceRepository _deviceModelRepository;
    private readonly ISynchronizeWithVariableManagerService _synchronizeWithVariableManager;
    private readonly NetworkVariableFunctionManager _functionManager;
    private readonly IGetFirstAvailableModbusAddressService _firstAvailableModbusAddressService;

    public RemoteSlaveDevicesComponent(IRemoteVariableModelRepository variableModelRepository, IRemoteSlaveDeviceRepository deviceModelRepository,
        ISynchronizeWithVariableManagerService synchronizeWithVariableManager, NetworkVariableFunctionManager functionManager,
        IGetFirstAvailableModbusAddressService firstAvailableModbusAddressService, IEventAggregator eventAggregator, VariableInfoManager managerInfoVariables)
    {
        _variableModelRepository = variableModelRepository;
        _deviceModelRepository = deviceModelRepository;
        _synchronizeWithVariableManager = synchronizeWithVariableManager;
        _functionManager = functionManager;
        _firstAvailableModbusAddressService = firstAvailableModbusAddressService;
    }

    public void AddNewSlaveDevice(SlaveDeviceData deviceStructure)
    {
        // The model receives only the data's unique id and the function manager here; Apply copies
        // in every other setting.
        var model = new RemoteSlaveDeviceModel(deviceStructure.UniqueId, _functionManager);
        Apply(deviceStructure, model);
        _deviceModelRepository.Add(model);
    }

    public void UpdateSlaveDevice(SlaveDeviceData deviceStructure)
    {
        // An id the repository does not know throws InvalidOperationException with no message,
        // before any field of any model is changed.
        var model = _deviceModelRepository.GetByUniqueId(deviceStructure.UniqueId) ?? throw new InvalidOperationException();
        Apply(deviceStructure, model);
        // Only an update sets IsModified; a model created by AddNewSlaveDevice leaves it as the
        // model's constructor set it.
        model.IsModified = true;
    }

    public IEnumerable<SlaveDeviceData> GetAllRemoteSlaveDeviceModels()
    {
        // ToList builds every data object now, not each time the caller enumerates the result.
        return _deviceModelRepository.GetAll().Select(SlaveDeviceData.FromModel).ToList();
    }

    /// <summary>
    /// Переменная встает на заданный регистр, а если он занят другой переменной прибора - на
    /// первый свободный; свободных нет - <see cref="AllRegistersAreBusyException"/>.
    /// </summary>
    public void AddNewVariable(RemoteVariableData data, Guid deviceUniqueId)
    {
        var deviceModel = _deviceModelRepository.GetByUniqueId(deviceUniqueId) ?? throw new InvalidOperationException();
        // The collision check needs only the layout of the device's stored variables, so each one
        // is reduced to its register, bit, register count and type.
        var used = _variableModelRepository.LoadAll(deviceUniqueId)
            .Select(item => new NetworkVariableData(item.Register, item.Bit, item.RegisterCount, item.Type))
            .ToList();

        // The requested register and bit are kept unless they collide. Because of the
        // short-circuit &&, the out arguments overwrite them only when the search actually runs.
        var register = data.Register;
        var bit = data.Bit;
        // Example: a stored variable at register 10 with count 2 covers 10..11. A new one at
        // register 11 with count 1 overlaps it, so the service looks for the first free address
        // for that type. If the service answers false, the exception is thrown and nothing is
        // stored.
        if (used.Any(item => Overlaps(item, register, bit, data.RegisterCount, data.VariableType))
            && !_firstAvailableModbusAddressService.ByVariableType(data.VariableType, used, RegisterSpaceSize, out register, out bit))
        {
            throw new AllRegistersAreBusyException();
        }

        var model = new RemoteVariableModel(data.VariableUniqueId, deviceModel, data.VariableType,
            RemoteVariableData.GetRs485ReadFunction(data.Function), RemoteVariableData.GetRs485WriteFunction(data.Function), data.RegisterCount)
        {
            Register = register,
            Bit = bit,
            Comment = data.Comment,
            Name = data.Name,
            ByChanging = data.ByChanging,
            Period = data.Period,
            VariableAsCommand = data.VariableAsCommand
        };

        // Sync, store, attach: if the sync call throws, the variable is neither stored nor added
        // to the device model.
        _synchronizeWithVariableManager.AddNewVariable(model);
        _variableModelRepository.Store(model, deviceUniqueId);
        deviceModel.AddVariableModel(model);
    }

    public RemoteVariableData GetVariable(Guid variableUniqueId)
    {
        // The variable is looked up by its own id alone, without the device id.
        return RemoteVariableData.FromModel(_variableModelRepository.LoadByVariableModelUniqueIdOnly(variableUniqueId));
    }

    public IEnumerable<RemoteVariableData> GetAllRemoteVariables(Guid deviceUniqueId)
    {
        return _variableModelRepository.LoadAll(deviceUniqueId).Select(RemoteVariableData.FromModel).ToList();
    }

    /// <summary>
    /// Two Boolean variables clash only on the same register and bit, so several bits of one
    /// register can be shared. Any other pair is compared as inclusive ranges [register,
    /// register+count-1]. Example: a stored variable at 10 with count 2 covers 10..11, and a new
    /// one at 12 with count 3 covers 12..14; 12 &lt;= 11 is false, so they do not overlap. A new
    /// count of 0 is treated as 1.
    /// </summary>
    private static bool Overlaps(NetworkVariableData used, uint register, uint bit, int registerCount, Jalmenex.ProgrammableRelay.VariableType type)
    {
        var isBit = type == Jalmenex.ProgrammableRelay.VariableType.Boolean && used.VariableType == Jalmenex.ProgrammableRelay.VariableType.Boolean;
        if (isBit)
            return used.Register == register && used.Bit == bit;
        return register <= used.Register + (uint)used.RegisterCount - 1 && used.Register <= register + (uint)Math.Max(registerCount, 1) - 1;
    }

    /// <summary>
    /// Copies every setting onto the model; data.Variables is not read, because variables are
    /// attached only through AddNewVariable. Metadata is rebuilt from its template id and creation
    /// time, and a null stays null.
    /// </summary>
    private static void Apply(SlaveDeviceData data, RemoteSlaveDeviceModel model)
    {
        model.Name = data.Name;
        model.InterfaceType = data.InterfaceType;
        model.Comment = data.Comment;
        model.IsElderByteForward = data.IsElderByteForward;
        model.Address = data.Address;
        model.IsElderRegForward = data.IsElderRegisterForward;
        model.UseGroupRequests = data.UseGroupRequests;
        model.RegistersPerRequestCount = data.RegistersPerRequestCount;
        model.AttemptCount = data.AttemptCount;
        model.Protocol = data.Protocol;
        model.IpAddress = data.IpAddress;
        model.Port = data.Port;
        model.StatusVariableUId = data.StatusVariableUId;
        model.PollVariableUId = data.PollVariableUId;
        model.ResponseTimeout = data.ResponseTimeout;
        model.InterfaceName = data.InterfaceName;
        model.MetaData = data.MetaData == null ? null : new DeviceTemplateMetaData(data.MetaData.DeviceTemplateId, data.MetaData.CreationDateTime);
        model.VariableNamesPrefix = data.VariableNamesPrefix;
        model.VariableNamesPostfix = data.VariableNamesPostfix;
    }
}
