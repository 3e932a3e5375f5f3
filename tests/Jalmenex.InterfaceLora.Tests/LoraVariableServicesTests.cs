/*
 * Tests the LoRa device's variable services against one device built in the constructor, with a
 * TestHost standing in for the program. The services cover adding, duplicating, replicating,
 * deleting, mode, type, status variable and validation. Each test seeds variables through
 * AddVariable and runs a service or the presenter facade. It then checks the device, the messages
 * the host recorded and the domain events captured by Record. xUnit creates a new instance for
 * every test, so each test starts with a fresh host and an empty device.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DomainTemplates;
using Jalmenex.General;
using Jalmenex.InterfaceLora.Application;
using Jalmenex.InterfaceLora.Application.BoundaryObjects;
using Jalmenex.InterfaceLora.Application.Commands;
using Jalmenex.InterfaceLora.Domain;
using Jalmenex.InterfaceLora.Infrastructure.Adapters;
using Jalmenex.InterfaceLora.Infrastructure.Details;
using Jalmenex.InterfaceLora.Properties;
using Jalmenex.ProgrammableRelay;
using Jalmenex.ProgrammableRelay.Events;
using Xunit;

namespace Jalmenex.InterfaceLora.Tests
{
    public sealed class LoraVariableServicesTests
    {
        private readonly TestHost _host = new TestHost();
        private readonly LoraDeviceModel _device;

        public LoraVariableServicesTests()
        {
            // The interface and its device as the module's CreateDefaultInterface makes them: a
            // buffer of ten registers from 100.
            var interfaceModel = new InterfaceLoraModelFactory().CreateModel(0, true, null, new NetParameters());
            _host.AddInterfaceInfo(interfaceModel);
            // The device has address 1 and ten registers starting at 100, so usable registers are
            // 100 to 109.
            _device = new LoraDeviceModel(interfaceModel, null, new RegisterAddressRange(100, 10), 1);
            _host.AddDeviceInfo(_device);
        }

        private AddNewVariableService AddService() =>
            new AddNewVariableService(_device, new RegisterAddressPool(), new VariableNameGenerator(), _host);

        /// <summary>
        /// Adds straight to the device, bypassing the services, so IsModified is still false
        /// afterwards, as the exhaustion test relies on. Only a count of 2 changes the type, to
        /// Float32, which takes two registers. Any other count keeps the default type, BOOL per the
        /// type test, with one register.
        /// </summary>
        private LoraVariableModel AddVariable(string name, uint register, int registerCount = 1)
        {
            var variable = new LoraVariableModel(name, register, _device);
            if (registerCount == 2)
                variable.Type = VariableType.Float32;
            _device.AddVariableModel(variable);
            return variable;
        }

        /// <summary>
        /// The handler for T is registered only inside the using block. Only events raised while
        /// the action runs are collected, and the registration is disposed even if the action
        /// throws.
        /// </summary>
        private static List<T> Record<T>(Action action) where T : DomainEvent
        {
            var events = new List<T>();
            using (DomainEvents.RegisterHandler<T>(events.Add))
            {
                action();
            }

            return events;
        }

        [Fact]
        public void AddingAVariable_TakesTheFirstFreeRegisterAndTheSmallestFreeName()
        {
            // Registers 100 and 101 are taken and the number 2 is unused. The new variable should
            // therefore get register 102 and the name Lora2_R, filling the gap rather than taking
            // Lora4.
            AddVariable("Lora1_R", 100);
            AddVariable("Lora3_W", 101);

            var result = AddService().Create();

            Assert.True(result.IsSuccess);
            var variable = _device.Variables.Last();
            Assert.Equal("Lora2_R", variable.Name);
            Assert.Equal(102u, variable.Register);
            Assert.Equal(VariableMode.Read, variable.Mode);
            Assert.Equal(variable.VariableId, result.Value.VariableId);
            Assert.True(_device.IsModified);
            // Creating a variable must not add a second device; the interface still has exactly
            // this one child.
            Assert.Same(_device, Assert.Single(_host.Interfaces).GetModelChildren().Single());
        }

        [Fact]
        public void AddingAVariable_WhenNoRegisterIsFree_ShowsAMessageAndChangesNothing()
        {
            // Five Float32 variables at 100, 102, 104, 106 and 108 take two registers each and
            // cover 100 to 109 completely.
            for (uint register = 100; register < 110; register += 2)
                AddVariable("V" + register, register, 2);

            var result = AddService().Create();

            Assert.False(result.IsSuccess);
            Assert.Equal(5, _device.Variables.Count);
            Assert.False(_device.IsModified);
            // The failure reaches the user through the host's ShowMessage, which TestHost records.
            Assert.Equal(Jalmenex.ExternalInterfaces.Properties.Resources.AddressRangeExhaused, Assert.Single(_host.Messages));
        }

        [Fact]
        public void DuplicatingAVariable_GivesACopyWithAnIndexedNameAndAFreeRegister()
        {
            // A Float32 at 100 occupies 100 and 101, so the copy's first free start is 102. The
            // index goes before the mode suffix: Pump_R becomes Pump-1_R.
            var original = AddVariable("Pump_R", 100, 2);
            original.Comment = "inlet";

            Result<Jalmenex.ExternalInterfaces.Interfaces.IModbusDeviceVariable> result = null;
            var renamed = Record<RemoteVariableNameChangedEvent>(
                () => result = new LoraDevicePresenterFacade(_device).DuplicateVariable(original));

            Assert.True(result.IsSuccess);
            var copy = result.Value;
            Assert.Equal("Pump-1_R", copy.Name);
            Assert.Equal(102u, copy.Register);
            Assert.Equal(2, copy.GetRegisterCount());
            Assert.Equal("inlet", copy.Comment);
            Assert.NotEqual(original.VariableId, copy.VariableId);
            Assert.Contains(renamed, item => item.VariableUniqueId == copy.VariableId);
            // The facade returns the copy without adding it to the device's variables.
            Assert.DoesNotContain(copy, _device.GetDeviceVariables());
        }

        [Fact]
        public void ReplicatingAVariable_AddsNumberedCopiesAtTheGivenStep()
        {
            var original = AddVariable("Temp_R", 100);
            // Busy is added after the form is built but before Replicate runs, so the service sees
            // register 104 as taken.
            var form = new TestReplicateForm(new VariableReplicationData("Temp_R", 1, 3, 2));
            AddVariable("Busy", 104);

            Result<IReadOnlyList<VariableData>> result = null;
            var renamed = Record<RemoteVariableNameChangedEvent>(() => result = new ReplicateVariableService(_device,
                new RegisterAddressPool(), new VariableNameGenerator(), _host, form).Replicate(
                new ReplicateVariableCommand(original.VariableId)));

            Assert.True(result.IsSuccess);
            Assert.Equal(new[] { "Temp1_R", "Temp2_R", "Temp3_R" }, result.Value.Select(item => item.Name));
            // 104 is taken, so the second copy moves on to 106.
            Assert.Equal(new uint[] { 102, 106, 108 }, result.Value.Select(item => item.Register));
            Assert.Equal(5, _device.Variables.Count);
            // The service raises one name-changed event per copy, three in all.
            Assert.Equal(3, renamed.Count);
            Assert.True(_device.IsModified);
            // The form is shown with a command built from the original, and the test form records
            // it.
            Assert.Equal(new ShowReplicationFormCommand("Temp_R", 1), form.Command);
        }

        [Fact]
        public void ReplicatingAVariable_IsRefusedWhenANameIsTakenOrTheRegistersRunOut()
        {
            var original = AddVariable("Temp_R", 100);
            // The first replication would create Temp2_R, which already exists, so it is refused
            // with ThereIsVariableWithSameName.
            AddVariable("Temp2_R", 101);

            var service = new ReplicateVariableService(_device, new RegisterAddressPool(), new VariableNameGenerator(), _host,
                new TestReplicateForm(new VariableReplicationData("Temp_R", 1, 3, 1)));
            Assert.False(service.Replicate(new ReplicateVariableCommand(original.VariableId)).IsSuccess);

            // Five copies two apart from 100, with 101 taken, would need 102, 104, 106, 108 and
            // 110. The last is beyond 109, so this run ends with AddressRangeExhaused.
            service = new ReplicateVariableService(_device, new RegisterAddressPool(), new VariableNameGenerator(), _host,
                new TestReplicateForm(new VariableReplicationData("Copy_R", 1, 5, 2)));
            Assert.False(service.Replicate(new ReplicateVariableCommand(original.VariableId)).IsSuccess);

            // Both refusals must leave messages in call order, add no variable and leave the
            // device unmodified.
            Assert.Equal(new[] { string.Format(Resources.ThereIsVariableWithSameName, "Temp2_R"), Jalmenex.ExternalInterfaces.Properties.Resources.AddressRangeExhaused },
                _host.Messages);
            Assert.Equal(2, _device.Variables.Count);
            Assert.False(_device.IsModified);
        }

        [Fact]
        public void DeletingAVariable_RemovesItOnlyWhenTheHostLetsIt()
        {
            var variable = AddVariable("Lora1_R", 100);
            var service = new DeleteVariableService(_device, _host);

            _host.AllowRemove = false;
            Assert.False(service.DeleteByVariableId(variable.VariableId).IsSuccess);
            Assert.Contains(variable, _device.Variables);
            Assert.False(_device.IsModified);

            _host.AllowRemove = true;
            Assert.True(service.DeleteByVariableId(variable.VariableId).IsSuccess);
            Assert.Empty(_device.Variables);
            Assert.True(_device.IsModified);
        }

        [Fact]
        public void ChangingTheMode_RenamesTheVariableAndSwapsItsFunctions()
        {
            var variable = AddVariable("Lora1_R", 100);
            var service = new ChangeVariableModeService(_device, new VariableNameGenerator());

            // Switching to Write changes the suffix from _R to _W. It also moves the variable from
            // a read function to WriteMultipleRegisters; switching back restores both.
            var result = service.Change(new ChangeVariableModeCommand(variable.VariableId, VariableMode.Write));

            Assert.Equal("Lora1_W", result.Value);
            Assert.Equal("Lora1_W", variable.Name);
            Assert.Equal(VariableMode.Write, variable.Mode);
            Assert.Equal(Rs485ReadFunction.NoFunction, variable.ReadFunction);
            Assert.Equal(Rs485WriteFunction.WriteMultipleRegisters, variable.WriteFunction);

            service.Change(new ChangeVariableModeCommand(variable.VariableId, VariableMode.Read));
            Assert.Equal("Lora1_R", variable.Name);
            Assert.Equal(VariableMode.Read, variable.Mode);
        }

        [Fact]
        public void ChangingTheType_TakesTwoRegistersForAFloat_AndWaitsForTheHost()
        {
            var variable = AddVariable("Lora1_R", 100);
            // The service asks the host's CanChangeTypeVariable before changing anything. A
            // refusal returns ShouldDeleteVariableReferences as the only error and leaves the type
            // at BOOL.
            var service = new ChangeVariableTypeService(_device, _host);

            _host.AllowTypeChange = false;
            var refused = service.ChangeType(new ChangeVariableTypeCommand(variable.VariableId, VariableType.Float32));
            Assert.Equal(Resources.ShouldDeleteVariableReferences, Assert.Single(refused.Errors));
            Assert.Equal(VariableType.BOOL, variable.Type);

            _host.AllowTypeChange = true;
            var changed = Record<RemoteVariableTypeChangedEvent>(
                () => Assert.True(service.ChangeType(new ChangeVariableTypeCommand(variable.VariableId, VariableType.Float32)).IsSuccess));

            Assert.Equal(VariableType.Float32, variable.Type);
            Assert.Equal(2, variable.GetRegisterCount());
            var @event = Assert.Single(changed);
            Assert.Equal(VariableType.BOOL, @event.OldValue);
            // The event reports the new type as FloatIEEE754, while the variable itself holds
            // Float32.
            Assert.Equal(VariableType.FloatIEEE754, @event.NewValue);
        }

        [Fact]
        public void ChangingTheStatusVariable_LinksTheChosenVariable_AndKeepsTheOldOneOnCancel()
        {
            // TestHost.SelectVariableDescriptor returns SelectedVariable, so null acts as a
            // cancelled choice.
            var service = new ChangeVariableService(_device, _host);
            var chosen = new TestVariable();

            _host.SelectedVariable = chosen;
            Assert.True(service.ChangeStatusVariable().IsSuccess);
            Assert.Same(chosen, _device.StatusVariable);
            // Linking adds exactly one reference on the chosen variable, with the device as its
            // target.
            Assert.True(Assert.Single(chosen.References).EqualsTarget(_device));

            _host.SelectedVariable = null;
            Assert.False(service.ChangeStatusVariable().IsSuccess);
            Assert.Same(chosen, _device.StatusVariable);
            // After a cancel, the device and its snapshot still carry the variable chosen earlier.
            Assert.Equal(chosen.UniqueId, _device.CreateSnapshot().StatusVariableId);
        }

        [Fact]
        public void AnAddressOutOfTheDeviceRange_IsRefusedWithTheRangeItMustKeepTo()
        {
            // A Float32 at 100 needs two registers, so its highest valid start is 108. Starting at
            // 109 would need 110, which lies outside 100 to 109.
            var variable = AddVariable("Lora1_R", 100, 2);

            var result = new LoraDevicePresenterFacade(_device).ValidateParameter(variable, "109",
                Jalmenex.ExternalInterfaces.Interfaces.ModbusVariableValidatingParameter.VariableAddress);

            Assert.Equal(string.Format(Resources.ValueRange, 100, 108), result.Message);
            Assert.Contains("100", result.Message);
            Assert.Contains("108", result.Message);
        }

        [Fact]
        public void TheReferencesOfLinkedVariables_GiveWhereInTheInterfaceTheyAreUsed()
        {
            var variable = AddVariable("Temp_R", 100);
            var deviceStatus = new TestVariable();
            var variableStatus = new TestVariable();

            _device.StatusVariable = deviceStatus;
            variable.StatusVariable = variableStatus;

            // The device's status link reports a path under the interface's parameters ending in
            // ConnectionStatus. A variable's status link inserts the variable's name before
            // Status.
            Assert.Equal($"{Resources.InterfaceType} / {Resources.Parameters} / {Resources.ConnectionStatus}",
                Assert.Single(deviceStatus.References).GetPath());
            Assert.Equal($"{Resources.InterfaceType} / {Resources.Parameters} / Temp_R / {Resources.Status}",
                Assert.Single(variableStatus.References).GetPath());
        }

        [Fact]
        public void Validation_ReportsOverlappingAndOutOfRangeRegistersWithinOneMode()
        {
            // A (Float32 at 100) covers 100 and 101, so B at 101 overlaps it. C shares 100 but is
            // switched to Write, and only variables in the same mode are compared. D at 109 needs
            // 110, which is out of range.
            var wide = AddVariable("A", 100, 2);
            var overlapped = AddVariable("B", 101);
            var written = AddVariable("C", 100);
            new ChangeVariableModeService(_device, new VariableNameGenerator())
                .Change(new ChangeVariableModeCommand(written.VariableId, VariableMode.Write));
            var tooFar = AddVariable("D", 109, 2);

            var invalid = new ValidateDeviceVariablesService().Validate(_device).ToList();

            Assert.Contains(wide.VariableId, invalid);
            Assert.Contains(overlapped.VariableId, invalid);
            Assert.Contains(tooFar.VariableId, invalid);
            Assert.DoesNotContain(written.VariableId, invalid);
        }

        [Fact]
        public void TheHostsTable_SwitchesTheModeThroughTheFunctions_AndChecksAddresses()
        {
            var variable = AddVariable("Lora1_R", 100, 2);
            var facade = new LoraDevicePresenterFacade(_device);

            // Setting the read function to NoFunction is expected to flip the variable to Write
            // mode.
            facade.HandleReadFunctionChanged(variable.VariableId, Rs485ReadFunction.NoFunction);
            Assert.Equal(VariableMode.Write, variable.Mode);

            Assert.True(facade.ValidateParameter(variable, "108",
                Jalmenex.ExternalInterfaces.Interfaces.ModbusVariableValidatingParameter.VariableAddress).IsSuccessful);
            Assert.False(facade.ValidateParameter(variable, "109",
                Jalmenex.ExternalInterfaces.Interfaces.ModbusVariableValidatingParameter.VariableAddress).IsSuccessful);
            // With 100 and 101 taken by the Float32, the next free address is 102, and
            // CreateVariable places its variable there under the given name.
            Assert.True(facade.TryGetNextFreeAddress(out var address));
            Assert.Equal(102u, address);

            var named = facade.CreateVariable("Given", VariableType.UInt32);
            Assert.Equal("Given", named.Value.Name);
            Assert.Equal(102u, named.Value.Register);
        }

        /// <summary>
        /// Stands in for the replication dialog. It always succeeds with the fixed data and keeps
        /// the last command it was shown.
        /// </summary>
        private sealed class TestReplicateForm : IShowReplicateFormService
        {
            private readonly VariableReplicationData _data;

            public TestReplicateForm(VariableReplicationData data)
            {
                _data = data;
            }

            public ShowReplicationFormCommand Command { get; private set; }

            public Result<VariableReplicationData> Show(ShowReplicationFormCommand command)
            {
                Command = command;
                return Result<VariableReplicationData>.Success(_data);
            }
        }
    }
}
