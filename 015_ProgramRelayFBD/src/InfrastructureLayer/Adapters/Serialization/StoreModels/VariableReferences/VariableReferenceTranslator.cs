/*
 * Translates in both directions between stored external variable references and domain reference
 * descriptors, with one case for each of three kinds: container, variable-as-command and slave
 * device. From needs the three repositories given to the constructor, because each domain
 * FromSnapshot call receives one of them. To is static and needs none, because it only reads
 * snapshots from the domain object. Any other type ends in NotSupportedException carrying the
 * type's full name.
 */
using System;
using JetBrains.Annotations;
using Jalmenex.ProgrammableRelay;
using ProgramRelayFBD.ApplicationLayer.ContainersVer2;
using ProgramRelayFBD.DomainLayer;
using ProgramRelayFBD.DomainLayer.ContainersVer2.Master;
using ProgramRelayFBD.DomainLayer.ContainersVer2.References;
using ProgramRelayFBD.DomainLayer.ContainersVer2.References.Master;
using ProgramRelayFBD.InfrastructureLayer.Adapters.ContainersVer2.Serialization.StoreModels.VariableReferences;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.Serialization.StoreModels.VariableReferences
{
  internal sealed class VariableReferenceTranslator
  {
    private readonly IProjectSettingsModelRepository _projectSettingsModelRepo;

    private readonly IRemoteVariableModelRepository _remoteVariableModelRepo;

    private readonly IRemoteSlaveDeviceRepository _remoteSlaveDeviceModelRepository;

    public VariableReferenceTranslator(IProjectSettingsModelRepository projectSettingsModelRepo,
                                            IRemoteVariableModelRepository remoteVariableModelRepo,
                                          IRemoteSlaveDeviceRepository remoteSlaveDeviceModelRepository)
    {
      this._projectSettingsModelRepo = projectSettingsModelRepo;
      this._remoteVariableModelRepo = remoteVariableModelRepo;
      this._remoteSlaveDeviceModelRepository = remoteSlaveDeviceModelRepository;
    }

    /// <summary>
    /// A null storeModel matches no case and then throws NullReferenceException at GetType; NotNull
    /// is only an annotation and performs no check.
    /// </summary>
    public BaseReferenceToVariableDescriptor From([NotNull] BaseExternalVariableReferenceStoreModel storeModel)
    {
      switch (storeModel)
      {
        case VariableReferenceFromContainerStoreModel refWithContainerStoreModel:
          {
            // Each call builds new instance-name and parameter-path services over the project
            // settings repository.
            var refWithContainer = VariableReferenceFromContainer.FromSnapshot(refWithContainerStoreModel.CreateVariableReferenceFromContainerSnapshot(),
                                                                    new GenerateContainerInstanceNameService(_projectSettingsModelRepo),
                                                                    new GenerateContainerParameterPathService(_projectSettingsModelRepo));

            return refWithContainer;
          }

        case VariableAsCommandReferenceFromVariableStoreModel refWithVariableCommand:
          {
            // Only the remote variable repository is passed here; the other two are unused by this
            // case.
            var refToCommandlRelatedToVariable = VariableAsCommandReferenceFromVariable.FromSnapshot(refWithVariableCommand.CreateReferenceSnapshot(), this._remoteVariableModelRepo);

            return refToCommandlRelatedToVariable;
          }

        case VariableReferenceFromSlaveDeviceStoreModel refWithRemoteDeviceStoreModel:
          {
            // Slave device references resolve through the remote slave device repository alone.
            var refWithRemoteDevice = VariableReferenceFromSlaveDevice.FromSnapshot(refWithRemoteDeviceStoreModel.CreateReferenceSnapshot(), this._remoteSlaveDeviceModelRepository);

            return refWithRemoteDevice;
          }
      }

      throw new NotSupportedException(storeModel.GetType().FullName);
    }

    /// <summary>
    /// To mirrors From case for case, so a new reference kind has to be added to both switches or
    /// it fails with NotSupportedException.
    /// </summary>
    public static BaseExternalVariableReferenceStoreModel To(BaseReferenceToVariableDescriptor reference)
    {
      switch (reference)
      {
        case VariableReferenceFromContainer refWithContainer:
          {
            // Container references use CreateSnapshotVer2, the form that
            // VariableReferenceFromContainerStoreModel.From accepts.
            var refWithContainerStoreModel = VariableReferenceFromContainerStoreModel.From(refWithContainer.CreateSnapshotVer2());

            return refWithContainerStoreModel;
          }

        case VariableAsCommandReferenceFromVariable refVariableCommand:
          {
            // The CreateSnapshot result is cast to the specific snapshot type; if it returns any
            // other type, InvalidCastException is thrown.
            var refToCommandlRelatedToVariable = VariableAsCommandReferenceFromVariableStoreModel.From((VariableAsCommandReferenceFromVariableSnapshot)refVariableCommand.CreateSnapshot()); ;

            return refToCommandlRelatedToVariable;
          }

        case VariableReferenceFromSlaveDevice refRemoteDevice:
          {
            // The same explicit cast applies here, to VariableReferenceFromSlaveDeviceSnapshot.
            var refWithRemoteDeviceStoreModel = VariableReferenceFromSlaveDeviceStoreModel.From((VariableReferenceFromSlaveDeviceSnapshot)refRemoteDevice.CreateSnapshot()); ;

            return refWithRemoteDeviceStoreModel;
          }
      }

      throw new NotSupportedException(reference.GetType().FullName);
    }
  }
}
