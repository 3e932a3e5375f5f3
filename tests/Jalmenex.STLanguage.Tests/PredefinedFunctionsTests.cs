/*
 * Runs predefined functions through the simulator. Each function is wrapped into a one-network
 * program and called with one 32-bit argument, and the test checks the 32-bit result. Operations
 * are looked up for the predefined Function instance itself, not for a name.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Jalmenex.STLanguage.Application.Simulation;
using Jalmenex.STLanguage.Domain;
using Jalmenex.STLanguage.Domain.Compilation;
using Jalmenex.STLanguage.Domain.Compilation.Operations;
using Jalmenex.STLanguage.Domain.Documentation;
using Jalmenex.STLanguage.Domain.SyntaxTree;
using Jalmenex.STLanguage.Infrastructure.Adapters.Simulation;
using StParser.Types;
using Xunit;

namespace Jalmenex.STLanguage.Tests
{
    public class PredefinedFunctionsTests
    {
        /// <summary>
        /// The call's operations run on the argument moved above the return address, and their
        /// result is put into the result slot.
        /// </summary>
        private static uint Call(string name, uint argument)
        {
            // Picks the predefined function by name; Single throws if no function or several
            // functions have that name.
            var function = PredefinedFunctionsManager.PredefinedFunctions.Single(item => item.Name == name);
            var operations = new NetworkOperationsCollection { new PrefixOperation(OpCode.Enter, 1, 0, 1) };
            foreach (var operation in PredefinedFunctionsManager.GetFunctionOperations(function))
                operations.Add(operation);
            operations.Add(new PrefixOperation(OpCode.SPut, 2, -1, 1));
            operations.Add(new SimpleOperation(OpCode.RetFunc, 0, 1));

            // The program has only network 1, which the simulator maps to the function's name.
            var code = new CompiledProgramCode(new[] { new PCodeNetwork("unit", new ProgramNetwork(1), operations) });
            var simulator = new Simulator(code, new Dictionary<int, string> { { 1, name } }, new SimulationVariablesRepository());
            // The first word is the result slot, which is read back as the returned value; the
            // second word is the argument.
            var stack = BitConverter.GetBytes(0u).Concat(BitConverter.GetBytes(argument)).ToArray();
            return BitConverter.ToUInt32(simulator.SimulateFunction(1, stack, 0, DateTime.Now), 0);
        }

        [Fact]
        public void GetFunctionOperations_PredefinedFunction_CompilesToItsOperations()
        {
            // 0.5 gives 0 and 2.5 gives 1, so real_to_bool is not a plain nonzero test. 7.9 gives
            // 7, so real_to_udint drops the fraction. 0x10 has only bit 4 set, and cd32 gives 4.
            Assert.Equal(0u, Call("real_to_bool", Simulator.RealToUInt(0.5f)));
            Assert.Equal(1u, Call("real_to_bool", Simulator.RealToUInt(2.5f)));
            Assert.Equal(7u, Call("real_to_udint", Simulator.RealToUInt(7.9f)));
            Assert.Equal(4u, Call("cd32", 0x10));
        }

        [Fact]
        public void GetFunctionOperations_FunctionNotPredefined_Throws()
        {
            // This Function has the same name as a predefined one but is built anew with no
            // inputs, and GetFunctionOperations rejects it with ArgumentException.
            var function = new Function("real_to_bool", StType.Bool, Array.Empty<Variable>(), Array.Empty<LocalVariable>(), false,
                new FunctionDocumentation(string.Empty, string.Empty, string.Empty, string.Empty));

            Assert.Throws<ArgumentException>(() => PredefinedFunctionsManager.GetFunctionOperations(function));
        }
    }
}
