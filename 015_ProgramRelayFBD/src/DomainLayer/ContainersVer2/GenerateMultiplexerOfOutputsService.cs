/*
 * Turns outputs that a device takes as bits of one container parameter into a single
 * end-of-program element. Generate groups the outputs by parameter location and sizes one
 * multiplexer per location from the span of output indexes that share it. It records each output
 * with its bit number, and the returned element emits the code when it is built. The multiplexers
 * from the last Generate call stay cached for FindOutputVariable, so that method returns a
 * variable only after Generate has covered that output's parameter.
 */
using Jalmenex.Compiling;
using Jalmenex.Compiling.OnlineDebugging;
using Jalmenex.ProgrammableRelay;
using Jalmenex.ProgrammableRelay.ContainersVer2;
using ProgramRelayFBD.DomainLayer.Entities.Elements;
using ProgramRelayFBD.DomainLayer.SchemeModels;
using ProgramRelayFBD.DomainLayer.VariableDescriptors;

namespace ProgramRelayFBD.DomainLayer.ContainersVer2;

/// <summary>
/// Строит код мультиплексоров: выходы, которые устройство принимает битами одного параметра
/// контейнера, в конце программы собираются в переменную этого параметра.
/// </summary>
internal sealed class GenerateMultiplexerOfOutputsService
{
    private readonly MultiplexerFactory _multiplexerFactory;
    private readonly FindContainerParameterLocationService _parameterLocationService;
    private readonly Dictionary<ParameterLocation, MultiplexerElement> _multiplexers = new Dictionary<ParameterLocation, MultiplexerElement>();

    public GenerateMultiplexerOfOutputsService(MultiplexerFactory multiplexerFactory,
        FindContainerParameterLocationService parameterLocationService)
    {
        _multiplexerFactory = multiplexerFactory ?? throw new ArgumentNullException(nameof(multiplexerFactory));
        _parameterLocationService = parameterLocationService ?? throw new ArgumentNullException(nameof(parameterLocationService));
    }

    /// <summary>
    /// Элемент конца программы, который пишет выходы в биты переменных их параметров. Номер бита -
    /// место выхода среди выходов устройства с тем же параметром.
    /// </summary>
    public IBuildingElement Generate(IEnumerable<BaseOutputVariableInfo> bitMaskOutputs)
    {
        // Each call starts from an empty cache, so no multiplexer carries over from an earlier
        // program, and FindOutputVariable then sees only this call's locations.
        _multiplexers.Clear();
        var bits = new List<(MultiplexerElement Multiplexer, BaseOutputVariableInfo Output, int BitNumber)>();
        foreach (var output in bitMaskOutputs)
        {
            var outputIndex = output.GetGlobalVariableIndex();
            var location = _parameterLocationService.FindByOutputVariableIndex(outputIndex)
                ?? throw new InvalidOperationException();
            // The list holds at least this output's own index, because its description produced a
            // location, so Max and Min below never run on an empty list.
            var indexes = _parameterLocationService.FindOutputVariableIndexesWithSameLocation(outputIndex).ToList();
            if (!_multiplexers.TryGetValue(location, out var multiplexer))
            {
                // The width is the span of indexes, not their count: outputs 4, 5 and 7 sharing a
                // parameter give 7 - 4 + 1 = 4 bits, with bit 2 unused. Later outputs with the
                // same location reuse this multiplexer.
                multiplexer = _multiplexerFactory.CreateFromOutputCount(indexes.Max() - indexes.Min() + 1);
                _multiplexers.Add(location, multiplexer);
            }

            // The bit number is the offset from the lowest index in the group, so in that example
            // output 5 goes to bit 1 and output 7 to bit 3.
            bits.Add((multiplexer, output, outputIndex - indexes.Min()));
        }

        // No code is emitted here. The element writes the bits only when its Build runs, in the
        // order the outputs were enumerated.
        return new MultiplexingElement(bits);
    }

    /// <summary>
    /// Переменная параметра выхода, который пишется битами; null, если выход пишется целиком.
    /// </summary>
    public BaseVariable FindOutputVariable(GlobalVariableIndex outputVariableIndex, ProgramCode program)
    {
        var location = _parameterLocationService.FindByOutputVariableIndex(outputVariableIndex);
        // The result is null for an index the device lacks, for an output written whole, or before
        // Generate has created a multiplexer for this location.
        return location != null && _multiplexers.TryGetValue(location, out var multiplexer)
            ? multiplexer.GetOutputVariable(program)
            : null;
    }

    /// <summary>
    /// На схеме его нет, так что при отладке онлайн он ничего не читает.
    /// </summary>
    private sealed class MultiplexingElement : IBuildingElement, OnlineDebugging.IDebuggingElement
    {
        private readonly List<(MultiplexerElement Multiplexer, BaseOutputVariableInfo Output, int BitNumber)> _bits;

        public MultiplexingElement(List<(MultiplexerElement Multiplexer, BaseOutputVariableInfo Output, int BitNumber)> bits)
        {
            _bits = bits;
        }

        public void Build(ProgramCode program, ICompiler compiler, ISynchronizationContext context)
        {
            foreach (var (multiplexer, output, bitNumber) in _bits)
            {
                multiplexer.GenerateVariable(output.GetRealVariable(program), bitNumber, program, compiler, context);
            }
        }

        /// <summary>
        /// The simulation and online-debug members produce nothing, so this element adds no
        /// simulation code and no debug commands.
        /// </summary>
        public void SimulationInput(ProgramCode program, ICompiler compiler, ISynchronizationContext context)
        {
        }

        public void SimulationOutput(ProgramCode program, ICompiler compiler, ISynchronizationContext context)
        {
        }

        public IEnumerable<IUserProgramCommand> CreateInputDebugCommands(ProgramSnapshot programSnapshot,
            IVisibleElementSpecification specification, DomainTemplates.ISpecification<IOnlineDebugPinShape> arrayShapeSpecification,
            OnlineDebugging.DebugValueRepository debugValueRepository, ISynchronizationContext syncContext) =>
            Enumerable.Empty<IUserProgramCommand>();

        public IEnumerable<IUserProgramCommand> CreateOutputDebugCommands(ProgramSnapshot programSnapshot,
            IVisibleElementSpecification specification, DomainTemplates.ISpecification<IOnlineDebugPinShape> arrayShapeSpecification,
            OnlineDebugging.DebugValueRepository debugValueRepository, ISynchronizationContext syncContext) =>
            Enumerable.Empty<IUserProgramCommand>();
    }
}
