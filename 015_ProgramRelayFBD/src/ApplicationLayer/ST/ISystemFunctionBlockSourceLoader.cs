/*
 * Declares a parameterless LoadAll that returns a sequence of StandardComponentData.
 */
using System.Collections.Generic;
using ProgramRelayFBD.ApplicationLayer.ST.BoundaryObjects;

namespace ProgramRelayFBD.ApplicationLayer.ST
{
    public interface ISystemFunctionBlockSourceLoader
    {
        IEnumerable<StandardComponentData> LoadAll();
    }
}
