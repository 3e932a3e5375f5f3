/*
 * These tests drive the ST module as the program reaches it, through the proxy. The constructor
 * builds a MEF container from the module's type alone, exports the recording event aggregator and
 * a do-nothing logic processor under the contract "STModule", and then composes the proxy so that
 * its import is filled from that container. Each test sends commands through the proxy (add units,
 * save, compile, simulate, analyze, find usages) and unwraps each result with
 * ThrowIfCommandExecutedWithException and As<T>. The events that the module publishes build up in
 * one list, which the tests filter by type.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.ComponentModel.Composition.Hosting;
using System.Linq;
using CommandProcessor;
using Jalmenex.STEditor.Infrastructure.Adapters;
using ProgramRelayFBD.InfrastructureLayer.Details.DI_Inject_Modules;
using StParser;
using STContext.Messages;
using STContext.Messages.CommandResults;
using STContext.Messages.Commands;
using STContext.Messages.Events;
using Xunit;

namespace ProgramRelayFBD.Tests
{
    /// <summary>
    /// The ST module as the program reaches it: through StContextProcessorProxy, which imports it
    /// after exporting the logic processor and the event aggregator under "STModule".
    /// </summary>
    public class StModuleTests
    {
        /// <summary>
        /// Records every event it is given, in order. RegisterHandler throws NotSupportedException,
        /// so any part composed here that registers a handler fails at that call.
        /// </summary>
        private sealed class Events : IEventAggregator
        {
            /// <summary>
            /// Tests filter this list with OfType, for example for the single FunctionChangedEvent
            /// that saving a function publishes.
            /// </summary>
            public readonly List<Event> Published = new List<Event>();
            public void Publish(Event @event) => Published.Add(@event);
            public IDisposable RegisterHandler(IEventHandler handler) => throw new NotSupportedException();
        }

        /// <summary>
        /// Answers every command, whatever its type, with SuccessfulResult.Instance.
        /// </summary>
        private sealed class LogicProcessor : ICommandProcessor
        {
            public CommandResult Handle(Command command) => SuccessfulResult.Instance;
        }

        /// <summary>
        /// The proxy's constructor and the container's "STModule" export get this same instance, so
        /// whatever either side publishes lands in one list.
        /// </summary>
        private readonly Events _events = new Events();
        private readonly StContextProcessorProxy _module;

        /// <summary>
        /// The module is composed with the proxy's exports and into the proxy's import, from the
        /// module's own type: the proxy's own catalog reads the application's base folder, which
        /// under the test host is the host's folder, and which in the program's folder Mono cannot
        /// read, as assemblies there hold WPF types.
        /// </summary>
        public StModuleTests()
        {
            var logic = new LogicProcessor();
            _module = new StContextProcessorProxy(_events) { LogicCommandProcessor = logic };
            // The catalog holds only StModuleProcessor, so that is the only part the container can
            // discover to fill the proxy's import.
            var container = new CompositionContainer(new TypeCatalog(typeof(StModuleProcessor)));
            // The contract name must match the one the module imports under; with another name its
            // import would stay unfilled and composition would fail.
            AttributedModelServices.ComposeExportedValue<ICommandProcessor>(container, "STModule", logic);
            AttributedModelServices.ComposeExportedValue<IEventAggregator>(container, "STModule", _events);
            // This must follow the two exports: composing the proxy creates the module, and the
            // module's own imports need those values to be in the container already.
            AttributedModelServices.ComposeParts(container, _module);
        }

        /// <summary>
        /// The GUID does two jobs: its string form names the source document and it is the unit id
        /// that later commands use.
        /// </summary>
        private static UserSourceDocument Unit(Guid id, string code) => new UserSourceDocument(new SourceDocument(code, id.ToString()), id);

        /// <summary>
        /// Concatenates the machine-order bytes of each word, four bytes per word; on a
        /// little-endian machine Words(3) gives 03 00 00 00 and Words(0, a, b) gives 12 bytes.
        /// </summary>
        private static byte[] Words(params uint[] words) => words.SelectMany(BitConverter.GetBytes).ToArray();

        /// <summary>
        /// Reinterprets the IEEE 754 bits of the float as a uint so that REAL values can travel
        /// through Words; Real(1f) is 0x3F800000.
        /// </summary>
        private static uint Real(float value) => BitConverter.ToUInt32(BitConverter.GetBytes(value), 0);

        private T Handle<T>(Command command) where T : CommandResult =>
            _module.Handle(command).ThrowIfCommandExecutedWithException().As<T>();

        /// <summary>
        /// Only functions go in the first list; the function-block list is empty, so tests that add
        /// blocks call AddUnitsCommand themselves with the lists the other way round.
        /// </summary>
        private void Add(params UserSourceDocument[] functions) => Handle<CommandResult>(new AddUnitsCommand(functions, new UserSourceDocument[0]));

        [Fact]
        public void Function_AddedSavedCompiledAndSimulated_GivesItsValueForTwoInputs()
        {
            var id = Guid.NewGuid();
            // scale has two REAL inputs, x and k, and returns x * k + 1.0.
            Add(Unit(id, "FUNCTION scale : REAL;\nVAR_INPUT\n  x : REAL;\n  k : REAL;\nEND_VAR\n  scale := x * k + 1.0;\nEND_FUNCTION"));

            // Saving comes before compiling and publishes the FunctionChangedEvent checked below.
            Handle<CommandResult>(new SaveFunctionCommand(id));
            // Single holds because only one function has been added; it throws if the compile
            // gives none or more than one.
            var compiled = Handle<CompileAllFunctionsResult>(new CompileAllFunctionsCommand()).Functions.Single();
            // The result slot, then the inputs as the program takes them off its stack: the last first.
            var result = Handle<SimulateFunctionResult>(new SimulateFunctionCommand(id, Words(0, Real(4f), Real(2.5f)), 0, DateTime.Now));

            // Single also checks that saving announced the function exactly once.
            var changed = _events.Published.OfType<FunctionChangedEvent>().Single().Function;
            Assert.Equal(new[] { "x", "k" }, changed.Inputs.Select(input => input.Name));
            Assert.Equal(DataType.REAL, changed.Output.Type);
            // The only compiled function takes program net index 1.
            Assert.Equal((id, 1), (compiled.FunctionId, compiled.ProgramNetIndex));
            // The two inputs are 4 and 2.5, so the product is 10 whichever input takes which
            // value; adding 1.0 gives 11, and the result stack must be exactly the four bytes of
            // 11f.
            Assert.Equal(BitConverter.GetBytes(11f), result.Stack);
        }

        [Fact]
        public void FunctionBlock_KeepsItsCounterBetweenSimulationSteps()
        {
            var id = Guid.NewGuid();
            Handle<CommandResult>(new AddUnitsCommand(new UserSourceDocument[0], new[] { Unit(id,
                "FUNCTION_BLOCK counter\nVAR_INPUT\n  step : UDINT;\nEND_VAR\nVAR_OUTPUT\n  count : UDINT;\nEND_VAR\n  count := count + step;\nEND_FUNCTION_BLOCK") }));
            // Variable index 1 is count; step, declared first, is index 0, which is why the first
            // step sets index 0 to 3 and index 1 to 0.
            uint Count(SimulateFunctionBlockResult result) => BitConverter.ToUInt32(result.Variables.Single(item => item.VariableIndex == 1).Value, 0);

            // The first step sets step to 3 and count to 0, so count := 0 + 3 gives 3.
            var first = Handle<SimulateFunctionBlockResult>(new SimulateFunctionBlockCommand(new[]
            {
                new SimulationVariable(0, 5, Words(3), 4, id.ToString()),
                new SimulationVariable(1, 5, Words(0), 4, id.ToString())
            }, id, 5, 100, DateTime.Now));
            // The second step passes no variables, yet count reaches 3 + 3 = 6. Both step = 3 and
            // count = 3 are therefore kept by the block between simulation commands.
            var second = Handle<SimulateFunctionBlockResult>(new SimulateFunctionBlockCommand(new SimulationVariable[0], id, 5, 200, DateTime.Now));

            Assert.Equal(3u, Count(first));
            Assert.Equal(6u, Count(second));
        }

        [Fact]
        public void Program_WithEveryKindOfStatement_IsCompiledAndStepped()
        {
            var square = Guid.NewGuid();
            var stats = Guid.NewGuid();
            // square is added first and stats second, which is the order the compiled networks are
            // expected to come in.
            Add(Unit(square, "FUNCTION square : UDINT;\nVAR_INPUT\n  a : UDINT;\nEND_VAR\n  square := a * a;\nEND_FUNCTION"));
            Handle<CommandResult>(new AddUnitsCommand(new UserSourceDocument[0], new[] { Unit(stats, @"FUNCTION_BLOCK stats
VAR_INPUT
  n : UDINT;
END_VAR
VAR
  i : UDINT;
  k : UDINT;
  values : ARRAY[1..4] OF UDINT;
END_VAR
VAR_OUTPUT
  sum : UDINT;
  kind : UDINT;
  steps : UDINT;
END_VAR
  FOR i := 1 TO 4 DO
    values[i] := square(i) / n;
  END_FOR;
  sum := 0;
  i := 1;
  WHILE i <= 4 DO
    sum := sum + values[i];
    i := i + 1;
  END_WHILE;
  k := 0;
  REPEAT
    k := k + 1;
  UNTIL k * k >= sum END_REPEAT;
  CASE k OF
    0..3: kind := 1;
    4, 5: kind := 2;
  ELSE
    kind := 3;
  END_CASE;
  IF kind = 3 THEN
    steps := steps + 10;
  ELSIF kind = 2 THEN
    steps := steps + 1;
  END_IF;
END_FUNCTION_BLOCK") }));
            // Every step runs the stats block through the same command, so its variables persist
            // from one call to the next.
            SimulateFunctionBlockResult Step(params SimulationVariable[] variables) =>
                Handle<SimulateFunctionBlockResult>(new SimulateFunctionBlockCommand(variables, stats, 1, 0, DateTime.Now));
            // Builds a variable of stats from its index and its words; the array values at index 3
            // takes four words.
            SimulationVariable Variable(int index, params uint[] words) => new SimulationVariable(index, 1, Words(words), 4, stats.ToString());
            // Indexes follow declaration order: n 0, i 1, k 2, values 3, sum 4, kind 5, steps 6.
            // The outputs are therefore index 4 and up, read in index order as sum, kind, steps.
            uint[] Outputs(SimulateFunctionBlockResult result) => result.Variables.Where(item => item.VariableIndex >= 4)
                .OrderBy(item => item.VariableIndex).Select(item => BitConverter.ToUInt32(item.Value, 0)).ToArray();

            // Compiling the program is expected to give one network per unit: square with net
            // index 1 and stats with net index 2, each with non-empty PCode.
            var networks = Handle<CompileProgramResult>(new CompileProgramCommand(1)).Networks;
            // First step, n = 1: values are 1, 4, 9, 16 and sum is 30. REPEAT stops at k = 6
            // because 36 >= 30; k = 6 falls into ELSE, so kind is 3 and steps goes from 0 to 10,
            // giving 30, 3, 10.
            var first = Step(Variable(0, 1), Variable(1, 0), Variable(2, 0), Variable(3, 0, 0, 0, 0), Variable(4, 0), Variable(5, 0), Variable(6, 0));
            // Second step, only n = 2: values are 0, 2, 4, 8 under integer division and sum is 14.
            // k stops at 4 because 16 >= 14, so kind is 2 and the kept steps goes from 10 to 11,
            // giving 14, 2, 11.
            var second = Step(Variable(0, 2));

            Assert.Equal(new[] { (square, 1), (stats, 2) }, networks.Select(item => (item.SourceFileId, item.ProgramNetIndex)));
            Assert.All(networks, network => Assert.NotEmpty(network.PCode));
            Assert.Equal(new[] { 30u, 3u, 10u }, Outputs(first));
            Assert.Equal(new[] { 14u, 2u, 11u }, Outputs(second));
        }

        [Fact]
        public void SourceWithAnError_IsReportedWhereItIsAndIsNotCompiled()
        {
            var good = Guid.NewGuid();
            var bad = Guid.NewGuid();
            // Both units go into one add, so the error in bad must not stop good from being added
            // or compiled.
            Add(Unit(good, "FUNCTION good : UDINT;\nVAR_INPUT\n  a : UDINT;\nEND_VAR\n  good := a;\nEND_FUNCTION"),
                Unit(bad, "FUNCTION bad : UDINT;\nVAR_INPUT\n  a : UDINT;\nEND_VAR\n  bad := a + ;\nEND_FUNCTION"));

            // The proxy is called directly so that the ErrorResult can be checked as it comes
            // back, not unwrapped by the Handle helper.
            var error = Assert.IsType<ErrorResult>(_module.Handle(new AnalizeFunctionCommand(bad)));
            var compiled = Handle<CompileAllFunctionsResult>(new CompileAllFunctionsCommand()).Functions;

            var position = Assert.IsType<ParsingException>(error.Exception);
            Assert.Equal((5, 14), (position.Line, position.Column));
            Assert.IsType<SuccessfulResult>(_module.Handle(new AnalizeFunctionCommand(good)));
            // Only good appears in the compiled list; bad is left out, not compiled with its
            // error.
            Assert.Equal(new[] { good }, compiled.Select(function => function.FunctionId));
        }

        [Fact]
        public void FunctionUsages_AreFoundInTheUnitsThatCallIt()
        {
            var twice = Guid.NewGuid();
            var user = Guid.NewGuid();
            Add(Unit(twice, "FUNCTION twice : UDINT;\nVAR_INPUT\n  a : UDINT;\nEND_VAR\n  twice := a * 2;\nEND_FUNCTION"),
                Unit(user, "FUNCTION user : UDINT;\nVAR_INPUT\n  b : UDINT;\nEND_VAR\n  user := 1 + twice(b);\nEND_FUNCTION"));

            // Single requires exactly one call site of twice across all the units added.
            var usage = Handle<GetUnitUsagesResult>(new GetFunctionUsagesCommand(twice)).Usages.Single();

            Assert.Equal((user, 5, 14, 5, "  user := 1 + twice(b);"), (usage.UnitUId, usage.LineNumber, usage.LinePosition, usage.Length, usage.Text));
        }
    }
}
