/*
 * Builds the fixed set of built-in functions of the language once, in the static constructor,
 * together with the operation sequence that implements each one. Each entry pairs a Function,
 * which has public parameters, no local variables, empty documentation and the compiler-generated
 * flag set, with one or more SimpleOperation instances made from an op code and an operand.
 * PredefinedFunctions exposes the functions in the order they are listed. GetFunctionOperations
 * returns the code for a function taken from that set.
 */
using System.Collections.Generic;
using System.Linq;
using Jalmenex.STLanguage.Domain.Compilation.Operations;
using Jalmenex.STLanguage.Domain.Documentation;
using Jalmenex.STLanguage.Domain.SyntaxTree;
using StParser.Types;

namespace Jalmenex.STLanguage.Domain.Compilation
{
    internal static class PredefinedFunctionsManager
    {
        /// <summary>
        /// Keyed by the same IFunction instances that PredefinedFunctions holds, so a lookup with
        /// one of those instances finds its operations.
        /// </summary>
        private static readonly IReadOnlyDictionary<IFunction, IEnumerable<Operation>> _functionToOperations;
        public static IReadOnlyCollection<IFunction> PredefinedFunctions { get; }

        public static IEnumerable<Operation> GetFunctionOperations(IFunction function)
        {
            // A function that is not one of the predefined entries raises ArgumentException naming
            // it, rather than returning an empty sequence.
            if (!_functionToOperations.TryGetValue(function, out var code))
                throw new System.ArgumentException($"{function.Name} is not predefined");

            return code;
        }
        
        /// <summary>
        /// Runs once before first use. PredefinedFunctions and the dictionary are both derived from
        /// the same list, so they describe the same functions in the same order.
        /// </summary>
        static PredefinedFunctionsManager()
        {
            var functionsOperations = new List<(IFunction Function, IEnumerable<Operation> Operations)>
            {
                // The operand passed to Pair is -1 for pow, shl and shr, 1 for get_time and
                // get_date_time, and 0 for the rest. real_to_bool is the only entry with two
                // operations: FloatToUlong runs first, then ToBit.
                Pair(
                    "bool_to_udint",
                    StType.Int,
                    true,
                    OpCode.ToBit,
                    ("arg", StType.Bool)),
                Pair(
                    "bool_to_real",
                    StType.Real,
                    true,
                    OpCode.UlongToFloat,
                    ("arg", StType.Bool)),
                Pair(
                    "udint_to_bool",
                    StType.Bool,
                    true,
                    OpCode.ToBit,
                    ("arg", StType.Int)),
                Pair(
                    "udint_to_real",
                    StType.Real,
                    true,
                    OpCode.UlongToFloat,
                    ("arg", StType.Int)),
                Pair(
                    "real_to_bool",
                    StType.Bool,
                    true,
                    new[]
                    {
                        OpCode.FloatToUlong,
                        OpCode.ToBit
                    },
                    ("arg", StType.Real)),
                Pair(
                    "real_to_udint",
                    StType.Int,
                    true,
                    OpCode.FloatToUlong,
                    ("arg", StType.Real)),
                Pair(
                    "abs",
                    StType.Real,
                    true,
                    OpCode.FAbs,
                    ("arg", StType.Real)),
                Pair(
                    "pow",
                    StType.Real,
                    true,
                    OpCode.FPow,
                    -1,
                    ("base", StType.Real),
                    ("exponent", StType.Real)
                ),
                Pair(
                    "shl",
                    StType.Int,
                    true,
                    OpCode.LShift,
                    -1,
                    ("arg", StType.Int),
                    ("arg", StType.Int)),
                Pair(
                    "shr",
                    StType.Int,
                    true,
                    OpCode.RShift,
                    -1,
                    ("arg", StType.Int),
                    ("arg", StType.Int)),
                Pair(
                    "dc32",
                    StType.Int,
                    true,
                    OpCode.Decode32,
                    ("arg", StType.Int)),
                Pair(
                    "cd32",
                    StType.Int,
                    true,
                    OpCode.Code32,
                    ("arg", StType.Int)),
                Pair(
                    "get_time",
                    StType.Int,
                    true,
                    OpCode.GetTime,
                    1),
                Pair(
                    "get_date_time",
                    StType.Int,
                    true,
                    OpCode.GetDateTime,
                    1)
            };

            PredefinedFunctions = functionsOperations
                .Select(item => item.Function)
                .ToList();

            // ToDictionary throws if two entries produce functions that compare equal as keys, so
            // each added function must be distinct.
            _functionToOperations = functionsOperations.ToDictionary(
                pair => pair.Function,
                pair => pair.Operations
            );
        }

        /// <summary>
        /// Overload for a single op code without an explicit operand. It passes 0 as the operand.
        /// </summary>
        private static (IFunction Function, IEnumerable<Operation> Operations) Pair(
            string name,
            IStType returnType,
            bool isGeneratedByCompiler,
            OpCode opCode,
            params (string Name, IStType Type)[] parameters)
        {
            return Pair(name, returnType, isGeneratedByCompiler, opCode, 0, parameters);
        }

        private static (IFunction Function, IEnumerable<Operation> Operations) Pair(
            string name,
            IStType returnType,
            bool isGeneratedByCompiler,
            OpCode opCode,
            int operand,
            params (string Name, IStType Type)[] parameters)
        {
            // The code is a one-element sequence holding a SimpleOperation built from the op code,
            // the given operand and 0 as its third argument.
            return (
                CreateFunction(name, returnType, isGeneratedByCompiler, parameters),
                Extensions.ToEnumerable(new SimpleOperation(opCode, operand, 0)));
        }

        /// <summary>
        /// Overload for several op codes. Each op code becomes its own SimpleOperation with both
        /// numeric arguments 0, kept in array order.
        /// </summary>
        private static (IFunction Function, IEnumerable<Operation> Operations) Pair(
            string name,
            IStType returnType,
            bool isGeneratedByCompiler,
            OpCode[] opCodes,
            params (string Name, IStType Type)[] parameters)
        {
            return (
                CreateFunction(name, returnType, isGeneratedByCompiler, parameters),
                opCodes.Select(opCode => new SimpleOperation(opCode, 0, 0)).ToArray());
        }

        private static IFunction CreateFunction(
            string name,
            IStType returnType,
            bool isGeneratedByCompiler,
            (string Name, IStType Type)[] parameters)
        {
            // Each parameter tuple becomes a public Variable whose last constructor argument is
            // null. The function gets no local variables and empty documentation.
            return new Function(
                name,
                returnType,
                parameters
                    .Select(parameter => new Variable(parameter.Name, parameter.Type, VariableScope.Public, null))
                    .ToArray(),
                System.Array.Empty<LocalVariable>(),
                isGeneratedByCompiler,
                FunctionDocumentation.AsEmpty());
        }
    }
}
