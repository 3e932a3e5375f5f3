/*
 * Chooses an IShapeValueClickHandler for a given ShapeValue.
 */
using ProgramRelayFBD.DomainLayer.Simulation;

namespace ProgramRelayFBD.ApplicationLayer.OnlineDebugging;

public interface IShapeValueClickHandlerResolver
{
    IShapeValueClickHandler Resolve(ShapeValue shapeValue);
}
