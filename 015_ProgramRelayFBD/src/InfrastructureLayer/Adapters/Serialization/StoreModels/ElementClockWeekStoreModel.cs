/*
 * Stores a weekly timer by nesting the full clock store model and keeping the selected week days
 * as an integer, under discriminator 28.
 */
using ProgramRelayFBD.DomainLayer.SchemeModels.Elements;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.Serialization.StoreModels;

/// <summary>
/// Данные недельного таймера: настройки таймера и дни недели, хранимые целым числом.
/// </summary>
public class ElementClockWeekStoreModel : BaseElementStoreModel
{
    public override int Discriminator => 28;
    public ElementClockStoreModel ElementClockModel { get; init; }
    public int Week { get; init; }

    internal static ElementClockWeekStoreModel From(ElementClockWeekSnapshot snapshot) =>
        new() { ElementClockModel = ElementClockStoreModel.From(snapshot.ElementClockSnapshot), Week = (int)snapshot.Week };

    /// <summary>
    /// The cast back to Week is unchecked, so any stored bit combination returns as is.
    /// </summary>
    internal ElementClockWeekSnapshot CreateElementSnapshot() =>
        new(ElementClockModel.CreateElementSnapshot(), (ElementClockWeek.Week)Week);
}
