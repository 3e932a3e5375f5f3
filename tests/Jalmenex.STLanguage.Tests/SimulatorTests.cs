/*
 * Hand-builds operation lists for a single network and runs them with Simulator, either as a
 * function or as a function block. As a function it takes a byte stack and returns bytes; as a
 * function block it works on instance variables kept in the repository between steps. Tests cover
 * REAL division and modulo by zero, Code32, state kept per instance, and arrays copied at their
 * own size. Others cover SimulationException for a missing network, a stack that runs short, and
 * array indexes at or past the end. One test shows that a new call runs normally after a failed
 * one.
 */
using System;
using System.Collections.Generic;
using Jalmenex.STLanguage.Application.Simulation;
using Jalmenex.STLanguage.Backend;
using Jalmenex.STLanguage.Domain.Compilation;
using Jalmenex.STLanguage.Domain.Compilation.Operations;
using Jalmenex.STLanguage.Domain.Simulation;
using Jalmenex.STLanguage.Domain.SyntaxTree;
using Jalmenex.STLanguage.Infrastructure.Adapters.Simulation;
using Jalmenex.STLanguage.Simulation.Application;
using StParser.Types;
using Xunit;

namespace Jalmenex.STLanguage.Tests
{
    public class SimulatorTests
    {
        /// <summary>
        /// The number under which each single-network program here is compiled and simulated.
        /// </summary>
        private const int Network = 1;

        /// <summary>
        /// Wraps the operations as the only network, mapped to "unit"; function block steps read
        /// and write instance variables in the given repository.
        /// </summary>
        private static Simulator CreateSimulator(NetworkOperationsCollection operations, ISimulationVariableRepository variables)
        {
            var code = new CompiledProgramCode(new[] { new PCodeNetwork("unit", new ProgramNetwork(Network), operations) });
            return new Simulator(code, new Dictionary<int, string> { { Network, "unit" } }, variables);
        }

        /// <summary>
        /// Packs each word as four bytes in BitConverter order, so stacks and expected values can
        /// be written as lists of 32-bit words.
        /// </summary>
        private static byte[] Words(params uint[] words)
        {
            var bytes = new List<byte>();
            foreach (var word in words)
                bytes.AddRange(BitConverter.GetBytes(word));
            return bytes.ToArray();
        }

        /// <summary>
        /// result := a / b for REAL a, b: the arguments are moved under the return address, read
        /// by depth, and the quotient is put into the result slot below them.
        /// </summary>
        private static NetworkOperationsCollection RealDivision()
        {
            return new NetworkOperationsCollection
            {
                new PrefixOperation(OpCode.Enter, 2, 0, 1),
                new PrefixOperation(OpCode.SGet, 0, 1, 2),
                new PrefixOperation(OpCode.SGet, 2, 1, 2),
                new SimpleOperation(OpCode.FDiv, -1, 2),
                new PrefixOperation(OpCode.SPut, 4, -1, 2),
                new PrefixOperation(OpCode.MultiDrop, 2, -2, 3),
                new SimpleOperation(OpCode.RetFunc, 0, 3)
            };
        }

        [Fact]
        public void SimulateFunction_RealDivision_ReturnsTheQuotientAndZeroForAZeroDivisor()
        {
            var simulator = CreateSimulator(RealDivision(), new SimulationVariablesRepository());

            // The stack words are the result slot, then a and b; 7.5 / 2.5 is 3.
            var quotient = simulator.SimulateFunction(Network, Words(0, Simulator.RealToUInt(7.5f), Simulator.RealToUInt(2.5f)), 0, DateTime.Now);
            var byZero = simulator.SimulateFunction(Network, Words(0, Simulator.RealToUInt(7.5f), Simulator.RealToUInt(0f)), 0, DateTime.Now);

            Assert.Equal(3f, BitConverter.ToSingle(quotient, 0));
            // A zero divisor yields 0 rather than an exception or infinity.
            Assert.Equal(0f, BitConverter.ToSingle(byZero, 0));
        }

        [Fact]
        public void SimulateFunctionBlock_Step_KeepsTheInstanceVariableForTheNextStep()
        {
            // count := count + step, with step at index 0 and count at index 1 of the instance.
            var attribute = VariableAttribute.FromType(StType.Int, VariableParameterTypes.Untyped);
            var operations = new NetworkOperationsCollection
            {
                new AttributedOperation(OpCode.LoadI, attribute, 1, 1, 1),
                new AttributedOperation(OpCode.LoadI, attribute, 0, 1, 1),
                new SimpleOperation(OpCode.Add, -1, 1),
                new AttributedOperation(OpCode.SaveI, attribute, 1, -1, 1),
                new SimpleOperation(OpCode.RetFb, 0, 2)
            };
            // Variable 0 of instance 7 is step with 5, and variable 1 is count with 0; instance 8
            // has its own count of 100.
            var variables = new SimulationVariablesRepository(new[]
            {
                new SimulationVariable(0, 7, Words(5), StType.Int, 4, "unit"),
                new SimulationVariable(1, 7, Words(0), StType.Int, 4, "unit"),
                new SimulationVariable(1, 8, Words(100), StType.Int, 4, "unit")
            });
            var simulator = CreateSimulator(operations, variables);

            // The first step gives 0 + 5 = 5; the second gives 5 + 5 = 10, building on the value
            // the first step saved.
            simulator.SimulateFunctionBlock(Network, 7, 0, DateTime.Now);
            simulator.SimulateFunctionBlock(Network, 7, 0, DateTime.Now);

            Assert.Equal(Words(10), variables.LoadByIdentificator(new FbVariableIdentificator(1, 7)).Value);
            // Instance 8 was never run, so its count stays 100 although it shares index 1 with
            // instance 7.
            Assert.Equal(Words(100), variables.LoadByIdentificator(new FbVariableIdentificator(1, 8)).Value);
        }

        [Fact]
        public void SimulateFunctionBlock_ArrayOfThreeTwoByteElements_IsSavedAndLoadedAgainAtItsOwnSize()
        {
            // a := a, with a an array of three 2-byte elements: 6 bytes, two words on the stack.
            var attribute = VariableAttribute.FromType(StType.Int, VariableParameterTypes.Untyped);
            var operations = new NetworkOperationsCollection
            {
                new AttributedOperation(OpCode.LoadI, attribute, 0, 2, 1),
                new AttributedOperation(OpCode.SaveI, attribute, 0, -2, 1),
                new SimpleOperation(OpCode.RetFb, 0, 2)
            };
            var value = new byte[] { 1, 0, 2, 0, 3, 0 };
            var variables = new SimulationVariablesRepository(new[]
            {
                new SimulationVariable(0, 7, value, new ArrayType(StType.Int, new[] { new ArrayRange(0, 2) }), 2, "unit")
            });
            var simulator = CreateSimulator(operations, variables);

            simulator.SimulateFunctionBlock(Network, 7, 0, DateTime.Now);
            simulator.SimulateFunctionBlock(Network, 7, 0, DateTime.Now);

            // Saving both stack words would make the value 8 bytes long; after two round trips it
            // still equals the 6-byte original.
            Assert.Equal(value, variables.LoadByIdentificator(new FbVariableIdentificator(0, 7)).Value);
        }

        [Fact]
        public void SimulateFunction_NetworkNotCompiled_ThrowsSimulationExceptionForIt()
        {
            var simulator = CreateSimulator(RealDivision(), new SimulationVariablesRepository());

            // Only network 1 exists, so the call to network 2 fails and the exception names
            // network 2.
            var exception = Assert.Throws<SimulationException>(() => simulator.SimulateFunction(2, Words(0, 0), 0, DateTime.Now));

            Assert.Equal(2, exception.ExecutingNetworkNumber);
        }

        [Fact]
        public void SimulateFunction_StackTooShortForTheOperation_ThrowsSimulationException()
        {
            var operations = new NetworkOperationsCollection
            {
                new SimpleOperation(OpCode.Drop, -1, 1),
                new SimpleOperation(OpCode.Drop, -1, 1),
                new SimpleOperation(OpCode.Add, -1, 1)
            };
            var simulator = CreateSimulator(operations, new SimulationVariablesRepository());

            // Two drops empty the two-word stack, which leaves Add without operands.
            Assert.Throws<SimulationException>(() => simulator.SimulateFunction(Network, Words(1, 2), 0, DateTime.Now));
        }
    
        [Fact]
        public void RunAfterAFailedCall_ReturnsFromItsOwnNetwork()
        {
            // Network 1 calls network 2, which drops more than the stack holds.
            var code = new CompiledProgramCode(new[]
            {
                new PCodeNetwork("unit", new ProgramNetwork(1), new NetworkOperationsCollection { new FunctionBlockInstanceOperation(2, 1) }),
                new PCodeNetwork("unit", new ProgramNetwork(2), new NetworkOperationsCollection
                {
                    new SimpleOperation(OpCode.Drop, -1, 1), new SimpleOperation(OpCode.Drop, -1, 1),
                    new SimpleOperation(OpCode.Drop, -1, 1), new SimpleOperation(OpCode.Drop, -1, 1)
                }),
                new PCodeNetwork("unit", new ProgramNetwork(3), new NetworkOperationsCollection { new SimpleOperation(OpCode.RetFunc, 0, 1) })
            });
            // Networks 1 to 3 all belong to "unit"; network 3 only returns.
            var simulator = new Simulator(code, new Dictionary<int, string> { { 1, "unit" }, { 2, "unit" }, { 3, "unit" } }, new SimulationVariablesRepository());

            // The call into network 2 drops four words from a two-word stack and fails.
            Assert.Throws<SimulationException>(() => simulator.SimulateFunction(1, Words(0, 5), 0, DateTime.Now));

            // A fresh run of network 3 returns 9 normally, so the failed call left nothing behind
            // that changes this return.
            Assert.Equal(Words(9), simulator.SimulateFunction(3, Words(0, 9), 0, DateTime.Now));
        }

        /// <summary>
        /// Answers every lookup as if the variable were a three-element array at stack position 0,
        /// so the compile service emits a stack array load.
        /// </summary>
        private sealed class ArrayOnTop : IStackLocatedVariableRepository, IVariableArrayRangeRepository, INetworkLocatedFunctionBlockRepository
        {
            public int GetStackPosition(string variableName, ProgramNetwork programNetwork) => 0;
            public bool ContainsByVariableName(string variableName, ProgramNetwork programNetwork) => true;
            public int GetArraySizeByVariableName(string variableName, ProgramNetwork programNetwork) => 3;
        }

        [Fact]
        public void LoadedStackArray_IsCopiedOntoTheTop()
        {
            // The three argument words form the array; loaded again, its elements are summed into
            // the result slot.
            var operations = new NetworkOperationsCollection { new PrefixOperation(OpCode.Enter, 3, 0, 1) };
            var array = new Variable("a", new ArrayType(StType.Int, new[] { new ArrayRange(0, 2) }), VariableScope.Private, null);
            // Compiling a read of "a" adds the operations that copy the array's three words onto
            // the top of the stack.
            new CompileVariableInvokationService(new ArrayOnTop(), new ArrayOnTop(), new ArrayOnTop())
                .Compile(array, new StParser.Expressions.VariableExpression(0, 1, 1, 1, "a"), operations, new ProgramNetwork(Network));
            operations.Add(new SimpleOperation(OpCode.Add, -1, 1));
            operations.Add(new SimpleOperation(OpCode.Add, -1, 1));
            operations.Add(new PrefixOperation(OpCode.SPut, 5, -1, 1));
            operations.Add(new PrefixOperation(OpCode.MultiDrop, 3, -3, 1));
            operations.Add(new SimpleOperation(OpCode.RetFunc, 0, 1));
            var simulator = CreateSimulator(operations, new SimulationVariablesRepository());

            // 10 + 20 + 30 = 60 lands in the result slot, the first word.
            Assert.Equal(Words(60), simulator.SimulateFunction(Network, Words(0, 10, 20, 30), 0, DateTime.Now));
        }

        [Fact]
        public void ModuloByZero_GivesZero_AsDivisionDoes()
        {
            var operations = new NetworkOperationsCollection { new SimpleOperation(OpCode.Drop, -1, 1), new SimpleOperation(OpCode.Mod, -1, 1), new SimpleOperation(OpCode.End, 0, 1) };

            // The expected result is the word 0, not a SimulationException.
            Assert.Equal(Words(0), CreateSimulator(operations, new SimulationVariablesRepository()).SimulateFunction(Network, Words(0, 0, 7), 0, DateTime.Now));
        }

        [Fact]
        public void Code32_OfAWordWithTheTopBitSet_Gives31()
        {
            var operations = new NetworkOperationsCollection { new SimpleOperation(OpCode.Drop, -1, 1), new SimpleOperation(OpCode.Code32, 0, 1), new SimpleOperation(OpCode.End, 0, 1) };

            // 0x80000000 has only bit 31 set, so Code32 gives 31, the index of that bit.
            Assert.Equal(Words(31), CreateSimulator(operations, new SimulationVariablesRepository()).SimulateFunction(Network, Words(0, 0x80000000), 0, DateTime.Now));
        }

        [Fact]
        public void InstanceArrayReadAtItsLength_ThrowsSimulationException()
        {
            var array = new ArrayType(StType.Int, new[] { new ArrayRange(0, 2) });
            // Pushes the index 3, but ARRAY[0..2] has only elements 0 to 2, so the read goes past
            // the end of the 6-byte instance value.
            var operations = new NetworkOperationsCollection
            {
                new ImmediateOperation(OpCode.StackLoad, 3, 1, 1),
                new AttributedOperation(OpCode.RLoadI, VariableAttribute.FromType(array, VariableParameterTypes.Untyped), 0, 0, 1),
                new SimpleOperation(OpCode.RetFb, 0, 1)
            };
            var variables = new SimulationVariablesRepository(new[] { new SimulationVariable(0, 7, new byte[6], array, 2, "unit") });

            Assert.Throws<SimulationException>(() => CreateSimulator(operations, variables).SimulateFunctionBlock(Network, 7, 0, DateTime.Now));
        }

        [Fact]
        public void StackArrayWriteAtItsSize_ThrowsSimulationException()
        {
            // The two-element array lies under the index and the value; the word below it is not its.
            var array = new ArrayType(StType.Int, new[] { new ArrayRange(0, 1) });
            var operations = new NetworkOperationsCollection
            {
                new SimpleOperation(OpCode.Drop, -1, 1),
                new AttributedOperation(OpCode.RsPut, VariableAttribute.FromType(array, VariableParameterTypes.Untyped), 2, -2, 1),
                new SimpleOperation(OpCode.End, 0, 1)
            };

            // The index 2 equals the element count of ARRAY[0..1], so a write there would reach
            // the neighbouring word, and the simulator throws instead.
            Assert.Throws<SimulationException>(() => CreateSimulator(operations, new SimulationVariablesRepository()).SimulateFunction(Network, Words(0, 99, 2, 10, 20, 30), 0, DateTime.Now));
        }
    }
}
