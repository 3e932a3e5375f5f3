/*
 * Saves a discrete input as its general element data and input number, and rebuilds an
 * ElementInputSnapshot from them.
 */
using ProgramRelayFBD.DomainLayer.SchemeModels.Elements;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.Serialization.StoreModels;

/// <summary>
/// Данные дискретного входа: элемент и номер входа.
/// </summary>
public class ElementInputStoreModel : BaseElementStoreModel
{
    public override int Discriminator => 4;
    public ElementStoreModel ElementModel { get; init; }
    public int Index { get; init; }

    internal static ElementInputStoreModel From(ElementInputSnapshot snapshot) =>
        new() { ElementModel = ElementStoreModel.From(snapshot.ElementSnapshot), Index = snapshot.Index };

    /// <summary>
    /// The analog input model nests this one, so a change here also changes how analog inputs are
    /// stored.
    /// </summary>
    internal ElementInputSnapshot CreateElementSnapshot() => new(ElementModel.CreateElementSnapshot(), Index);
}
