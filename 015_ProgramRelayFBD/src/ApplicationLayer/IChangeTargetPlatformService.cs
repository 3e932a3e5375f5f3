using System.Collections.Generic;
using System.Threading.Tasks;
using DomainTemplates;
using Jalmenex.ProgrammableRelay;

namespace ProgramRelayFBD.ApplicationLayer
{
    public interface IChangeTargetPlatformService
    {
        /// <summary>
        /// The project is passed apart from all other documents, so the rules can treat it
        /// differently from them.
        /// </summary>
        Task ChangeByRulesExecutor(IChangeTargetPlatformRulesExecutor rulesExecutor, DeviceDescription deviceDescription, DrawingDocument project, IEnumerable<DrawingDocument> allDrawingDocumentsExceptProject, IEventDispatcher eventDispatcher);

        /// <summary>
        /// Moves the presenter's project to the device that the user picks for its family.
        /// </summary>
        Task Change(InfrastructureLayer.Adapters.FormPresenter presenter);
    }
}
