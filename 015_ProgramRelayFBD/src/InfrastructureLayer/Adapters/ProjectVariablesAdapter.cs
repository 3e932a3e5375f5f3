/*
 * Gives add-ons the variables of the compiled project. CompileProject takes the first scheme
 * document, rejects duplicate variable names and then compiles asynchronously while device
 * discovery is paused. The repository is passed to the collecting service, and the descriptor
 * getters read from it. The resulting program replaces _programList, which GetIndexVariable needs,
 * so a successful compile must come before index lookups.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Nevron.Diagram;
using Jalmenex.ExternalInterfaces;
using Jalmenex.ExternalInterfaces.Interfaces;
using Jalmenex.ProgrammableRelay;
using ProgramRelayFBD.ApplicationLayer;
using ProgramRelayFBD.DomainLayer;
using ProgramRelayFBD.DomainLayer.Compilers;
using ProgramRelayFBD.DomainLayer.Programming;
using ProgramRelayFBD.DomainLayer.VariableDescriptors;
using ProgramRelayFBD.Helper;
using ProgramRelayFBD.Models;
using ProgramRelayFBD.Properties;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters;

/// <summary>
/// Предоставляет переменные проекта.
/// </summary>
internal sealed class ProjectVariablesAdapter : BaseAddOnHost, IProjectVariablesHost
{
    /// <summary>
    /// Holds at most one program, because it is cleared and refilled on each successful compile. It
    /// stays empty until the first compile finishes.
    /// </summary>
    private readonly List<ProgramCode> _programList;
    private readonly CollectCompiledProjectVariablesService _collectCompiledProjectVariables;
    private readonly IVariableInfoRepository _variableInfoRepository;

    /// <summary>
    /// Создает экземпляр <see cref="ProjectVariablesAdapter"/>.
    /// </summary>
    /// <param name="mainPresenter">Основное представление.</param>
    public ProjectVariablesAdapter(FormPresenter mainPresenter)
        : base(mainPresenter)
    {
        _programList = new List<ProgramCode>();
        _collectCompiledProjectVariables = new CollectCompiledProjectVariablesService();
        // The same repository is filled during compilation and read by every descriptor getter.
        _variableInfoRepository = new VariableInfoRepository(null);
    }

    /// <inheritdoc />
    public string GetDeviceName()
    {
        return _mainPresenter.GetDeviceDescription().Name;
    }

    /// <inheritdoc />
    public IEnumerable<IVariableDescriptor> GetRamVariableDescriptors()
    {
        return GetVariableDescriptors<VariableInfo>();
    }

    /// <inheritdoc />
    public IEnumerable<IVariableDescriptor> GetOwnNetworkVariableDescriptors()
    {
        return GetVariableDescriptors<NetworkVariableInfo>();
    }

    /// <inheritdoc />
    public IEnumerable<IVariableDescriptor> GetRemoteNetworkVariableDescriptors()
    {
        return GetVariableDescriptors<RemoteNetworkVariableInfo>();
    }

    /// <inheritdoc />
    public IEnumerable<IVariableDescriptor> GetServiceVariableDescriptors()
    {
        return GetVariableDescriptors<ServiceVariableInfo>();
    }

    /// <inheritdoc />
    public int GetIndexVariable(IVariableDescriptor variableDescriptor)
    {
        // An empty list means no compile has finished yet.
        if (_programList.Count == 0)
            throw new AddOnException(Resources.ShouldRunCompile);

        // SingleOrDefault throws if more than one program resolves the descriptor. A null result
        // means the compiled program does not contain the descriptor.
        var find = _programList
            .Select(item => new { Program = item, Variable = variableDescriptor.GetVariable(item) })
            .SingleOrDefault(item => item.Variable != null);
        if (find == null)
            throw new System.InvalidOperationException();

        // Matches by Id within the generator's variable list. FindIndex gives -1 when no Id
        // matches, and that -1 is returned unchanged.
        var index = find.Program.Generator.GetVariables().ToList().FindIndex(item => item.Id == find.Variable.Id);

        return index;
    }

    /// <inheritdoc />
    public Task CompileProject()
    {
        // Only the first scheme document is compiled. With no documents this throws
        // InvalidOperationException.
        var projectDocument = _mainPresenter.GetSchemeDocuments().FirstOrDefault() ?? throw new System.InvalidOperationException(Resources.ProjectNotDefined);

        // The name check runs before the task is created, so a duplicate-name error is thrown by
        // CompileProject itself and not through the returned task.
        CheckVariableNamesUniqueness(projectDocument);

        return CompileProjectAsync(projectDocument);
    }

    /// <summary>
    /// Выполняет проверку уникальности имен переменных проекта.
    /// </summary>
    /// <param name="projectDocument">Документ, содержащий переменные проекта.</param>
    private static void CheckVariableNamesUniqueness(DrawingDocument projectDocument)
    {
        // Groups by exact, case-sensitive name. For example, the names A, B, A yield ["A"], and
        // each repeated name goes on its own line of the message.
        var repeatedNameSets = projectDocument.ManagerInfoVariables.GetVariables().GroupBy(item => item.NameVariable)
            .Where(item => item.Count() > 1).Select(item => item.Key).ToArray();
        if (repeatedNameSets.Length != 0)
        {
            throw new AddOnException(string.Format(Resources.VariablesHaveSameNames, string.Join(Environment.NewLine, repeatedNameSets)));
        }
    }

    /// <summary>
    /// Выполняет компиляцию процесса.
    /// </summary>
    /// <param name="projectDocument">Документ, содержащий процесс.</param>
    private async Task CompileProjectAsync(DrawingDocument projectDocument)
    {
        // This call is outside the try block, so if ending discovery fails, discovery is not
        // restarted.
        await _mainPresenter.EndDiscoveringDevices().WithAggregatedExceptions();

        BaseCompiler compiler;
        var compileCancellation = new CancellationTokenSource();
        var belongingSpecification = new VariableBelongsToProjectDocumentSpecification(projectDocument.UniqueId);

        try
        {
            compiler = projectDocument.CreateCompiler(projectDocument.GetMainView() as DrawingView, false);
            var programMessage = await _mainPresenter.RunCompilationTask(() => _collectCompiledProjectVariables.Collect(compiler, _variableInfoRepository, belongingSpecification, compileCancellation.Token), compileCancellation).WithAggregatedExceptions();
            // The list is cleared only after compilation succeeds, so a failed or cancelled
            // compile keeps the previous program.
            _programList.Clear();
            _programList.Add(programMessage.Program);
        }
        finally
        {
            compileCancellation.Dispose();
            // Discovery is resumed whether compilation succeeded, failed or was cancelled.
            _mainPresenter.BeginDiscoveringDevices();
        }
    }

    /// <summary>
    /// Извлекает из коллекции дескрипторы переменных указанного типа.
    /// </summary>
    /// <typeparam name="T">Тип дескриптора переменных.</typeparam>
    /// <returns>Перечисление дескрипторов переменных.</returns>
    private IEnumerable<T> GetVariableDescriptors<T>()
        where T : BaseVariableInfo
    {
        // OfType checks the runtime type, so types derived from T also match.
        return _variableInfoRepository.GetAll().OfType<T>();
    }
}
