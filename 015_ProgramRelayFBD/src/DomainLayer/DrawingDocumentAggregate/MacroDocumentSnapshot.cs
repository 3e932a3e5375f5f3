/*
 * Holder that pairs a drawing document snapshot with a password and the id of the last update, all
 * set once through the constructor.
 */
namespace ProgramRelayFBD.DomainLayer.DrawingDocumentAggregate;

public sealed class MacroDocumentSnapshot
{
    public DrawingDocumentSnapshot DocumentSnapshot { get; }

    public string Password { get; }

    public Guid LastUpdatingId { get; }

    public MacroDocumentSnapshot(DrawingDocumentSnapshot documentSnapshot, string password, Guid lastUpdatingId)
    {
        DocumentSnapshot = documentSnapshot;
        Password = password;
        LastUpdatingId = lastUpdatingId;
    }
}
