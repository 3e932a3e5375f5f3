/*
 * Initializes mouse actions for diagram elements without leaving the document marked modified. The
 * document's ModifiedService, when present, is paused and each element is initialized through the
 * given service. The saved IsModified flag is then restored and the service is resumed with its
 * prior status.
 */
using ProgramRelayFBD.ApplicationLayer.SchemeEditor;
using ProgramRelayFBD.DomainLayer.Interfaces;
using Jalmenex.ExternalInterfaces;
using Nevron.Dom;

namespace ProgramRelayFBD.ApplicationLayer.Simulation;

internal sealed class RegisterMouseActionService : IRegisterMouseActionService
{
    public void RegisterByElements(IEnumerable<Element> elements, IElementMouseActionService elementMouseActionService,
        Nevron.Diagram.NDocument document)
    {
        var service = document.GetServiceOfType(typeof(ModifiedService));
        var status = service?.PauseEx();
        var isModified = document.IsModified;

        foreach (var element in elements)
        {
            elementMouseActionService.InitializeElement(element);
        }

        document.IsModified = isModified;
        
        if (status != null)
        {
            service!.ResumeEx((ServiceStatus)status);
        }
    }
}
