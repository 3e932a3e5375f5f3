/*
 * Declares one void call that takes scheme elements, an element mouse action service and an
 * NDocument.
 */
using System.Collections.Generic;
using Nevron.Diagram;
using ProgramRelayFBD.DomainLayer.Interfaces;

namespace ProgramRelayFBD.ApplicationLayer.Simulation;

public interface IRegisterMouseActionService
{
    void RegisterByElements(IEnumerable<Element> elements, IElementMouseActionService elementMouseActionService, NDocument document);
}
