/*
 * Wraps an element snapshot with its integer Identificator for saving; From and
 * CreateElementSnapshot mirror each other, converting the inner element through ElementStoreModel
 * and copying Identificator unchanged.
 */
using ProgramRelayFBD.DomainLayer.SchemeModels.Elements;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.Serialization;

public class ElementBlockStoreModel
{
    public ElementStoreModel ElementModel { get; init; }
    public int Identificator { get; init; }

    public static ElementBlockStoreModel From(ElementBlockSnapshot snapshot)
    {
        return new ElementBlockStoreModel
        {
            ElementModel = ElementStoreModel.From(snapshot.ElementSnapshot),
            Identificator = snapshot.Identificator
        };
    }

    internal ElementBlockSnapshot CreateElementSnapshot()
    {
        return new ElementBlockSnapshot(ElementModel.CreateElementSnapshot(), Identificator);
    }
}
