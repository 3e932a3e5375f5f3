/*
 * Keeps the project's setting models in one in-memory list and answers queries over it by type.
 * Most lookups filter with OfType, so they match derived types and interfaces, while the
 * type-based add and remove-all compare exact runtime types. Lookups expecting a single instance
 * use SingleOrDefault and throw when the list holds two matches.
 */
using Jalmenex.ExternalInterfaces;
using Jalmenex.ExternalInterfaces.Interfaces;
using Jalmenex.General.UnitOfWork;
using Jalmenex.ProgrammableRelay.Interfaces;
using ProgramRelayFBD.DomainLayer;
using ProgramRelayFBD.DomainLayer.ContainersVer2;
using ProgramRelayFBD.DomainLayer.ContainersVer2.Model;
using System;
using System.Collections.Generic;
using System.Linq;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters
{
    // Для проверки:
    // - наличия ЕДИНСТВЕННОЙ копии модели класса (например UpdateRate)
    // - наличия определенного типа модели (например, Modbus-модуля)
    public class ProjectSettingsModelRepository : IProjectSettingsModelRepository
    {
        private readonly List<IModelInfo> _modelInfos;

        public ProjectSettingsModelRepository() => _modelInfos = new List<IModelInfo>();

        /// <summary>
        /// Duplicates are accepted. With a session, a rollback removes the model again (its first
        /// equal entry).
        /// </summary>
        public void Add(IModelInfo modelInfo, ISession? session = null)
        {
            _modelInfos.Add(modelInfo);
            session?.RegisterRollbackAction(() => _modelInfos.Remove(modelInfo));
        }

        /// <summary>
        /// Compares exact runtime types, so an instance of a subclass counts as a new type and is
        /// still added; this add is never tied to a session.
        /// </summary>
        public void AddIfNotExistByType(IModelInfo model)
        {
            Type modelType = model.GetType();

            if (_modelInfos.All(item => item.GetType() != modelType))
            {
                Add(model);
            }
        }

        public IEnumerable<IModelInfo> GetAll() => _modelInfos;

        /// <summary>
        /// Gives default when nothing matches and throws InvalidOperationException when more than
        /// one does, which is how a second copy of a single-instance model surfaces.
        /// </summary>
        public TModel? GetOnlyOneModel<TModel>()
            where TModel : IModelInfo => _modelInfos.OfType<TModel>()
            .SingleOrDefault();

        /// <summary>
        /// Uses is, so subclasses of MappingParameterStoreModel are removed as well, unlike
        /// RemoveAllByType.
        /// </summary>
        public void RemoveMappingParameterModels() =>
            _modelInfos.RemoveAll(item => item is MappingParameterStoreModel);

        public void RemoveAllByType(Type modelType) => _modelInfos.RemoveAll(item => item.GetType() == modelType);

        /// <summary>
        /// Removes only the first equal entry if the same model was added twice.
        /// </summary>
        public void Remove(IModelInfo model) => _modelInfos.Remove(model);

        public void Clear() => _modelInfos.Clear();

        public bool Contains(IModelInfo modelInfo) => _modelInfos.IndexOf(modelInfo) >= 0;

        public IEnumerable<IDeviceModuleModelInfo> GetDeviceExtensionModels() =>
            _modelInfos.OfType<IDeviceModuleModelInfo>();

        public IDeviceModuleModelInfo? GetDeviceExtensionModelById(Guid deviceExtensionModelUId) =>
            _modelInfos.OfType<IDeviceModuleModelInfo>()
                .SingleOrDefault(item => Equals(item.UniqueId, deviceExtensionModelUId));

        public DeviceModel? GetMainDeviceInstance() => _modelInfos.OfType<DeviceModel>()
            .SingleOrDefault();

        public IDeviceInstance? GetDeviceInstancelById(Guid deviceInstanceUId) =>
            _modelInfos.OfType<IDeviceInstance>()
                .SingleOrDefault(item => Equals(item.UniqueId, deviceInstanceUId));

        public IEnumerable<IDeviceInstance> GetAllDeviceInstances() => _modelInfos.OfType<IDeviceInstance>();

        /// <summary>
        /// These three queries go through GetAllModelInfos on the list instead of filtering the
        /// list directly.
        /// </summary>
        public IEnumerable<IRs485DeviceInfo> GetRs485Devices() =>
            _modelInfos.GetAllModelInfos()
                .OfType<IRs485DeviceInfo>();

        public IEnumerable<IModbusDevice> GetAllModbusDevices() =>
            _modelInfos.GetAllModelInfos()
                .OfType<IModbusDevice>();

        public IEnumerable<IModbusProtocolInterfaceInfo> GetModbusProtocolInterfaces() =>
            _modelInfos.GetAllModelInfos()
                .OfType<IModbusProtocolInterfaceInfo>();

        public IScreenModel? GetScreenModel() => _modelInfos.OfType<IScreenModel>()
            .SingleOrDefault();

        public IAlgorithmModelProperties? GetAlgorithmModelProperties() =>
            _modelInfos.OfType<IAlgorithmModelProperties>()
                .SingleOrDefault();
    }
}
