/*
 * Keeps mapping parameters as snapshots inside one MappingParameterStoreModel held by the project
 * settings model repository, keyed by variable unique id. Each method fetches that store model
 * again and treats its absence as empty, so loads return null or an empty sequence and removal
 * does nothing. Store creates the store model around the first snapshot and adds it to the
 * repository. Later calls add the snapshot to the existing model and raise ProjectModifiedEvent.
 * Lookup by real address first resolves the variable; for an additional variable it follows the
 * link and uses the variable it points to.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using DomainTemplates;

using Jalmenex.ExternalInterfaces.DomainEvents;
using Jalmenex.ProgrammableRelay;

using ProgramRelayFBD.DomainLayer;
using ProgramRelayFBD.DomainLayer.ContainersVer2;
using ProgramRelayFBD.DomainLayer.ContainersVer2.Master;
using ProgramRelayFBD.DomainLayer.ContainersVer2.Model;
using IVariableInfoRepository = ProgramRelayFBD.DomainLayer.ContainersVer2.IVariableInfoRepository;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.ContainersVer2
{
    public sealed class MappingParameterRepository : IMappingParameterRepository
    {
        private readonly IProjectSettingsModelRepository _projectSettingsModelRepo;

        public MappingParameterRepository(IProjectSettingsModelRepository deviceAdjustmentOptionsRepo)
        {
            // A null repository is rejected here, so the other methods never check the field for
            // null.
            _projectSettingsModelRepo = deviceAdjustmentOptionsRepo ?? throw new ArgumentNullException(nameof(deviceAdjustmentOptionsRepo));
        }

        public void RemoveByVariableUniqueId(Guid variableId)
        {
            // When no store model exists yet there is nothing to remove, and the call does
            // nothing.
            _projectSettingsModelRepo.GetOnlyOneModel<MappingParameterStoreModel>()
                ?.RemoveSnapshotByVariable(variableId);
        }

        public MappingParameter LoadByVariableUniqueId(Guid variableId)
        {
            var storeModel = _projectSettingsModelRepo.GetOnlyOneModel<MappingParameterStoreModel>();
            var snapshot = storeModel
                ?.GetSnapshots().FirstOrDefault(item => Equals(item.VariableInfoUniqueId, variableId));
            return snapshot == null ? null : new MappingParameter(snapshot);
        }

        public MappingParameter LoadByRealVariableAddress(VariableLocation variableLocation,
            IVariableInfoRepository variableInfoRepo, ProgramCode program)
        {
            var variableInfo = variableInfoRepo.GetByRealVariableLocation(variableLocation, program);
            if (variableInfo == null)
            {
                return null;
            }

            // If the resolved variable is a BaseAdditionalVariable, the parameter is looked up
            // under its LinkedVariableUId instead of its own UniqueId. The additional variable
            // therefore shares the linked variable's mapping parameter.
            var variableUId = (variableInfo is BaseAdditionalVariable linkedVariableInfo)
                ? linkedVariableInfo.LinkedVariableUId
                : variableInfo.UniqueId;

            return LoadByVariableUniqueId(variableUId);
        }

        public IEnumerable<string> LoadParameterNames()
        {
            return _projectSettingsModelRepo.GetOnlyOneModel<MappingParameterStoreModel>()
                ?.GetSnapshots().Select(item => item.Name) ?? Enumerable.Empty<string>();
        }

        public void Store(Guid variableId, MappingParameter parameter)
        {
            // An empty Guid cannot key a snapshot and is rejected before the store model is
            // touched.
            if (variableId == default(Guid))
            {
                throw new InvalidOperationException();
            }

            var storeModel = _projectSettingsModelRepo.GetOnlyOneModel<MappingParameterStoreModel>();
            var snapshot = parameter.CreateSnapshot(variableId);
            // The first Store creates the store model holding just this snapshot and returns
            // early. Because of that early return, ProjectModifiedEvent is raised only on the path
            // below.
            if (storeModel == null)
            {
                storeModel = new MappingParameterStoreModel(Enumerable.Repeat(snapshot, 1));
                _projectSettingsModelRepo.Add(storeModel, null);
                return;
            }

            storeModel.AddSnapshot(snapshot);
            DomainEvents.Raise(new ProjectModifiedEvent());
        }

        public void Clear()
        {
            _projectSettingsModelRepo.RemoveMappingParameterModels();
        }

        public bool ContainsByVariableUniqueId(Guid variableGuid)
        {
            var storeModel = _projectSettingsModelRepo.GetOnlyOneModel<MappingParameterStoreModel>();
            // Returns true only when a store model exists and at least one snapshot has this
            // variable id.
            return storeModel?.GetSnapshots().FirstOrDefault(item => Equals(item.VariableInfoUniqueId, variableGuid)) != null;
        }

        public IEnumerable<string> LoadUniqueParameterPaths()
        {
            return _projectSettingsModelRepo.GetOnlyOneModel<MappingParameterStoreModel>()
                ?.GetSnapshots().Select(item => item.Path).Where(path => !string.IsNullOrWhiteSpace(path)).Distinct()
                ?? Enumerable.Empty<string>();
        }

        public IEnumerable<MappingParameterSnapshot> LoadParametersWithEnumMappingType()
        {
            return _projectSettingsModelRepo.GetOnlyOneModel<MappingParameterStoreModel>()
                ?.GetSnapshots().Where(parameter =>
                    parameter.MappingType == Jalmenex.DeviceContainersVer2.ValueObjects.MappingTypeEnum.Enum)
                ?? Enumerable.Empty<MappingParameterSnapshot>();
        }
    }
}
