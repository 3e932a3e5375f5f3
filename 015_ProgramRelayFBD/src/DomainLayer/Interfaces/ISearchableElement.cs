/*
 * A uniquely identifiable element that is told when a search finds it and when it stops being the
 * match.
 */
using Nevron.Dom;

namespace ProgramRelayFBD.DomainLayer.Interfaces;

public interface ISearchableElement : INUniquelyIdentifiable
{
    void HandleFound();
    void HandleLost();
}
