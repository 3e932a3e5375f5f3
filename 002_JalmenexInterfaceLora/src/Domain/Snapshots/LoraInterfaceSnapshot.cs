using System;

namespace Jalmenex.InterfaceLora.Domain.Snapshots;

/// <summary>
/// Снимок интерфейса
/// </summary>
public sealed class LoraInterfaceSnapshot
{
    /// <summary>
    /// Инициализирует экземпляр <see cref="LoraInterfaceSnapshot"/> класса.
    /// </summary> 
    /// <param name="uniqueId">Уникальный идентификатор интерфейса Lora.</param> 
    /// <param name="slotNumber">Номер слота.</param> 
    /// <param name="device">Устройство</param>
    /// <param name="region">Регион</param>
    /// <param name="dataRate">Режим скорости передачи данных в соответствии со спецификацией LoraWAN</param>
    /// <param name="adaptiveMode">Адаптивный режим передачи данных.</param>
    /// <param name="confirmDataTransfer">Подтверждение приема сообщения</param>
    /// <param name="notifyOnPowerFail">Уведомлять о пропадании питания.</param>
    /// <param name="timeout">Таймаут в секундах</param>
    /// <param name="activationType">Тип активации устройства</param> 
    /// <param name="deviceAddress">Адрес устройства</param>
    /// <param name="networkSessionKey">Ключ сеанса связи сети.</param>
    /// <param name="applicationSessionKey">Ключ сеанса связи приложения.</param>
    /// <param name="applicationId">Метка приложения.</param>
    /// <param name="deviceId">Идентификатор устройства.</param>
    /// <param name="encryptingKey">Ключ шифрования.</param>
    public LoraInterfaceSnapshot(Guid uniqueId, int slotNumber, LoraDeviceSnapshot device, int region, int dataRate,
        bool adaptiveMode, bool confirmDataTransfer, bool notifyOnPowerFail, ushort timeout, int activationType,
        string deviceAddress, string networkSessionKey, string applicationSessionKey, string applicationId,
        string deviceId, string encryptingKey)
    {
        // Nothing is validated. Every value is stored exactly as received, including null or empty
        // strings.
        UniqueId = uniqueId;
        SlotNumber = slotNumber;
        Device = device;
        // Region, DataRate and ActivationType are stored as raw int codes, not enums, so their
        // meaning depends on whoever reads the snapshot.
        Region = region;
        DataRate = dataRate;
        AdaptiveMode = adaptiveMode;
        ConfirmDataTransfer = confirmDataTransfer;
        NotifyOnPowerFail = notifyOnPowerFail;
        // This timeout is a ushort in seconds. The device snapshot's Timeout is a uint in
        // milliseconds, so the two must not be copied into each other without conversion.
        Timeout = timeout;
        ActivationType = activationType;
        // The address and session keys are kept as plain strings. No length or format is enforced,
        // and any conversion to bytes happens elsewhere.
        DeviceAddress = deviceAddress;
        NetworkSessionKey = networkSessionKey;
        ApplicationSessionKey = applicationSessionKey;
        ApplicationId = applicationId;
        DeviceId = deviceId;
        // The encryption key is stored separately from the two session keys, and all three are
        // kept side by side.
        EncryptingKey = encryptingKey;
    }

    /// <summary>
    /// Уникальный идентификатор интерфейса Lora.
    /// </summary>
    public Guid UniqueId { get; }

    /// <summary>
    /// Номер слота.
    /// </summary>
    public int SlotNumber { get; }

    /// <summary>
    /// Устройство
    /// </summary>
    public LoraDeviceSnapshot Device { get; }

    /// <summary> 
    /// Регион
    /// </summary>
    public int Region { get; }

    /// <summary>
    /// Режим скорости передачи данных в соответствии со спецификацией LoraWAN
    /// </summary>
    public int DataRate { get; }

    /// <summary>
    /// Адаптивный режим передачи данных.
    /// </summary>
    public bool AdaptiveMode { get; }

    /// <summary>
    /// Подтверждение приема сообщения
    /// </summary>
    public bool ConfirmDataTransfer { get; }

    /// <summary> 
    /// Уведомлять о пропадании питания.
    /// </summary>
    /// <remarks>
    /// Устройство передает сообщение после отключения и включения.
    /// </remarks>
    public bool NotifyOnPowerFail { get; }

    /// <summary>
    /// Таймаут в секундах
    /// </summary>
    public ushort Timeout { get; }

    /// <summary>
    /// Тип активации устройства в сети LoraWan.
    /// </summary>
    public int ActivationType { get; }

    /// <summary>
    /// Адрес устройства.
    /// </summary>
    public string DeviceAddress { get; }

    /// <summary>
    /// Ключ сеанса связи сети.
    /// </summary>
    public string NetworkSessionKey { get; }

    /// <summary>
    /// Ключ сеанса связи приложения.
    /// </summary>
    public string ApplicationSessionKey { get; }

    /// <summary>
    /// Метка приложения.
    /// </summary>
    public string ApplicationId { get; }

    /// <summary>
    /// Идентификатор устройства.
    /// </summary>
    public string DeviceId { get; }

    /// <summary>
    /// Ключ шифрования.
    /// </summary>
    public string EncryptingKey { get; }
}
