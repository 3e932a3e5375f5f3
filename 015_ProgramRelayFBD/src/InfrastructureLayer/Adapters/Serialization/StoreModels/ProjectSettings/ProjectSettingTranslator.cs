/*
 * Translates between project-setting store records and the domain model objects exposed as
 * IModelInfo. The general From dispatches on the concrete store type, builds a snapshot from the
 * record and wraps it in the matching model. Where a model needs them, it adds presenter
 * factories, the device, or a network-variable function manager. To goes the other way, starting
 * from each model's snapshot. RS-485 interfaces and devices choose an old or current model class
 * by the record's Version, and LoRa interfaces need the LoRa description from the device family. A
 * type that no arm recognises throws NotSupportedException naming that type.
 */
using System;
using System.Linq;
using Jalmenex.DeviceModules.Models;
using Jalmenex.ExternalInterfaces;
using Jalmenex.InterfaceLora.Domain;
using Jalmenex.InterfaceLora.Infrastructure.Details;
using Jalmenex.InterfaceRs485;
using Jalmenex.InterfaceRs485.Models;
using Jalmenex.ProgrammableRelay;
using Jalmenex.ProgrammableRelay.Series200;
using Jalmenex.SymbolScreen.Enums;
using Jalmenex.SymbolScreen.Factories;
using Jalmenex.SymbolScreen.Models;
using ProgramRelayFBD.DomainLayer.ContainersVer2.Master;
using ProgramRelayFBD.DomainLayer.ContainersVer2.Model;
using ProgramRelayFBD.DomainLayer.Entities;
using ProgramRelayFBD.Factories;
using ProgramRelayFBD.InfrastructureLayer.Adapters.ContainersVer2.Serialization.StoreModels;
using ProgramRelayFBD.InfrastructureLayer.Adapters.Serialization.ExtensionModules;
using ProgramRelayFBD.InfrastructureLayer.Adapters.Serialization.StoreModels.DeviceInterfaces;
using ProgramRelayFBD.InfrastructureLayer.Adapters.Serialization.StoreModels.Master;
using ProgramRelayFBD.Models;
using MappingParameterStoreModel = ProgramRelayFBD.DomainLayer.ContainersVer2.Model.MappingParameterStoreModel;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.Serialization.StoreModels.ProjectSettings
{
    public sealed class ProjectSettingTranslator
    {
        #region Методы

        /// <summary>
        /// Arms are tested from top to bottom against the concrete store type. getFunctionManager
        /// is called only for remote device records, once per record. device is used only by the
        /// date-time arm, and deviceDescription only by the LoRa arm. A null storeModel matches no
        /// type pattern, so it reaches the default arm, where GetType() throws
        /// NullReferenceException.
        /// </summary>
        internal static IModelInfo From(BaseProjectSettingStoreModel storeModel, Device device,
            Func<NetworkVariableFunctionManager> getFunctionManager, DeviceDescription deviceDescription)
        {
            return storeModel switch
            {
                MainDeviceStoreModel m => new DeviceModel(m.CreateDeviceSnapshot()),
                DateTimeStoreModel m => new DateTimeModel(snapshot: m.CreateDateTimeSnapshot(),
                    new DeviceDateTimePresenterFactory(device: device)),
                MappingParametersStoreModel m => m.CreateMappingParameterModel(),
                Rs485InterfaceStoreModel m => From(m),
                LoraInterfaceStoreModel m => From(storeModel: m, deviceDescription: deviceDescription),
                RemoteDeviceStoreModel m => new RemoteSlaveDeviceModel(snapshot: m.CreateDeviceSnapshot(),
                    networkVariableFunctionManager: getFunctionManager()),
                SymbolScreenStoreModel m => new SymbolScreenModel(snapshot: m.CreateSymbolScreenSnapshot(),
                    new PresenterFactory()),
                AlgorithmPropertiesStoreModel m => new AlgorithmPropertiesModel(snapshot: m.CreateAlgorithmPropertiesSnapshot()),
                DeviceModuleStoreModel m => DeviceModuleModel.FromSnapshot(m.CreateDeviceModuleModelSnapshot()),
                DeviceExtensionStoreModel m => new DeviceExtensionModel(snapshot: m.CreateDeviceExtensionModelSnapshot()),
                InputFilterStoreModel m => new InputFilterModel(){ValueTime = m.ValueTime},
                _ => throw new NotSupportedException(message: storeModel.GetType().FullName)
            };
        }

        /// <summary>
        /// Builds an RS-485 variable by casting the stored integers back to VariableType,
        /// Rs485ReadFunction and Rs485WriteFunction and copying every other field unchanged.
        /// deviceMode comes from the caller, not from the record. Enum.ToObject keeps integers that
        /// lie outside the enum as they are.
        /// </summary>
        internal static Rs485VariableModel From(Rs485VariableStoreModel m, Rs485Mode deviceMode)
        { 
            return Rs485VariableModel.FromSnapshot(snapshot: new Rs485VariableSnapshot(uniqueId: m.UniqueId, name: m.Name,
                    dataType: (VariableType)Enum.ToObject(enumType: typeof(VariableType), m.DataType),
                    register: m.Register, registerCount: m.RegisterCount, bitNumber: m.BitNumber,
                    readFunction: (Rs485ReadFunction)Enum.ToObject(enumType: typeof(Rs485ReadFunction),
                        m.ReadFunction),
                    writeFunction: (Rs485WriteFunction)Enum.ToObject(enumType: typeof(Rs485WriteFunction),
                        m.WriteFunction), startReadingVariable: m.StartReadingVariable,
                    startWritingVariable: m.StartWritingVariable, rwStatusVariable: m.RwStatusVariable,
                    comment: m.Comment,
                    ownerDeviceId: m.OwnerDeviceId, writedVariableToChanged: m.WritedVariableToChanged),
                deviceMode: deviceMode);
        }

        /// <summary>
        /// Inverse of the general From, so each arm should map back to a record type that From
        /// accepts. MappingParameterStoreModel here is the domain type aliased at the top, and
        /// InputFilterModel is likewise passed as is. Both RS-485 interface model classes go
        /// through the same Rs485InterfaceStoreModel.From. Which class comes back on load depends
        /// on the Version that record holds.
        /// </summary>
        internal static BaseProjectSettingStoreModel To(IModelInfo modelInfo)
        {
            return modelInfo switch
            {
                DeviceModel m => MainDeviceStoreModel.From(m.CreateSnapshot()),
                DateTimeModel m => DateTimeStoreModel.From(m.CreateSnapshot()),
                MappingParameterStoreModel m => MappingParametersStoreModel.From(m),
                InterfaceRs485Model m => Rs485InterfaceStoreModel.From(m.CreateSnapshot()),
                OldInterfaceRs485Model m => Rs485InterfaceStoreModel.From(m.CreateSnapshot()),
                InterfaceLoraModel m => LoraInterfaceStoreModel.From(m.CreateSnapshot()),
                RemoteSlaveDeviceModel m => RemoteDeviceStoreModel.From(m.CreateSnapshot()),
                SymbolScreenModel m => SymbolScreenStoreModel.From(m.CreateSnapshot()),
                AlgorithmPropertiesModel m => AlgorithmPropertiesStoreModel.From(m.CreateSnapshot()),
                DeviceModuleModel m => DeviceModuleStoreModel.From(m.CreateSnapshot()),
                DeviceExtensionModel m => DeviceExtensionStoreModel.From(m.CreateSnapshot()),
                InputFilterModel m => InputFilterStoreModel.From(m),
                _ => throw new NotSupportedException(message: modelInfo.GetType().FullName)
            };
        }

        /// <summary>
        /// Version 1 yields the older RS-485 device model and version 2 the current one, each with
        /// a new presenter factory. Any other version, including 0, throws NotSupportedException.
        /// </summary>
        internal static IModelInfo From(Rs485DeviceStoreModel m)
        {
            return m.Version switch
            {
                1 => new OldRs485DeviceModel(snapshot: m.CreateDeviceSnapshot(),
                    new Rs485DevicePresenterFactory()),
                2 => new Rs485DeviceModel(snapshot: m.CreateDeviceSnapshot(),
                    new Rs485DevicePresenterFactory()),
                _ => throw new NotSupportedException()
            };
        }

        /// <summary>
        /// The interface model class is chosen by the record's Version: 1 gives
        /// OldInterfaceRs485Model and 2 gives InterfaceRs485Model. Other values throw.
        /// </summary>
        private static IModelInfo From(Rs485InterfaceStoreModel m)
        {
            return m.Version switch
            {
                1 => new OldInterfaceRs485Model(
                    snapshot: m.CreateInterfaceSnapshot(),
                    new InterfaceRs485PresenterFactory()),
                2 => new InterfaceRs485Model(
                    snapshot: m.CreateInterfaceSnapshot(),
                    new InterfaceRs485PresenterFactory()),
                _ => throw new NotSupportedException()
            };
        }

        private static IModelInfo From(LoraInterfaceStoreModel storeModel, DeviceDescription deviceDescription)
        {
            // Takes the first LoRa interface description listed by the device family obtained
            // through To<Series200System>(). If the family lists none, loading fails with
            // InvalidOperationException.
            LoraInterfaceDescription description =
                deviceDescription.DeviceFamily.To<Series200System>().DeviceInterfaces.OfType<LoraInterfaceDescription>()
                    .FirstOrDefault() ?? throw new InvalidOperationException();
            
            // The description's HasFixedSlotNumber is handed to the table container factory. The
            // device container factory takes no arguments.
            return new InterfaceLoraModel(snapshot: storeModel.CreateSnapshot(),
                loraInterfaceDescription: description,
                loraTableFactory: new InterfaceLoraContainerFactory(description.HasFixedSlotNumber),
                loraDeviceFactory: new LoraDeviceContainerFactory());
        }


        #endregion
    }
}
