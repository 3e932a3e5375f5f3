/*
 * Holds when the pin shape is an ArrayShape or derives from it; null fails.
 */
using Jalmenex.Compiling.OnlineDebugging;

namespace ProgramRelayFBD.DomainLayer.OnlineDebugging.Specifications
{
    public class ArrayShapeSpecification : DomainTemplates.ISpecification<IOnlineDebugPinShape>
    {
        public bool IsSatisfied(IOnlineDebugPinShape entity) => entity is ArrayShape;
    }
}
