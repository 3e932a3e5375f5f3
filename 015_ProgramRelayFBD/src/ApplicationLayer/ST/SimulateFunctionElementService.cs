/*
 * Simulates an ST function element on the program's simulated stack. It pops the argument cells,
 * puts a zeroed result cell in front of them, sends the joined bytes to the ST context, and pushes
 * the single returned cell. Initialize first emits the call code through the analyze service
 * without changing the stack, and counts input ports. RunStep instead counts the inputs of the
 * function loaded from the repository. Both then share RunStepByStackValues.
 */
using System.Collections.Generic;
using System.Linq;
using CommandProcessor;
using Jalmenex.ProgrammableRelay;
using ProgramRelayFBD.DomainLayer.ST;
using ProgramRelayFBD.DomainLayer.SchemeModels.Elements;
using ProgramRelayFBD.Properties;
using STContext.Messages.Commands;
using STContext.Messages.CommandResults;

namespace ProgramRelayFBD.ApplicationLayer.ST
{
    public sealed class SimulateFunctionElementService
    {
        private readonly IFunctionRepository _codeElementRepository;
        private readonly ICommandProcessor _stContextProcessor;

        internal SimulateFunctionElementService(IFunctionRepository codeElementRepository, ICommandProcessor stContextProcessor)
        {
            _codeElementRepository = codeElementRepository;
            _stContextProcessor = stContextProcessor;
        }

        public void Initialize(StFunctionElement element, ProgramCode program, ICompiledProgramNetworkRepository compiledFunctionRepo, IAnalyzeFunctionElementService analizeFunctionElement)
        {
            analizeFunctionElement.AnalizeWithoutStackChanging(element, program, compiledFunctionRepo);
            var ports = element.Ports.Nodes.Cast<PortConnection>().ToList();
            // The result cell comes first, followed by the input cells in the order PopStackCell
            // returns them. For example, two inputs give 4 zero bytes followed by the bytes of two
            // popped cells.
            var stackCells = CreateStackCellsForResult().Concat(PopInputArgumentsFromStack(program, ports.Count(item => item.TypePort == PortType.Input)));
            var stackValue = RunStepByStackValues(stackCells.SelectMany(item => item.Value), element, program);
            // The log text is passed as a delegate, so it is built only when it is requested.
            program.PushStackValue(stackValue, () => $"{Resources.ST_FunctionLogName} {element}");
        }

        public void RunStep(StFunctionElement element, ProgramCode program)
        {
            // A function missing from the repository throws instead of simulating with no input
            // count.
            var function = _codeElementRepository.LoadByUniqueId(element.FunctionUId) ?? throw new System.InvalidOperationException();
            var stackCells = CreateStackCellsForResult().Concat(PopInputArgumentsFromStack(program, function.GetInputs().Count()));
            var stackValue = RunStepByStackValues(stackCells.SelectMany(item => item.Value), element, program);
            program.PushStackValue(stackValue, () => $"{Resources.ST_FunctionLogName} {element}");
        }

        private byte[] RunStepByStackValues(IEnumerable<byte> inputStackValues, StFunctionElement element, ProgramCode program)
        {
            try
            {
                var command = new SimulateFunctionCommand(element.FunctionUId, inputStackValues);
                var result = _stContextProcessor.Handle(command).ThrowIfCommandExecutedWithException().As<SimulateFunctionResult>();
                // The ST context must return exactly one stack cell of the device architecture's
                // size, otherwise this throws.
                if (result.Stack.Length != program.Generator.DeviceDescription.Architecture.StackCellSize)
                {
                    throw new System.InvalidOperationException();
                }

                return result.Stack;
            }
            catch (ContractException contractException)
            {
                // The contract failure's base message is passed on as a compiler error.
                throw new CompilerException(contractException.GetBaseException().Message);
            }
        }

        private static IEnumerable<StackCell> PopInputArgumentsFromStack(ProgramCode program, int inputCount)
        {
            // This is lazy: cells are popped only while the sequence is enumerated, and each new
            // enumeration pops again.
            return Enumerable.Range(0, inputCount).Select(_ => program.PopStackCell());
        }

        private static IEnumerable<StackCell> CreateStackCellsForResult()
        {
            // One placeholder cell of four zero bytes and no second value reserves the slot for
            // the function result.
            return Enumerable.Repeat(new StackCell(new byte[4], null), 1);
        }
    }
}
