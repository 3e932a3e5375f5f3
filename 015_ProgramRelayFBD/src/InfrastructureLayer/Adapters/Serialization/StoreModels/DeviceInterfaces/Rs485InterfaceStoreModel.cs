/*
 * Maps an RS-485 interface snapshot to a flat store model and back. From copies the scalar
 * settings, casts each enum to Int32, and turns every device into its own snapshot and then into
 * an Rs485DeviceStoreModel. CreateInterfaceSnapshot reverses this: it restores each integer with
 * Enum.ToObject and converts the devices to IModelInfo through ProjectSettingTranslator.From.
 * Enum.ToObject accepts integers that match no named member, so an unknown stored number comes
 * back as an unnamed enum value rather than an error. Discriminator 4 identifies this model among
 * project setting store models.
 */
#nullable enable

using System;
using System.Linq;
using Jalmenex.ExternalInterfaces;
using ProgramRelayFBD.InfrastructureLayer.Adapters.Serialization.StoreModels.ProjectSettings;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.Serialization.StoreModels.DeviceInterfaces
{
  // 1   byte    - Discriminator
  // 16  bytes   - UniqueId            \
  // 4   bytes   - Version              \  SettingModel
  //  ...                               /
  // 16  bytes   - UniqueId            /
  // 16  bytes   - UniqueId          - UniqueId2
  // 4   bytes   - Version           - Version
  // *   bytes   - DeviceModels      - DeviceModel
  // *   bytes   - Comment           - Comment
  // 4   bytes   - SlotNumber        - SlotNumber
  // 4   bytes   - Rs485Mode         - Rs485Mode
  // 4   bytes   - Protocol          - Protocol
  // 4   bytes   - Speed             - Speed
  // 4   bytes   - StopBitCount      - StopBits
  // 4   bytes   - Parity            - Parity
  // 4   bytes   - DataBits          - DataBits
  // 4   bytes   - Timeout           - Timeout
  public class Rs485InterfaceStoreModel : BaseProjectSettingStoreModel
  {
    /// <summary>
    /// Fixed value 4 identifies RS-485 interfaces among project setting store models.
    /// </summary>
    public override Int32 Discriminator => 4;

    public Guid UniqueId { get; init; }

    public UInt32 Version { get; init; }

    /// <summary>
    /// Filled from snapshot.Devices. The Cast throws InvalidCastException if any device is not a
    /// BaseRs485DeviceModel.
    /// </summary>
    public Rs485DeviceStoreModel[] DeviceModels { get; init; }

    public String Description { get; init; }

    public String Comment { get; init; }

    public UInt32 SlotNumber { get; init; }

    // Использование нового enum Rs485Mode вместо глобального DevicePortMode
    public Int32 Rs485Mode { get; init; }

    public Int32 Protocol { get; init; }

    public Int32 Speed { get; init; }

    public Int32 StopBitCount { get; init; }

    public Int32 Parity { get; init; }

    public Int32 DataBits { get; init; }

    /// <summary>
    /// Version, SlotNumber and Timeout are unsigned and pass through without casts. The other
    /// numeric settings are enum values held as Int32.
    /// </summary>
    public UInt32 Timeout { get; init; }

    /// <summary>
    /// Each device goes through CreateSnapshot before Rs485DeviceStoreModel.From, and ToArray keeps
    /// the devices in their original order.
    /// </summary>
    internal static Rs485InterfaceStoreModel From(Jalmenex.InterfaceRs485.Models.Rs485InterfaceSnapshot snapshot)
    {
      return new Rs485InterfaceStoreModel
      {
        UniqueId = snapshot.UniqueId,
        Version = snapshot.Version,
        DeviceModels = snapshot.Devices.Cast<Jalmenex.InterfaceRs485.Models.BaseRs485DeviceModel>().Select(item => Rs485DeviceStoreModel.From(item.CreateSnapshot())).ToArray(),
        Comment = snapshot.Comment,
        DataBits = (Int32)snapshot.DataBits,
        Description = snapshot.Description,
        Parity = (Int32)snapshot.Parity,
        Protocol = (Int32)snapshot.Protocol,
        Rs485Mode = (Int32)snapshot.Rs485Mode,
        SlotNumber = snapshot.SlotNumber,
        Speed = (Int32)snapshot.Speed,
        StopBitCount = (Int32)snapshot.StopBitCount,
        Timeout = snapshot.Timeout,
      };
    }


    /// <summary>
    /// Arguments are positional, so their order must follow the snapshot constructor's parameters.
    /// Two adjacent enum settings put in the wrong order would still compile, because each is
    /// converted separately.
    /// </summary>
    public Jalmenex.InterfaceRs485.Models.Rs485InterfaceSnapshot CreateInterfaceSnapshot()
    {
      return new Jalmenex.InterfaceRs485.Models.Rs485InterfaceSnapshot
      (
        UniqueId,
        Version,
        // HACK: .Cast<Jalmenex.ExternalInterfaces.IModelInfo>() тоже сработает, потому для диагностики и консистентности кода выделена отдельная функция
        DeviceModels.Select<Rs485DeviceStoreModel, IModelInfo>(ProjectSettings.ProjectSettingTranslator.From),
        Description,
        Comment,
        SlotNumber,
        (Jalmenex.ExternalInterfaces.Rs485Mode)Enum.ToObject(typeof(Jalmenex.ExternalInterfaces.Rs485Mode), Rs485Mode),
        (Jalmenex.ProgrammableRelay.ModbusDefinitions.Rs485Protocol)Enum.ToObject(typeof(Jalmenex.ProgrammableRelay.ModbusDefinitions.Rs485Protocol), Protocol),
        (Jalmenex.InterfaceRs485.Rs485Speed)Enum.ToObject(typeof(Jalmenex.InterfaceRs485.Rs485Speed), Speed),
        (Jalmenex.InterfaceRs485.Rs485StopBitsCount)Enum.ToObject(typeof(Jalmenex.InterfaceRs485.Rs485StopBitsCount), StopBitCount),
        (Jalmenex.InterfaceRs485.Rs485Parity)Enum.ToObject(typeof(Jalmenex.InterfaceRs485.Rs485Parity), Parity),
        (Jalmenex.InterfaceRs485.Rs485DataBits)Enum.ToObject(typeof(Jalmenex.InterfaceRs485.Rs485DataBits), DataBits),
        Timeout,
        false
      );
    }
  }
}
