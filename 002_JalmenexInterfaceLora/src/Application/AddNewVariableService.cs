/*
 * Creates a new variable on a Lora device. It picks the lowest free register address from the
 * pool, builds a read-mode variable with a generated name at that address and hands it to the
 * host's variable collection controller. It then marks the device modified and returns the
 * variable's display data. When no address is free, the user gets a message box and a failed
 * result, and nothing is created.
 */
using System.Windows.Forms;
using Jalmenex.ExternalInterfaces;
using Jalmenex.ExternalInterfaces.Interfaces;
using Jalmenex.General;
using Jalmenex.InterfaceLora.Application.BoundaryObjects;
using Jalmenex.InterfaceLora.Domain;

namespace Jalmenex.InterfaceLora.Application;

/// <summary>
/// Сервис для создания новой переменной
/// </summary>
internal sealed class AddNewVariableService
{
    private readonly LoraDeviceModel _device;
    private readonly RegisterAddressPool _registerAddressPool;
    private readonly VariableNameGenerator _variableNameGenerator;
    private readonly IModuleInterfaceHost _moduleInterfaceHost;

    /// <summary>
    /// Инициализирует экземпляр <see cref="AddNewVariableService"/>.
    /// </summary>
    public AddNewVariableService(LoraDeviceModel device, RegisterAddressPool registerAddressPool,
        VariableNameGenerator variableNameGenerator, IModuleInterfaceHost moduleInterfaceHost)
    {
        _registerAddressPool = registerAddressPool;
        _moduleInterfaceHost = moduleInterfaceHost;
        _device = device;
        _variableNameGenerator = variableNameGenerator;
    }

    /// <summary>
    /// Создать новую переменную
    /// </summary>
    public Result<VariableData> Create()
    {
        // Fails when an existing variable takes every address in the device's register range, in
        // either mode.
        if (_registerAddressPool.TryGetFirstAvailableAddress(_device, out var address) == false)
        {
            _moduleInterfaceHost.ShowMessage(ExternalInterfaces.Properties.Resources.AddressRangeExhaused,
                MessageBoxButtons.OK, JalmenexSystemImages.Exclamation, null, null, null);
            return Result<VariableData>.Failure();
        }

        // New variables start in read mode, so the generated name carries the read postfix.
        var variable = new LoraVariableModel(_variableNameGenerator.Generate(VariableMode.Read, _device), address, _device);

        _moduleInterfaceHost.GetVariableCollectionController()
            .AddVariableDescriptorFromModel(_device, variable);

        // Set only after the variable reaches the controller, so a failed address lookup leaves
        // the flag as it was.
        _device.IsModified = true;
        return Result<VariableData>.Success(CreateVariableData(variable));
    }

    private static VariableData CreateVariableData(LoraVariableModel variable)
    {
        return new VariableData(variable.VariableId, variable.Name, variable.Type, variable.GetRegisterNumber(),
            variable.Comment);
    }
}
