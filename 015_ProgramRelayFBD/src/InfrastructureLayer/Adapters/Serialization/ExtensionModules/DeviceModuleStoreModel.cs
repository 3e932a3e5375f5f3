/*
 * Stores a device module's settings in a persistent form and converts them to and from a
 * DeviceModuleModelSnapshot. From copies each snapshot property into a new instance through the
 * init-only setters. CreateDeviceModuleModelSnapshot passes the same values back to the snapshot
 * constructor by position.
 */
using ProgramRelayFBD.InfrastructureLayer.Adapters.Serialization.StoreModels.ProjectSettings;
using Jalmenex.DeviceModules.Models;
using ProgramRelayFBD.InfrastructureLayer.Adapters.Serialization.StoreModels.ST;
using System;
using System.Diagnostics.CodeAnalysis;
using System.Text.Json.Serialization;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.Serialization.ExtensionModules
{
   public class DeviceModuleStoreModel :
      BaseProjectSettingStoreModel
   {
      public Guid UniqueId
      {
         get;
         init;
      }

      public string HardwareDev
      {
         get;
         init;
      }

      public uint SlotNumber
      {
         get;
         init;
      }

      public Guid[] InputIdentificators
      {
         get;
         init;
      }

      public Guid[] OutputIdentificators
      {
         get;
         init;
      }

      public string Name
      {
         get;
         init;
      }

      public Guid StatusVariableUId
      {
         get;
         init;
      }

      /// <summary>
      /// The override always reports 8 for this type; any code that reads the base member's
      /// Discriminator sees this value.
      /// </summary>
      public override int Discriminator => 8;

      internal static DeviceModuleStoreModel From(DeviceModuleModelSnapshot snapshot)
      {
         // The two Guid arrays are assigned by reference, so the store model and the snapshot
         // share the same array instances.
         return new DeviceModuleStoreModel()
                {
                   HardwareDev = snapshot.HardwareDev,
                   Name = snapshot.Name,
                   InputIdentificators = snapshot.InputIdentificators,
                   OutputIdentificators = snapshot.OutputIdentificators,
                   SlotNumber = snapshot.SlotNumber,
                   StatusVariableUId = snapshot.StatusVariableUId,
                   UniqueId = snapshot.UniqueId
                };
      }

      public DeviceModuleModelSnapshot CreateDeviceModuleModelSnapshot()
      {
         // Arguments are positional and must follow the constructor's order: UniqueId,
         // HardwareDev, SlotNumber, inputs, outputs, Name, StatusVariableUId. Swapping the two
         // Guid arrays would still compile but would silently exchange inputs and outputs.
         return new DeviceModuleModelSnapshot(UniqueId,
                                              HardwareDev,
                                              SlotNumber,
                                              InputIdentificators,
                                              OutputIdentificators,
                                              Name,
                                              StatusVariableUId);
      }
   }
}
