/*
 * Builds the top-level saved form of a project. It is assembled from four sources: the drawing
 * document with its elements, connectors and comment blocks; every project setting in the settings
 * repository; the external variable references found on the document's variables; and the store
 * models from the unique id modificator serializer. Only the save direction is defined here.
 */
using Nevron.Diagram;
using Jalmenex.ProgrammableRelay;
using ProgramRelayFBD.DomainLayer;
using ProgramRelayFBD.DomainLayer.ContainersVer2.References;
using ProgramRelayFBD.DomainLayer.DrawingDocumentAggregate;
using ProgramRelayFBD.InfrastructureLayer.Adapters.ContainersVer2.Serialization;
using ProgramRelayFBD.InfrastructureLayer.Adapters.ContainersVer2.Serialization.StoreModels;
using ProgramRelayFBD.InfrastructureLayer.Adapters.ContainersVer2.Serialization.StoreModels.VariableReferences;
using ProgramRelayFBD.InfrastructureLayer.Adapters.Serialization.StoreModels.ProjectSettings;
using ProgramRelayFBD.InfrastructureLayer.Adapters.Serialization.StoreModels.VariableReferences;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.Serialization;

public class ProjectDocumentStoreModel : BaseDocumentStoreModel
{
	public DrawingDocumentStoreModel DocumentModel { get; init; }
	public BaseProjectSettingStoreModel[] ProjectSettingModels { get; init; }
	public BaseExternalVariableReferenceStoreModel[] ExternalVariableReferences { get; init; }
	public VariableUniqueIdModificatorStoreModel[] VariableUniqueIdModificators { get; init; }
	public override int Discriminator => 1;

	/// <summary>
	/// The repository and the serializer are read at call time, so the result reflects their
	/// contents at that moment.
	/// </summary>
	internal static ProjectDocumentStoreModel From(
		DrawingDocumentSnapshot snapshot, IEnumerable<Element> elements, IEnumerable<Connector> connectors,
		IEnumerable<NTextShape> commentBlocks, IProjectSettingsModelRepository projectSettingsModelRepo,
		IVariableUniqueIdModificatorSerializer variableUniqueIdModificatorSerializer) =>
		new() {
			      DocumentModel = DrawingDocumentStoreModel.From(snapshot, elements, connectors, commentBlocks),
			      ProjectSettingModels = projectSettingsModelRepo.GetAll().Select(ProjectSettingTranslator.To).ToArray(),
			      ExternalVariableReferences = snapshot.VariableInfos.SelectMany(item => item.GetReferences())
			                                           .Where(item => item is IExternalReferenceSerializable)
			                                           .Distinct()
			                                           .Select(VariableReferenceTranslator.To)
			                                           .ToArray(),
			      VariableUniqueIdModificators = variableUniqueIdModificatorSerializer.GetStoreModels().ToArray()
		      };
}
