/*
 * Declares a parameterless LoadAll that likewise yields StandardComponentData items.
 */
using System.Collections.Generic;
using ProgramRelayFBD.ApplicationLayer.ST.BoundaryObjects;

namespace ProgramRelayFBD.ApplicationLayer.ST
{
    public interface ISystemFunctionSourceLoader
    {
        IEnumerable<StandardComponentData> LoadAll();
    }
}
