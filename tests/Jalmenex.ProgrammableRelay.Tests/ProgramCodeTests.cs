/*
 * Tests ProgramCode as GeneratorDefault creates it for a small device with two discrete inputs,
 * one analogue input and one output. It checks the code layout, how variables are placed in
 * memory, out-of-memory events, where arrays are stored, input order and the stack snapshot.
 * Device builds the description, with RAM size, alignment and extra memories adjustable per test.
 * Program builds a fresh generator each time, so no program shares state with another.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DomainTemplates;
using Jalmenex.ProgrammableRelay.Factories;
using Jalmenex.ProgrammableRelay.Helper;
using Xunit;

namespace Jalmenex.ProgrammableRelay.Tests
{
    public class ProgramCodeTests
    {
        /// <summary>
        /// Instructions are two bytes and stack cells four. RAM is always listed first, and each
        /// extra memory gets size -1, as RAM does by default.
        /// </summary>
        private static DeviceDescription Device(int ramSize = -1, int alignment = 1, params StorageType[] otherMemories)
        {
            var description = new DeviceDescription
            {
                DeviceFamily = new DefaultSystem(),
                InputCount = 2,
                AnalogueInputCount = 1,
                OutputCount = 1,
                Architecture = { InstructionSize = 2, StackCellSize = 4, Alignment = alignment }
            };
            description.Architecture.StorageDescriptions.Add(new StorageDescription { StorageType = StorageType.Ram, Size = ramSize });
            description.Architecture.StorageDescriptions.AddRange(otherMemories.Select(item => new StorageDescription { StorageType = item, Size = -1 }));
            return description;
        }

        private static ProgramCode Program(DeviceDescription description)
        {
            var generator = new GeneratorDefault(new DefaultGeneratorParametersFactory(description), new GeneratorFacade(description),
                new DetermineVariableStorageByReferences(), new InstanceMapBuilder(), true);
            generator.Initialize();
            return generator.CreateProgram();
        }

        [Fact]
        public void Code_HasOperandsBeforeTheirInstructionAndLaterCodeInItsPlace()
        {
            var program = Program(Device());

            // Traced layout: the operand 5 is written as 5, 0 before the two POP bytes, so place
            // is 4. The constant 1, 2 follows. The lazy code then takes position 4, pushing the
            // constant to 6 and 7.
            program.AddVariableBlockToCode(5, FB.POP);
            var place = program.GetCodeSize();
            program.AddConstantBlockToCode(new byte[] { 1, 2 });
            program.AddLazyCode(place, () => new[] { 9, 9 });

            var pop = BitConverter.GetBytes((int)FB.POP);
            Assert.Equal(new[] { 5, 0, pop[0], pop[1], 9, 9, 1, 2, 0, 0 }, program.GetCode());
            // Only the POP counts as an instruction; constant and lazy code do not.
            Assert.Equal(1, program.CurrentInstructionCount);
        }

        [Fact]
        public void Variables_AreKeptByIndexAndAlignedInTheirMemory()
        {
            var program = Program(Device(alignment: 4));

            // With alignment 4, the flag sits at 0 and the next variable starts at 4, the next
            // multiple of 4 after the flag.
            var flag = program.CreateVariable(0, VariableType.Bool);
            var number = program.GetVariable(1, VariableType.Int);

            // Lookup is by index alone, so asking for index 1 as Float returns the Int made there.
            Assert.Same(number, program.GetVariable(1, VariableType.Float));
            Assert.Equal(0, flag.Address);
            Assert.Equal(4, number.Address);
            Assert.Same(number, program.Generator.GetVariable(number.Id));
            Assert.Null(program.GetVariable(2));
        }

        [Fact]
        public void MemoryThatOverflows_RaisesOutOfMemory()
        {
            // RAM holds 4 bytes; the first Int fits, so no event is raised yet. The second Int,
            // asked for in Var storage, is counted against RAM too. That brings the need to 8
            // bytes and raises one event for RAM.
            var program = Program(Device(ramSize: 4));
            var events = new List<OutOfMemoryEvent>();

            using (DomainEvents.RegisterHandler<OutOfMemoryEvent>(events.Add))
            {
                program.CreateVariable(0, VariableType.Int, StorageType.Ram);
                Assert.Empty(events);
                program.CreateVariable(1, VariableType.Int, StorageType.Var);
            }

            var overflow = Assert.Single(events);
            Assert.Equal(StorageType.Ram, overflow.StorageType);
            Assert.Equal(8, overflow.RequiredSize);
            Assert.Equal(4, overflow.Size);
        }

        [Theory]
        [InlineData(ReferenceToDocumentType.Device, StorageType.Network)]
        [InlineData(ReferenceToDocumentType.Scheme, StorageType.Var)]
        public void ArrayThatSomethingOutsideLinksTo_IsKeptWhereTheNetworkReachesIt(ReferenceToDocumentType referenceType, StorageType expected)
        {
            // The array has Int elements over range 0 to 2, which gives three elements. A
            // reference from a Device document is expected to move it to Network storage; from a
            // Scheme it stays in Var.
            var program = Program(Device(otherMemories: StorageType.Network));
            var arrayType = new ArrayType(VariableType.Int, new[] { new ArrayRange(0, 2) });
            var references = new BoundaryObjects.ArrayVariableReferencesData(arrayType, new BaseReferenceToVariableDescriptor[0],
                new Dictionary<Guid, IReadOnlyList<BaseReferenceToVariableDescriptor>>
                {
                    [Guid.NewGuid()] = new[] { new Reference(referenceType) }
                });

            var array = program.CreateArrayVariableByReferences(0, arrayType, null, references, StorageType.Var);

            Assert.Equal(expected, array.Template.StorageType);
            Assert.Equal(3, array.Elements.Count);
            // With alignment 1, elements follow each other four bytes apart, the Int size traced
            // from the memory test.
            Assert.Equal(array.Address + 4, array.Elements[1].Address);
        }

        [Fact]
        public void Initialize_MakesTheInputsOfTheDeviceDiscreteFirst()
        {
            var program = Program(Device());

            // Indices 0 and 1 are the discrete inputs and 2 is the analogue one, an Int in Input
            // storage. Index 3 has no variable.
            var analogue = program.Generator.GetVariable(program.GetInput(2));

            Assert.Equal(VariableType.Int, analogue.Template.ValueType);
            Assert.Equal(StorageType.Input, analogue.Template.StorageType);
            Assert.Equal(StorageType.Output, program.Generator.GetVariable(program.GetOutput(0)).Template.StorageType);
            Assert.Null(program.Generator.GetVariable(program.GetInput(3)));
        }

        [Fact]
        public void Snapshot_GivesTheCellsFromTheTopWithTheInstructionThatFollows()
        {
            var program = Program(Device());

            // Each push is padded to the four-byte cell, so the one byte 8 reads as 8, 0, 0, 0.
            program.PushStackValue(new byte[] { 7 }, () => "first");
            program.AddFunctionalBlockToCode(FB.NOT);
            program.PushStackValue(new byte[] { 8 }, null);

            // Cell 0 is the last pushed. Its NextInstructionNumber is 1 because NOT was added
            // before it, while the first push came before any instruction.
            var cells = program.GetSnapshot().StackCells;
            Assert.Equal(new byte[] { 8, 0, 0, 0 }, cells[0].Value);
            Assert.Equal(1, cells[0].NextInstructionNumber);
            Assert.Equal("first", cells[1].Description);
            Assert.Equal(0, cells[1].NextInstructionNumber);
        }

        /// <summary>
        /// A bare reference whose path is its document type and which matches no target, enough to
        /// steer storage selection.
        /// </summary>
        private sealed class Reference : BaseReferenceToVariableDescriptor
        {
            public Reference(ReferenceToDocumentType referenceType)
                : base(referenceType, ReferenceAction.Read)
            {
            }

            public override void ClearReference()
            {
            }

            public override string GetPath() => ReferenceType.ToString();

            public override bool EqualsTarget(object target) => false;
        }
    }
}
