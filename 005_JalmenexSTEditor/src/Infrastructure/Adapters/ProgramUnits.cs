using Jalmenex.STLanguage.Application.BoundaryObjects;
using Jalmenex.STLanguage.Domain;
using Jalmenex.STLanguage.Domain.Compilation;
using Jalmenex.STLanguage.Domain.SyntaxTree;
using Jalmenex.STLanguage.Infrastructure.Adapters;
using Jalmenex.STLanguage.Infrastructure.Adapters.Compilation;
using StParser.Statements;
using StParser.Types;

namespace Jalmenex.STEditor.Infrastructure.Adapters;

/// <summary>
/// The sources of the program's functions and function blocks, the user's and the system ones, in
/// the order they were added, and their compilation units. Analyze reads all sources again: first
/// each on its own, to learn the block templates and functions they declare, then with them.
/// </summary>
internal sealed class ProgramUnits : IUnitCollection, ISourceDocumentRepository, IUnitRepository
{
    private readonly List<string> _sourceFileIds = new();
    private readonly Dictionary<string, SourceDocument> _documents = new();
    private readonly HashSet<string> _systemUnits = new();
    private Dictionary<string, CompilationUnit> _units = new();

    /// <summary>
    /// As analysed last.
    /// </summary>
    public IEnumerable<CompilationUnit> Units => _sourceFileIds.Where(_units.ContainsKey).Select(id => _units[id]);

    public void Add(string sourceFileId, string code, bool isSystem)
    {
        if (!_documents.ContainsKey(sourceFileId))
            _sourceFileIds.Add(sourceFileId);
        _documents[sourceFileId] = new SourceDocument(sourceFileId, code);
        if (isSystem)
            _systemUnits.Add(sourceFileId);
    }

    public void Remove(string sourceFileId)
    {
        _sourceFileIds.Remove(sourceFileId);
        _documents.Remove(sourceFileId);
        _systemUnits.Remove(sourceFileId);
    }

    public void Clear()
    {
        _sourceFileIds.Clear();
        _documents.Clear();
        _systemUnits.Clear();
    }

    public bool IsSystem(string sourceFileId) => _systemUnits.Contains(sourceFileId);

    public void Analyze()
    {
        var analizers = new ExpressionAnalizerRepository();
        var alone = _sourceFileIds
            .Select(id => new CompilationUnit(id, _documents[id].Code, Array.Empty<FunctionBlockTemplate>(), Array.Empty<IFunction>(), analizers))
            .ToArray();
        var templates = alone.Select(unit => unit.FunctionBlockTemplate).Where(template => template != null).ToArray();
        var functions = alone.SelectMany(unit => unit.Functions).ToArray();
        _units = _sourceFileIds.ToDictionary(id => id, id => new CompilationUnit(id, _documents[id].Code, templates, functions, analizers));
    }

    /// <summary>
    /// The name of the function or function block the file declares; null when it declares none.
    /// </summary>
    public string GetName(string sourceFileId)
    {
        var unit = GetUnit(sourceFileId);
        return unit?.FunctionBlockTemplate?.Name ?? unit?.Functions.FirstOrDefault()?.Name;
    }

    /// <summary>
    /// The other units whose functions the unit calls or whose blocks it declares instances of.
    /// </summary>
    public IEnumerable<string> GetInvokedUnits(string sourceFileId)
    {
        var unit = GetUnit(sourceFileId) ?? throw new InvalidOperationException();
        return Units.Where(item => item != unit && GetName(item.SourceFileId) is string name && unit.FindUsages(name).Any())
            .Select(item => item.SourceFileId)
            .ToArray();
    }

    /// <summary>
    /// The pins and variables of the unit as the program shows them; null when the file declares
    /// no function or function block.
    /// </summary>
    public CompilationUnitData GetUnitData(string sourceFileId)
    {
        var unit = GetUnit(sourceFileId) ?? throw new InvalidOperationException();
        if (unit.FunctionBlockTemplate is FunctionBlockTemplate template)
        {
            var block = unit.AST.RootNodes.Select(node => node.InnerNode).OfType<FunctionBlockStatement>().First();
            var outputCount = block.OutputVariables?.Declarations.Sum(declaration => declaration.Variables.Count()) ?? 0;
            return new CompilationUnitData(sourceFileId, template.Name, template.InputVariables.Select(Pin),
                template.Variables.Skip(template.Variables.Count - outputCount).Select(Pin), template.Variables);
        }

        var function = unit.Functions.FirstOrDefault();
        return function == null
            ? null
            : new CompilationUnitData(sourceFileId, function.Name, function.Parameters.Select(Pin),
                new[] { new UnitPin(function.Name, (StType)function.ReturnType, string.Empty) }, Array.Empty<Variable>());
    }

    public CompilationUnit GetUnit(string sourceFileId) => _units.TryGetValue(sourceFileId, out var unit) ? unit : null;

    public ICompilationUnit GetCompilationUnit(string sourceFileId) => GetUnit(sourceFileId);

    public SourceDocument LoadByFileId(string fileId) => _documents.TryGetValue(fileId, out var document) ? document : null;

    public void Store(SourceDocument document) => _documents[document.FileId] = document;

    public FunctionBlockTemplate LoadFunctionBlockBySourceFileId(string sourceFileId) => GetUnit(sourceFileId)?.FunctionBlockTemplate;

    private static UnitPin Pin(Variable variable) => new(variable.Name, variable.Type, string.Empty);
}
