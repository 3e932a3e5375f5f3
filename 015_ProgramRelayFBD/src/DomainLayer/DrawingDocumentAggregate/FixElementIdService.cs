/*
 * Gives elements with negative ids new ids above the current highest id, in ascending order of
 * their old ids.
 */
using Nevron.Dom;

namespace ProgramRelayFBD.DomainLayer.DrawingDocumentAggregate;

public sealed class FixElementIdService
{
    public void Fix(IEnumerable<INIdentifiable> elements)
    {
        var items = elements.OrderBy(item => item.Id).ToList();
        // Example: ids -2, -1 and 5 give currentId 6, so -2 becomes 6 and -1 becomes 7.
        var currentId = items.Select(item => item.Id).DefaultIfEmpty().Last() + 1;
        foreach (var item in items.TakeWhile(item => item.Id < 0))
        {
            item.Id = currentId++;
        }
    }
}
