using Jalmenex.Compiling;
using Jalmenex.ProgrammableRelay;
using Jalmenex.ProgrammableRelay.ContainersVer2;
using ProgramRelayFBD.DomainLayer.SchemeModels;
using ProgramRelayFBD.DomainLayer.SchemeModels.Elements;

namespace ProgramRelayFBD.DomainLayer.ContainersVer2;

/// <summary>
/// Строит код демультиплексоров: входы, которые устройство передает битами одного параметра
/// контейнера, получают значения из битов переменной этого параметра. Один демультиплексор на
/// параметр в пределах программы.
/// </summary>
internal sealed class GenerateDemultiplexerOfInputService
{
    private readonly GenerateVariableIndexRangeService _indexRangeService;
    private readonly FindContainerParameterLocationService _parameterLocationService;
    private readonly DemultiplexerFactory _demultiplexerFactory = new DemultiplexerFactory();
    private readonly Dictionary<ParameterLocation, DemultiplexerElement> _demultiplexers = new Dictionary<ParameterLocation, DemultiplexerElement>();

    public GenerateDemultiplexerOfInputService(GenerateVariableIndexRangeService indexRangeService,
        FindContainerParameterLocationService parameterLocationService)
    {
        _indexRangeService = indexRangeService ?? throw new ArgumentNullException(nameof(indexRangeService));
        _parameterLocationService = parameterLocationService ?? throw new ArgumentNullException(nameof(parameterLocationService));
    }

    /// <summary>
    /// Код, который записывает в переменную бит входа из переменной его параметра.
    /// </summary>
    public void Generate(int variableId, GlobalVariableIndex inputVariableIndex, ProgramCode program,
        ICompiler compiler, ISynchronizationContext context)
    {
        var location = _parameterLocationService.FindByInputVariableIndex(inputVariableIndex)
            ?? throw new InvalidOperationException();
        if (!_demultiplexers.TryGetValue(location, out var demultiplexer))
        {
            var indexRange = _indexRangeService.GetInputIndexesRangeWithSameParameterLocation(_parameterLocationService, inputVariableIndex)
                ?? throw new InvalidOperationException();
            demultiplexer = _demultiplexerFactory.CreateFromInputVariableIndexRange(indexRange);
            _demultiplexers.Add(location, demultiplexer);
        }

        demultiplexer.GenerateVariable(variableId, inputVariableIndex, program, compiler, context);
    }

    /// <summary>
    /// Переменная параметра входа, который читается битами; null, если вход читается целиком.
    /// </summary>
    public BaseVariable FindInputVariable(GlobalVariableIndex inputVariableIndex, ProgramCode program)
    {
        var location = _parameterLocationService.FindByInputVariableIndex(inputVariableIndex);
        return location != null && _demultiplexers.TryGetValue(location, out var demultiplexer)
            ? demultiplexer.GetInputVariable(program)
            : null;
    }

    /// <summary>
    /// Новая программа строит свои демультиплексоры.
    /// </summary>
    public void Reset() => _demultiplexers.Clear();
}
