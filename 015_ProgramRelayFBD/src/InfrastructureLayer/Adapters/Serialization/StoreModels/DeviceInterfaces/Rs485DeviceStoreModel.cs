using System;
using System.Collections.Generic;
using System.Linq;
using Jalmenex.ExternalInterfaces;
using Jalmenex.InterfaceRs485.Models;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.Serialization.StoreModels.DeviceInterfaces
{
  /// <summary>
  /// Stored device of an RS-485 network. Version tells the old device model (1) from the current
  /// one (2); Mode is kept as a raw integer like the other enum settings of the interface.
  /// </summary>
  public class Rs485DeviceStoreModel
  {
    public Guid UniqueId { get; init; }

    public UInt32 Version { get; init; }

    public String Name { get; init; }

    public Int32 Mode { get; init; }

    public UInt32 Address { get; init; }

    public String Comment { get; init; }

    public Boolean IsElderRegForward { get; init; }

    public Boolean IsElderByteForward { get; init; }

    public List<Rs485VariableStoreModel> VariableModels { get; init; }

    internal static Rs485DeviceStoreModel From(Rs485DeviceSnapshot snapshot)
    {
      return new Rs485DeviceStoreModel
      {
        UniqueId = snapshot.UniqueId,
        Version = snapshot.Version,
        Name = snapshot.Name,
        Mode = (Int32)snapshot.Mode,
        Address = snapshot.Address,
        Comment = snapshot.Comment,
        IsElderRegForward = snapshot.IsElderRegForward,
        IsElderByteForward = snapshot.IsElderByteForward,
        VariableModels = snapshot.Variables.Select(item => Rs485VariableStoreModel.From(item.CreateSnapshot())).ToList(),
      };
    }

    /// <summary>
    /// Each variable is rebuilt for the device's mode, so the master of the network, which polls
    /// the relay, gets variables without read and write functions.
    /// </summary>
    public Rs485DeviceSnapshot CreateDeviceSnapshot()
    {
      var mode = (Rs485Mode)Enum.ToObject(typeof(Rs485Mode), Mode);
      return new Rs485DeviceSnapshot(UniqueId, Version, Name, mode, Address, Comment, IsElderRegForward,
        IsElderByteForward, VariableModels.Select(item => Rs485VariableModel.FromSnapshot(item.CreateVariableSnapshot(), mode)));
    }
  }
}
