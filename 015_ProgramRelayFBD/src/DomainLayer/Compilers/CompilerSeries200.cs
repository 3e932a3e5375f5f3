/*
 * Compiles the drawing for one device series and writes the result to a stream. It first asks a
 * scheme analyzer, built with the checking rules, for the program items. Then, on a background
 * task and under a lock shared by all instances, it runs every supplied analyzer against a builder
 * facade and compiles. Completion is announced only after that task succeeds. Configuration
 * parameters collect the presenter first and then the analyzer's parameters.
 */
namespace ProgramRelayFBD.DomainLayer.Compilers
{
	using Element = Nevron.Diagram.SDK.Model.Element;
	using System;
	using System.Collections.Generic;
	using System.IO;
	using System.Linq;
	using System.Threading.Tasks;
	using System.Threading;
	using ContainersVer2;
	using Jalmenex.Compiling;
	using Jalmenex.General.Interfaces;
	using Jalmenex.Mx5.CommonModels.Network;
	using Jalmenex.ProgrammableRelay;
	using Jalmenex.ProgrammableRelay.Exceptions;
	using Jalmenex.ProgrammableRelay.Helper;
	using Jalmenex.ProgrammableRelay.VariableCategory;
	using ProgramRelayFBD.DomainLayer.SchemeAnalyzer;
	using Properties;

	internal sealed class CompilerSeries200 : BaseCompiler
	{
		private readonly GeneratorBaseFactory _generatorFactory;
		private readonly IEnumerable<AnalyzerBase> _analyzers;
		/// <summary>
		/// Static, so only one analyze-and-compile pass runs at a time across every compiler
		/// instance in the process.
		/// </summary>
		private static readonly object _lock = new object();

		#region Конструкторы

		internal CompilerSeries200(Nevron.Diagram.WinForm.NDrawingView view, DeviceDescription deviceDescription,
            GeneratorBaseFactory generatorFactory, IEnumerable<AnalyzerBase> analyzers,
            IFormView mainForm) : base(view, deviceDescription, mainForm)
		{
			_analyzers = analyzers;
			// The generator factory is required, and a null one fails at construction. The
			// analyzers are stored as passed and enumerated later inside the lock.
			_generatorFactory = generatorFactory ?? throw new ArgumentNullException(nameof(generatorFactory));
		}
		#endregion

        protected override void ResetListErrorElements()
        {
			_document.ResetListErrorElements();
        }

        #region Реализация интерфейса ICompiler
        /// <summary>
        /// Запуск процесса компиляции
        /// </summary>
        public override async Task<List<ProgramItem>> CompilingAsync(Stream stream, bool isWritingProgram, CancellationToken cancellationToken, Action<Element> getElement)
        {
            var document = (DrawingDocument)_document;
            var generator = (GeneratorSeries200)_generatorFactory.CreateGenerator(_deviceDescription);
            // Added before the analyzer's own parameters, which are appended at the next step, so
            // the presenter always comes first in the list.
            _configParameters.Add(_mainForm.Presenter);
            GeneratorDefault generatorDefault = generator.GeneratorLogic;
            var programItems = new List<ProgramItem>();
            var analyzerScheme = new AnalyzerSchemeDefault(document, generatorDefault, cancellationToken,
                CreateRules(document));
			programItems.AddRange(await analyzerScheme.CreateProgramItemsAsync(isWritingProgram, getElement));
            // An empty result stops compilation before any background work starts, throwing with a
            // resource message.
            if (programItems.Count == 0)
            {
                throw new InvalidOperationException(Resources.String499);
            }

            // The facade is built on the first item's program only, which the empty check above
            // guarantees exists.
            var buildingFacade = new BuilderFacade(programItems[0].Program, generator, document.GetVariablesSource());
            _configParameters.AddRange(analyzerScheme.GetConfigParameters());
            // Passing the token means that if it is already cancelled when the task is scheduled,
            // the delegate never runs and the await throws a cancellation exception.
            await Task.Factory.StartNew(() =>
			{
				try
				{
					lock (_lock)
					{
						AnalyzeParts(_analyzers, buildingFacade);

						// Checked between the analysis and compile steps, so a cancellation during
						// analysis still stops before any output is written to the stream.
						cancellationToken.ThrowIfCancellationRequested();
						Compiling(generator, programItems, stream, cancellationToken);
					}
				}
				catch (InvalidReferenceException ex)
				{
					// An invalid reference is reported to analytics and rethrown as an unhandled
					// compiler error. Other exceptions propagate unchanged through the await.
					global::ProgramRelayFBD.Analytics.AnalyticsFacade.Instance.SendExceptionInfo(ex);
					throw new CompilerException(ex.Message, ClassError.NotHandled);
				}
			}, cancellationToken);
            // Reached only when the background task completes without throwing.
            FireCompletedAnalysis(programItems);

			return programItems;
		}

		#endregion
		#region Реализация аналогичных методов из CompilerSeries100

		private BaseRule CreateRules(DrawingDocument project)
        {
            // When the device has network storage descriptions, the exclusive-element rule wraps a
            // chain that registers network variables and checks them. Otherwise it is used alone.
            IEnumerable<StorageDescription> netVariableDescriptions = project.DeviceDescription.Architecture.GetNetworkDescriptions();
            if (netVariableDescriptions.Any())
            {
                var rule = new RegisterNetworkVariableRule(
                    new SingleNetStorageVariableCheckRule(netVariableDescriptions));
                return new ExclusiveElementRule(_mainForm, rule);
            }
            else
            {
				return new ExclusiveElementRule(_mainForm);
            }
        }

        /// <summary>
        /// Analyzers run in enumeration order on the caller's thread, which is inside the lock, and
        /// the first exception stops the rest.
        /// </summary>
        private static void AnalyzeParts(IEnumerable<AnalyzerBase> analyzers, IBuilderFacade buildingFacade)
        {
            foreach (AnalyzerBase analyzerBase in analyzers)
            {
                analyzerBase.Analyze(buildingFacade);
            }
        }
        #endregion
    }
}
