/*
 * Serializable copy-paste macro: a drawing document store model paired with every project setting
 * from the repository, reporting 5 as its Discriminator.
 */
using System.Runtime.Serialization;
using ProgramRelayFBD.DomainLayer;
using ProgramRelayFBD.DomainLayer.DrawingDocumentAggregate;
using ProgramRelayFBD.InfrastructureLayer.Adapters.Serialization.StoreModels.ProjectSettings;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.Serialization.StoreModels.Macros.CopyPaste;

[DataContract(Name = "Macro")]
internal class MacroStoreModel : BaseDocumentStoreModel
{
    /// <summary>
    /// Order values fix the serialized sequence: document first, then the settings array.
    /// </summary>
    [DataMember(Name = nameof(DocumentModel), Order = 1)] public required DrawingDocumentStoreModel DocumentModel { get; init; }

    [DataMember(Name = nameof(ProjectSettingModels), Order = 2)]
    public required BaseProjectSettingStoreModel[] ProjectSettingModels { get; init; }

    public override int Discriminator => 5;

    /// <summary>
    /// Settings come from the repository at call time, not from the snapshot, each mapped through
    /// ProjectSettingTranslator.To and gathered into an array.
    /// </summary>
    internal static MacroStoreModel From(MacroDocumentSnapshot snapshot, IEnumerable<Element> elements, IEnumerable<Connector> connectors,
                                         IEnumerable<Nevron.Diagram.NTextShape> commentBlocks, IProjectSettingsModelRepository projectSettingsModelRepo)
    {
        return new MacroStoreModel
        {
            DocumentModel = DrawingDocumentStoreModel.From(snapshot.DocumentSnapshot, elements, connectors, commentBlocks),
            ProjectSettingModels = projectSettingsModelRepo.GetAll().Select(ProjectSettingTranslator.To).ToArray()
        };
    }
}
