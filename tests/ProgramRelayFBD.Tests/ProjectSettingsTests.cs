/*
 * Tests of the project-settings model repository and of the remote-device repository built on it:
 * models added only when no model of the same exact type is present, models added in a session
 * removed by its rollback, and remote variables dropped when the project variable they poll into
 * is removed. Model is a bare IModelInfo and OtherModel a subclass of it, which tells exact type
 * from assignable type; Session collects rollback actions and runs them in the order they were
 * registered.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Jalmenex.ExternalInterfaces;
using Jalmenex.ExternalInterfaces.Interfaces;
using Jalmenex.General.UnitOfWork;
using Jalmenex.ProgrammableRelay;
using ProgramRelayFBD.DomainLayer.ContainersVer2.Master;
using ProgramRelayFBD.InfrastructureLayer.Adapters;
using ProgramRelayFBD.InfrastructureLayer.Adapters.ContainersVer2.Master;
using Xunit;

namespace ProgramRelayFBD.Tests
{
    public class ProjectSettingsTests
    {
        private class Model : IModelInfo
        {
            public bool IsModified { get; set; }

            public IModelInfo ParentModelInfo => null;

            public INodeContainer CreateNodeContainer(IModuleHost host) => null;

            public IEnumerable<IParameter> GetDeviceParameters(IDeviceParameterFactory parameterFactory) => Enumerable.Empty<IParameter>();

            public IList<IModelInfo> GetModelChildren() => new List<IModelInfo>();
        }

        private sealed class OtherModel : Model
        {
        }

        private sealed class Session : ISession
        {
            /// <summary>
            /// Actions run in registration order and stay in the list after Rollback.
            /// </summary>
            private readonly List<Action> _rollbackActions = new List<Action>();

            public void RegisterRollbackAction(Action rollbackAction) => _rollbackActions.Add(rollbackAction);

            public void Rollback() => _rollbackActions.ForEach(action => action());
        }

        [Fact]
        public void A_model_is_added_by_type_only_when_the_project_has_none_of_that_exact_type()
        {
            var repository = new ProjectSettingsModelRepository();
            var first = new Model();
            repository.AddIfNotExistByType(first);

            // Same exact type as first, so it is not added; OtherModel is added though it derives
            // from Model.
            repository.AddIfNotExistByType(new Model());
            var other = new OtherModel();
            repository.AddIfNotExistByType(other);

            Assert.Equal(new IModelInfo[] { first, other }, repository.GetAll());
            // The test expects GetOnlyOneModel<Model> to throw here, with first and other both
            // present.
            Assert.Throws<InvalidOperationException>(() => repository.GetOnlyOneModel<Model>());
        }

        [Fact]
        public void Rolling_back_the_session_removes_only_the_model_added_in_it()
        {
            var repository = new ProjectSettingsModelRepository();
            var kept = new Model();
            // Added outside a session, so no rollback removes it.
            repository.Add(kept);
            var session = new Session();
            // Added in the session, which registers the action that Rollback runs to remove it.
            repository.Add(new Model(), session);

            session.Rollback();

            Assert.Equal(new IModelInfo[] { kept }, repository.GetAll());
        }

        [Fact]
        public void A_variable_removed_from_the_project_leaves_the_remote_devices_that_polled_into_it()
        {
            var devices = new RemoteSlaveDeviceRepository(new ProjectSettingsModelRepository());
            var device = new RemoteSlaveDeviceModel(Guid.NewGuid(), null);
            devices.Add(device);
            var projectVariableUId = Guid.NewGuid();
            // polled points at the project variable being removed, other at an unrelated one.
            var polled = new RemoteVariableModel(Guid.NewGuid(), device, VariableType.Int16, default, default) { VariableId = projectVariableUId };
            var other = new RemoteVariableModel(Guid.NewGuid(), device, VariableType.Int16, default, default) { VariableId = Guid.NewGuid() };
            device.AddVariableModel(polled);
            device.AddVariableModel(other);

            // Only remote variables whose VariableId equals this uid are removed; the device and
            // its other variables stay.
            new RemoveVariableFromRemoteDevice(devices).Remove(projectVariableUId);

            Assert.Equal(new IModbusDeviceVariable[] { other }, device.GetDeviceVariables());
        }
    }
}
