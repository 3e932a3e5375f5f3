using ProgramRelayFBD.DomainLayer.ContainersVer2;
using System;

namespace ProgramRelayFBD.ApplicationLayer.ContainersVer2.Master;

/// <summary>
/// Сервис расчёта регистров групп, содержащих параметры устройств.
/// </summary>
internal class CalculateDeviceParameterRegisterService : ICalculateDeviceParameterRegisterService
{
    /// <summary>
    /// Размер адреса устройства в регистрах.
    /// </summary>
    private const int DeviceAddressSizeByRegister = 1;

    /// <summary>
    /// Размер IP-адреса устройства в регистрах.
    /// </summary>
    private const int DeviceIpAddressSizeByRegister = 2;

    /// <summary>
    /// Репозиторий, предоставляющий описания устройств.
    /// </summary>
    private readonly IDeviceDescriptionRepository _deviceDescriptionRepository;

    /// <summary>
    /// Создаёт объект сервиса.
    /// </summary>
    /// <param name="deviceDescriptionRepository">Репозиторий, предоставляющий описания устройств.</param>
    internal CalculateDeviceParameterRegisterService(IDeviceDescriptionRepository deviceDescriptionRepository)
    {
        _deviceDescriptionRepository = deviceDescriptionRepository ?? throw new ArgumentNullException(nameof(deviceDescriptionRepository));
    }

    /// <inheritdoc/>
    public int CalculateDeviceAddressRegister(int catalogNumber)
    {
        // Catalog numbers start at 1 while register offsets start at 0, so catalog 1 maps to the
        // first register of each range.
        var deviceNumber = catalogNumber - 1;
        return CalculateRegister(deviceNumber, DeviceAddressSizeByRegister);
    }

    /// <inheritdoc/>
    public int CalculateDeviceIpAddressRegister(int catalogNumber)
    {
        var deviceNumber = catalogNumber - 1;
        return CalculateRegister(deviceNumber, DeviceIpAddressSizeByRegister);
    }

    /// <summary>
    /// Вычисляет регистры портов по номеру устройства.
    /// </summary>
    /// <param name="deviceNumber">Номер устройства.</param>
    /// <param name="sizeParameter">Размер, соответствующий выбранному типу порта.</param>
    /// <returns>Стартовый регистр порта.</returns>
    /// <exception cref="InvalidOperationException">Сбой ПЛК чтения описания устройства из репозитория при вычислении регистров.</exception>
    /// <exception cref="NotSupportedException">Сбой ПЛК, размер типа порта не поддерживается.</exception>
    private int CalculateRegister(int deviceNumber, int sizeParameter)
    {
        var deviceFamily = _deviceDescriptionRepository.LoadMainDeviceFamily() ?? throw new InvalidOperationException();
        // A range whose start equals its end is treated as absent, and both ranges must exist even
        // when only one is asked for.
        if (deviceFamily.DeviceAddressStartRegister == deviceFamily.DeviceAddressEndRegister ||
            deviceFamily.DeviceIpAddressStartRegister == deviceFamily.DeviceIpAddressEndRegister)
        {
            // Диапазон регистров хранения адресов устройства или IP-адреса устройства может не существовать.
            throw new InvalidOperationException();
        }

        // The size constant also selects the range, so the two size constants must stay distinct.
        switch (sizeParameter)
        {
            case DeviceAddressSizeByRegister:
                {
                    // Each device takes one address register: with start 100 and end 103, devices
                    // 0 to 3 get 100 to 103 and device 4 throws.
                    var startRegister = deviceFamily.DeviceAddressStartRegister + deviceNumber;
                    // The end register is inclusive here, since the check is strictly greater
                    // than.
                    if (startRegister > deviceFamily.DeviceAddressEndRegister)
                    {
                        // Количество регистров для устройств не хватает по конфигурации.
                        throw new InvalidOperationException();
                    }
                    return startRegister;
                }

            case DeviceIpAddressSizeByRegister:
                {
                    // Each device takes two IP registers: with start 200, device 2 starts at 204
                    // and also uses 205.
                    var startRegister = deviceFamily.DeviceIpAddressStartRegister + (deviceNumber * sizeParameter);

                    // Так как сдвиг по регистрам 2-х кратный, то действительный регистр соответствует конечному регистру в том числе.
                    if (startRegister >= deviceFamily.DeviceIpAddressEndRegister)
                    {
                        // Количество регистров для устройств не хватает по конфигурации.
                        throw new InvalidOperationException();
                    }
                    return startRegister;
                }

            // Only the two size constants are supported; any other size throws
            // NotSupportedException.
            default:
                {
                    // Сбой ПЛК.
                    throw new NotSupportedException();
                }
        }
    }
}
