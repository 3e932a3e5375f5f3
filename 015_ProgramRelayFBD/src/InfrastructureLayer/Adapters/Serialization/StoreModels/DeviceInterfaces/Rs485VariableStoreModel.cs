/*
 * Flat store form of an RS-485 variable snapshot. From copies each field and casts DataType,
 * ReadFunction and WriteFunction to Int32. CreateVariableSnapshot passes the values back to the
 * snapshot constructor and restores those three enums with Enum.ToObject, which also accepts
 * numbers that match no named member. Links to other variables and the owner device are kept only
 * as Guid values. Comment and WritedVariableToChanged may be null and round-trip as null.
 */
using System;
using Jalmenex.ProgrammableRelay;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.Serialization.StoreModels.DeviceInterfaces
{
  // RecordVer2
  // 16 bytes - UniqueId   \
  // *  bytes - Name        \
  // 4  bytes - DataType      > RecordVer1
  // 4  bytes - Register     /
  // 4  bytes - BitNumber    /
  // RecordVer3
  // 4  bytes - ReadFunction    > RecordVer3
  // 4  bytes - WriteFunction  /
  // RecordVer4
  // 16 bytes - StartReadingVariable    \  RecordVer4
  // 16 bytes - StartWritingVariable    /
  // RecordVer5
  // *  bytes - Comment             \
  // 16 bytes - OwnerDeviceId        /
  // *  bytes - WritedVariableToChange
  // 16 bytes - RwStatusVariable
  public class Rs485VariableStoreModel
  {
    public Guid UniqueId { get; init; }

    public String Name { get; init; }

    public Int32 DataType { get; init; }

    public UInt32 Register { get; init; }

    /// <summary>
    /// RegisterCount is copied in both directions alongside Register.
    /// </summary>
    public Int32 RegisterCount { get; init; }

    public UInt32 BitNumber { get; init; }

    // Использование расширенных кодов чтения без указания группы (см type GenericReadIndividualVariableFunction)
    public Int32 ReadFunction { get; init; }

    // Использование расширенных кодов записи без указания группы (см type GenericWriteIndividualVariableFunction)
    public Int32 WriteFunction { get; init; }

    public Guid StartReadingVariable { get; init; }

    public Guid StartWritingVariable { get; init; }

    public Guid RwStatusVariable { get; init; }

    public String? Comment { get; init; }

    /// <summary>
    /// Maps to the snapshot's OwnerDevice property in both directions.
    /// </summary>
    public Guid OwnerDeviceId { get; init; }

    /// <summary>
    /// Null is kept as null in both directions; no default is substituted.
    /// </summary>
    public Boolean? WritedVariableToChanged { get; init; }

    internal static Rs485VariableStoreModel From(Jalmenex.InterfaceRs485.Models.Rs485VariableSnapshot snapshot)
    {
      return new Rs485VariableStoreModel
      {
        UniqueId = snapshot.UniqueId,
        Name = snapshot.Name,
        DataType = (Int32)snapshot.DataType,
        Register = snapshot.Register,
        RegisterCount = snapshot.RegisterCount,
        BitNumber = snapshot.BitNumber,
        ReadFunction = (Int32)snapshot.ReadFunction,
        WriteFunction = (Int32)snapshot.WriteFunction,
        StartReadingVariable = snapshot.StartReadingVariable,
        StartWritingVariable = snapshot.StartWritingVariable,
        RwStatusVariable = snapshot.RwStatusVariable,
        Comment = snapshot.Comment,
        OwnerDeviceId = snapshot.OwnerDevice,
        WritedVariableToChanged = snapshot.WritedVariableToChanged,
      };
    }

    /// <summary>
    /// The constructor takes its arguments by position. The Guid arguments StartReadingVariable,
    /// StartWritingVariable and RwStatusVariable sit side by side, so a swap would compile and
    /// silently link the wrong variables.
    /// </summary>
    internal Jalmenex.InterfaceRs485.Models.Rs485VariableSnapshot CreateVariableSnapshot()
    {
      return new Jalmenex.InterfaceRs485.Models.Rs485VariableSnapshot(UniqueId, Name,
        (VariableType)Enum.ToObject(typeof(VariableType), DataType), Register, RegisterCount, BitNumber,
        (Rs485ReadFunction)Enum.ToObject(typeof(Rs485ReadFunction), ReadFunction),
        (Rs485WriteFunction)Enum.ToObject(typeof(Rs485WriteFunction), WriteFunction),
        StartReadingVariable, StartWritingVariable, RwStatusVariable, Comment, OwnerDeviceId, WritedVariableToChanged);
    }
  }
}
