/*
 * Wires up the project snapshot service from four entry providers. One covers the drawing
 * documents along with project settings and modified open macros, one each covers ST functions and
 * ST function blocks, and one covers the visualization. The main form and the UI thread invoker
 * are shared by the providers that read from the form.
 */
using ProgramRelayFBD.ApplicationLayer.Settings.Autosave;
using ProgramRelayFBD.DomainLayer;
using ProgramRelayFBD.InfrastructureLayer.Adapters;
using ProgramRelayFBD.InfrastructureLayer.Adapters.ContainersVer2.Serialization;
using ProgramRelayFBD.InfrastructureLayer.Adapters.Settings;
using ProgramRelayFBD.InfrastructureLayer.Adapters.ST;
using ProgramRelayFBD.PresentationLayer;

namespace ProgramRelayFBD.InfrastructureLayer.Details.Factories;

public class ProjectSnapshotProviderServiceFactory
{
	public IProjectSnapshotProviderService Create(
        Form1 form, 
        DrawingDocumentRepository drawingDocumentRepo, 
        IDocumentModelSerializer documentModelSerializer,
        IProjectSettingsModelRepository projectSettingsModelRepo, 
        IVariableUniqueIdModificatorSerializer variableUniqueIdModificatorSerializer, 
        FunctionRepository stFunctionRepo,
        FunctionBlockTemplateRepository stFunctionBlockRepo, 
        IUiThreadInvoker uiThreadInvoker)
	{
		// The settings provider and the macro provider are nested inside the document entry
		// provider rather than passed to the snapshot service directly.
		return new ProjectSnapshotProviderService(
			new ProjectSnapshotEntryProvider(
				drawingDocumentRepo, 
				documentModelSerializer, 
				new ProjectStoreModelInfoProvider(projectSettingsModelRepo, variableUniqueIdModificatorSerializer, form, uiThreadInvoker),
                new ModifiedOpenedMacrosStoreModelsProvider(form, uiThreadInvoker)), 
			new StFunctionsSnapshotEntryProvider(stFunctionRepo), 
			new StFunctionBlocksSnapshotEntryProvider(stFunctionBlockRepo), 
			new VisualizationSnapshotEntryProvider(new VisualizationModuleAccessor(form), uiThreadInvoker));
	}
}
