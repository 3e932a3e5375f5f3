/*
 * Hands out the variable-related services used by scheme views: a fresh variables manager, one
 * shared reference service, and a page factory. The page factory is wired with dependencies from
 * two places. The four repositories and services injected in the constructor are kept for the
 * provider's lifetime. The drawing document, page configs and message service are supplied on each
 * call. All of these are passed to the page factory and to its CSV import factory.
 */
namespace ProgramRelayFBD.InfrastructureLayer.Details
{
	using System;
	using System.Collections.Generic;
	using Nevron.Diagram.WinForm;
	using Nevron.UI.WinForm.Controls;
	using Jalmenex.ExternalInterfaces;
	using Properties;
	using ProgramRelayFBD.ApplicationLayer.Interfaces;
	using ProgramRelayFBD.ApplicationLayer.ProjectSession;
	using ProgramRelayFBD.ApplicationLayer.SchemeEditor;
	using ProgramRelayFBD.DomainLayer;
	using ProgramRelayFBD.DomainLayer.ContainersVer2;
	using ProgramRelayFBD.InfrastructureLayer.Adapters;
	using ProgramRelayFBD.InfrastructureLayer.Adapters.VariablesTable;
	using ProgramRelayFBD.InfrastructureLayer.Details.VariableTable;

	public sealed class ShowViewServicesProvider : IShowViewServices
	{
		private readonly IMappingParameterRepository _mappingParameterRepository;
		private readonly IProjectSettingsModelRepository _projectSettingsModelRepo;
		private readonly IStructuredTextFileReader _textFileReader;
		private readonly ITruncateNameToMaxLengthService _truncateNameToMaxLengthService;

		public ShowViewServicesProvider(
			IMappingParameterRepository mappingParameterRepository,
			IProjectSettingsModelRepository projectSettingsModelRepo,
			IStructuredTextFileReader textFileReader,
			ITruncateNameToMaxLengthService truncateNameToMaxLengthService
		)
		{
			// Each dependency is checked once here, so later factory calls never pass a null
			// along; a missing one fails construction with ArgumentNullException.
			_mappingParameterRepository = mappingParameterRepository ?? throw new ArgumentNullException(nameof(mappingParameterRepository));
			_projectSettingsModelRepo = projectSettingsModelRepo ?? throw new ArgumentNullException(nameof(projectSettingsModelRepo));
			_textFileReader = textFileReader ?? throw new ArgumentNullException(nameof(textFileReader));
			_truncateNameToMaxLengthService = truncateNameToMaxLengthService ?? throw new ArgumentNullException(nameof(truncateNameToMaxLengthService));
		}

		public IShowVariablesManager GetShowVariablesManagerService()
		{
			// A new manager is created on every call, so callers do not share its state.
			return new ShowVariablesManager();
		}

		public IVariableReferenceService GetVariableReferenceService()
		{
			// Unlike the manager, every call returns the same Instance, so pages built by the
			// factory below and any other caller work with one reference service.
			return ShowVariableReferencesService.Instance;
		}

		public IVariablePageFactory GetVariablePageFactory(DrawingDocument drawingDocument, IEnumerable<VariablesPageConfig> pageConfigs,
			IShowingMessage showMessageService)
		{
			// The import factory shares the per-call message service, the held reader and the
			// truncation service with the page factory built next, which receives it.
			var importFactory = new ImportNetworkVariablesFromCsvFileServiceFactory(
				_textFileReader,
				showMessageService,
				_truncateNameToMaxLengthService);

			return new VariablesPageFactory(
				drawingDocument,
				GetVariableReferenceService(),
				pageConfigs,
				_mappingParameterRepository, _projectSettingsModelRepo, _textFileReader,
				showMessageService,
				_truncateNameToMaxLengthService,
				importFactory
			);
		}
	}
}
