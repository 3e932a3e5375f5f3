/*
 * Drives InterfaceLoraModel from a saved LoraInterfaceSnapshot. Loading builds one LoraDeviceModel
 * child with its variables, and CreateSnapshot gives the same data back. Further tests follow a
 * command-variable reference through the domain event that asks the program to fill a field. They
 * run the network parameter editor to check that invalid input does not reach the model. They also
 * read parameters through a recording factory, which updates the model and reports values that do
 * not parse.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using DomainTemplates;
using Jalmenex.ExternalInterfaces;
using Jalmenex.InterfaceLora.Domain;
using Jalmenex.InterfaceLora.Domain.Snapshots;
using Jalmenex.InterfaceLora.Infrastructure.Adapters.Validation;
using Jalmenex.InterfaceLora.Infrastructure.Adapters.ViewModels;
using Jalmenex.ProgrammableRelay;
using Jalmenex.ProgrammableRelay.Series200;
using Xunit;

namespace Jalmenex.InterfaceLora.Tests
{
    public sealed class InterfaceLoraModelTests
    {
        /// <summary>
        /// Shared by every test. The register range end checked below agrees with
        /// BufferStartAddress 100 and BufferMaxSize 10.
        /// </summary>
        private static readonly LoraInterfaceDescription Description = new LoraInterfaceDescription
        {
            CanNotifyOnPowerLoss = true,
            BufferStartAddress = 100,
            BufferMaxSize = 10
        };

        /// <summary>
        /// One device with two variables. The first reads holding registers and takes
        /// commandVariableId as its command variable, where Guid.Empty means none. The second
        /// writes multiple registers on change.
        /// </summary>
        private static LoraInterfaceSnapshot CreateSnapshot(Guid commandVariableId)
        {
            var variables = new[]
            {
                new LoraVariableSnapshot("Lora1_R", 100, "level", Rs485ReadFunction.ReadHoldingRegisters,
                    Rs485WriteFunction.NoFunction, Guid.NewGuid(), VariableType.Float32, 2, commandVariableId, Guid.Empty, false),
                new LoraVariableSnapshot("Lora2_W", 100, "", Rs485ReadFunction.NoFunction,
                    Rs485WriteFunction.WriteMultipleRegisters, Guid.NewGuid(), VariableType.UInt32, 1, Guid.Empty, Guid.Empty, true)
            };
            var device = new LoraDeviceSnapshot(Guid.NewGuid(), 250, 300, 3, 1, variables, Guid.Empty);
            return new LoraInterfaceSnapshot(Guid.NewGuid(), 1, device, (int)RegionIdentifier.Ru864, (int)DataRate.DR2,
                true, false, true, 7, (int)ActivationType.ABP, "01020304", new string('A', 32), new string('B', 32),
                new string('C', 16), new string('D', 16), new string('E', 32));
        }

        [Fact]
        public void ASavedInterface_LoadsWithItsDeviceAndVariables_AndSavesTheSame()
        {
            var snapshot = CreateSnapshot(Guid.Empty);

            var model = new InterfaceLoraModel(snapshot, Description, null, null);

            var device = Assert.IsType<LoraDeviceModel>(Assert.Single(model.GetModelChildren()));
            Assert.Same(model, device.ParentModelInfo);
            // 109 equals 100 + 10 - 1, the last of 10 registers starting at 100. The second
            // variable's write function yields VariableMode.Write.
            Assert.Equal(109u, device.RegisterAddressRange.EndAddress);
            Assert.Equal(2, device.Variables.Count);
            Assert.Equal(VariableMode.Write, device.Variables[1].Mode);
            // A freshly loaded model reports no modifications.
            Assert.False(model.IsModified);

            var saved = model.CreateSnapshot();
            Assert.Equal(snapshot.UniqueId, saved.UniqueId);
            Assert.Equal(snapshot.Region, saved.Region);
            Assert.Equal(snapshot.ActivationType, saved.ActivationType);
            Assert.Equal(snapshot.EncryptingKey, saved.EncryptingKey);
            Assert.Equal(snapshot.Device.PollingTime, saved.Device.PollingTime);
            // The variables are compared as tuples of their fields, because the saved snapshot
            // holds new objects.
            Assert.Equal(snapshot.Device.Variables.Select(item => (item.VariableId, item.Name, item.Register, item.RegisterCount, item.WriteOnChange)),
                saved.Device.Variables.Select(item => (item.VariableId, item.Name, item.Register, item.RegisterCount, item.WriteOnChange)));
        }

        [Fact]
        public void ALoadedLink_IsResolvedThroughTheField_TheDiscoveredEventNames()
        {
            var command = new TestVariable();
            var discovered = new List<ReferenceToVariableDiscoveredEvent>();
            InterfaceLoraModel model;
            // The registration is disposed right after construction, so only events raised while
            // loading are collected.
            using (DomainEvents.RegisterHandler<ReferenceToVariableDiscoveredEvent>(discovered.Add))
            {
                model = new InterfaceLoraModel(CreateSnapshot(command.UniqueId), Description, null, null);
            }

            // The program puts the project variable into the field and hands it the reference.
            var @event = Assert.Single(discovered);
            Assert.Equal(command.UniqueId, @event.VariableUId);
            FieldInfo.GetFieldFromHandle(@event.FieldHandle).SetValue(@event.Target, command);
            command.AddVariableReference(@event.ReferenceToVariable);

            var variable = ((LoraDeviceModel)model.GetModelChildren()[0]).Variables[0];
            Assert.Same(command, variable.CommandVariable);
            // The reference points back at the variable model whose field was filled.
            Assert.True(@event.ReferenceToVariable.EqualsTarget(variable));
            // Saving writes the resolved variable's id as CommandVariableId.
            Assert.Equal(command.UniqueId, model.CreateSnapshot().Device.Variables.First().CommandVariableId);

            // Clearing CommandVariable through its setter removes the reference from the command
            // variable's list.
            variable.CommandVariable = null;
            Assert.Empty(command.References);
        }

        [Fact]
        public void AnInvalidNetworkParameter_FailsValidation_AndLeavesTheModel()
        {
            // The validators that the interface's node container gives the editor.
            var model = new InterfaceLoraModel(CreateSnapshot(Guid.Empty), Description, null, null);
            // The address passes two validators in turn: a hex check and a range of 1 to
            // uint.MaxValue. The timeout must fit an unsigned 16-bit number.
            var editor = new NetworkParametersViewModel(model,
                new CompositeValidator<string>(new HexValueValidator(32), new HexValueRangeValidator(1, uint.MaxValue)),
                new UshortValueValidator(0, ushort.MaxValue), new HexValueValidator(64), new HexValueValidator(128));
            Assert.False(editor.HasError);

            // 00000000 is valid hex but below the minimum of 1, so it is flagged and HasError
            // turns on.
            editor.DeviceAddress.Value = "00000000";
            Assert.True(editor.DeviceAddress.IsWarningVisible);
            Assert.True(editor.HasError);
            // Lower-case hex digits are flagged here, while the same digits in upper case are
            // accepted further down.
            editor.ApplicationId.Value = "0123456789abcdef";
            Assert.True(editor.ApplicationId.IsWarningVisible);
            // 70000 is above ushort.MaxValue, which is 65535.
            editor.Timeout.Value = "70000";
            // None of the rejected values reached the model, which stays unmodified.
            Assert.Equal("01020304", model.NetworkParameters.DeviceAddress);
            Assert.Equal(new string('C', 16), model.NetworkParameters.ApplicationId);
            Assert.Equal(7, model.NetworkParameters.Timeout);
            Assert.False(model.IsModified);

            // Once all three fields are valid, the error clears and each value is written through,
            // with 60 as a number. That marks the model modified.
            editor.DeviceAddress.Value = "0000000A";
            editor.ApplicationId.Value = "0123456789ABCDEF";
            editor.Timeout.Value = "60";
            Assert.False(editor.HasError);
            Assert.Equal("0000000A", model.NetworkParameters.DeviceAddress);
            Assert.Equal(60, model.NetworkParameters.Timeout);
            Assert.True(model.IsModified);
        }

        [Fact]
        public void ParametersReadFromTheDevice_UpdateTheModel_AndUnreadableOnesAreReported()
        {
            var model = new InterfaceLoraModel(CreateSnapshot(Guid.Empty), Description, null, null);
            var factory = new TestParameterFactory();
            var parameters = model.GetDeviceParameters(factory).ToList();
            // The model asks for every one of its parameters with index 1.
            Assert.All(parameters, item => Assert.Equal(1, factory.Indexes[item]));
            // Parameters are created already holding the model's values, for example the region
            // number as text under Rgn.
            Assert.Equal(((int)RegionIdentifier.Ru864).ToString(), factory.Get("Rgn").Value);

            // Stands in for a device read: a new region, a new address, and a timeout that does
            // not parse.
            factory.Get("Rgn").Value = ((int)RegionIdentifier.Eu868).ToString();
            factory.Get("adr.d").Value = "0A0B0C0D";
            factory.Get("t.wr").Value = "x";
            // Values that parse are applied, so the region and address change. The timeout stays
            // at 7, and error holds exactly one non-empty line, naming the timeout.
            model.UpdateByParameters(out var error);

            Assert.Equal(RegionIdentifier.Eu868, model.NetworkParameters.Region);
            Assert.Equal("0A0B0C0D", model.NetworkParameters.DeviceAddress);
            Assert.Equal(7, model.NetworkParameters.Timeout);
            Assert.Contains(Jalmenex.InterfaceLora.Properties.Resources.Timeout, error);
            Assert.Single(error.Split(new[] { Environment.NewLine }, StringSplitOptions.RemoveEmptyEntries));
        }

        /// <summary>
        /// Keeps every created parameter by name and by its index. Tests can then set values as if
        /// read from the device and check which indexes were asked for.
        /// </summary>
        private sealed class TestParameterFactory : IDeviceParameterFactory
        {
            public Dictionary<IParameter, int> Indexes { get; } = new Dictionary<IParameter, int>();

            private readonly Dictionary<string, TestParameter> _parameters = new Dictionary<string, TestParameter>();

            /// <summary>
            /// Throws KeyNotFoundException for a name the model never created.
            /// </summary>
            public IParameter Get(string name) => _parameters[name];

            public IParameter Create(string name, Type type, int index, string description = null) =>
                Create(name, type, index, description, false);

            public IParameter Create(string name, Type type, int index, string description, bool readOnly)
            {
                var parameter = new TestParameter { Name = name, TypeParameter = type, Index = index, ReadOnly = readOnly };
                // Creating the same name again replaces the entry in the name lookup, but the
                // earlier parameter stays in Indexes.
                _parameters[name] = parameter;
                Indexes[parameter] = index;
                return parameter;
            }
        }

        /// <summary>
        /// A plain property holder. Error is null and WriteOnly is false, and HasIndex is true for
        /// any non-negative Index.
        /// </summary>
        private sealed class TestParameter : IParameter
        {
            public string Name { get; set; }

            public ushort HashCode => 0;

            public Type TypeParameter { get; set; }

            public int Index { get; set; }

            public bool HasIndex => Index >= 0;

            public bool ReadOnly { get; set; }

            public bool WriteOnly => false;

            public string Value { get; set; }

            public string Error => null;
        }
    }
}
