using Jalmenex.ProgrammableRelay;
using ProgramRelayFBD.Macroes;

namespace ProgramRelayFBD.DomainLayer.Interfaces;

/// <summary>
/// Both methods are tied to the device description, so the macro matches its target device.
/// </summary>
public interface IMacroFactory
{
    /// <summary>
    /// создать пустой макрос
    /// </summary>
    /// <param name="description">Описание устройства</param>
    /// <returns>макрос</returns>
    Macro CreateEmptyMacro(DeviceDescription description);

    /// <summary>
    /// создать макрос
    /// </summary>
    /// <param name="description">описание устройства</param>
    /// <returns>макрос</returns>
    Macro CreateMacro(DeviceDescription description);
}
