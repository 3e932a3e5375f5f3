/*
 * Simulates one scheme element that calls an ST function, using the program's value stack. The
 * function's signature is loaded to count how many stack cells its output and inputs occupy.
 * Zeroed output cells and the input cells popped from the program stack are flattened into one
 * byte sequence. That sequence is sent as a SimulateFunctionCommand to the ST context processor,
 * together with the current time in milliseconds and the current date-time. The returned stack
 * bytes are split back into cells and pushed onto the program stack. Initialize does the same as
 * RunStep, but first runs the element analysis without changing the stack.
 */
using Jalmenex.ProgrammableRelay;
using Ninject;
using CommandProcessor;
using Jalmenex.General;
using ProgramRelayFBD.DomainLayer.ST;
using Jalmenex.Compiling;
using System.Collections.Generic;
using System;
using ProgramRelayFBD.DomainLayer.SchemeModels.Elements;
using ProgramRelayFBD.ApplicationLayer.Simulation;
using System.Linq;
using ArrayRange = ProgramRelayFBD.DomainLayer.ST.ArrayRange;

namespace ProgramRelayFBD.ApplicationLayer.ST.Simulation
{
    using IDateTimeProvider = ProgramRelayFBD.ApplicationLayer.Simulation.IDateTimeProvider;

    /// <summary>
    /// Симулятор элемента, вызывающего функцию ST
    /// </summary>
    public sealed class SimulateFunctionElementService
    {
        /// <summary>
        /// Source of function signatures (output and inputs), looked up by the element's
        /// FunctionUId.
        /// </summary>
        private readonly IFunctionRepository _codeElementRepository;
        /// <summary>
        /// Processor bound under the name "StContext"; it executes the actual function simulation.
        /// </summary>
        private readonly ICommandProcessor _stContextProcessor;
        private readonly ITimeSource _timeSource;
        private readonly IDateTimeProvider _dateTimeProvider;

        public SimulateFunctionElementService(
            IFunctionRepository codeElementRepository,
            [Named("StContext")] ICommandProcessor stContextProcessor,
            ITimeSource timeSource,
            IDateTimeProvider dateTimeProvider)
        {
            _codeElementRepository = codeElementRepository ?? throw new ArgumentNullException(nameof(codeElementRepository));
            _stContextProcessor = stContextProcessor ?? throw new ArgumentNullException(nameof(stContextProcessor));
            _timeSource = timeSource ?? throw new ArgumentNullException(nameof(timeSource));
            _dateTimeProvider = dateTimeProvider;
        }

        /// <summary>
        /// Инициализация функции 
        /// </summary>
        /// <param name="element">Функция</param>
        /// <param name="program">Программа</param>
        /// <param name="compiledFunctionRepo">Построеная функция</param>
        /// <param name="analyzeFunctionElement">Построеный элемент функции</param>
        public void Initialize(
            StFunctionElement element,
            ProgramCode program,
            ICompiledProgramNetworkRepository compiledFunctionRepo,
            IBuildFunctionElementService analyzeFunctionElement)
        {
            // The analysis runs before any stack access, so it sees the stack as the caller left
            // it.
            analyzeFunctionElement.AnalyzeWithoutStackChanging(element, program, compiledFunctionRepo);

            // An unknown function id is an invalid state, so the call throws instead of skipping
            // the element.
            var function = _codeElementRepository.LoadByUniqueId(element.FunctionUId) ?? throw new InvalidOperationException();

            var outputStackCellsCount = GetStackCellsCountForOutput(function.Output);
            var inputsStackCellsCount = GetStackCellsCountForInputs(function.GetInputs());

            // The output placeholders come first, followed by the inputs. Popping is deferred by
            // LINQ until the byte sequence is enumerated, and each enumeration pops again.
            var stackCellsInputAndOutput = Enumerable.Concat(
                CreateStackCellsForOutput(outputStackCellsCount),
                PopInputArgumentsFromStack(program, inputsStackCellsCount));

            // The result cells are pushed in the order returned. The log label combines a resource
            // string with the element text.
            RunStepByStackValues(stackCellsInputAndOutput.SelectMany(item => item.Value), element, program, outputStackCellsCount)
                .ForEach(cellValue => program.PushStackValue(cellValue, () => $"{Properties.Resources.ST_FunctionLogName} {element}"));
        }

        /// <summary>
        /// Выполняет шаг функции
        /// </summary>
        /// <param name="element">Функция для выполнения</param>
        /// <param name="program">Программа</param>
        public void RunStep(StFunctionElement element, ProgramCode program)
        {
            var function = _codeElementRepository.LoadByUniqueId(element.FunctionUId) ?? throw new InvalidOperationException();

            var outputStackCellsCount = GetStackCellsCountForOutput(function.Output);
            var inputsStackCellsCount = GetStackCellsCountForInputs(function.GetInputs());

            var stackCellsInputAndOutput = Enumerable.Concat(
                CreateStackCellsForOutput(outputStackCellsCount),
                PopInputArgumentsFromStack(program, inputsStackCellsCount));

            RunStepByStackValues(stackCellsInputAndOutput.SelectMany(item => item.Value), element, program, outputStackCellsCount)
                .ForEach(cellValue => program.PushStackValue(cellValue, () => $"{Properties.Resources.ST_FunctionLogName} {element}"));
        }

        /// <summary>
        /// Runs the function through the ST context and returns its result stack as cells of the
        /// architecture's cell size. Any ContractException is converted to a CompilerException.
        /// </summary>
        private IEnumerable<byte[]> RunStepByStackValues(
            IEnumerable<byte> inputStackValues, 
            StFunctionElement element, 
            ProgramCode program, 
            int stackCellsCount)
        {
            try
            {
                var result = _stContextProcessor
                    .Handle(new STContext.Messages.Commands.SimulateFunctionCommand(
                        element.FunctionUId,
                        inputStackValues,
                        _timeSource.GetCurrentTimeInMs(),
                        _dateTimeProvider.GetCurrentDateTime()))
                    .ThrowIfCommandExecutedWithException()
                    .As<STContext.Messages.CommandResults.SimulateFunctionResult>();

                // The result must occupy exactly the expected number of output cells. For example,
                // a 3-cell output with a 4-byte cell size must return 12 bytes, otherwise the call
                // throws.
                if (result.Stack.Length != stackCellsCount * program.Generator.DeviceDescription.Architecture.StackCellSize)
                {
                    throw new InvalidOperationException();
                }

                // Because of the length check above, the bytes divide into whole cells.
                return SplitIntoStackCells(result.Stack, program.Generator.DeviceDescription.Architecture.StackCellSize);
            }
            catch (ContractException ex)
            {
                // Only the innermost exception's message is kept, reported as a compiler error.
                throw new CompilerException(ex.GetBaseException().Message, ClassError.CompilerError);
            }
        }

        /// <summary>
        /// Pops one cell per required input cell. The pops run lazily, when the result is
        /// enumerated, not when this method returns.
        /// </summary>
        private static IEnumerable<StackCell> PopInputArgumentsFromStack(ProgramCode program, int stackCellsCount)
        {
            return Enumerable.Range(0, stackCellsCount).Select(_ => program.PopStackCell());
        }

        private static IEnumerable<StackCell> CreateStackCellsForOutput(int stackCellsCount)
        {
            // Each output placeholder is four zero bytes with no label. Repeat yields the same
            // StackCell instance every time.
            return Enumerable.Repeat(new StackCell(new byte[4], null), stackCellsCount); 
        }

        /// <summary>
        /// A scalar output takes one cell; an array output takes one cell per element.
        /// </summary>
        private static int GetStackCellsCountForOutput(FunctionOutput output)
        {
            // A null or empty range list both count as a scalar.
            if (output.ArrayRanges?.Any() != true)
            {
                return 1;
            }

            return GetArrayElementsCount(output.ArrayRanges);
        }

        /// <summary>
        /// Расчет кол-ва строк стека, которые занимают все входные аргументы.
        /// </summary>
        private static int GetStackCellsCountForInputs(IEnumerable<Input> inputs)
        {
            // Each scalar input adds 1, and each array input adds its element count. For example,
            // a scalar plus an array [0..4] gives 1 + 5 = 6 cells.
            return inputs.Sum(input =>
            {
                if (input.ArrayRanges?.Any() != true)
                {
                    return 1;
                }

                return GetArrayElementsCount(input.ArrayRanges);
            });
        }

        private static int GetArrayElementsCount(IEnumerable<ArrayRange> arrayRanges)
        {
            // Ranges are inclusive and their sizes are summed, not multiplied. For example, ranges
            // [1..3] and [0..1] give 3 + 2 = 5.
            return arrayRanges.Sum(arrayRange => arrayRange.EndIndex - arrayRange.StartIndex + 1);
        }

        /// <summary>
        /// Lazily cuts the byte array into consecutive copies of stackCellSize bytes each. For
        /// example, 8 bytes with a cell size of 4 yield two 4-byte arrays.
        /// </summary>
        private static IEnumerable<byte[]> SplitIntoStackCells(byte[] stack, int stackCellSize)
        {
            for (int i = 0; i < stack.Length; i += stackCellSize)
            {
                var stackCell = new byte[stackCellSize];
                Array.Copy(stack, i, stackCell, 0, stackCellSize);
                yield return stackCell;
            }
        }
    }
}
