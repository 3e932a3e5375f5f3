/*
 * Converts a LoRa interface snapshot into a project-setting store record and rebuilds the snapshot
 * from it. The nested device is handed to LoraDeviceStoreModel, which in turn hands each variable
 * to LoraVariableStoreModel. Every scalar and string field, including the address and key strings,
 * is copied unchanged in both directions with no checks or conversion.
 */
using System;
using Jalmenex.InterfaceLora.Domain.Snapshots;
using ProgramRelayFBD.InfrastructureLayer.Adapters.Serialization.StoreModels.ProjectSettings;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.Serialization.StoreModels.DeviceInterfaces
{
    public sealed class LoraInterfaceStoreModel : BaseProjectSettingStoreModel
    {
        public Guid UniqueId { get; init; }
        public int SlotNumber { get; init; }
        public LoraDeviceStoreModel Device { get; init; }
        public int Region { get; init; }
        public int DataRate { get; init; }
        public bool AdaptiveMode { get; init; }
        public bool ConfirmDataTransfer { get; init; }
        public bool NotifyOnPowerFail { get; init; }
        public ushort Timeout { get; init; }
        public int ActivationType { get; init; }
        public string DeviceAddress { get; init; }
        public string NetworkSessionKey { get; init; }
        public string ApplicationSessionKey { get; init; }
        public string ApplicationId { get; init; }
        public string DeviceId { get; init; }
        public string EncryptingKey { get; init; }

        /// <summary>
        /// This overrides the base class's member with the same fixed value for every instance of
        /// this type.
        /// </summary>
        public override int Discriminator => 11;

        /// <summary>
        /// Device is converted right away through LoraDeviceStoreModel.From. A snapshot whose
        /// Device is null therefore throws inside that call instead of producing a record without a
        /// device.
        /// </summary>
        public static LoraInterfaceStoreModel From(LoraInterfaceSnapshot snapshot) => new()
        {
            ActivationType = snapshot.ActivationType,
            AdaptiveMode = snapshot.AdaptiveMode,
            ApplicationId = snapshot.ApplicationId,
            ApplicationSessionKey = snapshot.ApplicationSessionKey,
            ConfirmDataTransfer = snapshot.ConfirmDataTransfer,
            DataRate = snapshot.DataRate,
            Device = LoraDeviceStoreModel.From(snapshot.Device),
            DeviceAddress = snapshot.DeviceAddress,
            DeviceId = snapshot.DeviceId,
            EncryptingKey = snapshot.EncryptingKey,
            NetworkSessionKey = snapshot.NetworkSessionKey,
            NotifyOnPowerFail = snapshot.NotifyOnPowerFail,
            Region = snapshot.Region,
            SlotNumber = snapshot.SlotNumber,
            Timeout = snapshot.Timeout,
            UniqueId = snapshot.UniqueId
        };

        /// <summary>
        /// Device must be set before this is called, because its CreateSnapshot is invoked without
        /// a null check. The arguments are positional, so their order must follow the snapshot
        /// constructor's parameters.
        /// </summary>
        public LoraInterfaceSnapshot CreateSnapshot() =>
            new(UniqueId,
                SlotNumber,
                this.Device.CreateSnapshot(),
                Region,
                DataRate,
                AdaptiveMode,
                ConfirmDataTransfer,
                NotifyOnPowerFail,
                Timeout,
                ActivationType,
                DeviceAddress,
                NetworkSessionKey,
                ApplicationSessionKey,
                ApplicationId,
                DeviceId,
                EncryptingKey);
    }
}
