/*
 * Builds a ProgramCode through the default generator for a minimal device description and checks
 * two compiling results. The first is how constant elements lay out operand and opcode bytes in
 * the program code. The second is how a ProgramItem recognises its program by the CRC-32 of that
 * code. Program() calls Initialize before CreateProgram, so each test starts from a freshly
 * generated, empty program.
 */
using System;
using System.Linq;
using System.Text;
using Jalmenex.Compiling.Export;
using Jalmenex.ProgrammableRelay;
using Jalmenex.ProgrammableRelay.Factories;
using Jalmenex.ProgrammableRelay.Helper;
using Xunit;

namespace Jalmenex.Compiling.Tests
{
    public class CompilingTests
    {
        private static ProgramCode Program()
        {
            // An instruction size of 2 and a stack cell size of 4 are the figures the byte layout
            // in the constant test rests on.
            var description = new DeviceDescription
            {
                DeviceFamily = new DefaultSystem(),
                Architecture = { InstructionSize = 2, StackCellSize = 4, Alignment = 1 }
            };
            description.Architecture.StorageDescriptions.Add(new StorageDescription { StorageType = StorageType.Ram, Size = -1 });
            var generator = new GeneratorDefault(new DefaultGeneratorParametersFactory(description), new GeneratorFacade(description),
                new DetermineVariableStorageByReferences(), new InstanceMapBuilder(), true);
            generator.Initialize();
            return generator.CreateProgram();
        }

        [Fact]
        public void ConstantElement_PutsItsOperandInWholeStackCellsBeforeItsInstruction()
        {
            var program = Program();

            // Build is called with null for both of its last arguments, because a constant element
            // needs neither of them here.
            ConstantElement<int>.Create(FB.LOAD_BY_ADR, 5).Build(program, null, null);
            ConstantElement<object>.Create((int)FB.AND, null).Build(program, null, null);
            ConstantElement<float>.Create(FB.LOAD_BY_ADR, 1.5f).Build(program, null, null);

            var load = BitConverter.GetBytes((int)FB.LOAD_BY_ADR);
            var and = BitConverter.GetBytes((int)FB.AND);
            var half = BitConverter.GetBytes(1.5f);
            // Trace of the expected bytes. The int 5 fills one 4-byte cell (5,0,0,0), followed by
            // the first two bytes of LOAD_BY_ADR. The null operand adds no cell, so the two bytes
            // of AND follow directly. The float 1.5 fills one 4-byte cell, followed by LOAD_BY_ADR
            // again. That gives 14 bytes and three instructions.
            Assert.Equal(new int[] { 5, 0, 0, 0, load[0], load[1], and[0], and[1], half[0], half[1], half[2], half[3], load[0], load[1] },
                program.GetCode());
            Assert.Equal(3, program.CurrentInstructionCount);
        }

        [Fact]
        public void ProgramItem_KnowsItsProgramByTheCrc32OfItsCode()
        {
            var program = Program();
            program.AddDataToCode(Encoding.ASCII.GetBytes("123456789"));
            var programItem = new ProgramItem(program, Enumerable.Empty<IBuildingElement>(), Guid.NewGuid());

            // 0xCBF43926 is the standard CRC-32 check value of the ASCII text 123456789, so the
            // item matches it. A value one higher must not match.
            Assert.True(programItem.CheckProgramByHash(0xCBF43926));
            Assert.False(programItem.CheckProgramByHash(0xCBF43927));
        }
    }
}
