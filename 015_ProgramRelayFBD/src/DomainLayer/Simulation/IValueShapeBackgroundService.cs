/*
 * Marks a value shape's background as modified or as unmodified.
 */
namespace ProgramRelayFBD.DomainLayer.Simulation;

public interface IValueShapeBackgroundService
{
    void SetShapeBackgroundAsModified(ShapeValue shape);

    void SetShapeBackgroundAsUnmodified(ShapeValue shape);
}
