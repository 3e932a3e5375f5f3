/*
 * Exposes project variables to an add-on host and compiles the project on request. CompileProject
 * checks the first scheme document for duplicate names, pauses device discovery, runs the
 * compilation through the presenter and keeps the resulting program. The variable repository is
 * created once and reused, so the descriptor getters reflect its contents after each collection.
 * GetIndexVariable needs a prior successful compile and maps a descriptor to its position in the
 * stored program's variable list.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Nevron.Diagram;
using Jalmenex.ExternalInterfaces;
using Jalmenex.ExternalInterfaces.Interfaces;
using ProgramRelayFBD.ApplicationLayer;
using ProgramRelayFBD.DomainLayer;
using ProgramRelayFBD.DomainLayer.Compilers;
using ProgramRelayFBD.DomainLayer.VariableDescriptors;
using ProgramRelayFBD.Helper;
using ProgramRelayFBD.Models;
using ProgramRelayFBD.Properties;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.AddOns
{
    internal sealed class ProjectVariablesAdapter : BaseAddOnHost, IProjectVariablesHost
    {
        /// <summary>
        /// Holds at most the one program from the latest successful compile and stays empty until
        /// then.
        /// </summary>
        private readonly List<Jalmenex.ProgrammableRelay.ProgramCode> _programList;
        private readonly CollectCompiledProjectVariablesService _collectCompiledProjectVariables;
        /// <summary>
        /// Created once and passed to every compilation, so all descriptor getters read this same
        /// instance.
        /// </summary>
        private readonly IVariableInfoRepository _variableInfoRepository;

        public ProjectVariablesAdapter(FormPresenter mainPresenter) : base(mainPresenter)
        {
            _programList = new List<Jalmenex.ProgrammableRelay.ProgramCode>();
            _collectCompiledProjectVariables = new CollectCompiledProjectVariablesService();
            _variableInfoRepository = new VariableInfoRepository(null);
        }

        public string GetDeviceName() => _mainPresenter.GetDeviceDescription().Name;

        /// <summary>
        /// Each getter filters the shared repository by variable-info type, and the filter runs
        /// when the result is enumerated.
        /// </summary>
        public IEnumerable<Jalmenex.ProgrammableRelay.IVariableDescriptor> GetRamVariableDescriptors() => GetVariableDescriptors<StandardVariableInfo>();

        public IEnumerable<Jalmenex.ProgrammableRelay.IVariableDescriptor> GetOwnNetworkVariableDescriptors() => GetVariableDescriptors<NetworkVariableInfo>();

        public IEnumerable<Jalmenex.ProgrammableRelay.IVariableDescriptor> GetRemoteNetworkVariableDescriptors() => GetVariableDescriptors<RemoteNetworkVariableInfo>();

        public IEnumerable<Jalmenex.ProgrammableRelay.IVariableDescriptor> GetServiceVariableDescriptors() => GetVariableDescriptors<ServiceVariableInfo>();

        public int GetIndexVariable(Jalmenex.ProgrammableRelay.IVariableDescriptor variableDescriptor)
        {
            // Without a compiled program, the add-on is told to compile first.
            if (_programList.Count == 0)
                throw new AddOnException(Resources.ShouldRunCompile);

            // Finds the program in which the descriptor resolves to a variable. SingleOrDefault
            // throws if more than one program matches, and no match throws
            // InvalidOperationException.
            var find = _programList.Select(item => new { Program = item, Variable = variableDescriptor.GetVariable(item) })
                                   .SingleOrDefault(item => item.Variable != null);
            if (find == null)
                throw new System.InvalidOperationException();
            
            // Gives the variable's position in the generator's list; for example, ids a, b, c with
            // a match on b give 1. FindIndex returns -1 if the id is absent.
            return find.Program.Generator.GetVariables().ToList()
                                                        .FindIndex(item => item.Id == find.Variable.Id);
        }

        public Task CompileProject() 
        {
            var projectDocument = _mainPresenter.GetSchemeDocuments().FirstOrDefault() ??
                                  throw new System.InvalidOperationException(Resources.ProjectNotDefined);

            // Duplicate names throw synchronously, before any task is returned.
            CheckVariableNamesUniqueness(projectDocument);
            return CompileProjectAsync(projectDocument);
        }

        private static void CheckVariableNamesUniqueness(DrawingDocument projectDocument)
        {
            var booleanVariablesForCheck = projectDocument.ManagerInfoVariables.GetVariables()
                                                                               .GroupBy(item => item.NameVariable)
                                                                               .Where(item => item.Count() > 1)
                                                                               .Select(item => item.Key)
                                                                               .ToArray();
            if (booleanVariablesForCheck.Length != 0)
                throw new AddOnException(string.Format(Resources.VariablesHaveSameNames,
                                                       string.Join(System.Environment.NewLine, booleanVariablesForCheck)));
        }

        private async Task CompileProjectAsync(DrawingDocument projectDocument)
        {
            // This runs before the try, so if stopping discovery fails, the finally does not run
            // and discovery is not restarted.
            await _mainPresenter.EndDiscoveringDevices().WithAggregatedExceptions();
            var compileCancellation = new System.Threading.CancellationTokenSource();
            var belongingSpecification = new VariableBelongsToProjectDocumentSpecification(projectDocument.UniqueId);
            try
            {
                var view = projectDocument.GetMainView() as DrawingView;
                var compiler = projectDocument.CreateCompiler(view);
                var compilationResult = await _mainPresenter
                                              .RunCompilationTask(() => _collectCompiledProjectVariables.Collect(compiler, _variableInfoRepository, belongingSpecification, compileCancellation.Token),
                                                                  compileCancellation)
                                              .WithAggregatedExceptions();
                // Replaced only after a successful compilation, so a failed run leaves the
                // previous program in place.
                _programList.Clear();
                _programList.Add(compilationResult.Program);
            }
            finally
            {
                compileCancellation.Dispose();
                // Discovery resumes whether compilation succeeded or failed.
                _mainPresenter.BeginDiscoveringDevices();
            }
        }

        private IEnumerable<T> GetVariableDescriptors<T>() where T : BaseVariableInfo
            => _variableInfoRepository.GetAll().OfType<T>();
    }
}
