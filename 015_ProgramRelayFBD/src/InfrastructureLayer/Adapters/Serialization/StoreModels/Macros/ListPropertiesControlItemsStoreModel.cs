/*
 * Stores a list of property-control items as three parallel string arrays that share indexes, one
 * array per item field. From splits the items apart, and CreateListPropertyControlItems zips them
 * back together by position.
 */
using System.Collections.Generic;
using System.Linq;

using ProgramRelayFBD.InfrastructureLayer.Adapters.Serialization.StoreModels.Elements;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.Serialization.StoreModels.Macros;

public class ListPropertiesControlItemsStoreModel : BaseMacroPropertyStoreModel
{
    public string[] OldDisplayNames { get; init; }

    public string[] NewDisplayNames { get; init; }

    public string[] Names { get; init; }

    public override int Discriminator => 4;

    internal static ListPropertiesControlItemsStoreModel From(List<ListPropertiesControl.Item> listPropertyControlItems)
    {
        return new ListPropertiesControlItemsStoreModel
        {
            OldDisplayNames = listPropertyControlItems.Select(item => item.OldDisplayName).ToArray(),
            NewDisplayNames = listPropertyControlItems.Select(item => item.NewDisplayName).ToArray(),
            Names = listPropertyControlItems.Select(item => item.Name).ToArray()
        };
    }

    public List<ListPropertiesControl.Item> CreateListPropertyControlItems()
    {
        // OldDisplayNames sets the item count, so Names and NewDisplayNames must be at least as
        // long, or indexing throws IndexOutOfRangeException. For example, two old names rebuild
        // two items, with item i taking Names[i] and NewDisplayNames[i].
        return OldDisplayNames
            .Select((item, i) => new ListPropertiesControl.Item(Names[i], item, NewDisplayNames[i]))
            .ToList();
    }
}
