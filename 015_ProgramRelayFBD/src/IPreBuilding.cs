/*
 * Contracts for elements that run a pre-building step and for owners that list such elements.
 */
using System.Collections.Generic;
using ProgramRelayFBD.ApplicationLayer;

namespace ProgramRelayFBD
{
    internal interface IPreBuilding
    {
        void PreBuilding();
    }

    internal interface IPreBuildingElementsOwner
    {
        IEnumerable<Element> GetPreBuildingElements();
    }
}
