/*
 * Compiles small ST sources into compilation units and checks the messages of the errors each unit
 * reports. The checks cover array index counts, the types allowed in a function's signature,
 * assignment types in plain assignments and block calls, and reads of undeclared names. A block
 * used by the tested source is first compiled as a unit of its own and handed over through its
 * template. The last test also runs a program in which one unit failed to compile.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Jalmenex.STLanguage.Application.Compilation;
using Jalmenex.STLanguage.Domain;
using Jalmenex.STLanguage.Domain.Compilation;
using Jalmenex.STLanguage.Infrastructure.Adapters;
using Xunit;

namespace Jalmenex.STLanguage.Tests
{
    /// <summary>
    /// Each analyzer runs as a compilation unit runs it, found by the repository. A message is the
    /// name of its resource.
    /// </summary>
    public class AnalizerTests
    {
        /// <summary>
        /// Builds one unit with the given block templates and no functions, and returns only the
        /// error messages.
        /// </summary>
        private static IReadOnlyCollection<string> Errors(string source, params FunctionBlockTemplate[] templates)
        {
            var unit = new CompilationUnit("unit", source, templates, Enumerable.Empty<IFunction>(), new ExpressionAnalizerRepository());
            return unit.Errors.Select(error => error.Message).ToArray();
        }

        /// <summary>
        /// Wraps the locals and the body into a function f with the given return type and one REAL
        /// input a.
        /// </summary>
        private static string Function(string type, string locals, string body) =>
            $"FUNCTION f : {type};\nVAR_INPUT\n  a : REAL;\nEND_VAR\nVAR\n{locals}\nEND_VAR\n{body}\nEND_FUNCTION";

        [Fact]
        public void ArrayArity_IndexCountMustMatchTheRanges()
        {
            const string locals = "  m : ARRAY[0..2, 0..2] OF UDINT;";

            // A two-dimensional array needs two indexes, so an access with one index is an error.
            Assert.Contains("ProgramError_ArrayElementAccessArgumentsCount", Errors(Function("UDINT", locals, "  f := m[1];")));
            Assert.Empty(Errors(Function("UDINT", locals, "  f := m[1, 2];")));
        }

        [Fact]
        public void FunctionType_SignatureTakesNoArraysAndNoTimes()
        {
            // Array and TIME return types are each reported with a single error of their own,
            // while REAL passes.
            Assert.Equal(new[] { "ProgramError_ArraysInSignatureAreNotSupported" },
                Errors(Function("ARRAY[0..1] OF REAL", "  r : REAL;", "  r := a;")));
            Assert.Equal(new[] { "ProgramError_VariableTypeIsNotSupportedInSignature" },
                Errors(Function("TIME", "  r : REAL;", "  r := a;")));
            Assert.Empty(Errors(Function("REAL", "  r : REAL;", "  f := a;")));
        }

        [Fact]
        public void VariableAssignmentType_ExpressionMustFitTheTarget()
        {
            // Assigning the REAL input to a UDINT is an error, and so is assigning to a name that
            // no VAR section declares.
            Assert.Contains("ProgramError_CannotAssignExpressionOfTargetType", Errors(Function("REAL", "  n : UDINT;", "  n := a;")));
            Assert.Contains("ProgramError_VariableIsNotDeclared", Errors(Function("REAL", "  n : UDINT;", "  x := a;")));
            // The UDINT literal fits n, and a REAL product fits the REAL result.
            Assert.Empty(Errors(Function("REAL", "  n : UDINT;", "  n := 2;\n  f := a * a;")));
        }

        [Fact]
        public void VariableAssignmentType_BlockCallArgumentsMustBeInputsOfTheirType()
        {
            var counter = new CompilationUnit("counter",
                "FUNCTION_BLOCK counter\nVAR_INPUT\n  step : UDINT;\nEND_VAR\nVAR_OUTPUT\n  count : UDINT;\nEND_VAR\n  count := count + step;\nEND_FUNCTION_BLOCK",
                Enumerable.Empty<FunctionBlockTemplate>(), Enumerable.Empty<IFunction>(), new ExpressionAnalizerRepository());
            string User(string call) => $"FUNCTION_BLOCK user\nVAR_INPUT\n  r : REAL;\nEND_VAR\nVAR_OUTPUT\n  q : UDINT;\nEND_VAR\nVAR\n  c : counter;\nEND_VAR\n  {call}\nEND_FUNCTION_BLOCK";

            Assert.Empty(counter.Errors);
            // step is a UDINT input, so passing the REAL r is a type error; count is an output, so
            // setting it in the call is a bad argument.
            Assert.Contains("ProgramError_CannotAssignExpressionOfTargetType", Errors(User("c(step := r);"), counter.FunctionBlockTemplate));
            Assert.Contains("ProgramError_FbInvocationBadArguments", Errors(User("c(count := 1);"), counter.FunctionBlockTemplate));
            Assert.Empty(Errors(User("c(step := 1);"), counter.FunctionBlockTemplate));
        }

        [Fact]
        public void VariableAssignmentType_ValueIntoABlockInstanceIsReportedOnce()
        {
            var counter = new CompilationUnit("counter",
                "FUNCTION_BLOCK counter\nVAR_INPUT\n  step : UDINT;\nEND_VAR\nVAR_OUTPUT\n  count : UDINT;\nEND_VAR\n  count := step;\nEND_FUNCTION_BLOCK",
                Enumerable.Empty<FunctionBlockTemplate>(), Enumerable.Empty<IFunction>(), new ExpressionAnalizerRepository());

            // Assigning 1 to the block instance c gives exactly one error, the type error.
            Assert.Equal(new[] { "ProgramError_CannotAssignExpressionOfTargetType" },
                Errors("FUNCTION_BLOCK user\nVAR_INPUT\n  r : REAL;\nEND_VAR\nVAR_OUTPUT\n  q : UDINT;\nEND_VAR\nVAR\n  c : counter;\nEND_VAR\n  c := 1;\nEND_FUNCTION_BLOCK", counter.FunctionBlockTemplate));
        }

        /// <summary>
        /// A variable read that nothing declares is reported where it is read, and the other
        /// functions of the program still compile and run.
        /// </summary>
        [Fact]
        public void VariableRead_UndeclaredNameIsReportedAndTheOtherFunctionsCompile()
        {
            CompilationUnit Unit(string id, string source) =>
                new CompilationUnit(id, source, Enumerable.Empty<FunctionBlockTemplate>(), Enumerable.Empty<IFunction>(), new ExpressionAnalizerRepository());
            // "limit" is read, but nothing declares it.
            var broken = Unit("broken", "FUNCTION over : BOOL;\nVAR_INPUT\n  v : REAL;\nEND_VAR\n  IF v > limit THEN\n    over := TRUE;\n  END_IF;\nEND_FUNCTION");
            var other = Unit("other", Function("REAL", "  r : REAL;", "  f := a + a;"));

            var error = broken.Errors.Single();
            Assert.Equal(("ProgramError_VariableIsNotDeclared", 5, 10), (error.Message, error.Line, error.Column));
            var module = new CompilationModule(new[] { broken, other });
            // Four zero bytes for the result slot, then the argument a = 1.5 as a REAL.
            var stack = new byte[4].Concat(BitConverter.GetBytes(1.5f)).ToArray();
            // The unit with errors yields no network, yet "other" still runs: a + a gives 3.
            Assert.Null(module.GetNetwork("broken"));
            Assert.Equal(3f, BitConverter.ToSingle(module.SimulateFunction("other", stack, 0, DateTime.Now), 0));
        }
    }
}
